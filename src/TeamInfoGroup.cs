using System;

/// <summary>
/// The labels that show a team's strength: its battle power and how many monsters it fields.
/// </summary>
[Serializable]
public class TeamInfoGroup
{
	public UILabel labelBattlePower;
	public UILabel labelNumMonster;
}
