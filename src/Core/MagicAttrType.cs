namespace Core
{
	/// <summary>
	/// Bits of a race's magicAttrType as a skill's damage reads them. Each bit tags the damage
	/// with one MonsterDamageType subtype: 2 Fire, 16 Ice, 128 Thunder, 1024 Slash, 8192 Pierce,
	/// 65536 Impact (the same bit-to-damage pairs as the skill table and description use).
	/// ConditionNone (-1, every bit) is the limit that lets every attribute pass.
	/// </summary>
	public enum MagicAttrType
	{
		ConditionNone = -1,
		Fire = 2,
		Ice = 16,
		Thunder = 128,
		Slash = 1024,
		Pierce = 8192,
		Impact = 65536
	}
}
