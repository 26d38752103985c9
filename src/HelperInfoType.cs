/// <summary>
/// Helper info columns; Max equals the five real columns.
/// </summary>
public enum HelperInfoType
{
	Level = 0,
	BattlePower,
	Tactics,
	Guild,
    LastLogin,
	Max
}
