/*
 * Monster states as bit flags combinable in one int, with masks grouping the abnormal ones.
 */
namespace Core
{
	public static class MonsterStateType
	{
		public const int None = 0;
		public const int Blind = 1;
		public const int Stun = 2;
		public const int Fear = 4;
		public const int Silence = 8;
		public const int Frozen = 16;
		public const int Poisoning = 32;
		public const int Anger = 256;
		public const int Tactician = 65536;
		public const int NewType = 262144;
		/// <summary>
		/// 319 is Blind through Poisoning (63) plus Anger (256); Tactician and NewType fall outside
		/// it and every category.
		/// </summary>
		public const int AllAbnormalState = 319;
		public const int AbnormalStateCat1 = 15;
		public const int AbnormalStateCat2 = 48;
		public const int AbnormalStateCat3 = 256;
	}
}
