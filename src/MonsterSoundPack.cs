using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Monster sounds: each race's voice, and the attack and victory sounds of a model, set on the
/// pack's object (none are bundled here).
/// </summary>
public class MonsterSoundPack : MonoBehaviour
{
	[Serializable]
	public class RaceVoice
	{
		public int raceType;
		public AudioClip clip;
	}

	public RaceVoice[] voices = new RaceVoice[0];
	public AudioClip attackSound;
	public AudioClip victorySound;

	private static MonsterSoundPack _instance;
	public static MonsterSoundPack Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			_instance = FindObjectOfType(typeof(MonsterSoundPack)) as MonsterSoundPack;
			if (_instance != null)
			{
				return _instance;
			}
			GameObject go = new GameObject("MonsterSoundPack");
			_instance = go.AddComponent<MonsterSoundPack>();
			return _instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Only makes sure the pack exists before the scene needs it.
	/// </summary>
	public void DoNothing()
	{
	}

	/// <summary>
	/// Plays the race's voice on the source after delay seconds; the handle stops it.
	/// </summary>
	public SfxHandle PlayVoice(int raceType, AudioSource source, float delay = 0f, bool loop = false)
	{
		if (source == null)
		{
			return null;
		}
		StartCoroutine(Play(FindVoice(raceType), source, delay, loop));
		return new SfxHandle(source);
	}

	/// <summary>
	/// Plays the race's voice on the pack's own source after delay seconds.
	/// </summary>
	public SfxHandle PlayVoice(int raceType, float delay = 0f, bool loop = false)
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
		}
		return PlayVoice(raceType, source, delay, loop);
	}

	/// <summary>
	/// Plays the attack sound count times on the model's source.
	/// </summary>
	public void PlayAttackSound(Animator animator, int count)
	{
		PlayOn(animator, attackSound, count);
	}

	public void PlayVictorySound(Animator animator, int count)
	{
		PlayOn(animator, victorySound, count);
	}

	private void PlayOn(Animator animator, AudioClip clip, int count)
	{
		if (animator == null || clip == null)
		{
			return;
		}
		AudioSource source = animator.GetComponent<AudioSource>();
		for (int i = 0; i < count; i++)
		{
			SoundPlayer.Instance.PlaySfx(clip, source, 0f);
		}
	}

	private AudioClip FindVoice(int raceType)
	{
		foreach (RaceVoice voice in voices)
		{
			if (voice != null && voice.raceType == raceType)
			{
				return voice.clip;
			}
		}
		return null;
	}

	private IEnumerator Play(AudioClip clip, AudioSource source, float delay, bool loop)
	{
		if (clip == null)
		{
			yield break;
		}
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (source != null)
		{
			source.clip = clip;
			source.loop = loop;
			source.Play();
		}
	}
}
