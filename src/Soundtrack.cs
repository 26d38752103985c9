using UnityEngine;

/// <summary>
/// The music of the town screens (camp, world map, world boss), played through SoundPlayer. It
/// goes on across those screens; other music (a battle's, the pub's) takes its place until a
/// town screen resumes it.
/// </summary>
public static class Soundtrack
{
	private const string MusicPath = "Sound/Music/Soundtrack";
	private const float FadeInTime = 1.0f;

	private static AudioClip _clip;

	/// <summary>
	/// Makes the soundtrack the town music; play starts it from the beginning, fading in, while
	/// false leaves the music that plays now (the soundtrack itself) alone.
	/// </summary>
	public static void Create(bool play)
	{
		if (_clip == null)
		{
			_clip = Resources.Load(MusicPath, typeof(AudioClip)) as AudioClip;
		}
		if (play)
		{
			SoundPlayer.Instance.PlayMusic(_clip, true, FadeInTime);
		}
	}

	/// <summary>
	/// Plays the soundtrack again unless it is the music playing now; restart starts it from the
	/// beginning in any case.
	/// </summary>
	public static void Resume(bool restart)
	{
		Create(false);
		// SoundPlayer's first audio source is its music.
		AudioSource music = SoundPlayer.Instance.GetComponent<AudioSource>();
		bool playing = SoundPlayer.Instance.IsPlayingMusic && music != null && music.clip == _clip;
		if (restart || !playing)
		{
			SoundPlayer.Instance.PlayMusic(_clip, true, FadeInTime);
		}
	}
}
