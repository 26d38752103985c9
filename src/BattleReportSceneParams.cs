/*
 * Carries a finished battle's results into the report scene: one report object for each battle
 * type, plus the team proxies and reward monster ids. Battle handlers fill in the report for their
 * own type. battleType then decides which report each shared accessor (history, reward, rank,
 * score, honor) reads, so the report scene can use one set of properties for every battle type.
 * Types without the matching data return null or 0.
 */
using System.Collections.Generic;
using Core;
using static Core.Reward;
using static Core.Sandbox;

public class BattleReportSceneParams : SceneParam {
    /// <summary>
    /// Selects which of the per-type reports the computed properties read. None makes them return
    /// null or 0.
    /// </summary>
    public BattleType battleType = BattleType.None;
    /// <summary>
    /// Scene that BattleReportScene.Back loads when the player leaves.
    /// </summary>
    public SceneType nextScene = SceneType.Camp;
    public List<TeamProxy> teams = new List<TeamProxy>();
    public List<string> rewardMonsterIds = new List<string>();

    /// <summary>
    /// Every per-type report starts non-null, so accessors that read a report's fields directly do
    /// not meet a null report object. The reports' own inner members are not guaranteed to be
    /// non-null.
    /// </summary>
    public BattleReportSceneParams() {
        worldBossReport = new WorldBossBattleReport();
        raidReport = new RaidBattleReport();
        colosseumReport = new ColosseumBattleReport();
        adventureReport = new AdventureBattleReport();
        survivalReport = new SurvivalBattleReport();
        useClearCardReport = new UseClearCardReport();
    }

    /// <summary>
    /// Immediately destroys the first existing params object, if there is one.
    /// </summary>
    public static void clear() {
        BattleReportSceneParams param = (BattleReportSceneParams)FindObjectOfType(typeof(BattleReportSceneParams));
        if (param != null) {
            DestroyImmediate(param.gameObject);
        }
    }

    public AdventureBattleReport adventureReport {
        get;
        set;
    }

    public ColosseumBattleReport colosseumReport {
        get;
        set;
    }

    public RaidBattleReport raidReport {
        get;
        set;
    }

    public WorldBossBattleReport worldBossReport {
        get;
        set;
    }

    public SurvivalBattleReport survivalReport {
        get;
        set;
    }

    public UseClearCardReport useClearCardReport {
        get;
        set;
    }

    public bool skipMode {
        get;
        set;
    }

    /// <summary>
    /// Test battles read the Colosseum report and TestAdventure reads the Adventure report,
    /// matching the reports that the test handlers store. UseClearCard and any unlisted type return
    /// null, which the report scene's default layout treats as having nothing to show.
    /// </summary>
    public HistoryInfo historyInfo {
        get {
            switch (battleType) {
                case BattleType.Adventure:
                case BattleType.TestAdventure:
                    return adventureReport.historyInfo;
                case BattleType.Colosseum:
                case BattleType.Test:
                    return colosseumReport.historyInfo;
                case BattleType.Raid:
                    return raidReport.historyInfo;
                case BattleType.WorldBoss:
                    return worldBossReport.historyInfo;
                case BattleType.Survival:
                    return survivalReport.historyInfo;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Only Adventure has a reward here, so the report scene shows reward widgets for Adventure
    /// alone.
    /// </summary>
    public RewardInfo rewardInfo {
        get {
            return battleType == BattleType.Adventure ? adventureReport.rewardInfo : null;
        }
    }

    public int battleRank {
        get {
            return battleType == BattleType.Adventure ? adventureReport.rank : 0;
        }
    }

    public int rank {
        get {
            switch (battleType) {
                case BattleType.Colosseum:
                    return colosseumReport.rank;
                case BattleType.Survival:
                    return survivalReport.rank;
                case BattleType.Raid:
                    return raidReport.memberRank;
                case BattleType.WorldBoss:
                    return 0;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// The previous rank minus the new rank, so a positive value means the player moved up. For
    /// example, a last rank of 120 and a new rank of 100 give 20. A stored last rank of 0 is
    /// treated as no previous rank and gives 0.
    /// </summary>
    public int rankDelta {
        get {
            switch (battleType) {
                case BattleType.Colosseum:
                    return Session.Instance.teamInfo.lastColosseumRank == 0 ? 0 : Session.Instance.teamInfo.lastColosseumRank - colosseumReport.rank;
                case BattleType.Survival:
                    return Session.Instance.teamInfo.lastSurvivalRank == 0 ? 0 : Session.Instance.teamInfo.lastSurvivalRank - survivalReport.rank;
                case BattleType.Raid:
                    // Raid compares against the member rank, not the guild rank; guildRankDelta
                    // handles the guild rank.
                    return Session.Instance.teamInfo.lastRaidRank == 0 ? 0 : Session.Instance.teamInfo.lastRaidRank - raidReport.memberRank;
                case BattleType.WorldBoss:
                    return 0;
                default:
                    return 0;
            }
        }
    }

    public int guildRankDelta {
        get {
            switch (battleType) {
                case BattleType.Raid:
                    return Session.Instance.teamInfo.lastRaidGuildRank == 0 ? 0 : Session.Instance.teamInfo.lastRaidGuildRank - raidReport.guildRank;
                default:
                    break;
            }
            return 0;
        }
    }

    /// <summary>
    /// Turns a fraction into a whole percent by rounding up, capped at 99. For example, 0.123
    /// becomes 12.3 and then 13, while 0.995 becomes 99.5, rounds up to 100 and is capped at 99.
    /// </summary>
    public int rankPercentile {
        get {
            switch (battleType) {
                case BattleType.Colosseum:
                    return UnityEngine.Mathf.Min(UnityEngine.Mathf.CeilToInt(colosseumReport.rankPercentile * 100), 99);
                case BattleType.Survival:
                    return UnityEngine.Mathf.Min(UnityEngine.Mathf.CeilToInt(survivalReport.rankPercentile * 100), 99);
                case BattleType.Raid:
                    return UnityEngine.Mathf.Min(UnityEngine.Mathf.CeilToInt(raidReport.memberRankPercentile * 100), 99);
                case BattleType.WorldBoss:
                    return 0;
                default:
                    return 0;
            }
        }
    }

    public int guildRankPercentile {
        get {
            switch (battleType) {
                case BattleType.Raid:
                    return UnityEngine.Mathf.Min(UnityEngine.Mathf.CeilToInt(raidReport.guildRankPercentile * 100), 99);
                default:
                    break;
            }
            return 0;
        }
    }

    /// <summary>
    /// For Raid, the points added by this battle stand in as the score.
    /// </summary>
    public int score {
        get {
            switch (battleType) {
                case BattleType.Colosseum:
                    return colosseumReport.resultInfo.score;
                case BattleType.Survival:
                    return survivalReport.resultInfo.score;
                case BattleType.Raid:
                    return raidReport.resultInfo.addPoint;
                case BattleType.WorldBoss:
                    return worldBossReport.resultInfo.score;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// For Raid this is the guild's total points; WorldBoss and all other types return 0.
    /// </summary>
    public int totalScore {
        get {
            switch (battleType) {
                case BattleType.Colosseum:
                    return colosseumReport.totalScore;
                case BattleType.Survival:
                    return survivalReport.totalScore;
                case BattleType.Raid:
                    return raidReport.guildTotalPoint;
                case BattleType.WorldBoss:
                    return 0;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Reads the honor that each handler's End placed into rewardInfo. For the listed types, a
    /// report whose rewardInfo was never set would fail here.
    /// </summary>
    public int incHonorPoint {
        get {
            switch (battleType) {
                case BattleType.Colosseum:
                    return colosseumReport.rewardInfo.honorPoint;
                case BattleType.Survival:
                    return survivalReport.rewardInfo.honorPoint;
                case BattleType.Raid:
                    return raidReport.rewardInfo.honorPoint;
                case BattleType.WorldBoss:
                    return worldBossReport.rewardInfo.honorPoint;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Searches the teams in order and returns the monster info from the first team that contains
    /// the uid. It returns null if no team does.
    /// </summary>
    public MonsterInfo findMonsterInfo(string uid) {
        foreach (TeamProxy team in teams) {
            MonsterProxy monProxy = team.findMonster(uid);
            if (monProxy != null)
                return monProxy.getMonsterInfo();
        }
        return null;
    }

    /// <summary>
    /// Uses the same search order as findMonsterInfo, but returns the owning team's name.
    /// </summary>
    public string getMonsterTeamName(string uid) {
        foreach (TeamProxy team in teams) {
            MonsterProxy monProxy = team.findMonster(uid);
            if (monProxy != null)
                return team.teamName;
        }
        return null;
    }
}
