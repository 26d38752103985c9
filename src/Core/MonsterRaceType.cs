namespace Core
{
	/// <summary>
	/// Race ids are the keys of the monster parameter's race table, so the code names only the
	/// value that stands for no race limit.
	/// </summary>
	public enum MonsterRaceType
	{
		ConditionNone = -1
	}
}
