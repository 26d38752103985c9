using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Helpers for the NGUI screens: putting windows under the UI camera, wiring buttons, colours and
/// simple slide and fade effects.
/// </summary>
public static class UIUtil
{
	/// <summary>
	/// The object of the first active UI camera; a level without one gets a "UI Root" with a camera.
	/// </summary>
	private static GameObject GetUIRoot()
	{
		Camera camera = UICamera.mainCamera;
		if (camera != null)
		{
			return camera.gameObject;
		}
		GameObject root = new GameObject("UI Root");
		root.AddComponent<Camera>();
		root.AddComponent<UICamera>();
		return root;
	}

	/// <summary>
	/// Puts the object under the UI camera.
	/// </summary>
	public static void AttachToCamera(GameObject obj)
	{
		NGUITools.AddChildInstance(GetUIRoot(), obj);
	}

	/// <summary>
	/// Makes the prefab under the UI camera and returns its T.
	/// </summary>
	public static T AttachToCamera<T>(GameObject prefab) where T : Component
	{
		GameObject obj = NGUITools.AddChild(GetUIRoot(), prefab);
		return obj.GetComponent<T>();
	}

	/// <summary>
	/// A click on the object sends functionName to target.
	/// </summary>
	public static void BindButtonMessage(GameObject obj, GameObject target, string functionName)
	{
		UIButtonMessage msg = obj.AddComponent<UIButtonMessage>();
		msg.target = target;
		msg.functionName = functionName;
	}

	/// <summary>
	/// The last page's index, as the callers page from 0 to it and show it plus one: 0 or 12
	/// items at 12 a page give 0, 13 give 1.
	/// </summary>
	public static int CalcTotalPage(int itemCount, int itemsPerPage)
	{
		if (itemsPerPage <= 0 || itemCount <= 0)
		{
			return 0;
		}
		return (itemCount - 1) / itemsPerPage;
	}

	/// <summary>
	/// Six hex digits, alpha dropped: red gives "FF0000".
	/// </summary>
	public static string ColorToHex(Color color)
	{
		Color32 c = color;
		return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
	}

	/// <summary>
	/// The colour of six hex digits ("ffae00") with the given alpha.
	/// </summary>
	public static Color HexToColor(string hex, float alpha = 1.0f)
	{
		byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
		Color color = new Color32(r, g, b, 255);
		color.a = alpha;
		return color;
	}

	/// <summary>
	/// The colour of the value's band against the best value (ColorPack's five bands); the default
	/// colour when there is no best value to compare with or the value is not a number.
	/// </summary>
	public static Color GetGradeColor(object value, int maxValue, Color defaultColor)
	{
		int number;
		if (maxValue <= 0 || value == null || !int.TryParse(value.ToString(), out number))
		{
			return defaultColor;
		}
		return ColorPack.Instance.GetColor(number, maxValue);
	}

	/// <summary>
	/// Slides the object by offset on y over duration and turns it off, back at its place; then
	/// calls onFinished.
	/// </summary>
	public static IEnumerator Hide(GameObject go, float offset, float duration, Action onFinished = null)
	{
		Transform t = go.transform;
		Vector3 from = t.localPosition;
		yield return Slide(t, from, from + new Vector3(0f, offset, 0f), duration);
		go.SetActive(false);
		t.localPosition = from;
		if (onFinished != null)
		{
			onFinished();
		}
	}

	/// <summary>
	/// After delay, turns the object on offset away on y and slides it back to its place over
	/// duration.
	/// </summary>
	public static IEnumerator Show(GameObject go, float offset, float delay, float duration)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		Transform t = go.transform;
		Vector3 to = t.localPosition;
		go.SetActive(true);
		yield return Slide(t, to + new Vector3(0f, offset, 0f), to, duration);
	}

	private static IEnumerator Slide(Transform t, Vector3 from, Vector3 to, float duration)
	{
		float elapsed = 0f;
		while (elapsed < duration)
		{
			t.localPosition = Vector3.Lerp(from, to, elapsed / duration);
			yield return null;
			elapsed += Time.deltaTime;
		}
		t.localPosition = to;
	}

	/// <summary>
	/// Fades every widget of the object to transparent over duration, then destroys the object or
	/// turns it off.
	/// </summary>
	public static IEnumerator AlphaOut(GameObject go, float duration, bool destroy)
	{
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		float[] start = new float[widgets.Length];
		for (int i = 0; i < widgets.Length; i++)
		{
			start[i] = widgets[i].alpha;
		}
		float elapsed = 0f;
		while (elapsed < duration && go != null)
		{
			for (int i = 0; i < widgets.Length; i++)
			{
				if (widgets[i] != null)
				{
					widgets[i].alpha = Mathf.Lerp(start[i], 0f, elapsed / duration);
				}
			}
			yield return null;
			elapsed += Time.deltaTime;
		}
		if (go == null)
		{
			yield break;
		}
		if (destroy)
		{
			UnityEngine.Object.Destroy(go);
		}
		else
		{
			go.SetActive(false);
		}
	}
}
