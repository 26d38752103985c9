namespace Core
{
	/// <summary>
	/// The states that stop a monster from acting, as the battle reports them: the
	/// MonsterStateType bits.
	/// </summary>
	public enum PassiveSkillType
	{
		BlindAction = MonsterStateType.Blind,
		ParalyzeAction = MonsterStateType.Stun,
		FearAction = MonsterStateType.Fear,
		SilenceAction = MonsterStateType.Silence
	}
}
