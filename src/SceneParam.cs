using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Data handed from one scene to the next: a component on its own object that survives level
/// loads until it is destroyed. At most one of each class is looked up.
/// </summary>
public class SceneParam : MonoBehaviour
{
	// Every param alive, in the order made.
	internal static readonly List<SceneParam> All = new List<SceneParam>();

	/// <summary>
	/// The param of that class (or a subclass), or null when there is none.
	/// </summary>
	public static T Find<T>() where T : SceneParam
	{
		for (int i = All.Count - 1; i >= 0; i--)
		{
			T param = All[i] as T;
			if (param != null)
			{
				return param;
			}
		}
		return null;
	}

	/// <summary>
	/// The param of that class, made when there is none.
	/// </summary>
	public static T Instance<T>() where T : SceneParam
	{
		T param = Find<T>();
		return param != null ? param : Create<T>();
	}

	/// <summary>
	/// A fresh param of that class; the one held before is destroyed.
	/// </summary>
	public static T NewInstance<T>() where T : SceneParam
	{
		T param = Find<T>();
		if (param != null)
		{
			param.Destroy();
		}
		return Create<T>();
	}

	private static T Create<T>() where T : SceneParam
	{
		GameObject go = new GameObject(typeof(T).Name);
		return go.AddComponent<T>();
	}

	protected virtual void Awake()
	{
		All.Add(this);
		DontDestroyOnLoad(gameObject);
	}

	protected virtual void OnDestroy()
	{
		All.Remove(this);
	}

	/// <summary>
	/// Forgets the param at once and destroys its object.
	/// </summary>
	public virtual void Destroy()
	{
		All.Remove(this);
		Destroy(gameObject);
	}
}
