namespace Core
{
	/// <summary>
	/// When a skill fires, kept in the header's triggerType. Normal skills are cast in turn;
	/// 1 to 3 add a condition to that; OnDamaged to OnMiss are reactions, fired by an event. For
	/// OnDamaged, triggerSubInfo is a mask of the damage types that set it off; for the HP
	/// triggers it is the HP ratio.
	/// </summary>
	public enum MonsterSkillTriggerType
	{
		Normal = 0,
		OnHpIsOver = 1,
		OnHpIsUnder = 2,
		OnNewType = 3,
		OnDamaged = 21,
		OnMiss = 22
	}
}
