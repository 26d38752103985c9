using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Portrait sprites by race, read from Text/PortraitInfoDB: [{"RaceType": n, "SpriteName": s}...].
/// </summary>
public class PortraitInfoDB : MonoBehaviour
{
	private static PortraitInfoDB _instance;
	public static PortraitInfoDB Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}

			_instance = GameObject.FindObjectOfType(typeof(PortraitInfoDB)) as PortraitInfoDB;
			if (_instance != null)
			{
				return _instance;
			}

			_instance = (new GameObject("PortraitInfoDB")).AddComponent(typeof(PortraitInfoDB)) as PortraitInfoDB;
			_instance.Load();
			return _instance;
		}
	}

	private readonly Dictionary<int, PortraitInfo> _infos = new Dictionary<int, PortraitInfo>();

	void Awake()
	{
		// The object is kept across scene loads, so the loaded table lives for the whole run.
		GameObject.DontDestroyOnLoad(gameObject);
	}

	void Load()
	{
		_infos.Clear();

		TextAsset txt = Resources.Load("Text/PortraitInfoDB", typeof(TextAsset)) as TextAsset;
		// A missing or empty file leaves the table empty, so Find returns null for every race.
		if (txt == null || string.IsNullOrEmpty(txt.text))
		{
			return;
		}

		try
		{
			JsonData list = JsonMapper.ToObject(txt.text);
			for (int i = 0; i < list.Count; i++)
			{
				PortraitInfo info = new PortraitInfo
				{
					raceType = (int)list[i]["RaceType"],
					spriteName = (string)list[i]["SpriteName"],
				};
				// If a RaceType repeats, the last entry wins.
				_infos[info.raceType] = info;
			}
		}
		catch (System.Exception e)
		{
			// A bad entry stops the reading, and the entries read before it are kept.
			Debug.Log(e.Message);
		}
	}

	/// <summary>
	/// Null for a race the data does not list.
	/// </summary>
	public PortraitInfo Find(int raceType)
	{
		PortraitInfo info;
		return _infos.TryGetValue(raceType, out info) ? info : null;
	}
}
