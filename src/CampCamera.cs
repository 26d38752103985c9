using UnityEngine;

/// <summary>
/// The camp's camera: Look turns it to a villager and brings it closer; Look(null) takes it back to
/// where it started.
/// </summary>
public class CampCamera : MonoBehaviour
{
	public Vector3 LookOffset = new Vector3(0f, 3f, -6f);
	public float SmoothTime = 0.3f;

	private bool _init;
	private Vector3 _homePosition;
	private Quaternion _homeRotation;
	private Villager _target;
	private Vector3 _velocity;

	void Init()
	{
		if (_init)
			return;
		_init = true;
		_homePosition = transform.position;
		_homeRotation = transform.rotation;
	}

	void Start()
	{
		Init();
	}

	public void Look(Villager villager)
	{
		Init();
		_target = villager;
	}

	void LateUpdate()
	{
		if (!_init)
			return;

		if (_target != null)
		{
			Vector3 targetPos = _target.transform.position;
			transform.position = Vector3.SmoothDamp(transform.position, targetPos + LookOffset, ref _velocity, SmoothTime);
			transform.LookAt(targetPos);
		}
		else
		{
			transform.position = Vector3.SmoothDamp(transform.position, _homePosition, ref _velocity, SmoothTime);
			transform.rotation = Quaternion.Slerp(transform.rotation, _homeRotation, Time.deltaTime / Mathf.Max(0.01f, SmoothTime));
		}
	}
}
