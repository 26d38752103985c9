/*
 * Runs one survival round: the player's team fights a series of monster waves with a deterministic
 * seed. StartBattle asks the server to start the first round and initializes tactics, time and
 * fast-play state before running. A repeat start skips the server call. MoveNextWave clears the
 * enemy side, removes dead members from the leader role, and spawns the next wave behind a
 * curtain. End sends the seed, elapsed time, score and serialized history to the server. It then
 * fills BattleReportSceneParams with the returned rank and honor and moves to the report scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;
using static Core.Sandbox;

public class SurvivalBattleWorldHandler : BattleWorldHandler {

    public SurvivalBattleWorldHandler() {
    }

    /// <summary>
    /// The random seed is the base seed plus the round, so each round gets its own repeatable
    /// stream; for example, base 1000 and round 3 give 1003. The player's team is added as team 0,
    /// then the mob for the current wave.
    /// </summary>
    public override void CreateTeam() {
        SurvivalBattleSceneParam param = SceneParam.Find<SurvivalBattleSceneParam>();
        param.worldProxy.setSurvivalRandSeed(param.BaseRandSeed + param.Round);
        BattleScene.Instance.world.AddTeam(0, Session.Instance.teamInfo.makeForBattle(50), false);
        BattleScene.Instance.world.addSurvivalMob(param.MagicAttrType, param.WaveIdx);
    }

    /// <summary>
    /// Checks that the built team has at least one monster before contacting the server. An empty
    /// team marks the start as failed and, if the player confirms, opens the tactics editor.
    /// </summary>
    public override void StartBattle()
    {
        MonsterTeamScheme scheme = Session.Instance.teamInfo.makeForBattle(50, true);
        if (scheme.monsters.Count == 0)
        {
            BattleScene.Instance.world.OnFailedStartingBattle();

            MessageWindow.Show(Localizer.LT("code.survivalbattleworldhandler.cs.1"), delegate(MessageWindowResultType result) {
                if (result == MessageWindowResultType.Okay)
                {
                    BattlePlayer.Instance.EditTactics();
                }
            });
            return;
        }

        SurvivalBattleSceneParam param = SceneParam.Find<SurvivalBattleSceneParam>();

        // The server call happens only on an unstarted round. A started round updates its member
        // change info and resumes the world directly, without syncing time or reading fast-play
        // from the server.
        if (!param.isStarted)
        {
            GameClient.Instance.StartSurvivalBattle(param.SurvivalUid, param.getHelperTeamName(0), delegate(ResponseType responseType, LitJson.JsonData response) {
                if(responseType == ResponseType.OK) {
                    Session.Instance.teamInfo.tactics = Session.Instance.teamInfo.getTactics(50);
                    // The limit on member changes comes from the stage table's survival settings.
                    Session.Instance.teamInfo.initBattleMemberChangeInfo(BalanceManager.getStageTable().survivalInfo.maxMemberChangeNum, -1);

                    // Client time is synced to the server's tick before the battle runs, followed
                    // by the fast-play flag that UpdateFastMode reads.
                    long tick = (long)response["curTick"];
                    TimeManager.Instance.SyncTick(tick);

                    bool canUseFastPlay = (bool)response["canUseFastPlay"];
                    param.hasFastPlay = canUseFastPlay;
                    BattleScene.Instance.UpdateFastMode();

                    Run(response);
                    return true;
                }
                else {
                    BattleScene.Instance.world.OnFailedStartingBattle();
                    return false;
                }
            });
        }
        else
        {
            Session.Instance.teamInfo.updateBattleMemberChangeInfo();
            BattleScene.Instance.UpdateFastMode();
            BattleScene.Instance.world.Run(true);
        }
    }

    /// <summary>
    /// Does nothing if the survival param is missing. Otherwise the server call is made and the
    /// coroutine ends at once, and the move to the report happens later in the response callback.
    /// </summary>
    public override IEnumerator End(int winTeamFlag)
    {
        SurvivalBattleSceneParam param = SceneParam.Instance<SurvivalBattleSceneParam>();
        if (param == null)
            yield break;

        SurvivalBattleReport report = param.worldProxy.getSurvivalBattleReport();
        BattleReportForServer serverReport = BattleReportForServer.CreateFromHistory(report.historyInfo, 0);
        // The second helper team name, at index 1, is sent here; the start request used index 0.
        GameClient.Instance.EndSurvivalBattle(param.SurvivalUid, param.seed, param.stopWatch.getValue(), report.resultInfo.score, param.getHelperTeamName(1), Serialize.serializeToJson(serverReport), delegate(ResponseType responseType, LitJson.JsonData response) {
            if (responseType != ResponseType.OK) {
                return false;
            }
            int rank = (int)response["rank"];
            float rankPercentile = (float)response["rankPercentile"];
            int totalScore = (int)response["totalScore"];
            int incHonor = (int)response["incHonorPoint"];
            // If the server omits newHonorPoint, the local total plus incHonorPoint is used
            // instead.
            int honorPoint = response.OptInt("newHonorPoint", Session.Instance.teamInfo.honorPoint + incHonor);
            Session.Instance.teamInfo.honorPoint = honorPoint;

            var nextParam = SceneParam.Instance<BattleReportSceneParams>();
            nextParam.survivalReport = report;
            // The honor gain goes into rewardInfo because BattleReportSceneParams.incHonorPoint
            // reads it from there.
            nextParam.survivalReport.rewardInfo = new Core.Reward.RewardInfo(){honorPoint=incHonor};
            nextParam.survivalReport.rank = rank;
            nextParam.survivalReport.rankPercentile = rankPercentile;
            nextParam.survivalReport.totalScore = totalScore;
            if (nextParam.survivalReport != null && nextParam.survivalReport.rewardInfo != null) {
                Session.Instance.applyBattleReward(nextParam.survivalReport.rewardInfo);
            }
            // A growth reward is applied only if the response includes rewardInfo, and it is
            // applied after the honor reward.
            var growthReward = response.Contains("rewardInfo") ? Serialize.deserializeFromJson<Core.Reward.RewardInfo>(response["rewardInfo"].ToJson(false, true)) : null;
            if (growthReward != null) {
                Session.Instance.applyBattleReward(growthReward);
            }
            MoveToReport();

            return true;
        });
    }

    /// <summary>
    /// Does nothing if the survival param is missing. It waits 3 seconds before tearing down the
    /// current wave, and the next wave is set up inside the curtain callback.
    /// </summary>
    public override IEnumerator MoveNextWave()
    {
        SurvivalBattleSceneParam param = SceneParam.Find<SurvivalBattleSceneParam>();
        if (param == null)
            yield break;

        BattleScene.Instance.param.skipGuideEnemy = false;

        BattleCamera.Instance.FocusTarget(null);
        yield return StartCoroutine(param.waitForSeconds(3.0f));

        BattleCamera.Instance.EnableFollow = false;
        BattleCamera.Instance.FocusTarget(null);

        var despawnList = new List<Combatant>();

        // Enemy combatants, which have team flag 1, are destroyed and collected for removal. The
        // player's combatants are cleared of state effects and despawned, but they stay in the
        // dictionary.
        foreach (Combatant combatant in BattleScene.Instance.world.combatants.Values) {
            if (combatant.teamFlag == 1) {
                combatant.destroy();
                despawnList.Add(combatant);
            }
            else {
                combatant.removeAllStateEffects();
                combatant.despawn();
            }
        }
        // Removal happens after the loop because changing the combatants dictionary during
        // enumeration would throw.
        foreach (Combatant combatant in despawnList) {
            BattleScene.Instance.world.combatants.Remove(combatant.proxy.uid);
        }

        BattleScene.Instance.world.destroyAllTeamByTeamFlag(1);

        bool changed = false;
        TeamTacticsInfo tactics = Session.Instance.teamInfo.tactics;
        // A leader whose combatant is dead loses the leader flag. shiftMembers runs only if at
        // least one leader changed.
        foreach (MonsterTacticsInfo personalTacticsInfo in tactics.personal) {
            if (!personalTacticsInfo.isLeader)
                continue;

            foreach (Combatant combatant in BattleScene.Instance.world.combatants.Values) {
                if (combatant.monsterInfo._id == personalTacticsInfo.monsterUid && combatant.proxy.isDead()) {
                    personalTacticsInfo.isLeader = false;
                    changed = true;
                }
            }
        }
        if (changed)
            param.shiftMembers(Session.Instance.teamInfo._id, tactics);

        Curtain curtain = Curtain.Create();
        curtain.CloseAndOpen(delegate() {
            // Each wave transition adds 2 to the stopwatch before the next wave is added, so the
            // elapsed time sent in End includes this time.
            param.WaveIdx++;
            param.stopWatch.addTime(2);
            TeamProxy team = BattleScene.Instance.world.addSurvivalMob(param.MagicAttrType, param.WaveIdx);

            BattleScene.Instance.world.startWorld();
            BattleScene.Instance.world.EnterTeam(team);

            float duration = 0;
            // Live combatants spawn one after another, 0.1 seconds apart: the first at 0, then
            // 0.1, 0.2 and so on. Dead combatants, and those marked to die, are skipped.
            foreach (Combatant combatant in BattleScene.Instance.world.combatants.Values) {
                if (combatant.didDead || combatant.reserveDead)
                    continue;
                combatant.spawn(duration);
                duration += 0.1f;
            }

            BattleCamera.Instance.EnableCinematicRotate = false;
            BattleCamera.Instance.EnableCinematicWobble = false;
            BattleCamera.Instance.Reset();
            BattlePlayer.Instance.Reset(null, 1.5f);

            GameEventManager.Instance.OnStartWave(param.WaveIdx);

            // for attension effect
            SoundPlayer.Instance.PlaySfx("Sound/Music/Fx/Wave_alert");

        }, 2.0f);
    }

    public override void Continue() {
    }
}
