using System.Collections.Generic;
using JsonFx;

namespace Core
{
	public class CraftInfo
	{
		public List<CraftInfo>	sequence;

		public Tuple2		reqTeamSkill;

		public List<Tuple2>	costItems;
		public int		costGold;

		public int		resultItemType;
		public int		resultItemLevel;
		public bool		isLastLevel;

		/// <summary>
		/// Built on first use from the item table and then cached, so later table changes are not
		/// reflected.
		/// </summary>
		private ItemInfo	_resultItemInfo;

		public ItemInfo getResultItemInfo()
		{
			if (this._resultItemInfo == null) {
				// Seed -1 is passed as is, and the result is null when resultItemType is not in
				// the table.
				this._resultItemInfo = BalanceManager.getItemTable().createItemInfo(-1, this.resultItemType, this.resultItemLevel);
			}
			return this._resultItemInfo;
		}

		public CraftInfo()
		{
			this.sequence = new List<CraftInfo>();
			// No team skill asked for unless the table gives one (x the skill type, y its level).
			this.reqTeamSkill = new Tuple2();

			this.costItems = new List<Tuple2>();
			this.costGold = 0;
			
			this.resultItemType = -1;
			this.resultItemLevel = 1;
			this.isLastLevel = false;
		}
		
		public bool isAuto;
		/// <summary>
		/// salvageInfo and the premium* fields are plain data with no defaults set here.
		/// </summary>
		public CraftInfo salvageInfo;
	
		public int premiumCostGold;
		public int premiumCostCrystal;
		public List<Tuple2>	premiumCostItems = new List<Tuple2>();
		public bool premiumCanBuyAllItem;
	
	}
}
