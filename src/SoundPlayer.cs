using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the music, the ambient loop and the sound effects through its own audio sources (sound
/// is inert in this engine stand-in, so the state below is what there is to see). Music volume
/// changes are faded over time; a clip given by path is loaded from Resources.
/// </summary>
public class SoundPlayer : MonoBehaviour
{
	private static SoundPlayer _instance;
	public static SoundPlayer Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			_instance = FindObjectOfType(typeof(SoundPlayer)) as SoundPlayer;
			if (_instance != null)
			{
				return _instance;
			}
			GameObject go = new GameObject("SoundPlayer");
			_instance = go.AddComponent<SoundPlayer>();
			return _instance;
		}
	}

	private AudioSource _music;
	private AudioSource _ambient;
	private AudioSource _sfx;
	private bool _musicPlaying = false;
	private float _musicVolume = 1.0f;
	private Coroutine _musicFade;

	/// <summary>
	/// The music's full volume, which fades and rates are taken from.
	/// </summary>
	public float MusicVolume
	{
		get { return _musicVolume; }
	}

	public bool IsPlayingMusic
	{
		get { return _musicPlaying; }
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		_music = gameObject.AddComponent<AudioSource>();
		_ambient = gameObject.AddComponent<AudioSource>();
		_sfx = gameObject.AddComponent<AudioSource>();
	}

	/// <summary>
	/// Starts the clip as the music, fading in over fadeInTime seconds when that is above 0.
	/// </summary>
	public void PlayMusic(AudioClip clip, bool loop = true, float fadeInTime = 0f)
	{
		StopMusicFade();
		_music.clip = clip;
		_music.loop = loop;
		_music.volume = fadeInTime > 0f ? 0f : _musicVolume;
		_music.Play();
		_musicPlaying = clip != null;
		if (fadeInTime > 0f)
		{
			FadeMusic(_musicVolume, fadeInTime);
		}
	}

	/// <summary>
	/// Fades the music out over duration seconds and stops it.
	/// </summary>
	public void FadeOutMusic(float duration)
	{
		StopMusicFade();
		_musicFade = StartCoroutine(Fade(0f, duration, true));
	}

	/// <summary>
	/// Fades the music to the volume over duration seconds.
	/// </summary>
	public void FadeMusic(float volume, float duration)
	{
		StopMusicFade();
		_musicFade = StartCoroutine(Fade(volume, duration, false));
	}

	/// <summary>
	/// Turns the music down to rate times its volume for duration seconds (while a jingle plays),
	/// then back.
	/// </summary>
	public void SetMusicVolumeRate(float rate, float duration)
	{
		StopMusicFade();
		_music.volume = _musicVolume * rate;
		_musicFade = StartCoroutine(RestoreVolume(duration));
	}

	public void PlayAmbient(string path)
	{
		_ambient.clip = Load(path);
		_ambient.loop = true;
		_ambient.Play();
	}

	public void StopAmbient()
	{
		_ambient.Stop();
		_ambient.clip = null;
	}

	/// <summary>
	/// Plays the clip count times (at least once), waiting interval seconds before each play;
	/// repeat false plays it once after that wait.
	/// </summary>
	public void PlaySfx(AudioClip clip, bool repeat, int count, float interval)
	{
		StartCoroutine(Play(clip, _sfx, repeat ? count : 1, interval));
	}

	public void PlaySfx(AudioClip clip, int count, float interval)
	{
		PlaySfx(clip, true, count, interval);
	}

	/// <summary>
	/// Plays the clip on the given source (a monster's own voice) after delay seconds.
	/// </summary>
	public void PlaySfx(AudioClip clip, AudioSource source, float delay)
	{
		StartCoroutine(Play(clip, source != null ? source : _sfx, 1, delay));
	}

	public void PlaySfx(string path)
	{
		PlaySfx(Load(path), false, 1, 0f);
	}

	/// <summary>
	/// Plays one of the paths, picked at random, on the source (or the player's own).
	/// </summary>
	public void PlaySfx(string[] paths, AudioSource source = null)
	{
		if (paths == null || paths.Length == 0)
		{
			return;
		}
		PlaySfx(Load(paths[Random.Range(0, paths.Length)]), source, 0f);
	}

	private static AudioClip Load(string path)
	{
		return Resources.Load(path, typeof(AudioClip)) as AudioClip;
	}

	private IEnumerator Play(AudioClip clip, AudioSource source, int count, float interval)
	{
		if (clip == null)
		{
			yield break;
		}
		for (int i = 0; i < Mathf.Max(1, count); i++)
		{
			if (interval > 0f)
			{
				yield return new WaitForSeconds(interval);
			}
			if (source == null)
			{
				yield break;
			}
			source.PlayOneShot(clip);
		}
	}

	private IEnumerator Fade(float volume, float duration, bool stopAtEnd)
	{
		float from = _music.volume;
		float elapsed = 0f;
		while (elapsed < duration)
		{
			_music.volume = Mathf.Lerp(from, volume, elapsed / duration);
			yield return null;
			elapsed += Time.deltaTime;
		}
		_music.volume = volume;
		if (stopAtEnd)
		{
			_music.Stop();
			_musicPlaying = false;
		}
		_musicFade = null;
	}

	private IEnumerator RestoreVolume(float duration)
	{
		yield return new WaitForSeconds(duration);
		_music.volume = _musicVolume;
		_musicFade = null;
	}

	private void StopMusicFade()
	{
		if (_musicFade != null)
		{
			StopCoroutine(_musicFade);
			_musicFade = null;
		}
	}
}
