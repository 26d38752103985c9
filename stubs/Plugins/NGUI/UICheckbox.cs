// Stand-in for NGUI's UICheckbox: holds its checked state; a click toggles it (unless
// canStateChange says no). Checking a checkbox with a radioButtonRoot unchecks the others under the
// same root. Each change is sent to eventReceiver (its own object when none is set) as
// functionName with the new state.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public delegate bool CanStateChange();

	// The state it takes when it starts (isChecked set before then sets this too).
	public bool startsChecked = false;

	// When set, this checkbox is one of the radio buttons under that root.
	public Transform radioButtonRoot;

	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	// Asked before a click changes the state; a click does nothing while it returns false.
	public CanStateChange canStateChange;

	bool mChecked = false;
	bool mStarted = false;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (!mStarted) startsChecked = value;
			Set(value, true);
		}
	}

	void Start()
	{
		mStarted = true;
		Set(startsChecked, true);
	}

	void OnClick()
	{
		if (!enabled) return;
		if (canStateChange != null && !canStateChange()) return;

		// A checked radio button stays checked; another one of the group is clicked to change.
		if (radioButtonRoot != null && mChecked) return;

		Set(!mChecked, true);
	}

	// Changes the state; with notify the receiver is told of a change.
	public void Set(bool state, bool notify = true)
	{
		if (mChecked == state) return;
		mChecked = state;

		if (state && radioButtonRoot != null)
		{
			UICheckbox[] group = radioButtonRoot.GetComponentsInChildren<UICheckbox>(true);
			foreach (UICheckbox other in group)
			{
				if (other != this && other.radioButtonRoot == radioButtonRoot) other.Set(false, notify);
			}
		}

		if (notify && !string.IsNullOrEmpty(functionName))
		{
			GameObject receiver = (eventReceiver != null) ? eventReceiver : gameObject;
			receiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
		}
	}
}
