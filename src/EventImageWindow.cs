using UnityEngine;

/// <summary>
/// The event images shown as a popup, one page each: Next goes on and closes after the last page,
/// Close closes, DontShowToday closes and keeps them away for the rest of the day. Closing
/// remembers the images seen and then runs the callback.
/// </summary>
public class EventImageWindow : EventImageBase
{
	public UITexture texEventImage;
	public UILabel labelPage;

	private Texture[] _textures = new Texture[0];
	private int _current;
	private System.Action _onClose;

	protected override string CacheListFileName
	{
		get { return "eventimagelist"; }
	}

	public static EventImageWindow Show(ServiceEventScheduleSchema[] infos, EventImageWindowCallback callback)
	{
		EventImageWindow window = Open<EventImageWindow>("Ui/_Prefab/Event/EventImageWindow", infos);
		window.SetOnClose(() => { if (callback != null) callback(); });
		return window;
	}

	protected void SetOnClose(System.Action onClose)
	{
		_onClose = onClose;
	}

	protected static T Open<T>(string path, ServiceEventScheduleSchema[] infos) where T : EventImageWindow
	{
		GameObject go = ResourceManager.LoadByPath(path);
		UIUtil.AttachToCamera(go);
		T window = go.GetComponent<T>();
		window._textures = new Texture[infos.Length];
		window.Init(infos);
		window.ShowPage(0);
		return window;
	}

	protected override void OnImageLoaded(int idx, Texture texture)
	{
		_textures[idx] = texture;
		if (idx == _current)
		{
			ShowPage(idx);
		}
	}

	private void ShowPage(int idx)
	{
		_current = idx;
		if (idx < _textures.Length)
		{
			texEventImage.mainTexture = _textures[idx];
			labelPage.text = string.Format("{0}/{1}", idx + 1, _textures.Length);
		}
	}

	void Next()
	{
		if (_current + 1 < _textures.Length)
		{
			ShowPage(_current + 1);
		}
		else
		{
			CloseIndirect(false);
		}
	}

	void Close()
	{
		CloseIndirect(false);
	}

	void DontShowToday()
	{
		CloseIndirect(true);
	}

	public void CloseIndirect(bool dontShowToday)
	{
		if (dontShowToday)
		{
			LocalSaveData.DontShowEventImagesToday = true;
		}
		SaveCachedImages();
		Destroy(gameObject);
		System.Action onClose = _onClose;
		_onClose = null;
		if (onClose != null)
		{
			onClose();
		}
	}
}
