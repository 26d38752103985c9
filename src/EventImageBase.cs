using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the images of service events from their eventImageUrl and hands each one to
/// OnImageLoaded by the event's index. The urls already seen are kept on the device under
/// CacheListFileName: an image not among them is new, and SaveCachedImages adds the ones loaded.
/// </summary>
public abstract class EventImageBase : MonoBehaviour
{
	protected ServiceEventScheduleSchema[] eventInfos = new ServiceEventScheduleSchema[0];

	private readonly List<string> _cachedUrls = new List<string>();
	private readonly List<string> _loadedUrls = new List<string>();

	protected abstract string CacheListFileName { get; }

	protected abstract void OnImageLoaded(int idx, Texture texture);

	/// <summary>
	/// How many of the events have an image not seen before.
	/// </summary>
	public int NewImageCount { get; private set; }

	protected void Init(ServiceEventScheduleSchema[] infos)
	{
		eventInfos = infos ?? new ServiceEventScheduleSchema[0];
		_cachedUrls.Clear();
		_cachedUrls.AddRange(LocalSaveData.GetString(CacheListFileName).Split('\n'));

		NewImageCount = 0;
		StopAllCoroutines();
		for (int i = 0; i < eventInfos.Length; i++)
		{
			string url = eventInfos[i].data.eventImageUrl;
			if (!_cachedUrls.Contains(url))
			{
				NewImageCount++;
			}
			StartCoroutine(LoadImage(i, url));
		}
	}

	private IEnumerator LoadImage(int idx, string url)
	{
		WWW www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(string.Format("Event image failed: {0} {1}", url, www.error));
			yield break;
		}
		Texture2D texture = new Texture2D(0, 0);
		texture.name = url;
		if (!_loadedUrls.Contains(url))
		{
			_loadedUrls.Add(url);
		}
		OnImageLoaded(idx, texture);
	}

	/// <summary>
	/// Remembers the images loaded so far as seen.
	/// </summary>
	protected void SaveCachedImages()
	{
		foreach (string url in _loadedUrls)
		{
			if (!_cachedUrls.Contains(url))
			{
				_cachedUrls.Add(url);
			}
		}
		LocalSaveData.SetString(CacheListFileName, string.Join("\n", _cachedUrls.ToArray()));
	}
}
