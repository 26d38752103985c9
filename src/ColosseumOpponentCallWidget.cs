/*
 * Lists colosseum opponents as pages and lets the player pick one. GetColosseumOpponent reuses the
 * SceneParam opponent list when it holds enough entries and was updated within
 * updateOpponentDelay, and otherwise requests a new list; RefreshOpponent asks for confirmation
 * and then requests a paid refresh. Both fill that shared list, sort it by battle power, point
 * _opponentInfoList at it for CreatePageItem and restart the UpdateRemainTime countdown. Select
 * enables the confirm button, and Confirm stores the choice and calls back into
 * ColosseumMainWidget.ShowOpponent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;

public class ColosseumOpponentCallWidget : PageControl
{
	public ColosseumMainWidget ColosseumMainWidget;
	public GameObject ButtonNoBattle;
	public GameObject ButtonBattle;

	public GameObject HelperPrefab;
	public GameObject ButtonSelect;
	public GameObject ButtonSelectDisable;

	public UILabel labelRemainTime;
	public UILabel labelRefreshPrice;

	/// <summary>
	/// Source for CreatePageItem; after a load it is the same list object as
	/// ColosseumSceneParam.Opponent.
	/// </summary>
	private List<ColosseumOpponentInfo> _opponentInfoList = new List<ColosseumOpponentInfo>();

	public void GetColosseumOpponent()
	{
		// 선택 버튼은 사용 불가
		ButtonSelect.SetActive(false);
		// Confirm stays disabled until Select runs on an item of the rebuilt page.
		ButtonSelectDisable.SetActive(true);

		ColosseumStateInfo colosseumInfo = ColosseumScene.Instance.Info;
		List<ColosseumOpponentInfo> opponentList = SceneParam.Instance<ColosseumSceneParam>().Opponent;

		// Stopped first so only one countdown runs when this is called again, including when the
		// countdown itself calls it.
		StopCoroutine("UpdateRemainTime");

		long diff = TimeUtil.GetCurrentServerTick() - colosseumInfo.lastOpponentUpdateTime;
		// The stored list is reused only if it is large enough and younger than
		// updateOpponentDelay; e.g. with a delay of 600000 and 400000 elapsed, no request is sent.
		if ((opponentList.Count >= Core.BalanceManager.getTeamParameter().colosseumSearchOpponentNum) &&
			(diff < Core.BalanceManager.getStageTable().colosseumCommonInfo.updateOpponentDelay))
		{
			_opponentInfoList = opponentList;
			RefreshPage(opponentList.Count, opponentList.Count);

			StartCoroutine("UpdateRemainTime");
			return;
		}

		GameRequestCallback requestCallback = delegate(ResponseType responseType, JsonData response)
		{
			if (responseType == ResponseType.OK)
			{
				// The shared list is cleared and refilled in place, so SceneParam sees the new
				// opponents; each entry is tagged with the current colosseumUid.
				opponentList.Clear();

				for (int i = 0; i < response["opponents"].Count; ++i)
				{
					ColosseumOpponentInfo info = Serialize.deserializeFromJson<ColosseumOpponentInfo>(response["opponents"][i]);
					info.colosseumUid = colosseumInfo.colosseumUid;

					opponentList.Add(info);
				}

				colosseumInfo.lastOpponentUpdateTime = (long)response["lastOpponentUpdateTime"];

				// Ascending by teamBattlePower, weakest opponent first.
				opponentList.Sort(delegate(ColosseumOpponentInfo a, ColosseumOpponentInfo b)
				{
					return a.teamBattlePower - b.teamBattlePower;
				});

				// 현재 페이지 UI를 갱신
				_opponentInfoList = opponentList;
				RefreshPage(opponentList.Count, opponentList.Count);

				// 타이머 갱신
				StartCoroutine("UpdateRemainTime");

				//	OK
				return true;
			}
			else
			{
				// Any non-OK response closes the widget.
				Close();
				return false;
			}
		};

		GameClient.Instance.GetColosseumOpponent(colosseumInfo.colosseumUid, /*isRefresh:*/false, requestCallback);
	}

	/// <summary>
	/// After the player confirms, requests a new list with isRefresh true; the response also
	/// carries newCrystal, which is written to the session and shown through InfoBar.
	/// </summary>
	void RefreshOpponent()
	{
		// 상대 새로고침
		string message = Localizer.LT("code.colosseumopponentcallwidget.cs.1");
		MessageWindow.Show(message, delegate(MessageWindowResultType result)
		{
			if (result == MessageWindowResultType.Ok)
			{
				StopCoroutine("UpdateRemainTime");

				// 선택 버튼은 사용 불가
				ButtonSelect.SetActive(false);
				ButtonSelectDisable.SetActive(true);

				ColosseumStateInfo colosseumInfo = ColosseumScene.Instance.Info;
				List<ColosseumOpponentInfo> opponentList = SceneParam.Instance<ColosseumSceneParam>().Opponent;

				GameRequestCallback requestCallback = delegate(ResponseType responseType, JsonData response)
				{
					if (responseType == ResponseType.OK)
					{
						int remainCrystal = (int)response["newCrystal"];
						Session.Instance.teamInfo.crystal = remainCrystal;
						InfoBar.Refresh();

						opponentList.Clear();

						for (int i = 0; i < response["opponents"].Count; ++i)
						{
							ColosseumOpponentInfo info = Serialize.deserializeFromJson<ColosseumOpponentInfo>(response["opponents"][i]);
							info.colosseumUid = colosseumInfo.colosseumUid;

							opponentList.Add(info);
						}

						colosseumInfo.lastOpponentUpdateTime = (long)response["lastOpponentUpdateTime"];

						opponentList.Sort(delegate(ColosseumOpponentInfo a, ColosseumOpponentInfo b)
						{
							return a.teamBattlePower - b.teamBattlePower;
						});

						// 현재 페이지 UI를 갱신
						_opponentInfoList = opponentList;
						RefreshPage(opponentList.Count, opponentList.Count);

						// 타이머 갱신
						StartCoroutine("UpdateRemainTime");

						//	OK
						return true;
					}
					else
					{
						Close();
						return false;
					}
				};
				GameClient.Instance.GetColosseumOpponent(colosseumInfo.colosseumUid, /*isRefresh:*/true, requestCallback);
			}
		});
	}

	/// <summary>
	/// Does nothing until Select has run; otherwise records the chosen opponent, shows it on the
	/// main widget and closes.
	/// </summary>
	void Confirm()
	{
		if (_selectedItem == null)
		{
			return;
		}

		SceneParam.Instance<ColosseumSceneParam>().SelectedOpponent = _selectedItem.OpponentInfo;

		ColosseumMainWidget.ShowOpponent();
		Close();
	}

	BattleHelperWidget _selectedItem;
	void Select(GameObject obj)
	{
		_selectedItem = obj.GetComponent<BattleHelperWidget>();

		ButtonSelect.SetActive(true);
		ButtonSelectDisable.SetActive(false);
	}

	/// <summary>
	/// Clears every helper's model viewer, inactive ones included, before deactivating.
	/// </summary>
	public void Close()
	{
		ClearAllModelViewer();
		gameObject.SetActive(false);
	}

	void ClearAllModelViewer()
	{
		BattleHelperWidget[] components = GetComponentsInChildren<BattleHelperWidget>(/*includeInactive:*/true);
		foreach (BattleHelperWidget c in components)
		{
			c.monsterInfoWidget.Set(null);
		}
	}

	/// <summary>
	/// Each second shows whichever comes first, colosseum end or next opponent refresh; e.g. 5000
	/// and 2000 remaining shows 2000. At colosseum end it closes. Once the refresh time passes it
	/// waits 5 seconds and calls GetColosseumOpponent, whose age check now fails, so a new list is
	/// fetched and a fresh countdown replaces this one.
	/// </summary>
	IEnumerator UpdateRemainTime()
	{
		while (true)
		{
			ColosseumStateInfo colosseumInfo = ColosseumScene.Instance.Info;

			// 전체 종료 시간
			long nextStateUpdateTime = colosseumInfo.lastStateUpdateTime + 86400000L;
			long remainedColosseumTime = nextStateUpdateTime - TimeUtil.GetCurrentServerTick();

			// 새로고침 시간
			long remainedOpponentUpdateTime = colosseumInfo.lastOpponentUpdateTime + Core.BalanceManager.getStageTable().colosseumCommonInfo.updateOpponentDelay - TimeUtil.GetCurrentServerTick();

			// 표시할 시간, 갱신될 때까지 표시돼야 할 시간
			long remainTime = remainedColosseumTime < remainedOpponentUpdateTime ? remainedColosseumTime : remainedOpponentUpdateTime;

			// 표시할 텍스트
			string textFmt = Localizer.LT("code.colosseumopponentcallwidget.cs.2");

			// 전체 시간이 지남
			if (remainedColosseumTime <= 0)
			{
				Close();
				yield break;
			}
			// 새로고침 시간이 지남
			else if (remainedOpponentUpdateTime <= 0)
			{
				labelRemainTime.text = Localizer.LT("code.colosseumopponentcallwidget.cs.4");

				yield return new WaitForSeconds(5.0f);
				GetColosseumOpponent();
				yield break;
			}
			// 그 외
			else
			{
				labelRemainTime.text = string.Format(textFmt, TimeUtil.GetRemainTimeString(remainTime, true));
				yield return new WaitForSeconds(1.0f);
			}
		}
	}

	/// <summary>
	/// Builds the page item for itemIndex from _opponentInfoList and names it "[index]"; returns
	/// null if the prefab does not instantiate as a GameObject.
	/// </summary>
	protected override GameObject CreatePageItem(int listIndex, int itemIndex)
	{
		GameObject obj = Instantiate(HelperPrefab) as GameObject;
		if (obj == null)
			return null;

		BattleHelperWidget com = obj.GetComponent<BattleHelperWidget>();
		com.Set(_opponentInfoList[itemIndex]);

		obj.name = string.Format("[{0}]", itemIndex);

		return obj;
	}
}
