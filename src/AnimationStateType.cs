/// <summary>
/// Animation states a battle unit can play, from Idle through Disappear.
/// </summary>
public enum AnimationStateType
{
	Idle,
	Attack,
	Move,
	Skill,
	Die,
	Win,
    Cast,
    Appear,
    Taunt,
    Fail,
    Disappear,
}
