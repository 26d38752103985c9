// Stand-in for NGUI's UIInput: holds the text typed into it and shows it on its label (the
// defaultText while it is empty). Typed characters arrive as the OnInput message (what NGUI's
// camera sends to the selected input): each passes the validator, backspace deletes, and Enter
// submits, sending functionName to eventReceiver (its own object when none is set) with the text.
// There is no on-screen keyboard here.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum KeyboardType
	{
		Default = 0,
		NumberPad = 4,
	}

	// Returns the character to add for nextChar typed after text, or 0 to refuse it.
	public delegate char Validator(string text, char nextChar);

	public UILabel label;
	public KeyboardType type = KeyboardType.Default;
	public Validator validator;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	string mText = "";
	string mDefaultText = "";

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			UpdateLabel();
		}
	}

	// What the label shows while nothing is typed.
	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	// The on-screen keyboard open for this input: none here.
	public TouchScreenKeyboard Keyboard
	{
		get { return null; }
	}

	void OnInput(string input)
	{
		if (!enabled || input == null) return;

		foreach (char c in input)
		{
			if (c == '\b')
			{
				if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1);
			}
			else if (c == '\n' || c == '\r')
			{
				UpdateLabel();
				Submit();
				continue;
			}
			else if (c >= ' ')
			{
				char accepted = (validator != null) ? validator(mText, c) : c;
				if (accepted != 0) mText += accepted;
			}
		}
		UpdateLabel();
	}

	void Submit()
	{
		if (string.IsNullOrEmpty(functionName)) return;

		GameObject receiver = (eventReceiver != null) ? eventReceiver : gameObject;
		receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}

	void UpdateLabel()
	{
		if (label != null) label.text = (mText.Length > 0) ? mText : mDefaultText;
	}
}
