using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Monster models by race, kept across scenes: Get hands out an idle model of the race or makes one
/// from the race's prefab (ModelInfoDB path, else Model/Monster/raceType), with a PooledModel and a
/// Shadow; Pool takes it back.
/// </summary>
public class ModelPool : MonoBehaviour
{
	private const string DefaultModelPath = "Model/Monster/";

	private static ModelPool _instance;
	public static ModelPool Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (ModelPool)FindObjectOfType(typeof(ModelPool));
				if (_instance == null)
				{
					_instance = new GameObject("ModelPool").AddComponent<ModelPool>();
				}
			}
			return _instance;
		}
	}

	private readonly Dictionary<int, Stack<GameObject>> _idle = new Dictionary<int, Stack<GameObject>>();

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public GameObject Get(int raceType, int roleType)
	{
		Stack<GameObject> idle;
		if (_idle.TryGetValue(raceType, out idle))
		{
			while (idle.Count > 0)
			{
				GameObject pooled = idle.Pop();
				if (pooled != null)
				{
					pooled.transform.parent = null;
					pooled.SetActive(true);
					return pooled;
				}
			}
		}

		ModelInfo info = ModelInfoDB.Instance.Find(raceType);
		string path = (info != null && !string.IsNullOrEmpty(info.Path)) ? info.Path : DefaultModelPath + raceType;
		GameObject prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
		GameObject obj = prefab != null ? (Object.Instantiate(prefab) as GameObject) : null;
		if (obj == null)
		{
			obj = new GameObject();
		}
		obj.name = path;

		PooledModel pm = obj.GetComponent<PooledModel>() ?? obj.AddComponent<PooledModel>();
		pm.RaceType = raceType;
		pm.RoleType = roleType;
		if (obj.GetComponent<Shadow>() == null)
		{
			Shadow shadow = obj.AddComponent<Shadow>();
			if (info != null && info.ShadowScale != Vector3.zero)
				shadow.RecalculateSize(info.ShadowScale.x);
		}
		return obj;
	}

	/// <summary>
	/// Takes a model back; one that did not come from the pool is destroyed.
	/// </summary>
	public void Pool(GameObject obj)
	{
		if (obj == null)
			return;
		PooledModel pm = obj.GetComponent<PooledModel>();
		if (pm == null)
		{
			Destroy(obj);
			return;
		}

		obj.SetActive(false);
		obj.transform.parent = transform;
		Stack<GameObject> idle;
		if (!_idle.TryGetValue(pm.RaceType, out idle))
		{
			idle = new Stack<GameObject>();
			_idle.Add(pm.RaceType, idle);
		}
		if (!idle.Contains(obj))
			idle.Push(obj);
	}
}
