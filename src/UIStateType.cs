/// <summary>
/// UI states: -1 enabled, -2 disabled, 0 and up custom.
/// </summary>
public enum UIStateType
{
	Enabled = -1,
	Disabled = -2,
	Custom = 0
}
