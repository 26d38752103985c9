/// <summary>
/// The states a skill puts on a monster as the battle reports them (Event.stateType); the values
/// are Core.MonsterStateType's bits.
/// </summary>
public enum MonsterSkillStateType
{
	NONE = Core.MonsterStateType.None,
	BLIND = Core.MonsterStateType.Blind,
	STUN = Core.MonsterStateType.Stun,
	FEAR = Core.MonsterStateType.Fear,
	SILENCE = Core.MonsterStateType.Silence,
	FROZEN = Core.MonsterStateType.Frozen,
	POISONING = Core.MonsterStateType.Poisoning,
	ANGER = Core.MonsterStateType.Anger,
	TACTICIAN = Core.MonsterStateType.Tactician,
	NEWTYPE = Core.MonsterStateType.NewType,
}
