namespace Core
{
	/// <summary>
	/// The picture of an item, kept in ItemInfo.iconType. 0 is left for an item without one.
	/// </summary>
	public enum ItemIconType
	{
		// equipment
		Bible = 1,
		Bow,
		Gun,
		HeavyArmor,
		LightArmor,
		Jacket,
		Mace,
		Marble,
		Necklace,
		Ring,
		Robe,
		Claw,
		Spear,
		Glove,
		Sword,
		Wand,
		Stick,
		Shield,

		// skill stones
		FocusStone,
		HealStone,
		LuckStone,
		PowerStone,
		ShieldStone,
		SpellStone,

		// materials
		Material_Bone1,
		Material_Bone2,
		Material_Bone3,
		Material_Herb1,
		Material_Herb2,
		Material_Herb3,
		Material_Ore1,
		Material_Ore2,
		Material_Ore3,
		Material_Ore4,
		Material_Ore5,
		Material_Diamond1,
		Material_Gold1,
		Material_Mithril1,
		Material_Silver1,
		Material_Wood1,

		// blueprints
		BluePrint_Bible,
		BluePrint_Bow,
		BluePrint_Gun,
		BluePrint_HeavyArmor,
		BluePrint_LightArmor,
		BluePrint_Jacket,
		BluePrint_Mace,
		BluePrint_Marble,
		BluePrint_Necklace,
		BluePrint_Ring,
		BluePrint_Robe,
		BluePrint_Sword,
		BluePrint_Wand,
		BluePrint_Claw,
		BluePrint_Spear,
		BluePrint_Glove,
		BluePrint_Group,
		BluePrint_Stick,
		BluePrint_Shield,

		// treasures
		BoxItem,
		BoxMonster,
		BoxEnergy,
		BoxGold,
		BoxCrystal,
		BoxHonorPoint
	}
}
