/*
 * Test battle between two preset schemes, red as team 0 and blue as team 1. The battle runs at
 * once and has no waves. End stores a locally built Colosseum report, which
 * BattleReportSceneParams reads for the Test battle type.
 */
using System.Collections;
using System.Collections.Generic;
using static Core.Sandbox;
using Core;

public class TestBattleWorldHandler : BattleWorldHandler {

    public TestBattleWorldHandler() {
    }

    public override void CreateTeam() {
        TestBattleSceneParam param = SceneParam.Instance<TestBattleSceneParam>();
        BattleScene.Instance.world.AddTeam(0, param.redScheme.makeMainTeam(), true);
        BattleScene.Instance.world.AddTeam(1, param.blueScheme.makeMainTeam(), true);
    }

    public override void StartBattle() {
        BattleScene.Instance.world.Run(true);
    }

    public override IEnumerator MoveNextWave() {
        yield return null;
    }

    public override IEnumerator End(int winTeamFlag) {
        TestBattleSceneParam param = SceneParam.Instance<TestBattleSceneParam>();
        ColosseumBattleReport report = param.worldProxy.getColosseumBattleReport(false);

        SceneParam.Instance<BattleReportSceneParams>().colosseumReport = report;

        MoveToReport();
        yield break;
    }

    public override void Continue() {
    }
}
