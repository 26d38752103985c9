// Stand-in for NGUI's UIFollowTarget: keeps a HUD widget over a target in the 3D scene, heightOffset
// above it and at zDepth, projecting through the game camera and uiCamera, with isolate children
// placed by it on their own. Cameras are inert here, so it holds its settings and moves nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera uiCamera;
	public float heightOffset = 0f;
	public float zDepth = 0f;

	List<GameObject> mIsolateChildren = new List<GameObject>();

	public void AddIsolateChild(GameObject child)
	{
		if (child != null && !mIsolateChildren.Contains(child)) mIsolateChildren.Add(child);
	}
}
