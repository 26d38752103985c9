// Stand-in for NGUI's UILabel: holds its text (colour and alpha through UIWidget), its font and
// the line limits the text is wrapped to; drawing is inert.
using UnityEngine;

public class UILabel : UIWidget
{
	public UIFont font;

	// Width of a line in pixels; 0 means no limit.
	public int lineWidth = 0;

	// Height of the text area in pixels; 0 means no limit.
	public int lineHeight = 0;

	// Most lines shown; 0 means no limit.
	public int maxLineCount = 0;

	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
