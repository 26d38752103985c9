using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Moves between scenes and remembers the way back. A scene that UnifiedSceneManager holds is
/// switched to inside it; any other goes through Application.LoadLevel, with the level named after
/// the SceneType (Resources/Scenes.json says what each level holds).
/// </summary>
public class SceneLoader : MonoBehaviour
{
	/// <summary>
	/// Runs once the scene asked for has been loaded.
	/// </summary>
	public delegate void ScenePreloadCallback();

	private static SceneLoader _instance;
	public static SceneLoader Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			_instance = FindObjectOfType(typeof(SceneLoader)) as SceneLoader;
			if (_instance != null)
			{
				return _instance;
			}
			GameObject go = new GameObject("SceneLoader");
			_instance = go.AddComponent<SceneLoader>();
			return _instance;
		}
	}

	private SceneType _currentSceneType = SceneType.Unknown;
	// The scenes that led to the current one, oldest first.
	private readonly List<SceneType> _prevScenes = new List<SceneType>();
	private bool _loading = false;
	private ScenePreloadCallback _preloadCallback;

	public SceneType CurrentSceneType
	{
		get { return _currentSceneType; }
	}

	public SceneType PrevSceneType
	{
		get { return _prevScenes.Count > 0 ? _prevScenes[_prevScenes.Count - 1] : SceneType.Unknown; }
	}

	/// <summary>
	/// True from a load request until the new scene is in place.
	/// </summary>
	public bool Loading
	{
		get { return _loading; }
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Goes to the scene and remembers the current one for BackToPrev. Login and Intro start the
	/// history afresh; a scene already in the history is returned to, and the scenes after it are
	/// forgotten. Prev goes back instead.
	/// </summary>
	public void Load(SceneType type, ScenePreloadCallback callback = null)
	{
		if (type == SceneType.Prev)
		{
			BackToPrev();
			return;
		}

		int index = _prevScenes.IndexOf(type);
		if (type == SceneType.Login || type == SceneType.Intro)
		{
			_prevScenes.Clear();
		}
		else if (index >= 0)
		{
			_prevScenes.RemoveRange(index, _prevScenes.Count - index);
		}
		else if (_currentSceneType != type && _currentSceneType != SceneType.Unknown
			&& _currentSceneType != SceneType.Login && _currentSceneType != SceneType.Intro)
		{
			_prevScenes.Add(_currentSceneType);
		}

		ChangeScene(type, callback);
	}

	/// <summary>
	/// Goes back to the scene before the current one; with none, to defaultType, or to the camp
	/// when that is Unknown.
	/// </summary>
	public void BackToPrev(SceneType defaultType = SceneType.Unknown)
	{
		SceneType type;
		if (_prevScenes.Count > 0)
		{
			type = _prevScenes[_prevScenes.Count - 1];
			_prevScenes.RemoveAt(_prevScenes.Count - 1);
		}
		else
		{
			type = (defaultType != SceneType.Unknown) ? defaultType : SceneType.Camp;
		}
		ChangeScene(type, null);
	}

	/// <summary>
	/// Whether the scene is on the way back from the current one.
	/// </summary>
	public bool CheckPrevScenes(SceneType type)
	{
		return _prevScenes.Contains(type);
	}

	/// <summary>
	/// The scene has become the current one: UnifiedSceneManager reports the end of a switch here,
	/// and so does a finished level load.
	/// </summary>
	public void RequestChangeScene(SceneType type)
	{
		_currentSceneType = type;
		_loading = false;

		ScenePreloadCallback callback = _preloadCallback;
		_preloadCallback = null;
		if (callback != null)
		{
			callback();
		}
	}

	private void ChangeScene(SceneType type, ScenePreloadCallback callback)
	{
		_loading = true;
		_preloadCallback = callback;

		UnifiedSceneManager manager = UnifiedSceneManager.Instance;
		if (manager != null && manager.MoveTo(type))
		{
			return;
		}

		Application.LoadLevel(LevelName(type));
		StartCoroutine(WaitForLevel(type));
	}

	private IEnumerator WaitForLevel(SceneType type)
	{
		while (Application.isLoadingLevel)
		{
			yield return null;
		}
		RequestChangeScene(type);
	}

	/// <summary>
	/// TestGroupBegin and BattleTest share a value; the test group's first level is BattleTest.
	/// </summary>
	private static string LevelName(SceneType type)
	{
		if (type == SceneType.BattleTest)
		{
			return "BattleTest";
		}
		return type.ToString();
	}
}
