using UnityEngine;

/// <summary>
/// An object that is handed out again after use (GlobalPrefabPool): SaveInitialState keeps its
/// place, turn and scale as made, RestoreInitialState puts them back before it returns to the pool.
/// </summary>
public class ReusableResource : MonoBehaviour
{
	private Vector3 _position;
	private Quaternion _rotation;
	private Vector3 _scale;

	public void SaveInitialState()
	{
		_position = transform.localPosition;
		_rotation = transform.localRotation;
		_scale = transform.localScale;
	}

	public void RestoreInitialState()
	{
		transform.localPosition = _position;
		transform.localRotation = _rotation;
		transform.localScale = _scale;
	}
}
