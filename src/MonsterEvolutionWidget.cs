/*
 * Drives the training-center evolution screen for the selected main monster. Invalidate, which
 * also runs on enable, reads the main selection from TrainingCenterSceneParams. OnSelectMonster
 * stores it, clears the offering when the main monster changed, and refreshes the sub-widgets.
 * OnChangeMonster then decides from grade and level whether evolution is possible and which action
 * button shows. AutoEvolution is a coroutine that sends one training request per cost monster in
 * order, waiting for each response. After at least one success it applies the last returned grade
 * and experience to the monster and shows the result.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using LitJson;
using UnityEngine;

public class MonsterEvolutionWidget : TrainingCenterMenuContextBase
{
	/// <summary>
	/// Each sub-widget is optional; with null info the info widget is given null and the
	/// requirement and evolution info parts are hidden.
	/// </summary>
	[System.Serializable]
	public class EvolutionMonsterWidget
	{
		public MonsterInfoWidget MonsterInfo;
		public MonsterEvolutionReqLevelInfoWidget ReqLevel;
		public MonsterEvolutionInfoWidget EvolutionInfo;

		public void Invalidate(MonsterInfo info)
		{
			if (info != null)
			{
				if (MonsterInfo != null)
					MonsterInfo.Set(info);
				if (ReqLevel != null)
				{
					ReqLevel.gameObject.SetActive(true);
					ReqLevel.Invalidate(info);
				}
				if (EvolutionInfo != null)
				{
					EvolutionInfo.gameObject.SetActive(true);
					EvolutionInfo.Set(info);
				}
			}
			else
			{
				if (MonsterInfo != null)
					MonsterInfo.Set(null);
				if (ReqLevel != null)
					ReqLevel.gameObject.SetActive(false);
				if (EvolutionInfo != null)
					EvolutionInfo.gameObject.SetActive(false);
			}
		}
	}

	[System.Serializable]
	public class ResultMonsterWidget
	{
		public GameObject Root;
		public MonsterInfoWidget MonsterInfo;

		/// <summary>
		/// A raceType of -1 means there is no result; OnChangeMonster passes -1 for all three
		/// arguments when no monster is selected or it cannot evolve further.
		/// </summary>
		public void Invalidate(int raceType, int grade, int evoBattlePower)
		{
			if (raceType != -1)
			{
				if (MonsterInfo != null)
					MonsterInfo.SetAsEvolutionResult(raceType, grade, evoBattlePower);
			}
			else
			{
				if (MonsterInfo != null)
					MonsterInfo.Set(null);
			}

			// Root follows whether MonsterInfo's object ended up active after Set or
			// SetAsEvolutionResult.
			Root.SetActive(MonsterInfo.gameObject.activeSelf);
		}
	}

	public EvolutionMonsterWidget EvolutionMonster;

	public GameObject ButtonAction;
	public GameObject ButtonNoAction;

	public ResultMonsterWidget ResultMonster;

	public GameObject EnoughRequirement;
	public GameObject NotEnoughRequirement;
	public GameObject Exists;
	public GameObject NoMoreEvolution;

	private MonsterInfo _monsterInfo;

	/// <summary>
	/// Looked up with FindObjectOfType on every access, so it yields null when no active instance
	/// is in the scene.
	/// </summary>
	public static MonsterEvolutionWidget Instance
	{
		get { return FindObjectOfType(typeof(MonsterEvolutionWidget)) as MonsterEvolutionWidget; }
	}

	private void OnEnable()
	{
		Invalidate();
	}

	public override void Invalidate()
	{
		var param = SceneParam.Instance<TrainingCenterSceneParams>();
		OnSelectMonster(param.GetSelectedMonster(SelectTrainingMonsterType.MainMonster));
	}

	public override void SelectMainMonster()
	{
		var param = SceneParam.Instance<SelectTrainingMonsterSceneParams>();
		param.SelectType = SelectTrainingMonsterType.MainMonster;
		param.Filter = null;
		SceneLoader.Instance.Load(SceneType.SelectTrainingMonster);
	}

	private void OnSelectMonster(MonsterInfo info)
	{
		var param = SceneParam.Instance<TrainingCenterSceneParams>();
		// Compares the stored selection with the previous _monsterInfo before it is overwritten;
		// if the main monster changed, the old offering no longer belongs to it and is unselected.
		if (param.GetSelectedMonster(SelectTrainingMonsterType.MainMonster) != _monsterInfo)
			param.UnselectMonster(SelectTrainingMonsterType.EvolutionOfferingMonster);

		_monsterInfo = info;
		// Writing the selection back keeps the scene params and _monsterInfo in step for later
		// Invalidate calls.
		if (_monsterInfo != null)
			param.SelectMonster(SelectTrainingMonsterType.MainMonster, _monsterInfo);
		else
			param.UnselectMonster(SelectTrainingMonsterType.MainMonster);

		EvolutionMonster.Invalidate(_monsterInfo);
		OnChangeMonster();
	}

	/// <summary>
	/// Accepts monsters other than the given one, compared by _id, whose strong magic attribute
	/// flags share at least one bit with it; the offering widget applies the same bit rule.
	/// </summary>
	public class Filter : MonsterTableFilter
	{
		private MonsterInfo _monster;

		public Filter(MonsterInfo info)
		{
			_monster = info;
		}

		public override bool Check(MonsterInfo info)
		{
			if (_monster != null && _monster._id == info._id)
				return false;

			if ((info.getStrongMagicAttrType() & _monster.getStrongMagicAttrType()) != 0)
				return true;

			return false;
		}
	}

	private void OnChangeMonster()
	{
		var notExistRequirements = false;
		if (_monsterInfo != null)
		{
			var nextGrade = _monsterInfo.grade + 1;
			// Example: grade 3 gives nextGrade 4 and can evolve, while grade 4 gives 5 and shows
			// NoMoreEvolution.
			if (nextGrade <= 4)
			{
				var maxLevel = BalanceManager.getMonsterParameter().getMaxMonsterLevel(_monsterInfo.grade);

				// The level must reach the current grade's maximum; below it the result preview
				// still shows but only the inactive button appears.
				if (_monsterInfo.level >= maxLevel)
				{
					Exists.SetActive(true);
					NoMoreEvolution.SetActive(false);

					EnoughRequirement.SetActive(true);
					NotEnoughRequirement.SetActive(false);

					ResultMonster.Invalidate(_monsterInfo.raceType, nextGrade, _monsterInfo.getBattlePower());
				}
				else
				{
					notExistRequirements = true;

					Exists.SetActive(true);
					NoMoreEvolution.SetActive(false);

					EnoughRequirement.SetActive(false);
					NotEnoughRequirement.SetActive(true);

					ResultMonster.Invalidate(_monsterInfo.raceType, nextGrade, _monsterInfo.getBattlePower());
				}
			}
			else
			{
				notExistRequirements = true;

				Exists.SetActive(false);
				NoMoreEvolution.SetActive(true);

				ResultMonster.Invalidate(-1, -1, -1);
			}
		}
		else
		{
			notExistRequirements = true;

			Exists.SetActive(false);
			NoMoreEvolution.SetActive(true);

			ResultMonster.Invalidate(-1, -1, -1);
		}

		// Exactly one of the two buttons is active.
		ButtonAction.SetActive(!notExistRequirements);
		ButtonNoAction.SetActive(notExistRequirements);
	}

	private void BuildAutoEvolutionStepMsg(GameObject prog, int curStep, int maxStep)
	{
		var msg = string.Format(Localizer.LT("code.monsterevolutionwidget.cs.8"));
		ProgressWindow.SetMessage(prog, msg);
	}

	public IEnumerator AutoEvolution(List<MonsterInfo> costs)
	{
		// step counts completed requests and is read through the progress window's lambdas, so the
		// window follows the loop as it advances.
		int total = costs.Count, step = 0;
		GameObject progress = TrainingCenterScene.CreateProgressWindow(Localizer.LT("code.monsterevolutionwidget.cs.2"), BuildAutoEvolutionStepMsg);
		ProgressWindow.BuildCurPropMaxProp(progress, "STEP", () => step, () => total, true);

		int newGrade = 0, newExp = 0, newMaxLevel = 0;
		bool waiting = true, failed = false;
		foreach (var cost in costs)
		{
			waiting = true;

			// The main monster is trained with one cost monster per request, and the loop below
			// waits for the answer before sending the next.
			APIRequest.Instance.MonsterTraining(_monsterInfo._id, new List<string>() { cost._id }, false, 0, false,
				delegate(ResponseType responseType, JsonData response)
				{
					if (responseType == ResponseType.OK)
					{
						// On success the session is updated: gold is set, the cost monster is
						// removed, and the grade, exp and max level from the latest response are
						// kept for after the loop.
						var newGold = (int)response["newGold"];
						Session.Instance.teamInfo.gold = newGold;
						Session.Instance.teamInfo.removeMonster(cost._id);
						TrainingCenterScene.Instance.TeamIterator.Seek(_monsterInfo);

						newGrade = (int)response["newGrade"];
						newExp = (int)response["newExp"];
						newMaxLevel = (int)response["newMaxLevel"];

						waiting = false;

						var rewardInfo = response.Contains("rewardInfo") ? Serialize.deserializeFromJson<Core.Reward.RewardInfo>(response["rewardInfo"].ToJson(false, true)) : null;
						if (rewardInfo != null)
							Session.Instance.applyBattleReward(rewardInfo);
						return true;
					}
					else
					{
						failed = true;
						return false;
					}
				}
			);

			// Polls once per frame until the callback clears waiting or sets failed. On failure
			// the progress window is destroyed and the remaining costs are not sent; cost monsters
			// already consumed stay removed, and the monster's grade fields stay unchanged
			// locally.
			while (waiting == true)
			{
				if (failed == true)
				{
					Destroy(progress);
					yield break;
				}
				yield return null;
			}

			++step;
		}

		// With an empty cost list no request is sent, so the run ends without changing the
		// monster.
		if (step == 0)
		{
			Destroy(progress);
			yield break;
		}

		// Only values from the last successful response are applied, and level, exp and strengthen
		// progress restart at 1 and 0.
		_monsterInfo.level = 1;
		_monsterInfo.exp = 0;
		_monsterInfo.strengthenLevel = 0;
		_monsterInfo.strengthenFailExp = 0;
		_monsterInfo.grade = newGrade;
		_monsterInfo.maxLevel = newMaxLevel;
		_monsterInfo.evolutionExp = newExp;

		Session.Instance.teamInfo.refreshMonster(_monsterInfo._id);

		var resultPrefab = ResourceManager.LoadByPath("Ui/_Prefab/_TrainingCenter/MonsterTrainingResultWidget");
		var evoResult = resultPrefab.GetComponent<MonsterTrainingResultWidget>();
		evoResult.Load(_monsterInfo);
		TrainingCenterScene.Instance.ShowResult(evoResult);

		// Grade 3 or higher triggers a chat brag; the message is given grade + 1, so grade 3 is
		// passed as 4.
		if (_monsterInfo.grade >= 3)
			ChatClient.Instance.Brag(string.Format(Localizer.LT("code.monsterevolutionwidget.cs.4"), Session.Instance.teamInfo._id, (_monsterInfo.grade + 1), MonsterDescTool.getName(_monsterInfo)));

		Destroy(progress);

		yield break;
	}

	#region OnClick
	private void SelectOfferingMonster()
	{
		// A fresh MercSelectSceneParam gets Evolution as its select type and this monster as main
		// before the selection scene loads.
		var sceneParam = SceneParam.NewInstance<MercSelectSceneParam>();
		sceneParam.selectType = MercSelectSceneParam.SelectType.Evolution;
		sceneParam.mainMonster = _monsterInfo;

		SceneLoader.Instance.Load(SceneType.MercSelect);
	}
	#endregion
}
