using UnityEngine;
/// <summary>
/// Called with no arguments once the announcement window is done.
/// </summary>
public delegate void AnnouncementWindowCallback();

/// <summary>
/// A long notice (server announcements, chat notices) with a close button; the callback runs once
/// it is closed.
/// </summary>
public class AnnouncementWindow : MonoBehaviour
{
	public UILabel labelMessage;

	private AnnouncementWindowCallback _callback;

	public static void Show(string msg, AnnouncementWindowCallback callback)
	{
		GameObject go = new GameObject("AnnouncementWindow");
		UIUtil.AttachToCamera(go);
		AnnouncementWindow window = go.AddComponent<AnnouncementWindow>();
		window._callback = callback;
		window.labelMessage = WindowParts.AddLabel(go, "Label_Message", msg);
		WindowParts.AddButton(go, "Button_Close", "Close");
		UISoundPack.Instance.PlaySound(UISoundType.Popup);
	}

	void Close()
	{
		Destroy(gameObject);
		AnnouncementWindowCallback callback = _callback;
		_callback = null;
		if (callback != null)
		{
			callback();
		}
	}
}
