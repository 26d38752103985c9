namespace Core
{
	/// <summary>
	/// Bits of a skill header's skillMarkType outside battle; the battle bits are in
	/// MonsterSkillMarkType.
	/// </summary>
	public enum SkillMarkType
	{
		/// <summary>
		/// Always on: its buffs are added to the monster's abilities, and it is never cast.
		/// </summary>
		Passive = 1,
		/// <summary>
		/// Keeps its level when the monster's default skills are levelled by grade.
		/// </summary>
		AutoUpgradeBlock = 131072,
		/// <summary>
		/// Works better for its owner race; the skill list shows these first.
		/// </summary>
		OwnerBonus = 524288
	}
}
