namespace Core
{
	/// <summary>
	/// Races come in families of 100 ids, and a family's group id is the one just below its first
	/// id: races 101800 to 101899 form group 101799 (WildMobType.Group_WildSlime).
	/// </summary>
	public static class MonsterRaceTypeUtil
	{
		public static int getGroupType(int raceType)
		{
			return raceType - raceType % 100 - 1;
		}

		public static bool isGroupType(int raceType)
		{
			return raceType >= 0 && raceType % 100 == 99;
		}

		public static bool checkIsInGroup(int raceType, int groupType)
		{
			return isGroupType(groupType) && getGroupType(raceType) == groupType;
		}

		/// <summary>
		/// Whether a monster of raceType meets a race requirement or limit: ConditionNone lets every
		/// race pass, a group id lets its family pass, and any other id asks for that race.
		/// </summary>
		public static bool isCompatible(this int raceType, int limitRaceType)
		{
			if (limitRaceType == (int)MonsterRaceType.ConditionNone) {
				return true;
			}

			if (raceType == limitRaceType) {
				return true;
			}

			return checkIsInGroup(raceType, limitRaceType);
		}
	}
}
