using UnityEngine;
using Core;

/// <summary>
/// One team in a list of helpers or colosseum opponents: its name, level, battle power and the
/// monster it shows.
/// </summary>
public class BattleHelperWidget : MonoBehaviour
{
	public UILabel LabelTeamName;
	public UILabel LabelLevel;
	public UILabel LabelBattlePower;
	public MonsterInfoWidget monsterInfoWidget;

	public HelperInfo HelperInfo { get; private set; }
	public ColosseumOpponentInfo OpponentInfo { get; private set; }

	public void Set(HelperInfo helperInfo, BattleHelperType helperType)
	{
		HelperInfo = helperInfo;
		// Only one of HelperInfo and OpponentInfo is kept, so a reader can tell which kind of team
		// this row shows.
		OpponentInfo = null;
		SetLabels(helperInfo.teamName, helperInfo.level, helperInfo.battlePower);
		monsterInfoWidget.Set(helperInfo.monster);
	}

	public void Set(ColosseumOpponentInfo opponentInfo)
	{
		HelperInfo = null;
		OpponentInfo = opponentInfo;
		SetLabels(opponentInfo.teamName, opponentInfo.teamLevel, (int)opponentInfo.teamBattlePower);
		// Without an avatar the monster view is cleared, so it does not keep showing an earlier
		// team.
		if (opponentInfo.avatar != null)
			monsterInfoWidget.Set(opponentInfo.avatar.raceType, opponentInfo.teamLevel);
		else
			monsterInfoWidget.Set(null);
	}

	public void Reset()
	{
		HelperInfo = null;
		OpponentInfo = null;
		SetLabels(string.Empty, 0, 0);
		monsterInfoWidget.Set(null);
	}

	void SetLabels(string teamName, int level, int battlePower)
	{
		LabelTeamName.text = string.IsNullOrEmpty(teamName) ? string.Empty : TeamDescTool.BuildTeamName(teamName);
		// Zero or less gives an empty label, which is how Reset blanks level and power.
		LabelLevel.text = level > 0 ? level.ToString() : string.Empty;
		LabelBattlePower.text = battlePower > 0 ? battlePower.ToString() : string.Empty;
	}
}
