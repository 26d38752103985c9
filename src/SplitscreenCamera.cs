using UnityEngine;

/// <summary>
/// A camera that takes its part of the screen from SplitscreenManager by its ViewportID.
/// </summary>
public class SplitscreenCamera : MonoBehaviour
{
	public int ViewportID = 1;

	void Update()
	{
		Camera cam = camera;
		if (cam != null)
		{
			cam.rect = SplitscreenManager.GetViewportRect(ViewportID);
		}
	}
}
