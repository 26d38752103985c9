using UnityEngine;

/// <summary>
/// The blob shadow under a monster model; its size follows the model's scale.
/// </summary>
public class Shadow : MonoBehaviour
{
	public GameObject shadowObject;

	public void Hide()
	{
		if (shadowObject != null)
			shadowObject.SetActive(false);
	}

	/// <summary>
	/// Scales the shadow by ratio, the change of the model's scale.
	/// </summary>
	public void RecalculateSize(float ratio)
	{
		if (shadowObject != null)
			shadowObject.transform.localScale = shadowObject.transform.localScale * ratio;
	}
}
