namespace Core
{
	/// <summary>
	/// Which stages MonsterInfo.applyAndCalcAll runs: everything, a level-1 monster with nothing
	/// applied, strengthening only, and so on (see its switch).
	/// </summary>
	public enum MonsterInfoApplyAndCalcType
	{
		All,
		Pure,
		Naked,
		RaceNaked,
		RaceEquip,
		RaceSkill,
		Max
	}
}
