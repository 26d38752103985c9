using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Draws the first-targeting lines of the prepare phase: one line from each combatant to the one
/// it will attack first, drawn out over its duration and kept until Clear.
/// </summary>
public class BattleInfoRenderer : MonoBehaviour
{
	private static BattleInfoRenderer _instance;
	public static BattleInfoRenderer Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (BattleInfoRenderer)FindObjectOfType(typeof(BattleInfoRenderer));
				if (_instance == null)
				{
					_instance = new GameObject("BattleInfoRenderer").AddComponent<BattleInfoRenderer>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Line widths by style; higher styles mark a higher attack priority.
	/// </summary>
	public float[] styleWidths = { 0.05f, 0.08f, 0.1f, 0.12f, 0.16f, 0.2f };
	public Color lineColor = new Color(1f, 0.3f, 0.2f, 1f);

	private readonly List<GameObject> _lines = new List<GameObject>();

	public void Clear()
	{
		StopAllCoroutines();
		foreach (GameObject line in _lines)
		{
			if (line != null)
				Destroy(line);
		}
		_lines.Clear();
	}

	public void CreateTargetingLine(Combatant from, Combatant to, int style, float duration)
	{
		GameObject obj = new GameObject(string.Format("TargetingLine[{0}>{1}]", from.name, to.name));
		obj.transform.parent = transform;
		LineRenderer line = obj.AddComponent<LineRenderer>();
		float width = styleWidths.Length > 0 ? styleWidths[Mathf.Clamp(style, 0, styleWidths.Length - 1)] : 0.1f;
		line.SetWidth(width, width);
		line.SetColors(lineColor, lineColor);
		line.SetVertexCount(2);
		_lines.Add(obj);
		StartCoroutine(Draw(line, from, to, duration));
	}

	/// <summary>
	/// The line grows from its source to its target over duration, then follows both ends.
	/// </summary>
	IEnumerator Draw(LineRenderer line, Combatant from, Combatant to, float duration)
	{
		float elapsed = 0f;
		while (line != null && from != null && to != null)
		{
			elapsed += Time.deltaTime;
			float ratio = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
			Vector3 a = from.cachedTransform.position;
			Vector3 b = to.cachedTransform.position;
			line.SetPosition(0, a);
			line.SetPosition(1, Vector3.Lerp(a, b, ratio));
			yield return null;
		}
	}
}
