namespace Core
{
	/// <summary>
	/// Bits of a skill header's skillMarkType that the battle reads. Bit 1 is the passive mark and
	/// bits 131072 and 524288 are SkillMarkType's; the three taunts sit at 512, 1024 and 2048,
	/// where the client's taunt checks and the Anger state names look for them.
	/// </summary>
	public static class MonsterSkillMarkType
	{
		// how the skill is delivered
		public const int Melee = 2;
		public const int MultiMelee = 4;
		public const int BashMelee = 8;
		public const int SwingMelee = 16;
		public const int Magic = 32;
		public const int Bullet = 64;
		public const int Rock = 128;
		public const int Coin = 256;

		// taunts
		public const int Taunt = 512;
		public const int HealerToEnemy = 1024;
		public const int FloweryTaunt = 2048;

		// what the skill does
		public const int Heal = 4096;
		public const int Cure = 8192;
		public const int Buff = 16384;
		public const int Debuff = 32768;
		public const int Effect_Bless = 65536;
		public const int Effect_Curse = 262144;
		/// <summary>
		/// The effect marks of buff and debuff skills are the Buff and Debuff bits themselves.
		/// </summary>
		public const int Effect_Buff = Buff;
		public const int Effect_DeBuff = Debuff;
		public const int BuffDebuff = Buff | Debuff;

		// who may use it and how it is grouped
		public const int Hero = 1048576;
		public const int UnGroupSkill = 2097152;

		// targeting
		public const int CanTargetSelf = 4194304;
		public const int CanTargetAll = 8388608;
		public const int CanTargetEnemyAll = 16777216;
		public const int NearCell1 = 33554432;
		public const int NearCell3 = 67108864;
		public const int MainTankTarget = 134217728;
		public const int AtttackerTarget = 268435456;
		public const int SupportTarget = 536870912;

		/// <summary>
		/// A monster's plain physical attack: a single melee hit, rock or coin and no other mark
		/// but Hero.
		/// </summary>
		public static bool isDefaultPhysicalAtkSkillMarkType(int markType)
		{
			int marks = markType & ~Hero;
			return marks == Melee || marks == Rock || marks == Coin;
		}

		public static bool canShowMagicCircle(int markType)
		{
			return (markType & Magic) != 0;
		}

		/// <summary>
		/// Every skill but the plain physical attack and passives announces its name when cast.
		/// </summary>
		public static bool canShowCastMessage(int markType)
		{
			if ((markType & (int)SkillMarkType.Passive) != 0) {
				return false;
			}

			return isDefaultPhysicalAtkSkillMarkType(markType) == false;
		}
	}
}
