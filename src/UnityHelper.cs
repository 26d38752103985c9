using UnityEngine;

public static class UnityHelper
{
	/// <summary>
	/// Destroys every child of the object (at the end of the frame, as Destroy does); the children
	/// are taken off the object at once so that the caller can add new ones.
	/// </summary>
	public static void DestroyAllChilds(GameObject parent)
	{
		Transform t = parent.transform;
		while (t.childCount > 0)
		{
			Transform child = t.GetChild(0);
			child.parent = null;
			Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// The first descendant of the object with that name, searched depth first; a name that starts
	/// with '*' matches any name that ends with the rest. Null when none matches.
	/// </summary>
	public static GameObject FindChild(GameObject parent, string name)
	{
		if (parent == null)
		{
			return null;
		}
		Transform t = parent.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			GameObject child = t.GetChild(i).gameObject;
			if (Matches(child.name, name))
			{
				return child;
			}
			GameObject found = FindChild(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	private static bool Matches(string childName, string name)
	{
		if (name.StartsWith("*"))
		{
			return childName.EndsWith(name.Substring(1));
		}
		return childName == name;
	}
}
