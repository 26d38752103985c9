using System.Collections.Generic;
using System;
using JsonFx;

namespace Core
{
	/// <summary>
	/// 装備・素材アイテム情報
	/// </summary>
	public class ItemInfo : ICloneable
	{
		/// <summary>
		/// アイテム種別
		/// </summary>
		public int		itemType;
		public int		kindType;	/* value = ItemKindType */
		public int		iconType;	/* keep for future features. not use now. */
		public int		grade;		/* keep for future features. not use now. */

		/// <summary>
		/// 売値
		/// </summary>
		public int		sellPrice;

		public int		reqLevel;
		public int		reqRaceType;
		public int		reqRoleType;

		/// <summary>
		/// Buff効果のランダム付加・組み合わせを行うかのフラグ
		/// デフォルトはfalse。
		/// ランダムを行う場合は、numSelBuffOps フィールドに選択するBuffOp数を設定するとよい。
		/// </summary>
		public bool		shuffleBuffOpOrder;
		/// <summary>
		/// Buff効果で選択する Buff 個数
		/// </summary>
		public int		numSelBuffOps;

		/// <summary>
		/// Buff効果のパラメータリスト
		/// </summary>
		public readonly List<ItemBuffOpInfo>	buffOp;

		/// <summary>
		/// Debuff効果のパラメータリスト
		/// </summary>
		public readonly List<ItemDebuffOpInfo>	debuffOp;
		
		public ItemInfo ()
		{
			kindType = 0;
			iconType = 0;
			grade = 1;

			sellPrice = 0;

			// -1 means no level requirement, since any level passes the check in canEquipItem.
			reqLevel = -1; // Level Non
			reqRaceType = -1;
			reqRoleType = -1;

			shuffleBuffOpOrder = false;
			numSelBuffOps = 0;

			buffOp = new List<ItemBuffOpInfo>();
			debuffOp = new List<ItemDebuffOpInfo>();
		}

		public int getReqLevel()
		{
			return reqLevel;
		}

		public int getSellPrice()
		{
			return sellPrice;
		}

		/// <summary>
		/// A requirement of -1 lets any race or role pass. The role check goes through role
		/// compatibility, not equality.
		/// </summary>
		public bool canEquip(int raceType, int roleType)
		{
			if (reqRaceType != -1 && reqRaceType != raceType) {
				return false;
			}

			if (reqRoleType != -1 && MonsterRoleTypeUtil.isCompatible((MonsterRoleType)roleType, (MonsterRoleType)reqRoleType) == false) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Always false, whatever the item.
		/// </summary>
		public bool canUse()
		{
			return false;
		}

		/// <summary>
		/// Deep copy. The buff and debuff lists get new cloned entries, so editing the clone leaves
		/// the table entry unchanged.
		/// </summary>
		public object Clone ()
		{
			ItemInfo info = new ItemInfo ();

			info.itemType = this.itemType;
			info.kindType = this.kindType;
			info.iconType = this.iconType;
			info.grade = this.grade;

			info.sellPrice = this.sellPrice;

			info.reqLevel = this.reqLevel;
			info.reqRaceType = this.reqRaceType;
			info.reqRoleType = this.reqRoleType;

			info.shuffleBuffOpOrder = this.shuffleBuffOpOrder;
			info.numSelBuffOps = this.numSelBuffOps;

			this.buffOp.ForEach(delegate(ItemBuffOpInfo val) {
				info.buffOp.Add((ItemBuffOpInfo)val.Clone ());
			});

			this.debuffOp.ForEach(delegate(ItemDebuffOpInfo val) {
				info.debuffOp.Add((ItemDebuffOpInfo)val.Clone ());
			});

			return info;
		}

	}
}
