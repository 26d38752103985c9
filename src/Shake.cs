using UnityEngine;

/// <summary>
/// Shakes the object's local position for a while: each frame it is moved by a random offset of
/// the current intensity, which falls by decay every frame, and put back when the shake ends.
/// </summary>
public class Shake : MonoBehaviour
{
	private Vector3 _origin;
	private float _intensity;
	private float _decay;
	private float _remain;
	private bool _shaking;

	public void Begin(float intensity, float decay, float duration)
	{
		if (!_shaking)
		{
			_origin = transform.localPosition;
		}
		_intensity = intensity;
		_decay = decay;
		_remain = duration;
		_shaking = true;
	}

	public void Stop()
	{
		if (_shaking)
		{
			transform.localPosition = _origin;
		}
		_shaking = false;
	}

	void Update()
	{
		if (!_shaking)
			return;

		_remain -= Time.deltaTime;
		if (_remain <= 0f || _intensity <= 0f)
		{
			Stop();
			return;
		}

		transform.localPosition = _origin + new Vector3(Random.Range(-_intensity, _intensity), Random.Range(-_intensity, _intensity), 0f);
		_intensity -= _decay;
	}
}
