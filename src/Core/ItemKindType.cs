namespace Core
{
	/// <summary>
	/// An item's kind; the three equipment kinds are also the equipment slots (EquipSlotType).
	/// </summary>
	public enum ItemKindType
	{
		None = 0,
		Weapon = 1,
		Armor = 2,
		Accessory = 3,
		Material = 4,
		Treasure = 5
	}
}
