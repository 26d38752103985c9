namespace Core
{
	/// <summary>
	/// Damage type bits of a skill's damage op; the same bits as DamageType. The low six bits are
	/// physical damage and the six above them magic damage; the subtypes are what an attacker's
	/// attribute adds to its damage.
	/// </summary>
	public enum MonsterDamageType
	{
		PhysicalDamage = DamageType.Physical,
		MagicDamage = 4032,
		MagicFire = DamageType.Fire,
		MagicIce = DamageType.Ice,
		MagicThunder = DamageType.Lightning,
		PhysicalSlash = DamageType.Poison,
		PhysicalPierce = DamageType.Holy,
		PhysicalImpact = DamageType.Dark
	}
}
