// Stand-in for NGUI's UIScrollBar: holds its scroll position from 0 (start) to 1 (end); drawing
// and dragging are inert.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	float mScroll = 0f;

	public float scrollValue
	{
		get { return mScroll; }
		set { mScroll = Mathf.Clamp01(value); }
	}
}
