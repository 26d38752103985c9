using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Core;

/// <summary>
/// The helper picker of the battle's prepare menu: lists the teams the server offers as helpers
/// (those the filter takes out are left out), and on a choice fetches the team for the battle and
/// hands back the helper: the team itself (team helper), its leader (monster helper) or all its
/// raid members (raid helper). Cancel hands back null.
/// </summary>
public class HelperCallWidget : MonoBehaviour
{
	public class CallbackResult
	{
		public HelperInfo HelperInfo;
		public List<MonsterHelperInfo> MonsterHelperList = new List<MonsterHelperInfo>();
		public List<MonsterTeamScheme> TeamHelperList = new List<MonsterTeamScheme>();
	}

	public delegate void CallbackType(CallbackResult result);

	public GameObject HelperPrefab;
	public UIGrid HelperList;

	private BattleHelperType _helperType;
	private CallbackType _callback;
	private DelegateHelperFilter _filter;

	public void Init(BattleHelperType helperType, CallbackType callback, DelegateHelperFilter filter)
	{
		_helperType = helperType;
		_callback = callback;
		_filter = filter;
		// Rows left from the last opening are cleared before anything is listed.
		UnityHelper.DestroyAllChilds(HelperList.gameObject);

		List<HelperInfo> cached = BattleHelperCache.Instance.HelperInfos;
		// Team and monster lists come from the cache once it is filled. Raid lists are always
		// fetched, since the request names the raid.
		if (cached != null && helperType != BattleHelperType.Raid)
		{
			ShowList(cached);
			return;
		}

		JsonData data = new JsonData();
		data["helperType"] = (int)helperType;
		RequestType requestType = RequestType.GetHelperList;
		RaidBattleSceneParam raid = BattleScene.Instance.param as RaidBattleSceneParam;
		if (helperType == BattleHelperType.Raid)
		{
			requestType = RequestType.GetRaidHelperList;
			// Without a raid scene param the request still goes out, with an empty raidUid.
			data["raidUid"] = raid != null && raid.RaidUid != null ? raid.RaidUid : string.Empty;
		}
		GameClient.Instance.Send(requestType, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
			{
				// A failed request closes the picker and hands back null, as Cancel does.
				Close(null);
				return false;
			}
			// A response without a helpers field gives an empty list and shows no rows.
			List<HelperInfo> helpers = response.Contains("helpers") ? Serialize.deserializeListFromJson<HelperInfo>(response["helpers"]) : new List<HelperInfo>();
			// Only non-raid lists are cached, to match the cache check above.
			if (helperType != BattleHelperType.Raid)
				BattleHelperCache.Instance.CacheHelperInfos(helpers);
			ShowList(helpers);
			return true;
		});
	}

	void ShowList(List<HelperInfo> helpers)
	{
		foreach (HelperInfo info in helpers)
		{
			// The filter returns true for the helpers to leave out.
			if (_filter != null && _filter(info))
				continue;
			GameObject obj = NGUITools.AddChild(HelperList.gameObject, HelperPrefab);
			obj.GetComponent<BattleHelperWidget>().Set(info, _helperType);
			UIUtil.BindButtonMessage(obj, gameObject, "SelectHelper");
		}
		HelperList.repositionNow = true;
	}

	void SelectHelper(GameObject obj)
	{
		BattleHelperWidget widget = obj != null ? obj.GetComponent<BattleHelperWidget>() : null;
		// Rows with no HelperInfo, such as opponent or reset rows, cannot be chosen.
		if (widget == null || widget.HelperInfo == null)
			return;

		HelperInfo info = widget.HelperInfo;
		TeamInfoTacticsType tacticsType = _helperType == BattleHelperType.Raid ? TeamInfoTacticsType.Raid : TeamInfoTacticsType.Main;
		GameClient.Instance.GetTeamInfoForBattle(info.teamName, tacticsType, true, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
				return false;
			MonsterTeamScheme team = MonsterTeamScheme.create(response["teamInfo"].ToJson(false, true));
			// The first tactics in the list is used. With none, the team keeps its own tactics.
			if (team.tacticsList.Count > 0)
				team.tactics = team.tacticsList[0];
			team.refresh();

			CallbackResult result = new CallbackResult();
			result.HelperInfo = info;
			if (_helperType == BattleHelperType.Team)
			{
				result.TeamHelperList.Add(team);
			}
			else
			{
				foreach (MonsterTacticsInfo tactics in team.tactics.personal)
				{
					MonsterInfo monster = team.findMonster(tactics.monsterUid);
					if (monster == null)
						continue;
					// A monster helper is the team's leader (its first member without one).
					if (_helperType == BattleHelperType.Monster && !tactics.isLeader && team.tactics.personal.Exists(t => t.isLeader))
						continue;
					// The team's id becomes the monster's teamName, which RaidBattleWorldHandler
					// sends as a helper team name.
					monster.teamName = team._id;
					MonsterTacticsInfo helperTactics = (MonsterTacticsInfo)tactics.Clone();
					// Leadership is cleared on the helper's tactics so that the helper does not
					// join as a leader.
					helperTactics.isLeader = false;
					result.MonsterHelperList.Add(new MonsterHelperInfo { MonsterInfo = monster, Tactics = helperTactics });
					// A monster helper is a single monster, while a raid helper takes every member
					// that is found.
					if (_helperType == BattleHelperType.Monster)
						break;
				}
			}
			Close(result);
			return true;
		});
	}

	void Cancel()
	{
		Close(null);
	}

	void Close(CallbackResult result)
	{
		gameObject.SetActive(false);
		// The callback is cleared before it runs, so a second Close cannot call it again.
		CallbackType callback = _callback;
		_callback = null;
		if (callback != null)
			callback(result);
	}
}
