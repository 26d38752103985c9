/*
 * Runs the strengthen screen for the main training monster. Enabling it reads the selected monster
 * from the training center scene parameters, writes the choice back, and switches between the no
 * monster, max level and ready states. AutoStrengthen is a coroutine that consumes offering
 * monsters one request at a time and copies each reply into the monster and the session. It then
 * opens a result widget showing the battle power gain, or stops at the first failed reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;
using LitJson;

public class MonsterStrengthenWidget : TrainingCenterMenuContextBase
{
	public MonsterInfoWidget MonsterInfo;
	public GameObject StateOk;
	public GameObject StateMaxLevel;
	public GameObject ButtonAction;
	public GameObject ButtonNoAction;

	private MonsterInfo _monsterInfo;

	public static MonsterStrengthenWidget Instance
	{
		// Each access searches the scene, so the result is not cached and is null when no such
		// widget exists.
		get { return FindObjectOfType(typeof(MonsterStrengthenWidget)) as MonsterStrengthenWidget; }
	}

	private void OnEnable()
	{
		Invalidate();
	}

	public override void Invalidate()
	{
		TrainingCenterSceneParams param = SceneParam.Instance<TrainingCenterSceneParams>();
		MonsterInfo info = param.GetSelectedMonster(SelectTrainingMonsterType.MainMonster);			
		OnSelectMonster(info);
	}
	
	public override void SelectMainMonster()
	{
		SelectTrainingMonsterSceneParams param = SceneParam.Instance<SelectTrainingMonsterSceneParams>();
		param.SelectType = SelectTrainingMonsterType.MainMonster;
		// Filter is cleared before every main monster selection.
		param.Filter = null;
		SceneLoader.Instance.Load(SceneType.SelectTrainingMonster);
	}
	
	private void SelectOfferingMonster()
	{
		MercSelectSceneParam param = SceneParam.NewInstance<MercSelectSceneParam>();

		param.selectType = MercSelectSceneParam.SelectType.Strengthen;
		param.mainMonster = _monsterInfo;

		SceneLoader.Instance.Load(SceneType.MercSelect);
	}

	private void InvalidateState ()
	{
		if (_monsterInfo == null) 
		{
			StateOk.SetActive(false);
			StateMaxLevel.SetActive(false);
			ButtonAction.SetActive(false);
            ButtonNoAction.SetActive(true);
		}
		else if (_monsterInfo.level >= _monsterInfo.maxLevel)
		{
            // At or above maxLevel the widget shows the max level state and turns off the action
            // button.
            StateOk.SetActive(false);
            StateMaxLevel.SetActive(true);
			ButtonAction.SetActive(false);
            ButtonNoAction.SetActive(true);
        }
		else
		{
            StateOk.SetActive(true);
            StateMaxLevel.SetActive(false);
			ButtonAction.SetActive(true);
            ButtonNoAction.SetActive(false);
        }

	}

	private void OnSelectMonster(MonsterInfo info)
	{
		_monsterInfo = info;

		TrainingCenterSceneParams param = SceneParam.Instance<TrainingCenterSceneParams>();
		if (_monsterInfo != null)
		{
			param.SelectMonster(SelectTrainingMonsterType.MainMonster, _monsterInfo);
		}
		else
		{
			param.UnselectMonster(SelectTrainingMonsterType.MainMonster);
		}

		MonsterInfo.Set(_monsterInfo);
		
		InvalidateState();
	}

	private void BuildAutoStrengthenStepMsg(GameObject prog, int curStep, int maxStep)
	{
		string msg;

		msg = string.Format(Localizer.LT("code.monsterstrengthenwidget.cs.8"));
		ProgressWindow.SetMessage(prog, msg);
	}

	/// <summary>
	/// Strengthens the main monster with the offerings, one request each in order; the monster
	/// takes the level and exp of each reply, then the result shows its battle power gain.
	/// </summary>
	public IEnumerator AutoStrengthen(List<MonsterInfo> costs)
	{
		GameObject progress = TrainingCenterScene.CreateProgressWindow(string.Empty, BuildAutoStrengthenStepMsg);
		// Captured before any request so the result reports the gain over the whole batch; an
		// empty list sends nothing and shows a gain of +0.
		int prevBattlePower = _monsterInfo.getBattlePower();
		foreach (var cost in costs)
		{
			bool waiting = true, failed = false;
			APIRequest.Instance.MonsterTraining(_monsterInfo._id, new List<string>() { cost._id }, true, 0, false,
				delegate(ResponseType responseType, JsonData response)
				{
					// Cleared on any reply so that the loop below stops waiting.
					waiting = false;
					if (responseType != ResponseType.OK)
					{
						failed = true;
						return false;
					}
					Session.Instance.teamInfo.gold = (int)response["newGold"];
					Session.Instance.teamInfo.removeMonster(cost._id);
					TrainingCenterScene.Instance.TeamIterator.Seek(_monsterInfo);
					_monsterInfo.level = (int)response["newLevel"];
					_monsterInfo.exp = (int)response["newExp"];
					_monsterInfo.maxLevel = (int)response["newMaxLevel"];
					return true;
				});
			// Polls once per frame until the reply arrives, so each request waits for the previous
			// one.
			while (waiting)
			{
				yield return null;
			}
			if (failed)
			{
				// Offerings already consumed stay applied; only the progress window is removed and
				// no result appears.
				Destroy(progress);
				yield break;
			}
		}
		Session.Instance.teamInfo.refreshMonster(_monsterInfo._id);
		InfoBar.Refresh();

		var result = ResourceManager.LoadByPath("Ui/_Prefab/_TrainingCenter/MonsterStrengthenResultWidget").GetComponent<MonsterStrengthenResultWidget>();
		// Set before Load so that Load hides the battle power panel, which ShowBattlePowerGrowInfo
		// then reveals with the previous and current power.
		result.success = true;
		result.Load(_monsterInfo);
		TrainingCenterScene.Instance.ShowResult(result);
		result.ShowBattlePowerGrowInfo(prevBattlePower, _monsterInfo.getBattlePower());
		Destroy(progress);
	}
}
