// Stand-in for NGUI's TweenColor: tweens the colour of the widget on its object (or, on an object
// with no widget, a colour of its own) from `from` to `to`.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	Color mColor = Color.white;

	// The colour it drives: the widget's when the object has one.
	public Color color
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			return (w != null) ? w.color : mColor;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.color = value;
			else mColor = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}

	// Tweens the object's colour from its current one to `color`; no duration sets it at once.
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;

		if (duration <= 0f) comp.FinishAtOnce();
		return comp;
	}
}
