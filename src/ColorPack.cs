/*
 * Loads a persistent singleton from a prefab and uses its inspector-set colors to map item grades,
 * value ratios, battle power and hp to colors. It also converts between colors and six-digit hex
 * strings without a leading #. The static good and bad result colors reuse the top and bottom
 * entries of numbers.
 */
using UnityEngine;
using System;
using Core;

public class ColorPack : MonoBehaviour
{
    [Serializable]
    public class ColorInfo
    {
        public Vector2 MinMax;
        public Color Color;
    }

    static ColorPack mInstance;
    public static ColorPack Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject obj = ResourceManager.LoadByPath("Ui/_Prefab/ColorPack");
                obj.name = "ColorPack (Singleton)";

                // If the prefab lacks a ColorPack, mInstance stays null and the next access loads
                // the prefab again.
                mInstance = obj.GetComponent<ColorPack>();
            }

            return mInstance;
        }
    }

    public Color normalItem;
    public Color magicItem;
    public Color rareItem;
    public Color legendItem;

    /// <summary>
    /// Five colors ordered from the lowest rate band at index 0 to the highest at index 4.
    /// </summary>
    public Color[] numbers = new Color[5];

    public ColorInfo[] battlePower;
    public ColorInfo[] hp;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public Color GetItemColor(int grade)
    {
        // Any grade other than G2, G3 or G4, including unknown values, falls back to normalItem.
        switch ((ItemGradeType)grade)
        {
            case ItemGradeType.G2: return magicItem;
            case ItemGradeType.G3: return rareItem;
            case ItemGradeType.G4: return legendItem;
        }
        return normalItem;
    }

    public Color GetColor(int value, int maxValue)
    {
        // Example: 3 of 10 gives 0.3, which maps to numbers[1]. A maxValue of 0 gives infinity or
        // NaN, and both reach numbers[4].
        return GetColor((float)value / (float)maxValue);
    }

    public Color GetColor(float rate)
    {
        // Each band includes its upper bound: 0.2 maps to numbers[0] and 0.21 to numbers[1].
        // Negative rates fall into the first band.
        if (rate <= 0.2f)
            return numbers[0];
        if (rate <= 0.4f)
            return numbers[1];
        if (rate <= 0.6f)
            return numbers[2];
        if (rate <= 0.8f)
            return numbers[3];

        return numbers[4];
    }

    public Color GetColorByIndex(int index)
    {
        if (index < 0 || index >= 5)
            return Color.white;

        return numbers[index];
    }
	public static Color GoodResultColor
    {
        get { return Instance.numbers[4]; }
    }

	public static string GoodResultColorHex
	{
        get { return ColorToHex(Instance.numbers[4]); }
	}

	public static Color BadResultColor
    {
        get { return Instance.numbers[0]; }
    }

	public static string BadResultColorHex
	{
        get { return ColorToHex(Instance.numbers[0]); }
    }

	public static string ColorToHex(Color32 color)
	{
		// Alpha is dropped; for example, pure red becomes "FF0000".
		string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
		return hex;
	}

	public static Color HexToColor(string hex)
	{
		// Reads the first six characters as red, green and blue, so a shorter string throws. Alpha
		// is always 255.
		byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r, g, b, 255);
	}

    public Color GetBattlePowerColor(int val)
    {
        // Ranges are checked in array order, so the first match wins, and both ends are inclusive.
        // A value outside every range gives white.
        for (int i = 0; i < battlePower.Length; ++i)
        {
            ColorInfo color = battlePower[i];
            if (val >= color.MinMax.x && val <= color.MinMax.y)
                return color.Color;
        }

        return Color.white;
    }

    public Color GetHpColor(int val)
    {
        for (int i = 0; i < hp.Length; ++i)
        {
            ColorInfo color = hp[i];
            if (val >= color.MinMax.x && val <= color.MinMax.y)
                return color.Color;
        }

        return Color.white;
    }

	public string GetMagicAttrColor(int magicAttrType)
	{
        // Bits are tested in this fixed order and only the first match counts: for example, 2|16 =
        // 18 returns "d20000".
        if ((magicAttrType & 128) != 0) return "ffff35";                                    // 균열 공격
        if ((magicAttrType & 2) != 0) return "d20000";                                      // 화염 공격
        if ((magicAttrType & 1024) != 0) return "b420ff";                                   // 통곡 공격
        if ((magicAttrType & 16) != 0) return "00c0ed";                                     // 냉기 공격
        if ((magicAttrType & 8192) != 0) return "ffffbf";                                   // 번개 공격
        if ((magicAttrType & 65536) != 0) return "0062d0";                                  // 대지 공격
		
		return "000000";                                                                    // 그 외
	}
}
