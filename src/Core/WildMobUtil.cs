namespace Core
{
	/// <summary>
	/// Tells the kinds of non-player race apart by their id ranges in WildMobType.
	/// </summary>
	public static class WildMobUtil
	{
		/// <summary>
		/// Every race from the first wild mob on: field mobs, raid and world bosses and the
		/// offering mobs.
		/// </summary>
		public static bool IsWildMob(int raceType)
		{
			return raceType >= WildMobTypeDefines.Start_NormalWildMob;
		}

		public static bool IsWorldBoss(int raceType)
		{
			return raceType >= WildMobTypeDefines.Start_WorldBoss && raceType < (int)WildMobType.Max_WorldBossMob;
		}

		/// <summary>
		/// Mobs that exist to be fed to other monsters: the strengthen and evolution mobs and
		/// anything numbered between them.
		/// </summary>
		public static bool IsOfferingMob(int raceType)
		{
			return raceType >= WildMobTypeDefines.Start_StrengthenMob && raceType < (int)WildMobType.Max_EvolutionMob;
		}

		public static bool IsStrengthenMob(int raceType)
		{
			return raceType >= WildMobTypeDefines.Start_StrengthenMob && raceType < (int)WildMobType.Max_StrengthenMob;
		}

		public static bool IsEvolutionMob(int raceType)
		{
			return raceType >= WildMobTypeDefines.Start_EvolutionMob && raceType < (int)WildMobType.Max_EvolutionMob;
		}
	}
}
