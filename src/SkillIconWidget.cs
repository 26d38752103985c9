/*
 * Shows a skill icon. It looks the skill up in the balance table and maps its background type and
 * icon type to sprite names. The object is activated before the lookup, so an unknown skill id
 * leaves it visible with whatever sprites it already had.
 */
using UnityEngine;

public class SkillIconWidget : MonoBehaviour
{
	public UISprite bg;
	public UISprite icon;

	public void Set(int skillType)
	{
		gameObject.SetActive(true);
		Core.SkillInfo info = Core.BalanceManager.getSkillTable().getInfo(skillType);
		if(info == null)
			return;

		// A background type with no case below leaves this name empty, and it is still assigned.
		string bgSpriteName = string.Empty;
		switch((Core.SkillIconBGType)info.header.skillIconBGType)
		{
			case Core.SkillIconBGType.Common: bgSpriteName = "Skill_BG_Common"; break;
			// The Holy type uses the sprite named Light.
			case Core.SkillIconBGType.Holy: bgSpriteName = "Skill_BG_Light"; break;
			case Core.SkillIconBGType.Dark: bgSpriteName = "Skill_BG_Dark"; break;
			case Core.SkillIconBGType.Fire: bgSpriteName = "Skill_BG_Fire"; break;
			case Core.SkillIconBGType.Ice: bgSpriteName = "Skill_BG_Ice"; break;
			case Core.SkillIconBGType.Lightning: bgSpriteName = "Skill_BG_Lightning"; break;
			case Core.SkillIconBGType.Poison: bgSpriteName = "Skill_BG_Poison"; break;
		}
		bg.spriteName = bgSpriteName;

		string iconSpriteName = string.Empty;
		// Weapon icon types follow one pattern: Dmg maps to Attack, DmgAmp to Extend and DmgArea
		// to Zone. For example, Spear_DmgArea becomes Skill_Lance_Zone_01.
		switch((Core.SkillIconType)info.header.skillIconType)
		{
			// Blunt uses the Mace sprites, Blade uses Sword and Spear uses Lance.
			case Core.SkillIconType.Blunt_Dmg: iconSpriteName = "Skill_Mace_Attack_01"; break;
			case Core.SkillIconType.Blunt_DmgAmp: iconSpriteName = "Skill_Mace_Extend_01"; break;
			case Core.SkillIconType.Blunt_DmgArea: iconSpriteName = "Skill_Mace_Zone_01"; break;
			case Core.SkillIconType.Blade_Dmg: iconSpriteName = "Skill_Sword_Attack_01"; break;
			case Core.SkillIconType.Blade_DmgAmp: iconSpriteName = "Skill_Sword_Extend_01"; break;
			case Core.SkillIconType.Blade_DmgArea: iconSpriteName = "Skill_Sword_Zone_01"; break;
			case Core.SkillIconType.Spear_Dmg: iconSpriteName = "Skill_Lance_Attack_01"; break;
			case Core.SkillIconType.Spear_DmgAmp: iconSpriteName = "Skill_Lance_Extend_01"; break;
			case Core.SkillIconType.Spear_DmgArea: iconSpriteName = "Skill_Lance_Zone_01"; break;
			case Core.SkillIconType.Hand_Dmg: iconSpriteName = "Skill_Hand_Attack_01"; break;
			case Core.SkillIconType.Hand_DmgAmp: iconSpriteName = "Skill_Hand_Extend_01"; break;
			case Core.SkillIconType.Hand_DmgArea: iconSpriteName = "Skill_Hand_Zone_01"; break;
			case Core.SkillIconType.Bow_Dmg: iconSpriteName = "Skill_Bow_Attack_01"; break;
			case Core.SkillIconType.Bow_DmgAmp: iconSpriteName = "Skill_Bow_Extend_01"; break;
			case Core.SkillIconType.Bow_DmgArea: iconSpriteName = "Skill_Bow_Zone_01"; break;
			// The Gun types reuse the three Bow sprites.
			case Core.SkillIconType.Gun_Dmg: iconSpriteName = "Skill_Bow_Attack_01"; break;
			case Core.SkillIconType.Gun_DmgAmp: iconSpriteName = "Skill_Bow_Extend_01"; break;
			case Core.SkillIconType.Gun_DmgArea: iconSpriteName = "Skill_Bow_Zone_01"; break;
			// Heal follows the same pattern with Amt in place of Dmg, and Heal_Bless has its own
			// sprite.
			case Core.SkillIconType.Heal_Amt: iconSpriteName = "Skill_Heal_Attack_01"; break;
			case Core.SkillIconType.Heal_AmtAmp: iconSpriteName = "Skill_Heal_Extend_01"; break;
			case Core.SkillIconType.Heal_AmtArea: iconSpriteName = "Skill_Heal_Zone_01"; break;
			case Core.SkillIconType.Heal_Bless: iconSpriteName = "Skill_Heal_Bless_01"; break;
			case Core.SkillIconType.Magic_Dmg: iconSpriteName = "Skill_Magic_Attack_01"; break;
			case Core.SkillIconType.Magic_DmgAmp: iconSpriteName = "Skill_Magic_Extend_01"; break;
			case Core.SkillIconType.Magic_DmgArea: iconSpriteName = "Skill_Magic_Zone_01"; break;
			// The Common types map to Buff, Debuff and Curse sprites, and Anger_Common maps to the
			// Aggro sprite.
			case Core.SkillIconType.Buff_Common: iconSpriteName = "Skill_Common_Buff_01"; break;
			case Core.SkillIconType.Debuff_Common: iconSpriteName = "Skill_Common_Debuff_01"; break;
			case Core.SkillIconType.Curse_Common: iconSpriteName = "Skill_Common_Curse_01"; break;
			case Core.SkillIconType.Anger_Common: iconSpriteName = "Skill_Common_Aggro_01"; break;
			case Core.SkillIconType.Leader: iconSpriteName = "Skill_Leader_01"; break;
			case Core.SkillIconType.Passive_Common: iconSpriteName = "Skill_Common_Passive_01"; break;
			// The passive stat types map to the UP sprites: BattleUp to AttackUP, PhyDefUp to
			// AttDefenceUP, MagResUp to MagDefenceUP and StaminaUp to StaminaUP.
			case Core.SkillIconType.Passive_BattleUp: iconSpriteName = "Skill_Common_AttackUP_01"; break;
			case Core.SkillIconType.Passive_PhyDefUp: iconSpriteName = "Skill_Common_AttDefenceUP_01"; break;
			case Core.SkillIconType.Passive_MagResUp: iconSpriteName = "Skill_Common_MagDefenceUP_01"; break;
			case Core.SkillIconType.Passive_StaminaUp: iconSpriteName = "Skill_Common_StaminaUP_01"; break;
		}
		// As with the background, an icon type with no case leaves the name empty before it is
		// assigned.
		icon.spriteName = iconSpriteName;
	}
}
