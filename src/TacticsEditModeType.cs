/// <summary>
/// Which tactics set is being edited, or read-only viewing.
/// </summary>
public enum TacticsEditModeType
{
	Main,
	Colosseum,
	ShiftMember,
	Survival,
	Raid,
	Readonly
}
