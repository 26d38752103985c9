namespace Core
{
	/// <summary>
	/// State bits as the brain and the state manager see them. They are the MonsterStateType bits,
	/// plus Faint and Taunt, which use the two bits (64, 128) that MonsterStateType leaves unset.
	/// </summary>
	public static class BuffDebuffMask
	{
		public const int Blind = MonsterStateType.Blind;
		public const int Stun = MonsterStateType.Stun;
		public const int Fear = MonsterStateType.Fear;
		public const int Silence = MonsterStateType.Silence;
		public const int Frozen = MonsterStateType.Frozen;
		public const int Poisoning = MonsterStateType.Poisoning;
		public const int Faint = 64;
		public const int Taunt = 128;
		public const int Anger = MonsterStateType.Anger;
		public const int Tactician = MonsterStateType.Tactician;
		public const int NewType = MonsterStateType.NewType;
	}

	/// <summary>
	/// How Monster.updateBuffDebuff reports timed buffs and debuffs to the protocol.
	/// </summary>
	public static class UpdateBuffDebuff
	{
		public enum K
		{
			OnlyDirty = 0,	// a frame is sent only when a buff or debuff changed since the last one
		}
	}
}
