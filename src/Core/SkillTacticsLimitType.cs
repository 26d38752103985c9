/*
 * Values are written as SkillTacticsLimitType.Enum.Aggressive; None sits at 1, between the two
 * extremes.
 */
namespace Core
{
	public static class SkillTacticsLimitType
	{
		public enum Enum
		{
			Aggressive,
			None,
			Defensive
		}
	}
}
