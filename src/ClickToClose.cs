/*
 * Deactivates its own GameObject whenever OnClick is invoked on it.
 */
using UnityEngine;

public class ClickToClose : MonoBehaviour 
{
	void OnClick()
	{
		transform.gameObject.SetActive(false);
	}
}
