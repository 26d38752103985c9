using System;
using Core;

/// <summary>
/// A team that may help in a battle, as the server lists it; isNew marks a helper chosen for this
/// battle that has not entered it yet.
/// </summary>
[Serializable]
public class HelperInfo
{
	public string teamName;
	public int level;
	public int battlePower;
	public string guildName;
	public long lastLoginTime;
	public bool isFriend;
	public MonsterInfo monster;		// the monster the team shows
	public bool isNew;
}
