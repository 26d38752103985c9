/*
 * Drives the colosseum main screen. Show picks the not-joined or joined widget set, resets the
 * rank toggles and opponent area, loads the own-rank list and starts a countdown coroutine; Hide
 * and ClearCache tear that state down. Each of the four rank views (current or previous colosseum,
 * own neighbourhood or top list) fetches through GameClient once and keeps the OK response in a
 * field, so later calls replay it through the same callback until ClearCache runs. The countdown,
 * Battle and SearchOpponent all measure time left as lastStateUpdateTime plus 86400000 minus the
 * current server tick. Opponent search goes through opponentCallWidget, which calls ShowOpponent
 * back once a choice is confirmed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ColosseumMainWidget : MonoBehaviour
{
	public GameObject rewardInfoWindowPrefab;
	public ColosseumRankListWidget rankListWidget;
	public ColosseumOpponentInfoWidget opponentInfo;
	public ColosseumNoOpponentWidget noOpponent;
	public GameObject noRankList;
	public UILabel labelTotalCount;
	public UILabel labelRemainTime;
	public GameObject[] noJoinStateWidget;
	public GameObject[] joinStateWidget;
	public UICheckbox chkPrevRank;
	public UICheckbox chkCurRank;
	public UICheckbox chkTopRank;
	public UICheckbox chkMyRank;
	public GameObject buttonSearch;
	public GameObject buttonNoSearch;
	public GameObject buttonReward;
	public GameObject buttonNoBattle;
	public GameObject buttonBattle;
	public GameObject rewardReady;

	/// <summary>
	/// Row limit passed to GetMyColosseumRankList for both own-rank views.
	/// </summary>
	int _myRankListLimitCount = 7;
	/// <summary>
	/// Row limit for both top-rank views, which always request from rank 1.
	/// </summary>
	int _topRankListLimitCount = 30;

	/// <summary>
	/// Last OK response per view; a non-null field makes the matching Show method skip the request.
	/// Show, Hide and the reward callback null all four through ClearCache.
	/// </summary>
	JsonData _cachedMyRankListResponse = null;
	JsonData _cachedTopRankListResponse = null;
	JsonData _cachedPrevMyRankListResponse = null;
	JsonData _cachedPrevTopRankListResponse = null;


	public void Show()
	{
		// Cleared first so each Show fetches fresh ranking data instead of replaying responses
		// from an earlier visit.
		ClearCache();

		ColosseumSceneParam colosseumSceneParam = SceneParam.Instance<ColosseumSceneParam>();
		ColosseumStateInfo colosseumInfo = ColosseumScene.Instance.Info;

		gameObject.SetActive(true);
		rewardReady.SetActive(false);
		opponentCallWidget.gameObject.SetActive(false);

		noOpponent.Hide();
		opponentInfo.Hide();

		// Stops a countdown left from an earlier Show, since both branches below start a new one.
		StopAllCoroutines();

		// 참여하지 않은 상태
		if (colosseumInfo.needToJoin == true)
		{
			for (int i = 0; i < noJoinStateWidget.Length; ++i)
			{
				noJoinStateWidget[i].SetActive(true);
			}

			for (int i = 0; i < joinStateWidget.Length; ++i)
			{
				joinStateWidget[i].SetActive(false);
			}

			// The flag is cleared before the request so a later Show does not join again; an OK
			// response refreshes the whole scene through ColosseumScene.Refresh.
			if (true == colosseumSceneParam.AutoJoin)
			{
				colosseumSceneParam.AutoJoin = false;
				GameRequestCallback requestCallback = new GameRequestCallback((responseType, response) =>
				{
					if (responseType == ResponseType.OK)
					{
						ColosseumScene.Instance.Refresh();
						return true;
					}

					return false;
				});
				GameClient.Instance.JoinColosseum(colosseumInfo.colosseumUid, requestCallback);
			}

			// 랭킹 설정
			CheckMyRankButton();
			// The toggles were just forced to current colosseum and own rank, so the matching view
			// is loaded.
			ShowMyRank();

			// 종료시간 설정
			StartCoroutine("UpdateRemainTime");
		}
		// 참여상태
		else
		{
			for (int i = 0; i < noJoinStateWidget.Length; ++i)
			{
				noJoinStateWidget[i].SetActive(false);
			}

			for (int i = 0; i < joinStateWidget.Length; ++i)
			{
				joinStateWidget[i].SetActive(true);
			}

			// 상대가 선택되지 않음
			noOpponent.Show();

			// 전투 버튼 상태 설정
			buttonBattle.SetActive(false);
			// Battle stays disabled until an opponent is confirmed; ShowOpponent swaps these two
			// buttons.
			buttonNoBattle.SetActive(true);

			// 보상받기 버튼 상태 설정
			buttonReward.SetActive(false);

			// 랭킹 설정
			CheckMyRankButton();
			ShowMyRank();

			// 종료시간 설정
			StartCoroutine("UpdateRemainTime");
		}
	}

	/// <summary>
	/// force is passed on to opponentInfo.Hide, where it also clears the barrel and plate; the rank
	/// caches are dropped too.
	/// </summary>
	public void Hide(bool force = false)
	{
		gameObject.SetActive(false);

		noOpponent.Hide();
		opponentInfo.Hide(force);

		ClearCache();
	}

	public void ClearCache()
	{
		_cachedMyRankListResponse = null;
		_cachedTopRankListResponse = null;
		_cachedPrevMyRankListResponse = null;
		_cachedPrevTopRankListResponse = null;
	}



	/// <summary>
	/// Rewrites labelRemainTime once per second. Once the deadline has passed it shows a notice
	/// whose confirm action requests the colosseum reward, then leaves the loop, so the notice is
	/// shown once per coroutine run.
	/// </summary>
	IEnumerator UpdateRemainTime()
	{
		while (true)
		{
			ColosseumStateInfo colosseumInfo = ColosseumScene.Instance.Info;

			long nextStateUpdateTime = colosseumInfo.lastStateUpdateTime + 86400000L;
			long diff = nextStateUpdateTime - TimeUtil.GetCurrentServerTick();
			// A diff of exactly 0 still formats a time here, while Battle and SearchOpponent
			// already treat 0 as ended.
			if (diff < 0)
			{
				labelRemainTime.text = Localizer.LT("code.colosseummainwidget.cs.1");

				NoticeWindow.Show
				(
					Localizer.LT("code.colosseummainwidget.cs.5"), delegate()
					{
						// GetReward 가능 상태
						GameRequestCallback callback = delegate(ResponseType responseType, JsonData data)
						{
							if (responseType == ResponseType.OK)
							{
								// Mails sent with the reward are appended to the session mail list
								// and re-sorted by time; a missing key or null list leaves the
								// mail list as it was.
								if (data.Contains("sentMails"))
								{
									List<MailSchema> mailList = Serialize.deserializeListFromJson<MailSchema>(data["sentMails"]);
									if (mailList != null)
									{
										for (int i = 0; i < mailList.Count; ++i)
										{
											Session.Instance.teamInfo.mailList.Add(mailList[i]);
										}
										Session.Instance.teamInfo.sortMailByTime();
									}
								}

								// Cached rank lists are dropped before the refresh so it cannot
								// redraw from earlier responses.
								ClearCache();

								ColosseumScene.Instance.Refresh();

								return true;
							}

							return false;
						};

						GameClient.Instance.GetColosseumReward(callback);
					},
					NoticeWindow.NoticeType.Info
				);
				yield break;
			}

			string time = TimeUtil.GetRemainTimeString(diff);
			labelRemainTime.text = string.Format("{0}", time);
			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Sets both the current and the default checked state, so the toggles show current colosseum
	/// and own rank whatever was chosen before.
	/// </summary>
	void CheckMyRankButton()
	{
		chkPrevRank.isChecked = chkPrevRank.startsChecked = false;
		chkCurRank.isChecked = chkCurRank.startsChecked = true;
		chkTopRank.isChecked = chkTopRank.startsChecked = false;
		chkMyRank.isChecked = chkMyRank.startsChecked = true;
	}

	/// <summary>
	/// Maps the two toggle pairs to one of four views: previous and top to ShowPrevTopRank,
	/// previous and own to ShowPrevMyRank, current and top to ShowTopRank, current and own to
	/// ShowMyRank. Only chkPrevRank and chkTopRank are read.
	/// </summary>
	void ShowRankInCurrentSetting()
	{
		// 이전 랭킹
		if (chkPrevRank.isChecked)
		{
			// 최고 순위
			if (chkTopRank.isChecked)
			{
				ShowPrevTopRank();
			}
			// 내 순위
			else
			{
				ShowPrevMyRank();
			}
		}
		else
		{
			// 최고 순위
			if (chkTopRank.isChecked)
			{
				ShowTopRank();
			}
			// 내 순위
			else
			{
				ShowMyRank();
			}
		}
	}

	/// <summary>
	/// Rewrites rank on every entry of a list around the session team. The first entry's rank is
	/// myRankNo minus the team's index; if the team is not found the index stays 0, so the first
	/// entry takes myRankNo. Entries with equal score share the rank of the first in their run, and
	/// the next score skips ahead. Example: myRankNo 5 at index 2 with scores 100, 90, 90, 80 gives
	/// ranks 3, 4, 4, 6.
	/// </summary>
	void SetupRankListAsMyRank(int myRankNo, List<ColosseumRankInfo> rankList)
	{
		int myIndex = 0;
		for (int i = 0; i < rankList.Count; ++i)
		{
			if (rankList[i].teamName == Session.Instance.TeamName)
			{
				myIndex = i;
				rankList[i].rank = myRankNo;
				break;
			}
		}

		// 랭킹 설정
		int rank = myRankNo - myIndex;

		int lastRank = -1;
		int lastScore = -1;
		for (int i = 0; i < rankList.Count; ++i)
		{
			ColosseumRankInfo info = rankList[i];

			if (lastScore != info.score)
			{
				lastRank = rank;
				lastScore = info.score;
			}
			info.rank = lastRank;
			++rank;
		}
	}

	/// <summary>
	/// Same tie rule counting from 1: scores 50, 50, 40 become ranks 1, 1, 3.
	/// </summary>
	void SetupRankListAsTopRank(List<ColosseumRankInfo> rankList)
	{
		// 랭킹 설정
		int rank = 1;

		int lastRank = -1;
		int lastScore = -1;

		for (int i = 0; i < rankList.Count; ++i)
		{
			ColosseumRankInfo info = rankList[i];

			if (lastScore != info.score)
			{
				lastRank = rank;
				lastScore = info.score;
			}

			info.rank = lastRank;
			++rank;
		}
	}

	/// <summary>
	/// A null or empty list shows noRankList in place of the list; the BadRequest branches pass
	/// null to get here.
	/// </summary>
	void UpdateRankListUI(List<ColosseumRankInfo> rankList)
	{
		if (rankList == null || rankList.Count == 0)
		{
			noRankList.SetActive(true);
			rankListWidget.gameObject.SetActive(false);
		}
		else
		{
			rankListWidget.gameObject.SetActive(true);
			rankListWidget.Load(rankList);
			noRankList.SetActive(false);
		}
	}

	/// <summary>
	/// Own-rank list of the previous colosseum, keyed by prevColosseumUid. On a cache hit the
	/// callback runs at once with OK and the stored response; BadRequest shows the empty
	/// placeholder and caches nothing.
	/// </summary>
	void ShowPrevMyRank()
	{
		GameRequestCallback callback = delegate(ResponseType responseType, JsonData response)
		{
			if (responseType == ResponseType.OK)
			{
				_cachedPrevMyRankListResponse = response;

				int myRankNo = (int)response["myRankNo"];
				List<ColosseumRankInfo> rankList = Serialize.deserializeListFromJson<ColosseumRankInfo>(response["rankList"]);
				int totalCount = (int)response["totalCount"];

				SetupRankListAsMyRank(myRankNo, rankList);
				UpdateRankListUI(rankList);

				return true;
			}
			else if (responseType == ResponseType.BadRequest)
			{
				UpdateRankListUI(null);
				return true;
			}

			return false;
		};

		if (_cachedPrevMyRankListResponse == null)
		{
			GameClient.Instance.GetMyColosseumRankList(ColosseumScene.Instance.Info.prevColosseumUid, _myRankListLimitCount, callback);
		}
		else
		{
			callback(ResponseType.OK, _cachedPrevMyRankListResponse);
		}
	}

	/// <summary>
	/// Top list of the previous colosseum, with the same caching and BadRequest handling as
	/// ShowPrevMyRank.
	/// </summary>
	void ShowPrevTopRank()
	{
		GameRequestCallback callback = delegate(ResponseType responseType, JsonData response)
		{
			if (responseType == ResponseType.OK)
			{
				_cachedPrevTopRankListResponse = response;

				List<ColosseumRankInfo> rankList = Serialize.deserializeListFromJson<ColosseumRankInfo>(response["rankList"]);

				SetupRankListAsTopRank(rankList);
				UpdateRankListUI(rankList);

				return true;
			}
			else if (responseType == ResponseType.BadRequest)
			{
				UpdateRankListUI(null);
				return true;
			}

			return false;
		};

		if (_cachedPrevTopRankListResponse == null)
		{
			GameClient.Instance.GetTopColosseumRankList(ColosseumScene.Instance.Info.prevColosseumUid, 1, _topRankListLimitCount, callback);
		}
		else
		{
			callback(ResponseType.OK, _cachedPrevTopRankListResponse);
		}
	}

	/// <summary>
	/// Own-rank view of the current colosseum; of the four views, only this one also sets the
	/// session's lastColosseumRank and labelTotalCount.
	/// </summary>
	void ShowMyRank()
	{
		GameRequestCallback callback = delegate(ResponseType responseType, JsonData response)
		{
			if (responseType == ResponseType.OK)
			{
				_cachedMyRankListResponse = response;

				int myRankNo = (int)response["myRankNo"];
				List<ColosseumRankInfo> rankList = Serialize.deserializeListFromJson<ColosseumRankInfo>(response["rankList"]);
				int totalCount = (int)response["totalCount"];
				// A myRankNo of 0 is stored as one past the total, e.g. totalCount 120 gives
				// lastColosseumRank 121.
				if (myRankNo == 0)
				{
					Session.Instance.teamInfo.lastColosseumRank = totalCount + 1;
				}
				else
				{
					Session.Instance.teamInfo.lastColosseumRank = myRankNo;
				}

				labelTotalCount.text = string.Format(Localizer.LT("code.colosseummainwidget.cs.2"), totalCount);

				SetupRankListAsMyRank(myRankNo, rankList);
				UpdateRankListUI(rankList);

				return true;
			}
			else if (responseType == ResponseType.BadRequest)
			{
				UpdateRankListUI(null);
				return true;
			}

			return false;
		};

		if (_cachedMyRankListResponse == null)
		{
			GameClient.Instance.GetMyColosseumRankList(ColosseumScene.Instance.Info.colosseumUid, _myRankListLimitCount, callback);
		}
		else
		{
			callback(ResponseType.OK, _cachedMyRankListResponse);
		}
	}

	/// <summary>
	/// Top list of the current colosseum, same flow as ShowPrevTopRank but keyed by colosseumUid.
	/// </summary>
	void ShowTopRank()
	{
		GameRequestCallback callback = delegate(ResponseType responseType, JsonData response)
		{
			if (responseType == ResponseType.OK)
			{
				_cachedTopRankListResponse = response;

				List<ColosseumRankInfo> rankList = Serialize.deserializeListFromJson<ColosseumRankInfo>(response["rankList"]);

				SetupRankListAsTopRank(rankList);
				UpdateRankListUI(rankList);

				return true;
			}
			else if (responseType == ResponseType.BadRequest)
			{
				UpdateRankListUI(null);
				return true;
			}

			return false;
		};

		if (_cachedTopRankListResponse == null)
		{
			GameClient.Instance.GetTopColosseumRankList(ColosseumScene.Instance.Info.colosseumUid, 1, _topRankListLimitCount, callback);
		}
		else
		{
			callback(ResponseType.OK, _cachedTopRankListResponse);
		}
	}

	/// <summary>
	/// Refuses to start once the deadline is reached; otherwise loads the selected opponent's
	/// colosseum team and hands it to the battle scene.
	/// </summary>
	void Battle()
	{
		ColosseumStateInfo colosseumInfo = ColosseumScene.Instance.Info;

		long nextStateUpdateTime = colosseumInfo.lastStateUpdateTime + 86400000L;
		long diff = nextStateUpdateTime - TimeUtil.GetCurrentServerTick();
		if (diff <= 0)
		{
			NoticeWindow.Show(Localizer.LT("code.colosseummainwidget.cs.5"), NoticeWindow.NoticeType.Error);
			return;
		}
			
		// Read before the request so the callback uses the opponent that was selected when the
		// request was sent.
		string opponentTeamName = SceneParam.Instance<ColosseumSceneParam>().SelectedOpponent.teamName;

		GameRequestCallback requestCallback = delegate(ResponseType responseType, JsonData data)
		{
			if (responseType == ResponseType.OK)
			{
				// The team JSON is re-serialised with null pairs kept and rebuilt as a scheme; the
				// first entry of tacticsList, if any, becomes the active tactics before refresh.
				MonsterTeamScheme scheme = MonsterTeamScheme.create(data["teamInfo"].ToJson(/*indent=*/false, /*includeNullPair=*/true));
				if (scheme.tacticsList.Count > 0)
					scheme.tactics = scheme.tacticsList[0];
				scheme.refresh();

				ColosseumBattleSceneParam colosseumBattleParam = SceneParam.NewInstance<ColosseumBattleSceneParam>();
				colosseumBattleParam.ColosseumUid = ColosseumScene.Instance.Info.colosseumUid;
				colosseumBattleParam.TargetTeamName = opponentTeamName;
				colosseumBattleParam.blueScheme = scheme;
				GameClient.Instance.GetBattleRandSeedAndGoToBattleScene(colosseumBattleParam);

				return true;
			}

			return true;
		};
		GameClient.Instance.GetTeamInfoForBattle(
			opponentTeamName,
			TeamInfoTacticsType.Colosseum,
			/*useLimitCount*/true,
			requestCallback
		);
	}

	void ShowRewardInfo()
	{
		ColosseumRewardInfoWindow window = UIUtil.AttachToCamera<ColosseumRewardInfoWindow>(rewardInfoWindowPrefab);

		window.Show(ColosseumScene.Instance.Info.colosseumType);
	}

	void GetReward()
	{
	}

	/// <summary>
	/// Same deadline guard as Battle; otherwise opens opponentCallWidget, which reuses or fetches
	/// the opponent list.
	/// </summary>
	void SearchOpponent()
	{
		ColosseumStateInfo colosseumInfo = ColosseumScene.Instance.Info;

		long nextStateUpdateTime = colosseumInfo.lastStateUpdateTime + 86400000L;
		long diff = nextStateUpdateTime - TimeUtil.GetCurrentServerTick();
		if (diff <= 0)
		{
			NoticeWindow.Show(Localizer.LT("code.colosseummainwidget.cs.5"), NoticeWindow.NoticeType.Error);
			return;
		}
		
		opponentCallWidget.gameObject.SetActive(true);
		opponentCallWidget.GetColosseumOpponent();
		// The refresh cost from the balance table is shown with a leading minus sign.
		opponentCallWidget.labelRefreshPrice.text = string.Format("-{0}", Core.BalanceManager.getStageTable().colosseumCommonInfo.colosseumOpponentRefreshPrice);
	}

	public ColosseumOpponentCallWidget opponentCallWidget;
	/// <summary>
	/// Called from the call widget's Confirm after SelectedOpponent is set; swaps the placeholder
	/// for the opponent display, replays the barrel effect and enables Battle.
	/// </summary>
	public void ShowOpponent()
	{
		// 아이콘 표시
		noOpponent.Hide();
		opponentInfo.Show(SceneParam.Instance<ColosseumSceneParam>().SelectedOpponent);

		// 상대 등장 연출
		opponentInfo.openBarrelEffect.Reset();
		UISoundPack.Instance.PlaySound(UISoundType.BarrelBreak);

		// 전투 버튼 표시
		buttonBattle.SetActive(true);
		buttonNoBattle.SetActive(false);
	}

	void Join()
	{
		// The edit mode is stored in the shared scene param before the tactics scene is loaded.
		SceneParam.Instance<TacticsSceneParam>().EditMode = TacticsEditModeType.Colosseum;
		SceneLoader.Instance.Load(SceneType.Tactics);
	}
}
