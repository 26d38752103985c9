using Core;

/// <summary>
/// Decides which monsters a monster table offers.
/// </summary>
public abstract class MonsterTableFilter
{
	public abstract bool Check(MonsterInfo info);
}
