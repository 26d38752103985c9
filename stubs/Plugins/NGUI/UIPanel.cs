// Stand-in for NGUI's UIPanel: the root of a group of widgets; holds its clipping rectangle
// (centre x, y and size z, w). Drawing and clipping are inert.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	Vector4 mClipRange;

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}
}
