/*
 * Drives the world-boss screen for the Emerging and Completing states, reading all data from
 * WorldBossScene.Instance.Info, which must be set before Show. Show fills the name, battle-limit
 * and energy labels, asks the server for the ranks around the player, and sets the battle and
 * reward buttons by state. It also starts a once-per-second countdown and, after a one-second
 * delay, spawns the boss model under bossHolder. Hide destroys that model. GetReward applies the
 * returned currencies, monsters and items to the session, shows a single reward window, and
 * refreshes the scene when that window is closed.
 */
using UnityEngine;
using System.Collections;
using Core;
using LitJson;
using System.Collections.Generic;

public class WorldBossMainWidget : UnityEngine.MonoBehaviour {
	public GameObject rewardInfoWindowPrefab;
	
	public WorldBossRankListWidget rankListWidget;
	public GameObject noRankList;
	
	public UILabel labelName;
	public UILabel labelTotalCount;
	public UILabel labelBattleLimitCount;
	public UILabel labelRemainTime;
	public UILabel labelDecEnergy;
	
	public GameObject buttonReward;
	public GameObject buttonNoBattle;
	public GameObject buttonBattle;

    public GameObject rewardReady;

	public Transform bossHolder;
	
	Appearance mBoss;
	
	/// <summary>
	/// This count is sent to the server as the neighbour window and is also used to number ranks on
	/// each side of the player.
	/// </summary>
	private int myRankListLimitCount = 5;
	
	public void Show() {
		gameObject.SetActive(true);

        rewardReady.SetActive(false);
		
		WorldBossStateInfo info = WorldBossScene.Instance.Info;
		labelName.text = StringResourceManager.localize(string.Format("MonsterRace_{0}", info.bossType));
		labelBattleLimitCount.text = string.Format("{0}회", info.battleLimitCount);
		int decEnergy =  BalanceManager.getStageTable().findWorldBoss(info.bossType).decEnergyAmount;
		labelDecEnergy.text = string.Format("-{0}", decEnergy);
		
		ShowMyRank();
		
		// Only Emerging and Completing set the buttons; any other state leaves them as they were.
		if(info.state == WorldBossState.Emerging) {
			if(info.battleRemainCount > 0) {
				buttonBattle.SetActive(true);
				buttonNoBattle.SetActive(false);
			}
			else {
				buttonBattle.SetActive(false);
				buttonNoBattle.SetActive(true);
			}
			
			buttonReward.SetActive(false);
			
			// Stopping first keeps a repeated Show from running two countdowns. It also cancels a
			// CreateBoss still waiting from an earlier Show.
			StopAllCoroutines();
			StartCoroutine(UpdateRemainTime());
		}
		else if(info.state == WorldBossState.Completing) {
            rewardReady.SetActive(true);
			buttonReward.SetActive(true);

			buttonBattle.SetActive(false);
			buttonNoBattle.SetActive(false);

			StopAllCoroutines();
			StartCoroutine(UpdateRemainTime());
		}
		
		// Started after StopAllCoroutines so this call cannot cancel it. Each Show spawns a new
		// model, but only Hide destroys the one held in mBoss.
		StartCoroutine(CreateBoss());
	}
	
	IEnumerator CreateBoss() {
		// 약간의 지연시간이 있어야만 버그 없이 잘 출력됨
		yield return new WaitForSeconds(1.0f);

        // Info is read after the delay, so the boss type is whatever Refresh has stored by then.
        WorldBossStateInfo worldBossInfo = WorldBossScene.Instance.Info;

        // The model is parented to bossHolder and placed at its local origin.
        mBoss = Appearance.Create(worldBossInfo.bossType, 0);
        mBoss.transform.parent = bossHolder;
        mBoss.transform.localPosition = Vector3.zero;
    }

	public void Hide() {
		gameObject.SetActive(false);
		
		if(mBoss != null) {
			Destroy(mBoss.gameObject);
		}
	}
	
	/// <summary>
	/// Info is re-read on every pass, so a Refresh that replaces Info changes the countdown. The
	/// loop ends without changing the label when the time runs out, and exits at once for any other
	/// state.
	/// </summary>
	IEnumerator UpdateRemainTime() {
		
		while(true) {
			WorldBossStateInfo info = WorldBossScene.Instance.Info;
			
			// Elapsed time since the last state change, in server-tick units. The remaining time
			// is keepTime minus this value: with keepTime 3600 and diff 600 the remainder is 3000.
			long diff = TimeUtil.GetCurrentServerTick() - info.lastStateUpdateTime;
			
			int keepTime = 0;
			if(info.state == WorldBossState.Emerging) {
				keepTime = BalanceManager.getStageTable().worldBossCommonInfo.emergingKeepTime;
			}
			else if(info.state == WorldBossState.Completing) {
				keepTime =  BalanceManager.getStageTable().worldBossCommonInfo.completingKeepTime;
			}
			else {
				yield break;
			}
			
			long remain = keepTime - diff;
			
			if(remain <= 0)
				break;
			
			if(info.state == WorldBossState.Emerging) {
				labelRemainTime.text = string.Format("종료까지 {0}", TimeUtil.GetRemainTimeString(remain, false));
			}
			else if(info.state == WorldBossState.Completing) {
				labelRemainTime.text = string.Format("보상 마감까지 {0}", TimeUtil.GetRemainTimeString(remain, false));
			}
			
			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// The server returns a slice of the ranking around the player. The player's row is found by
	/// team name and gets myRankNo, and rows up to myRankListLimitCount away on each side get
	/// myRankNo minus or plus their distance. For example, with myRankNo 42 at index 3, indices 0–2
	/// get 39–41 and indices 4 onward get 43 and up.
	/// </summary>
	void ShowMyRank() {
		GameRequestCallback cb = delegate(ResponseType responseType, JsonData response) {
			if(responseType == ResponseType.OK) {
				List<WorldBossRankInfo> rankList = Serialize.deserializeListFromJson<WorldBossRankInfo>(response["rankList"]);
				int myScore = (int)response["myScore"];
				int myRankNo = (int)response["myRankNo"];
				int totalCount = (int)response["totalCount"];
				
				// If no row matches the team name, myIndex stays 0 and no row gets myRankNo. Rows
				// 1 to 5 are still numbered from myRankNo + 1.
				int myIndex = 0;
				for(int i=0; i<rankList.Count; ++i) {
					if(rankList[i].teamName == Session.Instance.TeamName) {
						myIndex = i;
						rankList[i].rank = myRankNo;
						break;
					}
				}
				
				// Rows more than myRankListLimitCount away keep the rank they had after
				// deserialization.
				for(int i=1; i<=myRankListLimitCount; ++i) {
					int idx1 = myIndex - i;
					int idx2 = myIndex + i;
					
					if(idx1 >= 0 && idx1 < rankList.Count)
						rankList[idx1].rank = myRankNo - i;

					if(idx2 >= 0 && idx2 < rankList.Count)
						rankList[idx2].rank = myRankNo + i;
				}
				
				labelTotalCount.text = string.Format("총 {0}팀 참여중", totalCount);
				
				if(rankList.Count == 0) {
					noRankList.SetActive(true);
					rankListWidget.gameObject.SetActive(false);
				}
				else {
					rankListWidget.gameObject.SetActive(true);
					rankListWidget.Load(rankList);
					noRankList.SetActive(false);
				}
				
				return true;
			}
			else {
				return false;
			}
		};
		
		GameClient.Instance.GetMyWorldBossRankList(WorldBossScene.Instance.Info.bossUid, myRankListLimitCount, cb);
	}
	
	/// <summary>
	/// Numbers the rows by list position, starting from 1, instead of using server rank numbers.
	/// </summary>
	void ShowTopRank() {
		GameRequestCallback cb = delegate(ResponseType responseType, JsonData response) {
			if(responseType == ResponseType.OK) {
				List<WorldBossRankInfo> rankList = Serialize.deserializeListFromJson<WorldBossRankInfo>(response["rankList"]);
				for(int i=0; i<rankList.Count; ++i) {
					rankList[i].rank = i+1;
				}
				
				if(rankList.Count == 0) {
					noRankList.SetActive(true);
					rankListWidget.gameObject.SetActive(false);
				}
				else {
					rankListWidget.gameObject.SetActive(true);
					rankListWidget.Load(rankList);
					noRankList.SetActive(false);
				}
				
				return true;
			}
			else {
				return false;
			}
		};
		
		GameClient.Instance.GetTopWorldBossRankList(WorldBossScene.Instance.Info.bossUid, cb);
	}
	
	/// <summary>
	/// Passes the boss uid and type in a fresh scene parameter; the client fetches a random seed
	/// and then switches to the battle scene.
	/// </summary>
	void Battle() {
		WorldBossBattleSceneParam param = SceneParam.NewInstance<WorldBossBattleSceneParam>();
		param.WorldBossUid = WorldBossScene.Instance.Info.bossUid;
		param.WorldBossType = WorldBossScene.Instance.Info.bossType;
		
		GameClient.Instance.GetBattleRandSeedAndGoToBattleScene(param);
	}

	void ShowRewardInfo() {
		// The window prefab is created under the UI camera, and Show fills it for the current boss
		// type.
		var window = UIUtil.AttachToCamera<WorldBossRewardInfoWindow>(rewardInfoWindowPrefab);
		window.Show(WorldBossScene.Instance.Info.bossType);
	}

	void GetReward() {
		GameClient.Instance.GetWorldBossReward(WorldBossScene.Instance.Info.bossUid, delegate(ResponseType responseType, JsonData response) {
			if(responseType == ResponseType.OK) {
				int newGold = (int)response["newGold"];
				int newCrystal = (int)response["newCrystal"];
				List<MonsterReward> monsterRewards = MonsterReward.CreateList(response["monsterRewards"]);
				List<ItemSchema> itemRewards = Serialize.deserializeListFromJson<ItemSchema>(response["addedItems"].ToJson());
				int seed = (int)response["seed"];

				// apply
				int addedGold = newGold - Session.Instance.teamInfo.gold;
				// addedGold was taken before this overwrite: if the player had 1000 and the server
				// returns 1500, the window shows 500.
				Session.Instance.teamInfo.gold = newGold;
				
				// The crystal gain is worked out the same way, from the stored crystal before it
				// is replaced.
				int addedCrystal = newCrystal - Session.Instance.teamInfo.crystal;
				Session.Instance.teamInfo.crystal = newCrystal;
				
				// applyMonsterRewards fills this list with uids, and the first uid is used for the
				// monster reward window.
				List<string> createdMonsterUids = new List<string>();
				if(monsterRewards.Count > 0) {
					Session.Instance.applyMonsterRewards(seed, monsterRewards, createdMonsterUids);
				}
				if(itemRewards.Count > 0) {
					// The list returned by applyItemRewards replaces the parsed list, and the
					// window below reads from it.
					itemRewards = Session.Instance.applyItemRewards(itemRewards);
				}
				
				// Only one window is shown, in the order gold, crystal, monster, item. If none of
				// these is positive, no window opens and the scene is not refreshed from here.
				if(addedGold > 0) {
					RewardWindow.Show_Gold(addedGold, delegate {
						WorldBossScene.Instance.Refresh();
					});
				}
				else if(addedCrystal > 0) {
					RewardWindow.Show_Crystal(addedCrystal, delegate {
						WorldBossScene.Instance.Refresh();
					});
				}
				else if(monsterRewards.Count > 0) {
					
					RewardWindow.Show_Monster(Session.Instance.teamInfo.findMonster(createdMonsterUids[0]), delegate {
						WorldBossScene.Instance.Refresh();
					});
				}
				else if(itemRewards.Count > 0) {
					
					RewardWindow.Show_Item(itemRewards[0].itemType, itemRewards[0].numItems, delegate {
						WorldBossScene.Instance.Refresh();
					});
				}

				// Runs on every successful response, whether or not a reward window opened.
				InfoBar.Refresh();
				
				return true;
			}
			else {
				return false;
			}
		});
	}
}
