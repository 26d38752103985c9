using UnityEngine;

/// <summary>
/// Camera image effect that draws the view in gray; strength 0 is full color, 1 fully gray.
/// Rendering is inert here, the component only holds its state.
/// </summary>
public class GrayscaleEffect : MonoBehaviour
{
	public float strength = 0f;
}
