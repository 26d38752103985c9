using UnityEngine;

/// <summary>
/// The main camera may not fill the screen (letterbox); input positions are taken relative to it.
/// </summary>
public static class AspectUtility
{
	public static Vector3 mousePosition
	{
		get
		{
			Vector3 pos = Input.mousePosition;
			Camera cam = Camera.main;
			if (cam != null)
			{
				Rect r = cam.pixelRect;
				pos.x -= r.x;
				pos.y -= r.y;
			}
			return pos;
		}
	}
}
