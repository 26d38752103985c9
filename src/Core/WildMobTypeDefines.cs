/*
 * Starting id values for each wild mob category, ascending from normal mobs at 100000 to evolution
 * mobs at 950000.
 */
namespace Core
{
	public static class WildMobTypeDefines
	{
		public const int Start_NormalWildMob = 100000;
		public const int Start_RaidWildMob = 600000;
		public const int Start_WorldBoss = 700000;
		public const int Start_StrengthenMob = 900000;
		public const int Start_EvolutionMob = 950000;
	}
}
