using System.Collections.Generic;

namespace Core
{
	public static class ItemGotcha
	{
		/// <summary>
		/// A paid item draw: its price and the items it draws from, as for an item reward.
		/// </summary>
		public class RouletteInfo
		{
			public int price;
			public readonly List<ItemRewardInfo> items = new List<ItemRewardInfo>();
		}
	}
}
