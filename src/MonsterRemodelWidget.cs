/*
 * Drives the remodel screen for the main monster chosen in the training center. On enable it reads
 * the selected monster from the scene parameters, fills the info widget, previews the next level
 * in the result widget, and shows the action or no-action button with prices. DoRemodel asks for
 * confirmation, checks remodel points and sends the request. On success it applies the new gold
 * and points, raises the monster's remodel level locally, and refreshes the views between the
 * battle power before and after snapshots.
 */
using UnityEngine;
using Core;
using static Core.Reward;

public class MonsterRemodelWidget : TrainingCenterMenuContextBase
{
	public MonsterInfoWidget monsterInfo;

	public UILabel labelRemodelGoldPrice;
	public UILabel labelRemodelAgainGoldPrice;
	public UILabel labelRemodelPoint;

	public GameObject buttonAction;
	public GameObject buttonNoAction;

	public GameObject confirmMenu;

	public MonsterRemodelResultWidget resultWidget;

	public UILabel labelRemodelLevelDecTitle;
	
	private MonsterInfo _monsterInfo;
	/// <summary>
	/// Set by SetMonsterRemodelMenu and read by DoRemodel's callback to cap the level increase.
	/// </summary>
	private int _maxRemodelLevel;
	private void OnEnable()
	{
		Invalidate();
	}

	public override void Invalidate()
	{
		TrainingCenterSceneParams param = SceneParam.Instance<TrainingCenterSceneParams>();
		_monsterInfo = param.GetSelectedMonster(SelectTrainingMonsterType.MainMonster);
		OnSelectMonster(_monsterInfo);
	}

	public override void SelectMainMonster()
	{
		SelectTrainingMonsterSceneParams param = SceneParam.Instance<SelectTrainingMonsterSceneParams>();
		param.SelectType = SelectTrainingMonsterType.MainMonster;

		SceneLoader.Instance.Load(SceneType.SelectTrainingMonster);
	}

	private void OnSelectMonster(MonsterInfo info)
	{
		if (_monsterInfo != null)
		{
			if (monsterInfo != null)
			{
				monsterInfo.Set(info);
			}

			if (resultWidget != null)
			{
				// clone
				var infoForResult = Serialize.deserializeFromJson<MonsterInfo>(Serialize.serializeToJson(_monsterInfo));
				// The preview gets a recalculated copy so the result widget cannot change the
				// selected monster.
				infoForResult.applyAndCalcAll();
				resultWidget.Set(infoForResult);
				SetMonsterRemodelMenu(_monsterInfo);
			}

		}
		else
		{
			if (monsterInfo != null)
			{
				monsterInfo.Set(null);
			}

			if (resultWidget != null)
			{
				resultWidget.Set(null);
			}
		}
	}

	private void SetMonsterRemodelMenu(MonsterInfo info)
	{
		// Below the cap, the action button and the costs for the current level are shown; at the
		// cap, only the no-action button and the max level title.
		_maxRemodelLevel = BalanceManager.getMonsterParameter().getMaxRemodelLevel (info.grade);
		
		if (info.remodelLevel < _maxRemodelLevel)
		{
			buttonAction.SetActive(true);
			buttonNoAction.SetActive(false);
			if (labelRemodelGoldPrice != null && labelRemodelAgainGoldPrice != null && labelRemodelPoint != null)
			{
				// Both gold labels show the same price for the current remodelLevel with a leading
				// minus, e.g. "-500".
				labelRemodelGoldPrice.text = string.Format("-{0}", BalanceManager.getMonsterParameter().calcRemodelGoldPrice(info.remodelLevel));
				labelRemodelAgainGoldPrice.text = string.Format("-{0}", BalanceManager.getMonsterParameter().calcRemodelGoldPrice(info.remodelLevel));
				labelRemodelPoint.text = string.Format("-{0}", BalanceManager.getMonsterParameter().calcRemodelPoint(info.remodelLevel));
			}
			if (labelRemodelLevelDecTitle != null)
			{
				labelRemodelLevelDecTitle.text = string.Format(Localizer.LT("code.monsterremodelwidget.cs.4"), info.remodelLevel, info.remodelLevel+1);
			}
		}
		else
		{
			if (labelRemodelLevelDecTitle != null)
			{
				labelRemodelLevelDecTitle.text = string.Format(Localizer.LT("code.monsterremodelwidget.cs.5"), _maxRemodelLevel);
			}
			buttonAction.SetActive(false);
			buttonNoAction.SetActive(true);
		}
	}

	void DoRemodel()
	{
		GameRequestCallback callback = delegate (ResponseType responseType, LitJson.JsonData response)
        {
            if (responseType == ResponseType.OK)
            {
                int newGold = (int)response["newGold"];
                int newRemodelPoint = (int)response["newRemodelPoint"];
                long newLastUseRemodelPointTime = (long)response["newLastUseRemodelPointTime"];
                // The cost logs subtract the new values from the session's old ones, so they must
                // run before the session is overwritten below.
                Logger.Log("cost: " + (Session.Instance.teamInfo.gold - newGold));
                Logger.Log("cost: " + (Session.Instance.teamInfo.curRemodelPoint - newRemodelPoint));
                Session.Instance.teamInfo.gold = newGold;
                Session.Instance.teamInfo.curRemodelPoint = newRemodelPoint;
                Session.Instance.teamInfo.lastUseRemodelPointTime = newLastUseRemodelPointTime;
                InfoBar.Refresh();

                // 강화전 배틀포인트 확인
                TrainingCenterScene.Instance.BattlePowerUpWidget.Before(_monsterInfo);
                
                // The before snapshot above has to come before this local level raise; randSeed is
                // set to -1 and stats are recalculated, matching the preview in the result widget.
                _monsterInfo.randSeed = -1;
                _monsterInfo.remodelLevel = _monsterInfo.remodelLevel < _maxRemodelLevel ? _monsterInfo.remodelLevel + 1 : _maxRemodelLevel;
                _monsterInfo.applyAndCalcAll();

                UISoundPack.Instance.PlaySound(UISoundType.TrainingSuccess);
				// Music drops to 0.1 for the length of the success sound.
				SoundPlayer.Instance.SetMusicVolumeRate(0.1f,  UISoundPack.Instance.GetLength(UISoundType.TrainingSuccess));
                resultWidget.Set(_monsterInfo);
                SetMonsterRemodelMenu(_monsterInfo);
    
                resultWidget.OnConfirm();
                monsterInfo.Invalidate();

                // 강화후 배틀포인트 확인
                TrainingCenterScene.Instance.BattlePowerUpWidget.After();
                
                // An optional rewardInfo in the response is applied to the session.
                RewardInfo reward = response.Contains("rewardInfo") ? Serialize.deserializeFromJson<RewardInfo>(response["rewardInfo"].ToJson()) : null;
				if (reward != null)
				{
					Session.Instance.applyBattleReward(reward);
				}
                
                // Returns true only for an OK response; any other response type returns false
                // without touching state.
                return true;
            }
            return false;
		};

		MessageWindowCallback callbackMessageWindow = delegate (MessageWindowResultType result)
		{
			if (result == MessageWindowResultType.Confirm) 
			{
				// Checked locally on confirm; with zero or fewer points no request is sent and an
				// error notice appears.
				if (Session.Instance.teamInfo.curRemodelPoint <= 0)
				{
					NoticeWindow.Show (Localizer.LT("code.monsterremodelwidget.cs.6"), NoticeWindow.NoticeType.Error);
					return;
				}
	
                // The request carries the current remodel level, which is raised only after the
                // server answers.
                GameClient.Instance.RemodelMonster(_monsterInfo._id, _monsterInfo.remodelLevel, callback);
			}
        };
		MessageWindow.Show (Localizer.LT("code.monsterremodelwidget.cs.1"), callbackMessageWindow);
	}
}
