using UnityEngine;

/// <summary>
/// Builds the parts of the windows made in code (no prefabs here): a named label and a button that
/// sends its message to the window.
/// </summary>
public static class WindowParts
{
	public static UILabel AddLabel(GameObject window, string name, string text)
	{
		GameObject go = new GameObject(name);
		NGUITools.AddChildInstance(window, go);
		UILabel label = go.AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	public static void AddButton(GameObject window, string name, string functionName)
	{
		GameObject go = new GameObject(name);
		NGUITools.AddChildInstance(window, go);
		UIUtil.BindButtonMessage(go, window, functionName);
	}
}
