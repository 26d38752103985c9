/// <summary>
/// Settings that are not saved: whether the frame rate is shown outside debug builds.
/// </summary>
public static class Option
{
	public static bool ShowFps = false;
}
