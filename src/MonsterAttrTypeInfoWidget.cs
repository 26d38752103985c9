/*
 * Fills two icons for a monster race, one for its primary attack style and one for its magic
 * attribute, and fills an optional name label.
 */
using UnityEngine;
using Core;

public class MonsterAttrTypeInfoWidget : MonoBehaviour
{
    public UISprite PrimaryAttack;
    public UISprite MagicAttr;
    public UILabel MonsterName;

    public void Set(int raceType, int roleType)
    {
        // Offering mobs get fixed icons without any balance-table lookup.
        if (WildMobUtil.IsOfferingMob(raceType))
        {
            PrimaryAttack.gameObject.SetActive(true);
            MagicAttr.gameObject.SetActive(true);

            PrimaryAttack.spriteName = "Icon_Material_Offering";
            MagicAttr.spriteName = "Icon_Material_All";
        }
        else
        { 
            PrimaryAttack.gameObject.SetActive(true);
            MagicAttr.gameObject.SetActive(true);
           
            MonsterRaceInfo info = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
            // For an unknown race the icons are switched on but keep their previous sprites, and
            // the name label is not updated.
            if (info == null)
            {
                return;
            }

            // Races flagged as offering show the offering icon for attack style but still read
            // their magic attribute from the table.
            if (info.isOffering)
            {
                PrimaryAttack.spriteName = "Icon_Material_Offering";
            }
            else
            {
                // Each battle type maps to one attack-style sprite; a type not listed here leaves
                // the previous sprite.
                switch((MonsterBattleType)info.battleType)
                {
                case MonsterBattleType.Tanker_Physical:
                    PrimaryAttack.spriteName = "Icon_Material_Shield";
                    break;
                        
                case MonsterBattleType.Tanker_Magic:
                    PrimaryAttack.spriteName = "Icon_Material_Discus";
                    break;

                case MonsterBattleType.Dealer_Physical_Melee:
                    PrimaryAttack.spriteName = "Icon_Material_Sword";
                    break;

                case MonsterBattleType.Dealer_Physical_Range:
                    PrimaryAttack.spriteName = "Icon_Material_Arrow";
                    break;

                case MonsterBattleType.Dealer_Magic:
                    PrimaryAttack.spriteName = "Icon_Material_Staff";
                    break;

                case MonsterBattleType.Supporter_Physical_Melee:
                    PrimaryAttack.spriteName = "Icon_Material_Support_Close";
                    break;

                case MonsterBattleType.Supporter_Physical_Range:
                    PrimaryAttack.spriteName = "Icon_Material_Support_Long";
                    break;

                case MonsterBattleType.Supporter_Magic:
                    PrimaryAttack.spriteName = "Icon_Material_Heal";
                    break;
                }
            }

            MagicAttr.spriteName = MonsterDescTool.GetMagicAttrIconName(info.magicAttrType);
        }

        // The name label is optional, and it is filled only when the race was found or is an
        // offering mob.
        if (MonsterName != null)
        {
            MonsterName.text = MonsterDescTool.getName(raceType);
        }
    }
}
