namespace Core
{
	/// <summary>
	/// The brains for the roles. Each keeps the skill it chose for a while, until the skill is
	/// launched or dropped (so the target it found is kept and only re-checked now and then), and
	/// picks a skill by its role's priorities. Within one call SkillManager tries the monster's
	/// skills from the rarest use chance up, so a role that finds nothing of its own falls back to
	/// any skill, which ends in the default attack.
	/// </summary>
	public static class RoleBrain
	{
		private static int allMarks()
		{
			return Global.SkillMarkTypeMask.Heal | Global.SkillMarkTypeMask.Buff | Global.SkillMarkTypeMask.Debuff
				| Global.SkillMarkTypeMask.Bless | Global.SkillMarkTypeMask.Curse | Global.SkillMarkTypeMask.Attack
				| Global.SkillMarkTypeMask.ForcedMove | Global.SkillMarkTypeMask.ForcedMoveToHome
				| Global.SkillMarkTypeMask.ForecedMoveAttack;
		}

		/// <summary>
		/// Healers heal first, bards (BuffSpt) buff, bless and heal first, warriors and defenders
		/// (AggroAtk, AggroSpt) draw and hinder enemies first, assassins (DebuffAtk) weaken them
		/// first; every other class simply attacks.
		/// </summary>
		public static Brain create(int roleType)
		{
			int hinder = Global.SkillMarkTypeMask.Debuff | Global.SkillMarkTypeMask.Curse;
			switch ((MonsterRoleType)roleType)
			{
			case MonsterRoleType.Healer:
				return new Priority(Global.SkillMarkTypeMask.Heal);
			case MonsterRoleType.BuffSpt:
				return new Priority(Global.SkillMarkTypeMask.Buff | Global.SkillMarkTypeMask.Bless | Global.SkillMarkTypeMask.Heal);
			case MonsterRoleType.AggroAtk:
			case MonsterRoleType.AggroSpt:
				return new Priority(Global.SkillMarkTypeMask.ForcedMove | Global.SkillMarkTypeMask.ForcedMoveToHome
					| Global.SkillMarkTypeMask.ForecedMoveAttack | hinder);
			case MonsterRoleType.DebuffAtk:
				return new Priority(hinder);
			}
			return new Priority(0);
		}

		private class Priority : Brain
		{
			private readonly int _firstMarks;
			private int _heldTick;

			public Priority(int firstMarks)
			{
				_firstMarks = firstMarks;
			}

			protected override void doThink()
			{
				// A chosen skill is kept for up to 1.5 s (the brain's target re-check time) while the
				// monster walks into range; after that the choice is made again.
				if (_body.getSelectedSkill() != null && _heldTick < Global.timeToTick(1500))
				{
					_heldTick++;
					return;
				}
				_heldTick = 0;
				if (_firstMarks != 0 && selectSkill(_firstMarks))
				{
					return;
				}
				selectSkill(allMarks());
			}
		}
	}
}
