// Stand-in for NGUI's NGUITools: adding children under a parent (as NGUI does: local transform
// reset, the parent's layer), finding a component up the parents, and the colour symbols that
// labels understand in text: [RRGGBB] starts a colour, [-] goes back to the previous one.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUITools
{
	// Instantiates the prefab under the parent.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		Attach(parent, go);
		return go;
	}

	// Puts an object that already exists under the parent, the same way AddChild puts a new one.
	public static GameObject AddChildInstance(GameObject parent, GameObject child)
	{
		Attach(parent, child);
		return child;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (go == null || parent == null) return;

		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	// The first T on the object or on one of its parents, nearest first; null if none has one.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;

		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	// The length of the colour symbol that starts at index (0 if none starts there). When colors
	// is given, a colour symbol pushes its colour (alpha taken from the current top) and [-] pops.
	public static int ParseSymbol(string text, int index, List<Color> colors, bool premultiply)
	{
		int length = text.Length;

		if (index + 2 < length && text[index] == '[' && text[index + 1] == '-' && text[index + 2] == ']')
		{
			if (colors != null && colors.Count > 1) colors.RemoveAt(colors.Count - 1);
			return 3;
		}

		if (index + 7 < length && text[index] == '[' && text[index + 7] == ']')
		{
			int rgb = 0;
			for (int i = 1; i <= 6; ++i)
			{
				int digit = HexDigit(text[index + i]);
				if (digit < 0) return 0;
				rgb = (rgb << 4) | digit;
			}

			if (colors != null)
			{
				float a = (colors.Count > 0) ? colors[colors.Count - 1].a : 1f;
				Color c = new Color(((rgb >> 16) & 0xff) / 255f, ((rgb >> 8) & 0xff) / 255f, (rgb & 0xff) / 255f, a);
				if (premultiply && a != 1f) c = new Color(c.r * a, c.g * a, c.b * a, a);
				colors.Add(c);
			}
			return 8;
		}

		return 0;
	}

	// The text without its colour symbols.
	public static string StripSymbols(string text)
	{
		if (text == null) return null;

		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; )
		{
			int symbolLength = (text[i] == '[') ? ParseSymbol(text, i, null, false) : 0;
			if (symbolLength > 0)
			{
				i += symbolLength;
			}
			else
			{
				sb.Append(text[i]);
				++i;
			}
		}
		return sb.ToString();
	}

	static int HexDigit(char c)
	{
		if (c >= '0' && c <= '9') return c - '0';
		if (c >= 'a' && c <= 'f') return c - 'a' + 10;
		if (c >= 'A' && c <= 'F') return c - 'A' + 10;
		return -1;
	}
}
