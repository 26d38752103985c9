/*
 * Sets a UISprite to the atlas sprite for an item type. Set turns an item type number into an icon
 * type, either the shared blueprint group icon or the icon type of an item built from the balance
 * table, and hides the sprite when the table returns no item. SetIcon maps each icon type to a
 * sprite name and writes that name to the sprite, so it can also be called directly with a known
 * icon type.
 */
using UnityEngine;

public class ItemIconWidget : MonoBehaviour {
	public UISprite icon;
	
	public ItemIconWidget() {}
	
	public void Set(int itemType) {
		// -1 returns at once and leaves the sprite's active state and name as they were.
		if (itemType == -1)
			return;
		
		// Blueprint group types are checked before the table lookup and always get the
		// BluePrint_Group icon, whatever the table holds for them.
		if (Core.ItemTypeUtil.isBlueprintGroup(itemType)) {
			// The sprite is shown again in both found branches because an earlier call with an
			// unknown type may have hidden it.
			icon.gameObject.SetActive(true);
			SetIcon(Core.ItemIconType.BluePrint_Group);
		}
		else {
			// An item of this type is built only to read its iconType, which is cast straight to
			// the icon enum.
			Core.ItemInfo item = Core.BalanceManager.getItemTable().createItemInfo(-1, itemType, 1);
			if (item != null) {
				icon.gameObject.SetActive(true);
				SetIcon((Core.ItemIconType) item.iconType);
			}
			else {
				// An item type the table cannot build hides the sprite rather than leaving the
				// previous icon visible.
				icon.gameObject.SetActive(false);
			}
		}
	}
	
	public void SetIcon(Core.ItemIconType iconType) {
		// The switch has no default, so an icon type not listed here keeps this initial name.
		string name = string.Empty;
		switch (iconType) {
			// Equipment icons use the Item_Equip_ prefix; most names follow the enum name, but
			// Spear maps to Lance and Glove to Gloves.
			case Core.ItemIconType.Bible :
                    name = "Item_Equip_Bible";
				break;
				
			case Core.ItemIconType.Bow :
                    name = "Item_Equip_Bow";
				break;
				
			case Core.ItemIconType.Gun :
                    name = "Item_Equip_Gun";
				break;
				
			case Core.ItemIconType.HeavyArmor :
                    name = "Item_Equip_HeavyArmor";
				break;
				
			case Core.ItemIconType.LightArmor :
                    name = "Item_Equip_LightArmor";
				break;
				
			case Core.ItemIconType.Jacket :
                    name = "Item_Equip_Jacket";
				break;
				
			case Core.ItemIconType.Mace :
                    name = "Item_Equip_Mace";
				break;
				
			case Core.ItemIconType.Marble :
                    name = "Item_Equip_Marble";
				break;
				
			case Core.ItemIconType.Necklace :
                    name = "Item_Equip_Necklace";
				break;
				
			case Core.ItemIconType.Ring :
                    name = "Item_Equip_Ring";
				break;
				
			case Core.ItemIconType.Robe :
                    name = "Item_Equip_Robe";
				break;
				
			case Core.ItemIconType.Claw :
                    name = "Item_Equip_Claw";
				break;
				
			case Core.ItemIconType.Spear :
                    name = "Item_Equip_Lance";
				break;
				
			case Core.ItemIconType.Glove :
                    name = "Item_Equip_Gloves";
				break;
				
			case Core.ItemIconType.Sword :
                    name = "Item_Equip_Sword";
				break;
				
			case Core.ItemIconType.Wand :
                    name = "Item_Equip_Wand";
				break;

			case Core.ItemIconType.Stick :
                    name = "Item_Equip_Stick";
				break;

			case Core.ItemIconType.Shield :
                    name = "Item_Equip_Shield";
				break;

			// Stone sprite names put Stone first, so FocusStone becomes StoneFocus, HealStone
			// becomes StoneHeal, and so on.
			case Core.ItemIconType.FocusStone :
                    name = "Item_Equip_StoneFocus";
				break;
				
			case Core.ItemIconType.HealStone :
                    name = "Item_Equip_StoneHeal";
				break;
				
			case Core.ItemIconType.LuckStone :
                    name = "Item_Equip_StoneLuck";
				break;
				
			case Core.ItemIconType.PowerStone :
                    name = "Item_Equip_StonePower";
				break;
				
			case Core.ItemIconType.ShieldStone :
                    name = "Item_Equip_StoneShield";
				break;
				
			case Core.ItemIconType.SpellStone :
                    name = "Item_Equip_StoneSpell";
				break;
				
			// Material icons use the Item_Material_ prefix with an underscore before the tier
			// number; bone and herb go to tier 3 and ore to tier 5.
			case Core.ItemIconType.Material_Bone1 :
                    name = "Item_Material_Bone_1";
				break;
				
			case Core.ItemIconType.Material_Bone2 :
                    name = "Item_Material_Bone_2";
				break;
				
			case Core.ItemIconType.Material_Bone3 :
                    name = "Item_Material_Bone_3";
				break;
				
			case Core.ItemIconType.Material_Herb1 :
                    name = "Item_Material_Herb_1";
				break;
				
			case Core.ItemIconType.Material_Herb2 :
                    name = "Item_Material_Herb_2";
				break;
				
			case Core.ItemIconType.Material_Herb3 :
                    name = "Item_Material_Herb_3";
				break;
				
			case Core.ItemIconType.Material_Ore1 :
                    name = "Item_Material_Ore_1";
				break;
				
			case Core.ItemIconType.Material_Ore2 :
                    name = "Item_Material_Ore_2";
				break;
				
			case Core.ItemIconType.Material_Ore3 :
                    name = "Item_Material_Ore_3";
				break;
				
			case Core.ItemIconType.Material_Ore4 :
                    name = "Item_Material_Ore_4";
				break;
				
			case Core.ItemIconType.Material_Ore5 :
                    name = "Item_Material_Ore_5";
				break;
				
			// Diamond, gold, mithril, silver and wood each have only a tier 1 icon.
			case Core.ItemIconType.Material_Diamond1 :
                    name = "Item_Material_Diamond_1";
				break;
				
			case Core.ItemIconType.Material_Gold1 :
                    name = "Item_Material_Gold_1";
				break;
				
			case Core.ItemIconType.Material_Mithril1 :
                    name = "Item_Material_Mithril_1";
				break;
				
			case Core.ItemIconType.Material_Silver1 :
                    name = "Item_Material_Silver_1";
				break;
				
			case Core.ItemIconType.Material_Wood1 :
                    name = "Item_Material_Wood_1";
				break;
				
			// Blueprint icons use the Item_Design_ prefix; Ring maps to Accessory, Wand to Staff,
			// Spear to Lance and Glove to Gloves.
			case Core.ItemIconType.BluePrint_Bible :
                    name = "Item_Design_Bible";
				break;
				
			case Core.ItemIconType.BluePrint_Bow :
                    name = "Item_Design_Bow";
				break;
				
			case Core.ItemIconType.BluePrint_Gun :
                    name = "Item_Design_Gun";
				break;
				
			case Core.ItemIconType.BluePrint_HeavyArmor :
                    name = "Item_Design_HeavyArmor";
				break;
				
			case Core.ItemIconType.BluePrint_LightArmor :
                    name = "Item_Design_LightArmor";
				break;
				
			case Core.ItemIconType.BluePrint_Jacket :
                    name = "Item_Design_Jacket";
				break;
				
			case Core.ItemIconType.BluePrint_Mace :
                    name = "Item_Design_Mace";
				break;
				
			case Core.ItemIconType.BluePrint_Marble :
                    name = "Item_Design_Marble";
				break;
				
			case Core.ItemIconType.BluePrint_Necklace :
                    name = "Item_Design_Necklace";
				break;
				
			case Core.ItemIconType.BluePrint_Ring :
                    name = "Item_Design_Accessory";
				break;
				
			case Core.ItemIconType.BluePrint_Robe :
                    name = "Item_Design_Robe";
				break;
				
			case Core.ItemIconType.BluePrint_Sword :
                    name = "Item_Design_Sword";
				break;
				
			case Core.ItemIconType.BluePrint_Wand :
                    name = "Item_Design_Staff";
				break;
				
			case Core.ItemIconType.BluePrint_Claw :
                    name = "Item_Design_Claw";
				break;
				
			case Core.ItemIconType.BluePrint_Spear :
                    name = "Item_Design_Lance";
				break;
				
			case Core.ItemIconType.BluePrint_Glove :
                    name = "Item_Design_Gloves";
				break;
				
			// Group maps to Base, the icon Set uses for every blueprint group type.
			case Core.ItemIconType.BluePrint_Group :
                    name = "Item_Design_Base";
				break;
				
			case Core.ItemIconType.BluePrint_Stick :
                    name = "Item_Design_Stick";
				break;
				
			case Core.ItemIconType.BluePrint_Shield :
                    name = "Item_Design_Shield";
					break;
					
			// Every box icon type assigns string.Empty, the same name an unlisted icon type ends
			// with.
			case Core.ItemIconType.BoxItem :
                    name = string.Empty;
				break;
				
			case Core.ItemIconType.BoxMonster :
                    name = string.Empty;
				break;

			case Core.ItemIconType.BoxEnergy :
                    name = string.Empty;
				break;

			case Core.ItemIconType.BoxGold :
                    name = string.Empty;
				break;

			case Core.ItemIconType.BoxCrystal :
                    name = string.Empty;
				break;

			case Core.ItemIconType.BoxHonorPoint :
                    name = string.Empty;
				break;
				
		}
		
		// The name is assigned even when it is empty, so the sprite's previous name is always
		// overwritten.
		icon.spriteName = name;
	}
}
