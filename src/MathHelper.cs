using UnityEngine;

public static class MathHelper
{
	/// <summary>
	/// The angle wrapped into -360..360 and clamped to min..max.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360f)
			angle += 360f;
		if (angle > 360f)
			angle -= 360f;
		return Mathf.Clamp(angle, min, max);
	}

	/// <summary>
	/// v turned by angle degrees about the Y axis.
	/// </summary>
	public static Vector3 RotateVector(Vector3 v, float angle)
	{
		return Quaternion.Euler(0f, angle, 0f) * v;
	}

	/// <summary>
	/// The point at t (0..1) of the quadratic curve from src to dest bent toward control.
	/// </summary>
	public static Vector3 Spline(Vector3 src, Vector3 dest, Vector3 control, float t)
	{
		float u = 1f - t;
		return src * (u * u) + control * (2f * u * t) + dest * (t * t);
	}
}
