using System.Text;
using Core;

/// <summary>
/// The modes a boost (fast gold, monster exp, drop) works in: its type is an OR of one bit per
/// battle type, bit n for the BattleType numbered n.
/// </summary>
public static class FastItemTypeFlag
{
	private static readonly BattleType[] Modes = {
		BattleType.Adventure, BattleType.UseClearCard, BattleType.Survival,
		BattleType.Colosseum, BattleType.Raid, BattleType.WorldBoss
	};

	private static int Bit(BattleType mode)
	{
		return 1 << (int)mode;
	}

	/// <summary>
	/// The names of the modes in type, e.g. "Adventure, Survival"; colored puts them in NGUI's
	/// yellow.
	/// </summary>
	public static string CommaSeperatedString(int type, bool colored = false)
	{
		StringBuilder sb = new StringBuilder();
		foreach (BattleType mode in Modes)
		{
			if ((type & Bit(mode)) == 0)
				continue;
			if (sb.Length > 0)
				sb.Append(", ");
			sb.Append(StringResourceManager.localize("BattleType_" + mode, false));
		}
		return colored ? "[FFFF00]" + sb + "[-]" : sb.ToString();
	}

	/// <summary>
	/// Compares a new boost with the active one: 0 when they are the same, 1 when the new one is
	/// at least as strong and covers at least the same modes, -1 when it is weaker somewhere.
	/// </summary>
	public static int compareFastItem(int curRate, int curType, int newRate, int newType)
	{
		if (curRate == newRate && curType == newType)
			return 0;

		bool coversCurrent = (newType & curType) == curType;
		return newRate >= curRate && coversCurrent ? 1 : -1;
	}
}
