/// <summary>
/// The results of the battle session's calls (BattleSceneParam.shiftMembers); other numbers are
/// failures.
/// </summary>
public static class SessionResult
{
	public const int Succeeded = 0;
}
