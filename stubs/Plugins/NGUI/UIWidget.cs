// Stand-in for NGUI's UIWidget: the base of everything drawn (labels, sprites, textures). It holds
// its colour and alpha and knows the panel it sits under; drawing is inert.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	Color mColor = Color.white;
	Transform mTrans;
	UIPanel mPanel;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	// The colour's alpha.
	public float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			mColor = c;
		}
	}

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	// Called after the widget was moved under another parent: finds the panel it now belongs to.
	public void ParentHasChanged()
	{
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
	}
}
