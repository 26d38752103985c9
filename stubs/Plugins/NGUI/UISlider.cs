// Stand-in for NGUI's UISlider: holds a value from 0 to 1 (snapped to numberOfSteps when there are
// more than one). A change is sent to eventReceiver (its own object when none is set) as
// functionName with the new value, unless invokeEventWhenInput keeps the event for input alone.
// There is no input here (nothing drags the thumb).
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	// 0 or 1: any value; otherwise the value snaps to that many evenly spaced steps.
	public int numberOfSteps = 0;

	// When set, only changes made by input reach the receiver, not values set by code.
	public bool invokeEventWhenInput = false;

	float mRawValue = 1f;

	public float sliderValue
	{
		get { return Snap(mRawValue); }
		set
		{
			float before = sliderValue;
			mRawValue = float.IsNaN(value) ? 0f : Mathf.Clamp01(value);
			float after = sliderValue;

			// Values set by code are not reported when the events are kept for input.
			if (before == after || invokeEventWhenInput) return;

			if (!string.IsNullOrEmpty(functionName))
			{
				GameObject receiver = (eventReceiver != null) ? eventReceiver : gameObject;
				receiver.SendMessage(functionName, after, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	float Snap(float value)
	{
		if (numberOfSteps > 1)
		{
			float steps = numberOfSteps - 1;
			return Mathf.Round(value * steps) / steps;
		}
		return value;
	}
}
