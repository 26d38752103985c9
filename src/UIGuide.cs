using UnityEngine;

/// <summary>
/// A pointer on a button that guides the player to press it. With destroyOnClick the pointer goes
/// when the button is pressed.
/// </summary>
public class UIGuide : MonoBehaviour
{
	private bool _destroyOnClick;

	public static UIGuide Attach(GameObject target, bool destroyOnClick)
	{
		UIGuide guide = target.GetComponent<UIGuide>();
		if (guide == null)
		{
			guide = target.AddComponent<UIGuide>();
		}
		guide._destroyOnClick = destroyOnClick;
		return guide;
	}

	public void Destroy()
	{
		Object.Destroy(this);
	}

	void OnClick()
	{
		if (_destroyOnClick)
		{
			Destroy();
		}
	}
}
