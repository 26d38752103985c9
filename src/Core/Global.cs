namespace Core
{
	/// <summary>
	/// Rules shared by the whole game: percentage arithmetic, bit-flag tests, the battle tick and
	/// the masks over a skill header's skillMarkType.
	/// </summary>
	public static class Global
	{
		/// <summary>
		/// The battle advances 30 ticks a second, the client's step of about 0.033 seconds.
		/// </summary>
		private const int TicksPerSecond = 30;

		/// <summary>
		/// Groups of MonsterSkillMarkType bits that the battle brain reads as one kind of skill.
		/// </summary>
		public static class SkillMarkTypeMask
		{
			/// <summary>
			/// Hits in close combat; the monster walks up to its target before launching.
			/// </summary>
			public const int ShortDist = MonsterSkillMarkType.Melee | MonsterSkillMarkType.MultiMelee | MonsterSkillMarkType.BashMelee | MonsterSkillMarkType.SwingMelee;
			/// <summary>
			/// Spells and missiles, launched from between minDist and maxDist.
			/// </summary>
			public const int LongDist = MonsterSkillMarkType.Magic | MonsterSkillMarkType.Bullet | MonsterSkillMarkType.Rock | MonsterSkillMarkType.Coin;
			public const int Attack = ShortDist | LongDist;
			public const int Heal = MonsterSkillMarkType.Heal;
			public const int Buff = MonsterSkillMarkType.Buff;
			public const int Debuff = MonsterSkillMarkType.Debuff;
			public const int Bless = MonsterSkillMarkType.Effect_Bless;
			public const int Curse = MonsterSkillMarkType.Effect_Curse;
			/// <summary>
			/// Centred on the caster: the caster is the target.
			/// </summary>
			public const int SelfCenter = MonsterSkillMarkType.CanTargetSelf;
			/// <summary>
			/// Reaches the whole field, so the caster never moves for it.
			/// </summary>
			public const int CoverMove = MonsterSkillMarkType.CanTargetAll | MonsterSkillMarkType.CanTargetEnemyAll;
			/// <summary>
			/// The three taunts: pull any enemy but rear units, pull healers and rear attackers, and
			/// draw magic users and snipers.
			/// </summary>
			public const int ForcedMove = MonsterSkillMarkType.Taunt;
			public const int ForcedMoveToHome = MonsterSkillMarkType.HealerToEnemy;
			public const int ForecedMoveAttack = MonsterSkillMarkType.FloweryTaunt;
		}

		/// <summary>
		/// value scaled by ratio percent, rounded half away from zero: MultRatio(130, 10) is 13 and
		/// MultRatio(300, 100) is 300.
		/// </summary>
		public static int MultRatio(int value, int ratio)
		{
			return divRound((long)value * ratio, 100);
		}

		/// <summary>
		/// value as a percentage of total, rounded the same way: CalcRatio(10, 100) is 10. A total
		/// of 0 gives 0.
		/// </summary>
		public static int CalcRatio(int value, int total)
		{
			if (total == 0) {
				return 0;
			}

			return divRound((long)value * 100, total);
		}

		private static int divRound(long dividend, long divisor)
		{
			if (divisor < 0) {
				dividend = -dividend;
				divisor = -divisor;
			}

			long quotient = dividend / divisor;
			long remainder = dividend % divisor;
			if (remainder * 2 >= divisor) {
				quotient++;
			} else if (remainder * 2 <= -divisor) {
				quotient--;
			}

			return (int)quotient;
		}

		/// <summary>
		/// True when value has every bit of type.
		/// </summary>
		public static bool checkType(int value, int type)
		{
			return (value & type) == type;
		}

		/// <summary>
		/// True when value has any bit of type.
		/// </summary>
		public static bool checkTypeOr(int value, int type)
		{
			return (value & type) != 0;
		}

		/// <summary>
		/// True when value has any bit of flag, so an OR'd mask asks for any one of its flags.
		/// </summary>
		public static bool isFlagSet(int value, int flag)
		{
			return (value & flag) != 0;
		}

		/// <summary>
		/// Milliseconds to whole ticks, rounded down: 1500 gives 45.
		/// </summary>
		public static int timeToTick(int time)
		{
			return (int)((long)time * TicksPerSecond / 1000);
		}

		/// <summary>
		/// Ticks to milliseconds: 45 gives 1500.
		/// </summary>
		public static int tickToTime(int tick)
		{
			return (int)((long)tick * 1000 / TicksPerSecond);
		}
	}
}
