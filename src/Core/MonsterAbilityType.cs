namespace Core
{
	/// <summary>
	/// Indices of a monster's abilities. 0 to 8 are the nine initial abilities (stamina, defense,
	/// agility, perception, the four attacks and intelligence); everything below 14 is a plain
	/// amount that never drops under 0, and 14 on are rates in percent, which may go negative.
	/// 9 to 13 are not named by the code. Max counts the slots.
	/// </summary>
	public enum MonsterAbilityType
	{
		/// <summary>
		/// Stamina, the first base ability; maximum HP comes from it.
		/// </summary>
		BaseAbilityStart = 0,
		Defense = 1,
		Agility = 2,
		Perception = 3,
		/// <summary>
		/// Melee attack, the first battle ability; the attacks and Heal follow it.
		/// </summary>
		BattleAbilityStart = 4,
		Attack = BattleAbilityStart,
		RangeAtk = 5,
		MagicAtk = 6,
		Heal = 7,
		Intelligence = 8,

		MoveSpdRate = 14,
		AllPhysicalDamRate,
		AllPhysicalDefRate,
		AllPhysicalDefIgnoreRate,
		AllPhysicalDamReflectRate,
		AllPhysicalDamAbsorbRate,
		AllMagicDamRate,
		AllMagicResRate,
		AllMagicResIgnoreRate,
		AllMagicDamReflectRate,
		AllMagicDamAbsorbRate,
		HealAmtRate,
		Max
	}
}
