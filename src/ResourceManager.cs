using UnityEngine;

public static class ResourceManager
{
	/// <summary>
	/// A new instance in the scene of the prefab at that Resources path, named after the prefab;
	/// null when nothing is there.
	/// </summary>
	public static GameObject LoadByPath(string path)
	{
		GameObject prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Debug.Log("Resource not found: " + path);
			return null;
		}
		GameObject go = Object.Instantiate(prefab) as GameObject;
		go.name = prefab.name;
		return go;
	}
}
