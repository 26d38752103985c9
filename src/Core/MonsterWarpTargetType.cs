/*
 * Selects which unit a monster warp refers to: self, target or invoker.
 */
namespace Core
{
	public enum MonsterWarpTargetType
	{
		Self,
		Target,
		Invoker
	}
}
