using UnityEngine;
using System;

/// <summary>
/// The interface sounds, one clip per UISoundType, set on the pack's object (no clips are bundled
/// here, so they play nothing).
/// </summary>
public class UISoundPack : MonoBehaviour
{
	[Serializable]
	public class Sound
	{
		public UISoundType type;
		public AudioClip clip;
	}

	public Sound[] sounds = new Sound[0];

	private static UISoundPack _instance;
	public static UISoundPack Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			_instance = FindObjectOfType(typeof(UISoundPack)) as UISoundPack;
			if (_instance != null)
			{
				return _instance;
			}
			GameObject go = new GameObject("UISoundPack");
			_instance = go.AddComponent<UISoundPack>();
			return _instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Plays the sound once, or with repeat count times, interval seconds apart.
	/// </summary>
	public void PlaySound(UISoundType type, bool repeat = false, int count = 0, float interval = 0f)
	{
		AudioClip clip = Find(type);
		if (clip != null)
		{
			SoundPlayer.Instance.PlaySfx(clip, repeat, count, interval);
		}
	}

	/// <summary>
	/// Seconds the sound lasts; 0 when there is none.
	/// </summary>
	public float GetLength(UISoundType type)
	{
		AudioClip clip = Find(type);
		return clip != null ? clip.length : 0f;
	}

	private AudioClip Find(UISoundType type)
	{
		foreach (Sound sound in sounds)
		{
			if (sound != null && sound.type == type)
			{
				return sound.clip;
			}
		}
		return null;
	}
}
