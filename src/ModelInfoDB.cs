using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The model of each monster race (prefab path, material, shadow scale, offset), read from
/// Text/ModelInfoDB like the other DBs: {"GlobalScaleMultiplier": n, "Models": [ModelInfo...]}.
/// </summary>
public class ModelInfoDB : MonoBehaviour
{
	private static ModelInfoDB _instance;
	public static ModelInfoDB Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}

			_instance = GameObject.FindObjectOfType(typeof(ModelInfoDB)) as ModelInfoDB;
			if (_instance != null)
			{
				return _instance;
			}

			_instance = (new GameObject("ModelInfoDB")).AddComponent(typeof(ModelInfoDB)) as ModelInfoDB;
			_instance.Load();
			return _instance;
		}
	}

	/// <summary>
	/// Scale of every model in the camp and the battle relative to its prefab.
	/// </summary>
	public float GlobalScaleMultiplier = 1f;

	private readonly Dictionary<string, ModelInfo> _infos = new Dictionary<string, ModelInfo>();

	void Awake()
	{
		GameObject.DontDestroyOnLoad(gameObject);
	}

	void Load()
	{
		_infos.Clear();

		TextAsset txt = Resources.Load("Text/ModelInfoDB", typeof(TextAsset)) as TextAsset;
		if (txt == null || string.IsNullOrEmpty(txt.text))
		{
			return;
		}

		try
		{
			JsonData root = JsonMapper.ToObject(txt.text);
			if (root.Keys.Contains("GlobalScaleMultiplier"))
			{
				JsonData scale = root["GlobalScaleMultiplier"];
				GlobalScaleMultiplier = scale.IsDouble ? (float)(double)scale : (int)scale;
			}
			JsonData models = root["Models"];
			for (int i = 0; i < models.Count; i++)
			{
				ModelInfo info = ModelInfo.Create(models[i]);
				_infos[info.Type] = info;
			}
		}
		catch (System.Exception e)
		{
			Debug.Log(e.Message);
		}
	}

	/// <summary>
	/// Null for a race the data does not list.
	/// </summary>
	public ModelInfo Find(int raceType)
	{
		ModelInfo info;
		return _infos.TryGetValue(raceType.ToString(), out info) ? info : null;
	}
}
