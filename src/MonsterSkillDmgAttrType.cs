/// <summary>
/// A skill's damage type (SkillInfo.damageOp[].damageType) as the battle effects read it: the magic
/// elements are Core.DamageType's bits. MAX stands for a skill without damage.
/// </summary>
public enum MonsterSkillDmgAttrType
{
	NONE = Core.DamageType.None,
	MAGICAL_STRIKE = Core.DamageType.Fire,
	COLD_BEAM = Core.DamageType.Ice,
	THUNDER_BLIZZARD = Core.DamageType.Lightning,
	POISON_WAVE = Core.DamageType.Poison,
	HOLY_BLAST = Core.DamageType.Holy,
	DARKNESS_LANCE = Core.DamageType.Dark,
	MAX = 4096,
}
