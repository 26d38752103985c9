/*
 * Shows the summary of a finished battle: each team's name and total battle power, three featured
 * monsters, and a stat row for each team. It can also show a personal record table for one team at
 * a time. Start reads BattleReportSceneParams once, keeps its team list and history in _teams and
 * _battleHistory, and fills every group. The Select methods reuse those two fields later to swap
 * between the summary panel and the record table. Those selectors index _teams[0] and _teams[1],
 * so they assume Start was given at least two teams.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;

public class BattleDetailResultWidget : MonoBehaviour {

    //==========================================================================
    [System.Serializable]
    public class BattleOutcomeGroup {
        public UILabel labelTeamName;
        public UILabel labelTeamBattlePower;
    }
    public GameObject matchRecordUI;
    public GameObject personalRecordUI;
    public MonsterTable recordTable;
    public GameObject menu;

    //==========================================================================
    [System.Serializable]
    public class BestPlayerGroup {
        public UILabel labelName;
        public UILabel labelTeamName;
        public ModelViewer viewer;
        public GameObject rating;
    
        /// <summary>
        /// A null info shows a localized placeholder name, clears the team name, hides the rating
        /// and puts an empty model in the viewer. Otherwise the model is loaded before the grade is
        /// set and the win animation is played.
        /// </summary>
        public void Fill(MonsterInfo info) {
            if (info == null) {
                labelName.text = Localizer.LT("code.battledetailresultwidget.cs.1");
                labelTeamName.text = string.Empty;
                rating.SetActive(false);
                viewer.CreateEmpty();
                return;
            }

            labelName.text = MonsterDescTool.getName(info);
            labelTeamName.text = TeamDescTool.BuildTeamName(info.teamName);

            viewer.Load(info);
            // The third argument is true only when the monster's team name is exactly
            // "Predefined_WildMobTeam".
            MonsterDescTool.SetGrade(info, rating, info.teamName == "Predefined_WildMobTeam");

            viewer.PlayAnimation(AnimationStateType.Win);
        }
    }
    public BattleOutcomeGroup winTeamOutcome;
    public BattleOutcomeGroup defeatTeamOutcome;

    public BestPlayerGroup bestKiller;
    public BestPlayerGroup mvp;
    public BestPlayerGroup bestAssister;

    //==========================================================================
    [System.Serializable]
    public class BattleStatGroup {
        public UILabel labelTotalDamage;
        public UILabel labelTotalHarm;
        public UILabel labelMemberCount;
        public UILabel labelKillCount;

        /// <summary>
        /// Damage, harm and kill count are looked up in the match record by team name. The member
        /// count comes from the history's personal records by team flag, so both the name and the
        /// flag of the team proxy must match the history.
        /// </summary>
        public void Fill(HistoryInfo history, Core.Sandbox.TeamProxy team) {
            labelTotalDamage.text = history.matchRecord.getTotalDamage(team.teamName).ToString();
            labelTotalHarm.text = history.matchRecord.getTotalHarm(team.teamName).ToString();
            labelMemberCount.text = history.getPersonalRecordCount(team.teamFlag).ToString();
            labelKillCount.text = history.matchRecord.getKillCount(team.teamName).ToString();
        }
    }
    public BattleStatGroup winTeamStat;
    public BattleStatGroup defeatTeamStat;

    //==========================================================================
    HistoryInfo _battleHistory;
    /// <summary>
    /// Starts empty and is replaced in Start by the scene param's own list. The list is assigned by
    /// reference, not copied.
    /// </summary>
    List<Core.Sandbox.TeamProxy> _teams = new List<Core.Sandbox.TeamProxy>();
    public UILabel labelPersonalRecordTeamName;
    //==========================================================================
    public void Invalidate() {
        // Only the record table is reinitialized. The summary labels and featured monsters are
        // left as they are.
        recordTable.Init();
    }
    //==========================================================================
    void Start() { 
        menu.SetActive(true);
        // The summary panel is selected before the params are checked, so it is the visible panel
        // even when Start returns early.
        SelectMatchRecord();

        var param = SceneParam.Instance<BattleReportSceneParams>();
        // With fewer than two teams nothing is filled, and every label keeps its prefab text.
        if (param.teams.Count < 2) {
            return;
        }

        _teams = param.teams;
        _battleHistory = param.historyInfo;

        var history = _battleHistory.matchRecord;
        string winTeamName = string.Empty;
        string defeatTeamName = string.Empty;
        // The team whose flag equals winTeamFlag gives the win name, and every other team
        // overwrites the defeat name. For example, with flags [0, 1] and winTeamFlag 1, _teams[1]
        // is the winner and _teams[0] the loser. With more than two teams, the last non-winner in
        // list order is the one shown.
        foreach (var it in _teams) {
            if (it.teamFlag == history.winTeamFlag) {
                winTeamName = TeamDescTool.BuildTeamName(it.teamName, false);
            } else {
                defeatTeamName = TeamDescTool.BuildTeamName(it.teamName, false);
            }
        }

        int winTeamBattlePower;
        int defeatTeamBattlePower;
        CalcTotalBattlePower(history.winTeamFlag, out winTeamBattlePower, out defeatTeamBattlePower);

        winTeamOutcome.labelTeamName.text = winTeamName;
        winTeamOutcome.labelTeamBattlePower.text = winTeamBattlePower.ToString();

        defeatTeamOutcome.labelTeamName.text = defeatTeamName;
        defeatTeamOutcome.labelTeamBattlePower.text = defeatTeamBattlePower.ToString();

        // Each featured monster is looked up by uid through the scene param. A null result makes
        // Fill show the placeholder.
        bestKiller.Fill(FindMonsterInfo(_battleHistory.matchRecord.bestKiller.uid));
        mvp.Fill(FindMonsterInfo(_battleHistory.matchRecord.mvp.uid));
        bestAssister.Fill(FindMonsterInfo(_battleHistory.matchRecord.bestAssister.uid));

        // The stat rows follow the win flag: the winning team fills the win row; when _teams[1]
        // does not win, list order is kept.
        bool secondWins = _teams[1].teamFlag == history.winTeamFlag;
        winTeamStat.Fill(_battleHistory, secondWins ? _teams[1] : _teams[0]);
        defeatTeamStat.Fill(_battleHistory, secondWins ? _teams[0] : _teams[1]);

        SelectMatchRecord();
    }

    //--------------------------------------------------------------------------
    void CalcTotalBattlePower(int winTeamFlag, out int winTeamBattlePower, out int defeatTeamBattlePower) {
        // Both totals start at zero. Each personal record with a positive score adds the battle
        // power of its monster's team proxy to the win or defeat total, chosen by the record's
        // teamFlag. Example with win flag 1: records (flag 1, score 3, power 500), (flag 0, score
        // 0, power 400) and (flag 0, score 2, power 300) give win 500 and defeat 300, because the
        // zero-score record is skipped.
        winTeamBattlePower = 0;
        defeatTeamBattlePower = 0;
        foreach (var person in _battleHistory.personalRecords) {
            if (person.record.score <= 0) {
                continue;
            }

            Core.Sandbox.MonsterProxy info = null;
            // Teams are searched in list order, and the first findMonster hit is used. A record
            // whose monster is found in no team adds nothing.
            foreach (var team in _teams) {
                info = team.findMonster(person.monsterUid);
                if (info != null) {
                    break;
                }
            }
            if (info == null) {
                continue;
            }

            // 배틀파워를 마지막 데이터로 사용한다.
            if (person.teamFlag == winTeamFlag) {
                winTeamBattlePower = winTeamBattlePower + info.getBattlePower();
            } else {
                defeatTeamBattlePower = defeatTeamBattlePower + info.getBattlePower();
            }
        }
    }

    //--------------------------------------------------------------------------
    void SelectMatchRecord() {
        // Shows the summary panel and hides the personal record table. The two panels are always
        // toggled as a pair.
        matchRecordUI.SetActive(true);
        personalRecordUI.SetActive(false);
    }

    //--------------------------------------------------------------------------
    void SelectRedTeamRecord() {
        matchRecordUI.SetActive(false);
        personalRecordUI.SetActive(true);

        // Table index 0 is paired with _teams[0] for the label below. The table is loaded first
        // and then resorted.
        recordTable.LoadBattleHistory(0, _battleHistory);
        recordTable.Resort();

        labelPersonalRecordTeamName.text = TeamDescTool.BuildTeamName(_teams[0].teamName, false);
    }

    //--------------------------------------------------------------------------
    void SelectBlueTeamRecord() {
        matchRecordUI.SetActive(false);
        personalRecordUI.SetActive(true);

        // Same as the red view, but table index 1 is paired with _teams[1].
        recordTable.LoadBattleHistory(1, _battleHistory);
        recordTable.Resort();

        labelPersonalRecordTeamName.text = TeamDescTool.BuildTeamName(_teams[1].teamName, false);
    }

    //--------------------------------------------------------------------------
    static MonsterInfo FindMonsterInfo(string uid) {
        // Queries the scene param on every call instead of the cached _battleHistory.
        return SceneParam.Instance<BattleReportSceneParams>().findMonsterInfo(uid);
    }

    //--------------------------------------------------------------------------
    string GetMonsterTeamName(string uid) {
        return SceneParam.Instance<BattleReportSceneParams>().getMonsterTeamName(uid);
    }
}
