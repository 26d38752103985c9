// Stand-in for NGUI's TweenAlpha: tweens the alpha of the widget on its object (or, on an object
// with no widget, an alpha of its own) from `from` to `to`.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float mAlpha = 1f;

	// The alpha it drives: the widget's when the object has one.
	public float alpha
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			return (w != null) ? w.alpha : mAlpha;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.alpha = value;
			else mAlpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}

	// Fades the object's alpha to `alpha` over the duration. A negative `from` starts from the
	// current alpha; a delay of zero or more replaces the tween's delay. No duration sets it at once.
	public static TweenAlpha Begin(GameObject go, float duration, float alpha, float from = -1f, float delay = -1f)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = (from >= 0f) ? from : comp.alpha;
		comp.to = alpha;
		if (delay >= 0f) comp.delay = delay;

		if (duration <= 0f) comp.FinishAtOnce();
		return comp;
	}
}
