using UnityEngine;
using System.Collections;
using LitJson;
using Core;
using static Core.Sandbox;

/// <summary>
/// Battle flow of an adventure level: the player's team and helpers against the level's waves. The
/// server is told when the level starts (energy) and when it is cleared (reward); each new wave
/// reloads the battle scene with the same simulation. A defeat may be continued for crystal.
/// </summary>
public class AdventureBattleWorldHandler : BattleWorldHandler
{
	protected AdventureBattleSceneParam Param
	{
		get { return (AdventureBattleSceneParam)BattleScene.Instance.param; }
	}

	/// <summary>
	/// The wave a new simulation starts with: the one played, or the recorded one of a replay.
	/// </summary>
	protected int StartWaveIdx
	{
		get
		{
			AdventureBattleSceneParam param = Param;
			if (param.replayMode && param.replayIdx >= 0 && param.replayIdx < param.replayDatas.Count)
				return param.replayDatas[param.replayIdx].replayId;
			return param.WaveIdx;
		}
	}

	public override void CreateTeam()
	{
		AdventureBattleSceneParam param = Param;
		BattleScene.Instance.world.AddPlayerTeam(param.redScheme != null ? param.redScheme : Session.Instance.teamInfo.makeMainTeam(false));
		BattleScene.Instance.world.addStageMob(1, param.StageId, param.LevelIdx, StartWaveIdx);
	}

	public override void StartBattle()
	{
		AdventureBattleSceneParam param = Param;
		// Later waves and the test mode need nothing from the server.
		if (param.isStarted || param.battleType == BattleType.TestAdventure)
		{
			BattleScene.Instance.world.Run(true);
			return;
		}

		JsonData data = new JsonData();
		data["isEventArea"] = param.IsEventArea;
		data["areaId"] = param.AreaId;
		data["stageId"] = param.StageId;
		data["levelIdx"] = param.LevelIdx;
		data["stageEventId"] = param.StageEventId ?? string.Empty;
		data["helperTeamName"] = param.getHelperTeamName(0);
		GameClient.Instance.Send(RequestType.StartAdventureBattle, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
			{
				BattleScene.Instance.world.OnFailedStartingBattle();
				return false;
			}
			LevelInfo level = BalanceManager.getStageTable().findLevel(param.StageId, param.LevelIdx);
			Session.Instance.teamInfo.initBattleMemberChangeInfo(level != null ? level.maxMemberChangeNum : 0, -1);
			Run(response);
			return true;
		});
	}

	/// <summary>
	/// The next wave's mobs replace the beaten ones in the simulation, and the battle scene is
	/// loaded again with the survivors where they stood.
	/// </summary>
	public override IEnumerator MoveNextWave()
	{
		AdventureBattleSceneParam param = Param;
		yield return StartCoroutine(param.waitForSeconds(BattleConstant.FinishCountDuration));

		BattleWorld world = BattleScene.Instance.world;
		world.destroyAllTeamByTeamFlag(1);
		param.WaveIdx++;
		world.addStageMob(1, param.StageId, param.LevelIdx, param.WaveIdx);
		param.skipGuideEnemy = false;
		param.saveCombatantPositions();
		SceneLoader.Instance.Load(SceneType.Battle);
	}

	/// <summary>
	/// The report is made at every end; a cleared level is sent to the server for its reward before
	/// the report is shown, while after a defeat the player chooses between continuing and the
	/// report.
	/// </summary>
	public override IEnumerator End(int winTeamFlag)
	{
		AdventureBattleSceneParam param = Param;
		AdventureBattleReport report = param.worldProxy.getAdventureBattleReport(param.seed, param.StageId, param.LevelIdx, param.WaveIdx);
		SceneParam.Instance<BattleReportSceneParams>().adventureReport = report;
		if (winTeamFlag != 0)
			yield break;

		JsonData data = EndData(param, winTeamFlag, report.historyInfo);
		data["isEventArea"] = param.IsEventArea;
		data["areaId"] = param.AreaId;
		data["stageId"] = param.StageId;
		data["levelIdx"] = param.LevelIdx;
		data["stageEventId"] = param.StageEventId ?? string.Empty;
		data["accumTick"] = report.resultInfo.accumTick;
		GameClient.Instance.Send(RequestType.EndAdventureBattle, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
				return false;
			Core.Reward.RewardInfo reward = ApplyReward(response);
			if (reward != null)
				report.rewardInfo = reward;
			report.rank = response.OptInt("rank", report.rank);
			// The cleared level and its best rank, as the server recorded them.
			StageSchema stage = Session.Instance.teamInfo.findStage(param.StageId);
			stage.lastClearedLevelIdx = Mathf.Max(stage.lastClearedLevelIdx, param.LevelIdx);
			LevelSchema level = Session.Instance.teamInfo.findLevel(param.StageId, param.LevelIdx);
			level.rank = Mathf.Max(level.rank, report.rank);
			MoveToReport();
			return true;
		});
	}

	/// <summary>
	/// Continuing pays crystal and puts the team back on the field at full strength against the
	/// mobs as they are; the battle scene starts over from its prepare menu.
	/// </summary>
	public override void Continue()
	{
		AdventureBattleSceneParam param = Param;
		if (param.ContinuedNum >= BalanceManager.getBattleParameter().maxContinueNum)
			return;

		JsonData data = new JsonData();
		data["stageId"] = param.StageId;
		data["levelIdx"] = param.LevelIdx;
		data["waveIdx"] = param.WaveIdx;
		GameClient.Instance.Send(RequestType.ContinueBattle, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
				return false;
			Session.Instance.teamInfo.crystal = response.OptInt("curCrystal", Session.Instance.teamInfo.crystal - param.continueReqCrystal);
			param.ContinuedNum++;

			BattleWorld world = BattleScene.Instance.world;
			world.destroyAllTeamByTeamFlag(0);
			world.AddPlayerTeam(param.redScheme != null ? param.redScheme : Session.Instance.teamInfo.makeMainTeam(false));
			param.skipGuideEnemy = true;
			SceneLoader.Instance.Load(SceneType.Battle);
			return true;
		});
	}
}
