// Stand-in for NGUI's BMFont and BMGlyph: the glyph table of a bitmap font. No font file is here,
// so the table has a glyph for every printable character (none for control characters): as wide
// as the font's size for wide (East Asian) characters, half as wide for the others.
using System.Collections.Generic;

public class BMFont
{
	// Height of a line in pixels.
	public int charSize = 16;

	Dictionary<int, BMGlyph> mGlyphs = new Dictionary<int, BMGlyph>();

	// The glyph of a character, or null if the font has none.
	public BMGlyph GetGlyph(int index)
	{
		if (index < 32 || (index >= 0x7f && index < 0xa0)) return null;

		BMGlyph glyph;
		if (!mGlyphs.TryGetValue(index, out glyph))
		{
			glyph = new BMGlyph();
			glyph.index = index;
			glyph.advance = (index >= 0x1100) ? charSize : charSize / 2;
			mGlyphs[index] = glyph;
		}
		return glyph;
	}
}

public class BMGlyph
{
	public int index;

	// How far the pen moves after the glyph, in pixels.
	public int advance;
}
