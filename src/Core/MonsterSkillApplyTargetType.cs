namespace Core
{
	/// <summary>
	/// Whom a skill hits, kept in the header's applyTargetType. The circle shapes are 2 and 3 and
	/// the box shapes 4 and 5, as the skill description groups them; 6 (the caster) and 8 (a whole
	/// side) are the two a buff may put on its own caster.
	/// </summary>
	public enum MonsterSkillApplyTargetType
	{
		SingleTarget = 0,
		MultiTargetInDist = 1,
		MultiTargetInCircleOfDest = 2,
		MultiTargetInCircleOfSelf = 3,
		MultiTargetInBoxOfSelf = 4,
		MultiTargetInBoxOfDest = 5,
		ToSelf = 6,
		AngerTarget = 7,
		AllTarget = 8
	}
}
