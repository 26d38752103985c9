using UnityEngine;
using System;

/// <summary>
/// A "please wait" window with a message. While one shown with ShowExclusive is up, touches are
/// blocked (UIBlocker).
/// </summary>
public class ProgressWindow : MonoBehaviour
{
	public UILabel labelMessage;
	public UILabel labelProgress;

	private bool _blocking = false;
	private string _progressPrefix;
	private Func<int> _cur;
	private Func<int> _max;
	private bool _followValues;

	public static GameObject ShowExclusive(string msg)
	{
		GameObject go = new GameObject("ProgressWindow");
		UIUtil.AttachToCamera(go);
		ProgressWindow window = go.AddComponent<ProgressWindow>();
		window.labelMessage = WindowParts.AddLabel(go, "Label_Message", msg);
		window._blocking = true;
		UIBlocker.Block();
		return go;
	}

	/// <summary>
	/// Closes a window that ShowExclusive returned; null is ignored.
	/// </summary>
	public static void HideExclusive(GameObject go)
	{
		if (go == null)
		{
			return;
		}
		ProgressWindow window = go.GetComponent<ProgressWindow>();
		if (window != null)
		{
			window.Unblock();
		}
		Destroy(go);
	}

	public static void SetMessage(GameObject go, string msg)
	{
		ProgressWindow window = Get(go);
		if (window.labelMessage == null)
		{
			window.labelMessage = WindowParts.AddLabel(go, "Label_Message", msg);
		}
		window.labelMessage.text = msg;
	}

	/// <summary>
	/// Shows "prefix cur/max" under the message, read from the two values; followValues keeps it
	/// up to date every frame, otherwise it is set once.
	/// </summary>
	public static void BuildCurPropMaxProp(GameObject go, string prefix, Func<int> cur, Func<int> max, bool followValues)
	{
		ProgressWindow window = Get(go);
		window._progressPrefix = prefix;
		window._cur = cur;
		window._max = max;
		window._followValues = followValues;
		if (window.labelProgress == null)
		{
			window.labelProgress = WindowParts.AddLabel(go, "Label_Progress", string.Empty);
		}
		window.RefreshProgress();
	}

	private static ProgressWindow Get(GameObject go)
	{
		ProgressWindow window = go.GetComponent<ProgressWindow>();
		return window != null ? window : go.AddComponent<ProgressWindow>();
	}

	void Update()
	{
		if (_followValues)
		{
			RefreshProgress();
		}
	}

	private void RefreshProgress()
	{
		if (labelProgress != null && _cur != null && _max != null)
		{
			labelProgress.text = string.Format("{0} {1}/{2}", _progressPrefix, _cur(), _max());
		}
	}

	private void Unblock()
	{
		if (_blocking)
		{
			_blocking = false;
			UIBlocker.Unblock();
		}
	}

	void OnDestroy()
	{
		Unblock();
	}
}
