// Stand-in for NGUI's UIDraggablePanel: scrolls the contents of its panel by moving the panel and
// shifting its clip range the other way, so the clipped window stays put. It keeps how far it was
// scrolled so ResetPosition can scroll back to the start. The contents have no measured bounds here
// (drawing is inert), so they always count as within bounds; nothing is pressed (input is inert).
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	public UIScrollBar verticalScrollBar;

	UIPanel mPanel;
	Vector3 mScrolled = Vector3.zero;

	// The panel it scrolls (added when the object has none).
	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
				if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	public bool isPressed
	{
		get { return false; }
	}

	// Scrolls the contents by `relative` (local units).
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;

		Vector4 clip = panel.clipRange;
		clip.x -= relative.x;
		clip.y -= relative.y;
		panel.clipRange = clip;

		mScrolled += relative;
	}

	// Scrolls back to where the contents started, with the scroll bar at its start.
	public void ResetPosition()
	{
		MoveRelative(-mScrolled);
		mScrolled = Vector3.zero;

		if (verticalScrollBar != null) verticalScrollBar.scrollValue = 0f;
	}

	// Moves the contents back inside the panel if they were dragged out, and says whether it moved
	// them. With no measured bounds they are never outside.
	public bool RestrictWithinBounds(bool instant)
	{
		return false;
	}
}
