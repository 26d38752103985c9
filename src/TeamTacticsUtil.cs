using System;
using Core;

public static class TeamTacticsUtil
{
	/// <summary>
	/// Finds a cell of the formation grid that no monster of the tactics stands on and that
	/// canUse (when given) accepts, from the back column forward, top to bottom; x and y get it.
	/// False, with x and y left alone, when there is none.
	/// </summary>
	public static bool findEmptyPos(TeamTacticsInfo tactics, ref int x, ref int y, Func<int, int, bool> canUse = null)
	{
		for (int px = 0; px < BattleConstant.MaxFormationWidth; px++)
		{
			for (int py = 0; py < BattleConstant.MaxFormationHeight; py++)
			{
				if (tactics.find(px, py) != null)
					continue;
				if (canUse != null && !canUse(px, py))
					continue;
				x = px;
				y = py;
				return true;
			}
		}
		return false;
	}
}
