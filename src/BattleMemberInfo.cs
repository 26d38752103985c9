/*
 * Serializable record of a monster uid with two membership flags; contains scans the list for an
 * exact uid match.
 */
using System;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class BattleMemberInfo
{
	public string monsterUid;
	public bool originalMember;
	public bool removedMember;

	public static bool contains(List<BattleMemberInfo> list, string monsterUid)
	{
		foreach (BattleMemberInfo info in list)
		{
			if (info.monsterUid == monsterUid)
				return true;
		}
		return false;
	}
}
