/// <summary>
/// Keeps the rendering quality level; the engine's quality settings are not part of the stand-in.
/// </summary>
public class DefaultQualityHandler : IQualityHandler
{
	private static int _level = 5;

	public void SetQualityLevel(int level)
	{
		_level = level < 0 ? 0 : level;
	}

	public int GetQualityLevel()
	{
		return _level;
	}
}
