using System;

namespace Core
{
	/// <summary>
	/// An item a team owns, or the item in an equipment slot. itemType -1 is an empty slot, and
	/// randSeed -1 an item without random options (materials and treasures).
	/// </summary>
	public class ItemSchema : ICloneable
	{
		public string itemUid;
		public int itemType;
		public int itemLevel;
		public int numItems;
		public int randSeed;

		public ItemSchema()
		{
			clear();
		}

		/// <summary>
		/// Empties the slot.
		/// </summary>
		public void clear()
		{
			itemUid = string.Empty;
			itemType = -1;
			itemLevel = 1;
			numItems = 0;
			randSeed = -1;
		}

		public object Clone()
		{
			return new ItemSchema {
				itemUid = itemUid,
				itemType = itemType,
				itemLevel = itemLevel,
				numItems = numItems,
				randSeed = randSeed
			};
		}
	}
}
