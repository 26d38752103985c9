/*
 * Five attack priority steps between the two absolute extremes; MaxCount equals their count.
 */
namespace Core
{
	public enum MonsterTacticsAtkPriorityStepType
	{
		AbsoluteNearEnemy,
		NearEnemy,
		Normal,
		MajorEnemy,
		AbsoluteMajorEnemy,
		MaxCount
	}
}
