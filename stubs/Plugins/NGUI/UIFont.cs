// Stand-in for NGUI's UIFont: a bitmap font (glyphs in bmFont). WrapText breaks text into lines
// that fit a width, at a space where it can, and reports whether the whole text fits.
using System.Text;
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	BMFont mFont;

	public BMFont bmFont
	{
		get
		{
			if (mFont == null) mFont = new BMFont();
			return mFont;
		}
	}

	// Wraps text to lines at most `width` pixels wide and at most `lines` lines (and as many as
	// `height` pixels hold); a limit of 0 is no limit. With `encoding`, colour symbols take no room.
	// finalText gets the wrapped text that fits; returns false when some of the text did not fit.
	public bool WrapText(string text, out string finalText, float width, float height, int lines, bool encoding, SymbolStyle symbolStyle)
	{
		int maxLines = (lines > 0) ? lines : int.MaxValue;
		int lineSize = bmFont.charSize;
		if (height > 0f && lineSize > 0) maxLines = Mathf.Min(maxLines, Mathf.Max(1, (int)(height / lineSize)));

		StringBuilder sb = new StringBuilder();
		int line = 1;
		float x = 0f;
		int lastSpace = -1;
		float xAfterSpace = 0f;

		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];

			if (encoding)
			{
				int symbolLength = NGUITools.ParseSymbol(text, i, null, false);
				if (symbolLength > 0)
				{
					sb.Append(text, i, symbolLength);
					i += symbolLength - 1;
					continue;
				}
			}

			if (c == '\n')
			{
				if (line >= maxLines)
				{
					finalText = sb.ToString();
					return false;
				}
				sb.Append(c);
				++line;
				x = 0f;
				lastSpace = -1;
				continue;
			}

			BMGlyph glyph = bmFont.GetGlyph(c);
			float advance = (glyph != null) ? glyph.advance : 0f;

			while (width > 0f && x > 0f && x + advance > width)
			{
				if (line >= maxLines)
				{
					finalText = sb.ToString();
					return false;
				}
				++line;

				if (c == ' ')
				{
					// The space itself becomes the line break.
					sb.Append('\n');
					x = 0f;
					advance = -1f;
				}
				else if (lastSpace >= 0)
				{
					// The last space of the line becomes the break; the word after it moves down.
					sb[lastSpace] = '\n';
					x -= xAfterSpace;
				}
				else
				{
					sb.Append('\n');
					x = 0f;
				}
				lastSpace = -1;
			}

			if (advance < 0f) continue;

			sb.Append(c);
			x += advance;
			if (c == ' ')
			{
				lastSpace = sb.Length - 1;
				xAfterSpace = x;
			}
		}

		finalText = sb.ToString();
		return true;
	}
}
