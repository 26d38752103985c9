using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// One effect of a battle event on one monster: a hit, a heal, a state, a buff update. The brain,
	/// skills and monsters fill it and hand it to the protocol with onMonsterAddBattleFrame. Kinds
	/// are bits of flag, read through the isXxx properties.
	/// </summary>
	public class Frame
	{
		public const int FlagCritical = 1;
		public const int FlagEvade = 2;
		public const int FlagStrongDmg = 4;		// the target is weak against this damage type
		public const int FlagWeakDmg = 8;		// the target resists this damage type
		public const int FlagReflection = 16;	// damage sent back to the attacker
		public const int FlagAbsorb = 32;		// part of a hit turned into the defender's HP
		public const int FlagBloodsucking = 64;	// part of a hit turned into the attacker's HP
		public const int FlagBuff = 128;
		public const int FlagDebuff = 256;
		public const int FlagCurse = 512;
		public const int FlagBless = 1024;
		public const int FlagHeal = 2048;
		public const int FlagLastHit = 4096;	// this hit killed the defender
		public const int FlagPoisoning = 8192;
		public const int FlagImmune = 16384;
		public const int FlagSelfDamage = 32768;
		public const int FlagFallbackBegin = 65536;
		public const int FlagFallbackEnd = 131072;

		/// <summary>
		/// Ids shared by a skill's launch, execution and frames. They only grow, so ids stay unique
		/// even when several worlds run in one process.
		/// </summary>
		public static class EventIdGenerator
		{
			private static int _lastId = 0;

			public static int generate()
			{
				_lastId++;
				return _lastId;
			}
		}

		public int eventId;
		public int skillType;
		public Monster invoker;		// who caused it
		public Monster target;		// whom it is shown on
		public Monster defender;	// whose HP or abilities changed

		public int flag;
		public int damageType;
		public int damage;
		public int realDamage;		// the damage before defence and resistances
		public bool damageToShield;
		public int shieldIdx;
		public int healAmount;
		public int stateType;

		public bool updateBuffDebuff;
		public List<Tuple2> buffDebuffs;	// (ability, increase) of the defender's timed effects
		public int newTypeIncRate;

		public int hp;				// the defender's HP after the frame
		public int maxHp;

		public static Frame create(int eventId, Monster invoker, Monster target, int skillType)
		{
			Frame frame = new Frame();
			frame.eventId = eventId;
			frame.invoker = invoker;
			frame.target = target;
			frame.defender = target;
			frame.skillType = skillType;
			frame.shieldIdx = -1;
			return frame;
		}

		private bool has(int bit)
		{
			return (flag & bit) != 0;
		}

		public bool isCritical { get { return has(FlagCritical); } }
		public bool isEvade { get { return has(FlagEvade); } }
		public bool isStrongDmg { get { return has(FlagStrongDmg); } }
		public bool isWeakDmg { get { return has(FlagWeakDmg); } }
		public bool isReflection { get { return has(FlagReflection); } }
		public bool isAbsorb { get { return has(FlagAbsorb); } }
		public bool isBloodsucking { get { return has(FlagBloodsucking); } }
		public bool isBuff { get { return has(FlagBuff); } }
		public bool isDebuff { get { return has(FlagDebuff); } }
		public bool isCurse { get { return has(FlagCurse); } }
		public bool isBless { get { return has(FlagBless); } }
		public bool isHeal { get { return has(FlagHeal); } }
		public bool lastHit { get { return has(FlagLastHit); } }
		public bool isPoisoning { get { return has(FlagPoisoning); } }
	}
}
