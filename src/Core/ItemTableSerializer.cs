using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Reads ItemTable.json.
	/// </summary>
	public class ItemTableSerializer : BalanceDataSerializer<ItemTable>
	{
		public override string fileName {
			get { return "ItemTable"; }
		}

		/// <summary>
		/// An item's type is its key in the item map.
		/// </summary>
		protected override void onLoaded(ItemTable data)
		{
			foreach (KeyValuePair<string, ItemInfo> pair in data.itemMap) {
				pair.Value.itemType = pair.Key.ToInt();
			}
		}
	}
}
