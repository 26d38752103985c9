using UnityEngine;
using System;

/// <summary>
/// The voice of Roan, the guide: lines for events (VoiceType) and a sound per portrait expression,
/// set on the pack's object (none are bundled here).
/// </summary>
public class RoanSoundPack : MonoBehaviour
{
	public enum VoiceType
	{
		ReceiveMail,
		GetNewAchievement,
		GetBattleRank1,
		GetBattleRank2,
		GetBattleRank3,
		Defeat,
	}

	[Serializable]
	public class Voice
	{
		public VoiceType type;
		public AudioClip[] clips;
	}

	[Serializable]
	public class Emotion
	{
		public string expression;
		public AudioClip clip;
	}

	public Voice[] voices = new Voice[0];
	public Emotion[] emotions = new Emotion[0];

	private static RoanSoundPack _instance;
	public static RoanSoundPack Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			_instance = FindObjectOfType(typeof(RoanSoundPack)) as RoanSoundPack;
			if (_instance != null)
			{
				return _instance;
			}
			GameObject go = new GameObject("RoanSoundPack");
			_instance = go.AddComponent<RoanSoundPack>();
			return _instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Plays one of the lines for the event, picked at random.
	/// </summary>
	public void PlayVoice(VoiceType type)
	{
		foreach (Voice voice in voices)
		{
			if (voice != null && voice.type == type && voice.clips != null && voice.clips.Length > 0)
			{
				SoundPlayer.Instance.PlaySfx(voice.clips[UnityEngine.Random.Range(0, voice.clips.Length)], false, 1, 0f);
				return;
			}
		}
	}

	/// <summary>
	/// Plays the sound of the portrait expression (its sprite name).
	/// </summary>
	public void PlayEmotion(string expression)
	{
		foreach (Emotion emotion in emotions)
		{
			if (emotion != null && emotion.expression == expression && emotion.clip != null)
			{
				SoundPlayer.Instance.PlaySfx(emotion.clip, false, 1, 0f);
				return;
			}
		}
	}
}
