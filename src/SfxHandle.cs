using UnityEngine;

/// <summary>
/// A sound started on an audio source, so that it can be stopped before it ends.
/// </summary>
public class SfxHandle
{
	private readonly AudioSource _source;

	public SfxHandle(AudioSource source)
	{
		_source = source;
	}

	public void Stop()
	{
		if (_source != null)
		{
			_source.Stop();
		}
	}
}
