namespace Core
{
	/// <summary>
	/// A monster's class. The first ten follow the class bands of MonsterSkillType (warrior
	/// 1..199, defender 201..399, and so on to stickman). The battle brain also names classes by
	/// what they do in a fight; those names share the class values. None (-1) is no class, and
	/// ConditionNone (9999) is a requirement or limit that lets every class pass.
	/// </summary>
	public enum MonsterRoleType
	{
		None = -1,
		Warrior = 0,
		Defender = 1,
		Assassin = 2,
		Archer = 3,
		Sniper = 4,
		Healer = 5,
		Wizard = 6,
		Fighter = 7,
		SwordMan = 8,
		StickMan = 9,
		Bard = 10,
		Thief = 11,

		/// <summary>
		/// Front-line damage dealer.
		/// </summary>
		AggroAtk = Warrior,
		/// <summary>
		/// Front-line protector.
		/// </summary>
		AggroSpt = Defender,
		/// <summary>
		/// Weakening attacker.
		/// </summary>
		DebuffAtk = Assassin,
		/// <summary>
		/// Strengthening supporter.
		/// </summary>
		BuffSpt = Bard,
		/// <summary>
		/// Physical attacker from the back line.
		/// </summary>
		Attacker_Rear = Archer,
		/// <summary>
		/// Spell caster.
		/// </summary>
		Magic = Wizard,

		ConditionNone = 9999
	}
}
