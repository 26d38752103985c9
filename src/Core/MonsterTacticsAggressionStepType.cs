/*
 * Five aggression steps from lowest to highest; MaxCount equals their count.
 */
namespace Core
{
	public enum MonsterTacticsAggressionStepType
	{
		VeryLow,
		Low,
		Normal,
		High,
		VeryHigh,
		MaxCount
	}
}
