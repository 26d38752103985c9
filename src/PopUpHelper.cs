using UnityEngine;

/// <summary>
/// Puts a popup back in the middle of the screen at its own size once it hangs under the UI camera.
/// </summary>
public class PopUpHelper : MonoBehaviour
{
	public void Reposition()
	{
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
	}
}
