/// <summary>
/// Drops every scene param, for a fresh start (login, entering the game).
/// </summary>
public class SceneParamManager
{
	private static SceneParamManager _instance;
	public static SceneParamManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SceneParamManager();
			}
			return _instance;
		}
	}

	public void Clear()
	{
		foreach (SceneParam param in SceneParam.All.ToArray())
		{
			if (param != null)
			{
				param.Destroy();
			}
		}
		SceneParam.All.Clear();
	}
}
