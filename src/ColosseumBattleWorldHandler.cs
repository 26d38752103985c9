using UnityEngine;
using System.Collections;
using LitJson;
using Core;

/// <summary>
/// Battle flow of a colosseum match: the player's colosseum tactics against the opponent's, one
/// wave. The server takes a ticket at the start and ranks the result at the end.
/// </summary>
public class ColosseumBattleWorldHandler : BattleWorldHandler
{
	/// <summary>
	/// Both the player's and the opponent's teams are built from this tactics slot.
	/// </summary>
	private const int ColosseumTacticsUid = 99;

	ColosseumBattleSceneParam Param
	{
		get { return (ColosseumBattleSceneParam)BattleScene.Instance.param; }
	}

	public override void CreateTeam()
	{
		ColosseumBattleSceneParam param = Param;
		BattleScene.Instance.world.AddPlayerTeam(Session.Instance.teamInfo.makeForBattle(ColosseumTacticsUid, true));
		// Without an opponent scheme only the player's team is added.
		if (param.blueScheme != null)
		{
			BattleScene.Instance.world.AddTeam(1, param.blueScheme.makeForBattle(ColosseumTacticsUid, true), false);
		}
	}

	public override void StartBattle()
	{
		ColosseumBattleSceneParam param = Param;
		JsonData data = new JsonData();
		// A null id is sent as an empty string, so the field is always in the request.
		data["colosseumUid"] = param.ColosseumUid ?? string.Empty;
		data["targetTeamName"] = param.TargetTeamName ?? string.Empty;
		data["rechallenge"] = param.Rechallenge;
		GameClient.Instance.Send(RequestType.StartColosseumBattle, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
			{
				BattleScene.Instance.world.OnFailedStartingBattle();
				return false;
			}
			Run(response);
			return true;
		});
	}

	/// <summary>
	/// A colosseum match has a single wave, so there is no next wave to move to.
	/// </summary>
	public override IEnumerator MoveNextWave()
	{
		yield break;
	}

	/// <summary>
	/// Sends the result; the server's rank, score total and honor gain go into the report.
	/// </summary>
	public override IEnumerator End(int winTeamFlag)
	{
		ColosseumBattleSceneParam param = Param;
		ColosseumBattleReport report = param.worldProxy.getColosseumBattleReport(param.Rechallenge);

		JsonData data = EndData(param, winTeamFlag, report.historyInfo);
		data["colosseumUid"] = param.ColosseumUid ?? string.Empty;
		data["targetTeamName"] = param.TargetTeamName ?? string.Empty;
		data["rechallenge"] = param.Rechallenge;
		data["score"] = report.resultInfo.score;
		GameClient.Instance.Send(RequestType.EndColosseumBattle, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
				return false;
			int incHonor = response.OptInt("incHonorPoint", 0);
			// Without newHonorPoint the local total plus the gain is used, so 120 held and 15
			// gained gives 135.
			Session.Instance.teamInfo.honorPoint = response.OptInt("newHonorPoint", Session.Instance.teamInfo.honorPoint + incHonor);
			report.rewardInfo = new Core.Reward.RewardInfo() { honorPoint = incHonor };
			report.rank = response.OptInt("rank", 0);
			report.rankPercentile = OptFloat(response, "rankPercentile");
			// Without totalScore the total is this battle's score alone.
			report.totalScore = response.OptInt("totalScore", report.resultInfo.score);
			SceneParam.Instance<BattleReportSceneParams>().colosseumReport = report;
			MoveToReport();
			return true;
		});
		yield break;
	}

	public override void Continue()
	{
	}
}
