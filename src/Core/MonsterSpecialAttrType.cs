/*
 * Bit flags recording how each weapon kind fares against a monster. Each kind takes three adjacent
 * bits in the order weak, strong, immune, so the flags can be OR-ed into one int, and the closing
 * masks gather one grade across ranged, melee or all kinds.
 */
namespace Core
{
	public static class MonsterSpecialAttrType
	{
		public const int None = 0;
		public const int Weapon_Bow_Weak = 1;
		public const int Weapon_Bow_Strong = 2;
		public const int Weapon_Bow_Immune = 4;
		public const int Weapon_Gun_Weak = 8;
		public const int Weapon_Gun_Strong = 16;
		public const int Weapon_Gun_Immune = 32;
		public const int Weapon_Hand_Weak = 64;
		public const int Weapon_Hand_Strong = 128;
		public const int Weapon_Hand_Immune = 256;
		public const int Weapon_Blade_Weak = 512;
		public const int Weapon_Blade_Strong = 1024;
		public const int Weapon_Blade_Immune = 2048;
		public const int Weapon_Blunt_Weak = 4096;
		public const int Weapon_Blunt_Strong = 8192;
		public const int Weapon_Blunt_Immune = 16384;
		public const int Weapon_Spear_Weak = 32768;
		public const int Weapon_Spear_Strong = 65536;
		public const int Weapon_Spear_Immune = 131072;
		/// <summary>
		/// Bow and gun flags of one grade: immune 4 | 32 = 36, strong 2 | 16 = 18, weak 1 | 8 = 9.
		/// </summary>
		public const int RangeImmuneAttr = 36;
		public const int RangeStrongAttr = 18;
		public const int RangeWeakAttr = 9;
		/// <summary>
		/// Hand, blade, blunt and spear flags of one grade, e.g. immune 256 + 2048 + 16384 + 131072
		/// = 149760.
		/// </summary>
		public const int MeleeImmuneAttr = 149760;
		public const int MeleeStrongAttr = 74880;
		public const int MeleeWeakAttr = 37440;
		/// <summary>
		/// Range mask plus melee mask of the same grade, e.g. 36 + 149760 = 149796, covering all
		/// six weapon kinds.
		/// </summary>
		public const int PhysicalImmuneAttr = 149796;
		public const int PhysicalStrongAttr = 74898;
		public const int PhysicalWeakAttr = 37449;
	}
}
