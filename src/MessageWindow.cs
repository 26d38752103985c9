/// <summary>
/// Called with the button the user chose when the message window closes.
/// </summary>
public delegate void MessageWindowCallback(MessageWindowResultType result);

public enum MessageWindowTitleType
{
	Notice,
	Alert,
}

public enum MessageWindowResultType
{
	Yes,
	No,
	Cancel,

	// Other names the callers use for the same answers: the first (left, positive) button and
	// the window's cancel.
	OK = Yes,
	Ok = Yes,
	Okay = Yes,
	YES = Yes,
	Confirm = Yes,
	CLICKED_POSITIVE = Yes,
	First = Yes,
	Left = Yes,
	Normal = Yes,
	CANCEL = Cancel,
}

/// <summary>
/// A question with Yes and No buttons over the current screen. Answering closes the window and
/// then passes the answer to the callback; OnCancel closes it as the device's back key would.
/// </summary>
public class MessageWindow : UnityEngine.MonoBehaviour
{
	public UILabel labelMessage;

	private MessageWindowCallback _callback;
	private bool _cancelable;

	/// <summary>
	/// cancelable lets the window be closed without an answer (OnCancel, the back key).
	/// </summary>
	public static void Show(string msg, MessageWindowCallback callback, bool cancelable = true)
	{
		UnityEngine.GameObject go = new UnityEngine.GameObject("MessageWindow");
		UIUtil.AttachToCamera(go);
		MessageWindow window = go.AddComponent<MessageWindow>();
		window._callback = callback;
		window._cancelable = cancelable;
		window.labelMessage = WindowParts.AddLabel(go, "Label_Message", msg);
		WindowParts.AddButton(go, "Button_Yes", "OnYes");
		WindowParts.AddButton(go, "Button_No", "OnNo");
		UISoundPack.Instance.PlaySound(UISoundType.Popup);
	}

	void OnYes()
	{
		Close(MessageWindowResultType.Yes);
	}

	void OnNo()
	{
		Close(MessageWindowResultType.No);
	}

	void OnCancel()
	{
		if (_cancelable)
		{
			Close(MessageWindowResultType.Cancel);
		}
	}

	private void Close(MessageWindowResultType result)
	{
		// The window goes before the callback runs, so the callback may open another one.
		Destroy(gameObject);
		MessageWindowCallback callback = _callback;
		_callback = null;
		if (callback != null)
		{
			callback(result);
		}
	}
}
