/*
 * Team indices Red 0 and Blue 1; MaxCount equals the number of teams, 2.
 */
namespace Core
{
	public static class MonsterTeamFlagType
	{
		public const int Red = 0;
		public const int Blue = 1;
		public const int MaxCount = 2;
	}
}
