using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Core;
using static Core.Sandbox;

/// <summary>
/// The part of a battle that depends on its mode, made by the scene param (CreateHandler) and kept
/// under the BattleWorld: CreateTeam fills a new battle, StartBattle sees to the cost and the server
/// before the world runs, MoveNextWave follows a cleared wave that is not the last, End follows the
/// last wave or a defeat, Continue answers the player's continue after a defeat.
/// </summary>
public abstract class BattleWorldHandler : MonoBehaviour
{
	public abstract void CreateTeam();
	public abstract void StartBattle();
	public abstract IEnumerator MoveNextWave();
	public abstract IEnumerator End(int winTeamFlag);
	public abstract void Continue();

	public virtual void OnEnterScene()
	{
	}

	/// <summary>
	/// The server has accepted the start: what it says the player has left is stored, the spent
	/// energy or tickets are shown and the world runs.
	/// </summary>
	protected void Run(JsonData response)
	{
		BattleSceneParam param = BattleScene.Instance.param;
		MonsterTeamScheme team = Session.Instance.teamInfo;
		if (response != null)
		{
			team.curEnergy = response.OptInt("curEnergy", team.curEnergy);
			team.curTicket = response.OptInt("curTicket", team.curTicket);
			if (response.Contains("lastUseEnergyTime"))
			{
				JsonData time = response["lastUseEnergyTime"];
				team.lastUseEnergyTime = time.IsLong ? (long)time : (int)time;
			}
		}

		if (param.needTicket)
		{
			if (param.decTicketAmount > 0)
				StartCoroutine(BattlePlayer.Instance.UseTicket(param.decTicketAmount));
		}
		else if (param.decEnergyAmount > 0)
		{
			StartCoroutine(BattlePlayer.Instance.UseEnergy(param.decEnergyAmount));
		}
		BattleScene.Instance.world.Run(true);
	}

	/// <summary>
	/// Goes to the report scene after delay seconds with the teams of the battle; the battle's
	/// handle on the simulation is let go.
	/// </summary>
	public void MoveToReport(float delay = 0f)
	{
		StartCoroutine(MoveToReport_Internal(delay));
	}

	IEnumerator MoveToReport_Internal(float delay)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);

		BattleSceneParam param = BattleScene.Instance.param;
		BattleReportSceneParams report = SceneParam.Instance<BattleReportSceneParams>();
		report.battleType = param.battleType;
		report.nextScene = param.nextScene;
		report.teams = new List<TeamProxy>(BattleScene.Instance.world.teamProxies);
		param.destroyHandle();
		SceneLoader.Instance.Load(SceneType.BattleReport);
	}

	/// <summary>
	/// The request data every battle end carries: the seed, the play time, the winner and the
	/// history for the server's check.
	/// </summary>
	protected static JsonData EndData(BattleSceneParam param, int winTeamFlag, HistoryInfo history)
	{
		JsonData data = new JsonData();
		data["seed"] = param.seed;
		data["playTime"] = (double)param.stopWatch.getValue();
		data["winTeamFlag"] = winTeamFlag;
		data["helperTeamName"] = param.getHelperTeamName(0);
		data["report"] = JsonMapper.ToObject(Serialize.serializeToJson(BattleReportForServer.CreateFromHistory(history, 0)));
		return data;
	}

	/// <summary>
	/// A reward the server sends back (rewardInfo) and what it unlocked (unlocks, as the clear card's
	/// answer gives them), applied to the session; null when there is no reward.
	/// </summary>
	protected static Core.Reward.RewardInfo ApplyReward(JsonData response)
	{
		if (!response.Contains("rewardInfo"))
			return null;
		Core.Reward.RewardInfo reward = Serialize.deserializeFromJson<Core.Reward.RewardInfo>(response["rewardInfo"].ToJson(false, true));
		if (reward != null)
			Session.Instance.applyBattleReward(reward);
		if (response.Contains("unlocks"))
			Session.Instance.teamInfo.unlock.AddRange(Serialize.deserializeListFromJson<int>(response["unlocks"]));
		return reward;
	}

	protected static float OptFloat(JsonData response, string key)
	{
		if (!response.Contains(key))
			return 0f;
		JsonData value = response[key];
		return value.IsDouble ? (float)(double)value : (int)value;
	}
}
