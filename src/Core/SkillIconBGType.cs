/*
 * Skill icon background kinds, numbered from 0 in declared order, Common first.
 */
namespace Core
{
	public enum SkillIconBGType
	{
		Common,
		Holy,
		Dark,
		Fire,
		Ice,
		Lightning,
		Poison
	}
}
