/*
 * Shows one pooled notice popup at a time with a message, plays a sound chosen by notice type, and
 * returns the popup to the pool when it closes. The static Show and ShowLarge calls go through one
 * shared instance, which holds the open window and its close callback. The popup's button sends
 * "Close" to this component's object, which pools the window and then runs the callback.
 */
using UnityEngine;

public class NoticeWindow : MonoBehaviour
{
	public enum NoticeType
	{
		Error = 0,
		Info,
		Gold,
		Crystal,
	}
	
	private static NoticeWindow mInstance;
	
	/// <summary>
	/// Searches the scene for a NoticeWindow only while the cached reference is null, and creates a
	/// new GameObject carrying one if none is found.
	/// </summary>
	public static NoticeWindow instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(NoticeWindow)) as NoticeWindow;
				if (mInstance == null)
				{
					GameObject gameObject = new GameObject("NoticeWindow");
					mInstance = gameObject.AddComponent<NoticeWindow>();
				}
			}
			return mInstance;
		}
	}
	
	public static void Show(string msg, NoticeWindow.NoticeType type = NoticeWindow.NoticeType.Error)
	{
		instance.Show_Internal(msg, null, type);
	}
	
	public static void Show(string msg, NoticeWindowCloseCallback callback, NoticeWindow.NoticeType type = NoticeWindow.NoticeType.Error)
	{
		instance.Show_Internal(msg, callback, type);
	}
	
	public static void ShowLarge(string msg, NoticeWindow.NoticeType type = NoticeWindow.NoticeType.Error)
	{
		instance.Show_Internal(msg, null, type, true);
	}
	
	public static void ShowLarge(string msg, NoticeWindowCloseCallback callback, NoticeWindow.NoticeType type = NoticeWindow.NoticeType.Error)
	{
		instance.Show_Internal(msg, callback, type, true);
	}
		
	private GameObject activeWnd;
	private NoticeWindowCloseCallback callback;
	
	public bool IsActive
	{
		get
		{
			return activeWnd != null;
		}
	}
	
	private void Show_Internal(string msg, NoticeWindowCloseCallback callback, NoticeWindow.NoticeType type, bool isLargeSize = false)
	{
		// While a notice is open, later calls return here, so their message and callback are
		// dropped.
		if (activeWnd != null)
		{
			return;
		}
		
		this.callback = callback;
		
		if (isLargeSize)
		{
			activeWnd = GlobalPrefabPool.Instance.Get("Notice_SimpleNoticeLarge_Prefab");
		}
		else
		{
			activeWnd = GlobalPrefabPool.Instance.Get("Notice_SimpleNotice_Prefab");
		}
	
		UIUtil.AttachToCamera(activeWnd);
		
		PopUpHelper helper = activeWnd.GetComponent<PopUpHelper>();
		
		if (helper != null)
		{
			helper.Reposition();
		}
		
		// Every child label named "Notice_Label" gets the message, and other labels are left
		// unchanged.
		UILabel[] aryLabels = activeWnd.GetComponentsInChildren<UILabel>();
		foreach (UILabel lbl in aryLabels)
		{
			if (lbl.gameObject.name == "Notice_Label")
			{
				lbl.text = msg;
				
			}	
		}
				
		UIButtonScale btn = activeWnd.GetComponentInChildren<UIButtonScale>();
		
		// A pooled window may already carry this component from an earlier show, so it is reused
		// rather than added a second time.
		UIButtonMessage msgComp = btn.gameObject.GetComponent<UIButtonMessage>();
		if (msgComp == null)
		{
			msgComp = btn.gameObject.AddComponent<UIButtonMessage>();
		}
		// Points the button at this instance's object, so a click calls Close below.
		msgComp.target = gameObject;
		msgComp.functionName = "Close";
		
		switch(type)
		{
		case NoticeType.Info:
			UISoundPack.Instance.PlaySound(UISoundType.Popup);
			break;
		case NoticeType.Error:
			UISoundPack.Instance.PlaySound(UISoundType.Error);
			break;	
		case NoticeType.Gold:
			UISoundPack.Instance.PlaySound(UISoundType.CommonGold);
			break;	
		case NoticeType.Crystal:
			UISoundPack.Instance.PlaySound(UISoundType.CommonCrystal);
			break;
		}
	}
	
	public void Close()
	{
		if (activeWnd != null)
		{
			GlobalPrefabPool.Instance.Pool(activeWnd);
			activeWnd = null;
		}
		
		// The callback runs even when no window was open, and it stays set afterwards, so a second
		// Close call invokes it again.
		if (callback != null)
		{
			callback();
		}
	}
}
