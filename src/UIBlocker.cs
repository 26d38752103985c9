/// <summary>
/// Counts the callers that want touches ignored (during scene switches and short effects); touches
/// count again once every Block has its Unblock.
/// </summary>
public static class UIBlocker
{
	private static int _count = 0;

	public static bool IsBlocking
	{
		get { return _count > 0; }
	}

	public static void Block()
	{
		_count++;
	}

	public static void Unblock()
	{
		if (_count > 0)
		{
			_count--;
		}
	}
}
