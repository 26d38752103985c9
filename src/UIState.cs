using UnityEngine;

/// <summary>
/// Puts a part of the screen in a state: Disabled turns off the colliders under it so that its
/// buttons and sliders take no touch, Enabled (and any custom state) turns them back on.
/// </summary>
public class UIState : MonoBehaviour
{
	public void ChangeState(UIStateType state)
	{
		foreach (Collider c in GetComponentsInChildren<Collider>(true))
		{
			c.enabled = state != UIStateType.Disabled;
		}
	}
}
