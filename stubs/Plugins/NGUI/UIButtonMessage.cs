// Stand-in for NGUI's UIButtonMessage: when its object is clicked (the OnClick message) and it is
// enabled, sends functionName to target (its own object when none is set) with the clicked object
// as argument.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;

		GameObject receiver = (target != null) ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
