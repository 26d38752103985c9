using UnityEngine;
using System.Collections;
using LitJson;
using Core;

/// <summary>
/// Battle flow of a raid: the player's raid tactics with the called raid helpers against the raid
/// boss as the raid stands (its HP and shields from the start info), within the raid's time limit.
/// </summary>
public class RaidBattleWorldHandler : BattleWorldHandler
{
	/// <summary>
	/// The player's raid team is built from this tactics slot.
	/// </summary>
	private const int RaidTacticsUid = 60;

	RaidBattleSceneParam Param
	{
		get { return (RaidBattleSceneParam)BattleScene.Instance.param; }
	}

	/// <summary>
	/// The simulation's form of the start info.
	/// </summary>
	static Core.RaidStartInfo CoreStartInfo(RaidStartInfo info)
	{
		return new Core.RaidStartInfo {
			raidType = info.raidType,
			totalPoint = info.totalPoint,
			shield1 = info.shield1,
			shield2 = info.shield2,
			shield3 = info.shield3,
			shield4 = info.shield4,
			shield5 = info.shield5,
		};
	}

	public override void CreateTeam()
	{
		RaidBattleSceneParam param = Param;
		BattleScene.Instance.world.AddPlayerTeam(Session.Instance.teamInfo.makeForBattle(RaidTacticsUid, true));
		// The boss starts from the raid's current totals and shields, not from a fresh boss.
		BattleScene.Instance.world.proxy.addRaidMob(CoreStartInfo(param.StartInfo));
	}

	public override void StartBattle()
	{
		RaidBattleSceneParam param = Param;
		JsonData helpers = new JsonData();
		// Typed as an array so that, with no helpers, it still goes out as an empty array.
		helpers.SetJsonType(JsonType.Array);
		foreach (MonsterHelperInfo helper in param.monsterHelperList)
		{
			// Helpers are sent by teamName, which HelperCallWidget set from the helper team's id.
			helpers.Add(helper.MonsterInfo.teamName);
		}
		JsonData data = new JsonData();
		data["raidUid"] = param.RaidUid ?? string.Empty;
		data["helperTeamNames"] = helpers;
		GameClient.Instance.Send(RequestType.StartRaidBattle, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
			{
				BattleScene.Instance.world.OnFailedStartingBattle();
				return false;
			}
			RaidInfo raid = param.RaidInfo;
			// Without raid info, 0 member changes are allowed.
			Session.Instance.teamInfo.initBattleMemberChangeInfo(raid != null ? raid.maxMemberChangeNum : 0, -1);
			Run(response);
			return true;
		});
	}

	public override IEnumerator MoveNextWave()
	{
		// A raid battle is a single wave.
		yield break;
	}

	/// <summary>
	/// Sends the damage done to the boss and its shields; the server's ranks and totals go into
	/// the report.
	/// </summary>
	public override IEnumerator End(int winTeamFlag)
	{
		RaidBattleSceneParam param = Param;
		RaidBattleReport report = param.worldProxy.getRaidBattleReport(CoreStartInfo(param.StartInfo));
		if (report == null)
		{
			report = new RaidBattleReport();
			report.resultInfo.winTeamFlag = winTeamFlag;
		}
		// The report keeps the shields as they stood at the start, and the decreases go into the
		// request below.
		report.raidType = param.StartInfo.raidType;
		report.shield1 = param.StartInfo.shield1;
		report.shield2 = param.StartInfo.shield2;
		report.shield3 = param.StartInfo.shield3;
		report.shield4 = param.StartInfo.shield4;
		report.shield5 = param.StartInfo.shield5;

		JsonData data = EndData(param, winTeamFlag, report.historyInfo);
		data["raidUid"] = param.RaidUid ?? string.Empty;
		data["addPoint"] = report.resultInfo.addPoint;
		data["addDamage"] = report.resultInfo.addDamage;
		data["decShield1"] = report.resultInfo.decShield1;
		data["decShield2"] = report.resultInfo.decShield2;
		data["decShield3"] = report.resultInfo.decShield3;
		data["decShield4"] = report.resultInfo.decShield4;
		data["decShield5"] = report.resultInfo.decShield5;
		GameClient.Instance.Send(RequestType.EndRaidBattle, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
				return false;
			// When the reward is missing from the response, an empty reward is used instead of
			// null.
			report.rewardInfo = ApplyReward(response) ?? new Core.Reward.RewardInfo();
			// Without totalDamage, the start total plus this battle's damage is used, so 5000 and
			// 1200 give 6200.
			report.totalDamage = response.OptInt("totalDamage", param.StartInfo.totalDamage + report.resultInfo.addDamage);
			report.memberRank = response.OptInt("memberRank", 0);
			// Without memberPoint, the points from this battle alone are used.
			report.memberPoint = response.OptInt("memberPoint", report.resultInfo.addPoint);
			report.guildRank = response.OptInt("guildRank", 0);
			report.guildTotalPoint = response.OptInt("guildTotalPoint", 0);
			report.memberRankPercentile = OptFloat(response, "memberRankPercentile");
			report.guildRankPercentile = OptFloat(response, "guildRankPercentile");
			SceneParam.Instance<BattleReportSceneParams>().raidReport = report;
			MoveToReport();
			return true;
		});
		yield break;
	}

	public override void Continue()
	{
	}
}
