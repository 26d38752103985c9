/*
 * Skill icon kinds laid out in blocks of ten per weapon or effect, where the last digit 1, 2 or 3
 * marks the Dmg, DmgAmp or DmgArea form, e.g. Spear 21 to 23.
 */
namespace Core
{
	public enum SkillIconType
	{
		Blunt_Dmg = 1,
		Blunt_DmgAmp = 2,
		Blunt_DmgArea = 3,
		Blade_Dmg = 11,
		Blade_DmgAmp = 12,
		Blade_DmgArea = 13,
		Spear_Dmg = 21,
		Spear_DmgAmp = 22,
		Spear_DmgArea = 23,
		Hand_Dmg = 31,
		Hand_DmgAmp = 32,
		Hand_DmgArea = 33,
		Bow_Dmg = 41,
		Bow_DmgAmp = 42,
		Bow_DmgArea = 43,
		Gun_Dmg = 51,
		Gun_DmgAmp = 52,
		Gun_DmgArea = 53,
		Heal_Amt = 61,
		Heal_AmtAmp = 62,
		Heal_AmtArea = 63,
		Heal_Bless = 64,
		Magic_Dmg = 71,
		Magic_DmgAmp = 72,
		Magic_DmgArea = 73,
		Buff_Common = 91,
		Debuff_Common = 101,
		Curse_Common = 111,
		Anger_Common = 121,
		/// <summary>
		/// From Anger_Common at 121 the values run on one by one instead of in blocks of ten.
		/// </summary>
		Leader = 122,
		Passive_Common = 123,
		Passive_BattleUp = 124,
		Passive_PhyDefUp = 125,
		Passive_MagResUp = 126,
		Passive_StaminaUp = 127
	}
}
