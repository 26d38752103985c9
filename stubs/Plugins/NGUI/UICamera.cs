// Stand-in for NGUI's UICamera: the component that turns touches on a camera into UI events.
// Input is inert here: nothing is ever selected or hovered. mainCamera is the camera of the first
// active UICamera.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static List<UICamera> mList = new List<UICamera>();

	// The object that last took a press, and the one under the pointer: none here.
	public static GameObject selectedObject;
	public static GameObject hoveredObject;

	public bool allowMultiTouch = true;

	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera cam in mList)
			{
				if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy) return cam.GetComponent<Camera>();
			}
			return null;
		}
	}

	void Awake()
	{
		mList.Add(this);
	}

	void OnDestroy()
	{
		mList.Remove(this);
	}
}
