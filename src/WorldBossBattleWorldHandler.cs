/*
 * Runs a world boss fight. StartBattle gets a random seed and the current energy from the server,
 * spends the boss's energy cost, and starts the world. End reports the result and puts the
 * server's honor gain into BattleReportSceneParams before moving to the report. The fight has no
 * waves, and no team is created here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;
using static Core.Sandbox;

public class WorldBossBattleWorldHandler : BattleWorldHandler {
    public WorldBossBattleWorldHandler() {
    }

    public override void CreateTeam() {
    }

    public override void StartBattle()
    {
        WorldBossBattleSceneParam param = SceneParam.Find<WorldBossBattleSceneParam>();

        // On an OK reply, the server's seed is stored in param before the world runs, and the
        // local energy state is overwritten with the server's values. Any other reply marks the
        // start as failed.
        GameRequestCallback handler = delegate(ResponseType responseType, LitJson.JsonData response) {
            if (responseType == ResponseType.OK) {
                int seed = (int)response["randSeed"];
                param.seed = seed;

                int curEnergy = (int)response["curEnergy"];
                long lastUseEnergyTime = (long)response["lastUseEnergyTime"];
                Session.Instance.teamInfo.curEnergy = curEnergy;
                Session.Instance.teamInfo.lastUseEnergyTime = lastUseEnergyTime;

                WorldBossInfo bossInfo = BalanceManager.getStageTable().findWorldBoss(param.WorldBossType);
                // The energy cost comes from the stage table's entry for this boss type.
                StartCoroutine(BattlePlayer.Instance.UseEnergy(bossInfo.decEnergyAmount));

                BattleScene.Instance.world.Run(true);
            }
            else {
                BattleScene.Instance.world.OnFailedStartingBattle();
                return false;
            }
            return true;
        };
        GameClient.Instance.StartWorldBossBattle(param.WorldBossUid, handler);
    }

    public override IEnumerator MoveNextWave() {
        yield break;
    }

    /// <summary>
    /// Sends the damage dealt to the boss as the score; the server's honor gain goes into the report.
    /// </summary>
    public override IEnumerator End(int winTeamFlag) {
        WorldBossBattleSceneParam param = SceneParam.Find<WorldBossBattleSceneParam>();
        WorldBossBattleReport report = param.worldProxy.getWorldBossBattleReport();
        // EndData builds the shared end-of-battle payload from the history. The boss uid and score
        // are then added to it.
        LitJson.JsonData data = EndData(param, winTeamFlag, report.historyInfo);
        data["bossUid"] = param.WorldBossUid;
        data["score"] = report.resultInfo.score;
        GameClient.Instance.Send(RequestType.EndWorldBossBattle, data, delegate(ResponseType responseType, LitJson.JsonData response) {
            if (responseType != ResponseType.OK)
                return false;
            // Both fields are optional. Honor gain defaults to 0, and the new honor total defaults
            // to the current total plus that gain.
            int incHonor = response.OptInt("incHonorPoint", 0);
            Session.Instance.teamInfo.honorPoint = response.OptInt("newHonorPoint", Session.Instance.teamInfo.honorPoint + incHonor);
            report.rewardInfo = new Core.Reward.RewardInfo() { honorPoint = incHonor };
            SceneParam.Instance<BattleReportSceneParams>().worldBossReport = report;
            MoveToReport();
            return true;
        });
        yield break;
    }

    public override void Continue() {
    }
}
