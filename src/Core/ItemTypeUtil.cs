namespace Core
{
	/// <summary>
	/// Sorts item ids into their ranges; see ItemType.
	/// </summary>
	public static class ItemTypeUtil
	{
		private const int SkillStone_Start = 15000;
		private const int Blueprint_Start = 20000;
		private const int Treasure_Start = 30000;

		public static bool isEquipment(int itemType)
		{
			return itemType > 0 && itemType < (int)ItemType.Material_Start;
		}

		/// <summary>
		/// Materials include the skill stones and the blueprints.
		/// </summary>
		public static bool isMaterial(int itemType)
		{
			return itemType >= (int)ItemType.Material_Start && itemType <= (int)ItemType.Blueprint_Shield_G6_C;
		}

		public static bool isSkillStone(int itemType)
		{
			return itemType >= SkillStone_Start && itemType < Blueprint_Start;
		}

		public static bool isBlueprint(int itemType)
		{
			return itemType >= Blueprint_Start && itemType <= (int)ItemType.Blueprint_Shield_G6_C;
		}

		public static bool isTreasure(int itemType)
		{
			return itemType >= Treasure_Start && itemType < (int)ItemType.Group_Start;
		}

		public static bool isGroup(int itemType)
		{
			return itemType >= (int)ItemType.Group_Start && itemType < (int)ItemType.__MAX_VALUE__;
		}

		public static bool isGroup(ItemType itemType)
		{
			return isGroup((int)itemType);
		}

		public static bool isBlueprintGroup(int itemType)
		{
			return itemType >= (int)ItemType.Group_Start && itemType <= (int)ItemType.Group_Blueprint_G6_Acc;
		}

		/// <summary>
		/// The item grade that a blueprint group's items have: G4 groups hold grade 2 items, G5
		/// groups grade 3 and G6 groups grade 4. Other ids give 0.
		/// </summary>
		public static ItemGradeType getBlueprintGroupGrade(int itemType)
		{
			if (isBlueprintGroup(itemType) == false) {
				return 0;
			}

			if (itemType < (int)ItemType.Group_Blueprint_G5) {
				return ItemGradeType.G2;
			}

			if (itemType < (int)ItemType.Group_Blueprint_G6) {
				return ItemGradeType.G3;
			}

			return ItemGradeType.G4;
		}
	}
}
