// Stand-in for NGUI's UITweener: the base of the tweens. While enabled it waits out its delay, then
// moves a factor from 0 to 1 (or back) over its duration in Update, shapes it by its method and
// hands it to the tween's OnUpdate. Style Once stops at the end, disables itself and calls its
// finished callbacks; Loop starts over; PingPong turns round at each end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;

	// Called when a Once tween reaches its end: the delegate, and callWhenFinished sent to
	// eventReceiver with the tween as argument.
	public OnFinished onFinished;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float mFactor = 0f;
	float mDirection = 1f;
	bool mStarted = false;
	float mDelayLeft = 0f;

	// Plays forward, or in reverse from the end back to the start.
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	// Goes back to the start of the current direction (waiting the delay again) and shows it.
	public void Reset()
	{
		mStarted = false;
		mFactor = (mDirection < 0f) ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected void Update()
	{
		float delta = Time.deltaTime;

		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}

		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}

		if (duration <= 0f)
		{
			mFactor = (mDirection > 0f) ? 1f : 0f;
			Sample(mFactor, style == Style.Once);
			if (style == Style.Once) Finish();
			return;
		}

		mFactor += mDirection * delta / duration;

		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			while (mFactor > 1f || mFactor < 0f)
			{
				if (mFactor > 1f) mFactor = 2f - mFactor;
				else mFactor = -mFactor;
				mDirection = -mDirection;
			}
		}

		if (style == Style.Once && (mFactor >= 1f || mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			Finish();
			return;
		}

		Sample(mFactor, false);
	}

	void Finish()
	{
		enabled = false;

		if (onFinished != null) onFinished(this);

		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
		{
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Shapes the factor by the method and hands it to the tween.
	void Sample(float factor, bool isFinished)
	{
		OnUpdate(Shape(Mathf.Clamp01(factor)), isFinished);
	}

	float Shape(float f)
	{
		switch (method)
		{
			case Method.EaseIn: return 1f - Mathf.Cos(f * Mathf.PI * 0.5f);
			case Method.EaseOut: return Mathf.Sin(f * Mathf.PI * 0.5f);
			case Method.EaseInOut: return (1f - Mathf.Cos(f * Mathf.PI)) * 0.5f;
			case Method.BounceIn: return 1f - Bounce(1f - f);
			case Method.BounceOut: return Bounce(f);
			default: return f;
		}
	}

	// A ball dropped from 1 that bounces three times before it rests at 1.
	static float Bounce(float f)
	{
		const float k = 7.5625f;
		if (f < 1f / 2.75f) return k * f * f;
		if (f < 2f / 2.75f) { f -= 1.5f / 2.75f; return k * f * f + 0.75f; }
		if (f < 2.5f / 2.75f) { f -= 2.25f / 2.75f; return k * f * f + 0.9375f; }
		f -= 2.625f / 2.75f;
		return k * f * f + 0.984375f;
	}

	// Applies the shaped factor (0 = from, 1 = to) to what the tween drives.
	protected abstract void OnUpdate(float factor, bool isFinished);

	// The helper behind each tween's Begin: the tween on the object (added if missing), set to play
	// once, forward and linear over the duration from the start.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();

		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.duration = duration;
		comp.method = Method.Linear;
		comp.style = Style.Once;
		comp.onFinished = null;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.enabled = true;
		return comp;
	}

	// For Begin with no duration: jumps to the end at once and stops.
	protected void FinishAtOnce()
	{
		Sample(1f, true);
		enabled = false;
	}
}
