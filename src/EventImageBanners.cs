/*
 * Fills a fixed set of banner slots with event images. Load records the schedule, passes it to the
 * base class, names each slot by its index and hides slots past the event count. OnImageLoaded
 * later shows each slot once its texture arrives.
 */
using System;
using Core;
using UnityEngine;




public class EventImageBanners : EventImageBase
{
	
	// Events {
	public static ServiceEventScheduleSchema[] cachedEvents = null;
	public void Load(ServiceEventScheduleSchema[] infos)
	{
		cachedEvents = infos;
		
		Init(infos);
		
		for (int i = 0; i < placeholders.Length; i++)
		{
			EventImageBanners.BannerConfig config = placeholders[i];
			config.root.name = i.ToString();
		}
		
		for (int i = eventInfos.Length; i < placeholders.Length; i++)
		{
			EventImageBanners.BannerConfig config = placeholders[i];
			config.root.SetActive(false);
		}
	}
	// } Events

	protected override string CacheListFileName
	{
		get { return "bannerimagelist"; }
	}

	public void SaveCachedBannerImages()
	{
		SaveCachedImages();
	}

	[Serializable]
	public class BannerConfig
	{
		public GameObject root;
		public UITexture texEventImage;
	}
	public BannerConfig[] placeholders;
	public UIGrid grid;

	protected override void OnImageLoaded(int idx, Texture texture)
	{
		// Indexes past the last slot are dropped, so extra events get no banner.
		if (idx >= placeholders.Length)
		{
			return;
		}

		EventImageBanners.BannerConfig config = placeholders[idx];
		config.texEventImage.mainTexture = texture;
		config.root.SetActive(true);

		grid.repositionNow = true;
	}
}
