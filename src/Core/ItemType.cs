namespace Core
{
	/// <summary>
	/// Item ids by range: equipment below Material_Start; materials from Material_Start, with
	/// the skill stones from 15000 and the blueprints from 20000 up to Blueprint_Shield_G6_C;
	/// treasures from 30000; item groups from Group_Start. Each group stands for a random item
	/// of its kind. Only the ids the code names are listed; the rest are the keys of the item
	/// table.
	/// </summary>
	public enum ItemType
	{
		Material_Start = 10000,
		/// <summary>
		/// The last blueprint and the last concrete item a group can turn into.
		/// </summary>
		Blueprint_Shield_G6_C = 29999,

		/// <summary>
		/// Also the group of every G4 blueprint, whatever its kind.
		/// </summary>
		Group_Start = 40000,
		Group_Blueprint_G4_Weapon,
		Group_Blueprint_G4_Armor,
		Group_Blueprint_G4_Acc,
		Group_Blueprint_G5,
		Group_Blueprint_G5_Weapon,
		Group_Blueprint_G5_Armor,
		Group_Blueprint_G5_Acc,
		Group_Blueprint_G6,
		Group_Blueprint_G6_Weapon,
		Group_Blueprint_G6_Armor,
		Group_Blueprint_G6_Acc,

		/// <summary>
		/// One past every item id; also the "not chosen yet" value.
		/// </summary>
		__MAX_VALUE__ = 50000
	}
}
