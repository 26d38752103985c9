namespace Core
{
	/// <summary>
	/// BuyItem用情報
	/// </summary>
	public class BuyItemInfo
	{
		public int		itemType;
		public int		itemLevel;
		public int		costGold;
		public int		costCrystal;
		
		/// <summary>
		/// Level defaults to 1, the lowest level used in craft keys.
		/// </summary>
		public BuyItemInfo ()
		{
			itemType = 0;
			itemLevel = 1;
			costGold = 0;
			costCrystal = 0;
		}
	}
}
