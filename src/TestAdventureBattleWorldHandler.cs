/*
 * Test variant of the Adventure handler: it builds the player's team from the red scheme and the
 * stage mob as team 1. End builds the Adventure report locally and goes to the report scene
 * without contacting the server.
 */
using System.Collections;
using static Core.Sandbox;
using Core;
public class TestAdventureBattleWorldHandler : AdventureBattleWorldHandler {

    public TestAdventureBattleWorldHandler() {
    }

    public override void CreateTeam() {
        AdventureBattleSceneParam param = SceneParam.Instance<AdventureBattleSceneParam>();
        BattleScene.Instance.world.AddTeam(0, param.redScheme.makeMainTeam(), true);
        BattleScene.Instance.world.addStageMob(1, param.StageId, param.LevelIdx, param.WaveIdx);
    }

    public override IEnumerator End(int winTeamFlag) {
        AdventureBattleSceneParam param = SceneParam.Instance<AdventureBattleSceneParam>();
        AdventureBattleReport report = param.worldProxy.getAdventureBattleReport(param.seed, param.StageId, param.LevelIdx, param.WaveIdx);

        SceneParam.Instance<BattleReportSceneParams>().adventureReport = report;

        MoveToReport();
        yield break;
    }
}
