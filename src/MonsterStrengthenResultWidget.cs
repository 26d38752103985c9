/*
 * Shows the outcome of a strengthen attempt. Load fills in the name, level and grade and hides the
 * panels that the caller reveals later. Show then plays the idle pose and the effects and, after a
 * delay, the success or fail animation and sound. The success field must be set before Load,
 * because Load uses it to choose which panels to hide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;

public class MonsterStrengthenResultWidget : MonsterTrainingResultWidgetBase
{
	public ModelViewer viewerMonster;

	public UILabel labelName;
	public UILabel labelLevel;
	public GameObject ratingStars;

	public GameObject effect;

	public GameObject battlePowerInfo;
	public UILabel labelBattlePower;

	public GameObject strengthenInfo;
	public UILabel labelStrengthenLevel;

	public StrengthenFailExpWidget failExpWidget;

	public   bool success; // 성공여부.

	private MonsterInfo _monsterInfo;

	public override MonsterInfo MonsterInfo
	{
		get { return _monsterInfo; }
	}

	public override void Cleanup()
	{
		viewerMonster.Cleanup();
	}

	public override void Show()
	{
		gameObject.SetActive(true);

		// Without a loaded monster, only the object is activated.
		if (_monsterInfo == null)
			return;
        viewerMonster.PlayAnimation(AnimationStateType.Idle, true);
		// Music is lowered for the length of the training success or fail sound that the
		// coroutine plays.
		StartCoroutine(PlayAnimation(success));
        SoundPlayer.Instance.SetMusicVolumeRate(0.1f,  UISoundPack.Instance.GetLength(success ? UISoundType.TrainingSuccess : UISoundType.TrainingFail));
        var particles = effect.GetComponentsInChildren<ParticleSystem>();

		effect.SetActive(true);
		
		foreach (var p in particles)
			p.Play();
	}

	private IEnumerator PlayAnimation(bool success)
	{
		// The win or fail pose starts 0.4 seconds after the idle pose.
		yield return new WaitForSeconds(0.4f);

		if (success)
		{
			viewerMonster.PlayAnimation(AnimationStateType.Win, true);
            UISoundPack.Instance.PlaySound(UISoundType.TrainingSuccess);
		}
		else
		{
			viewerMonster.PlayAnimation(AnimationStateType.Fail, true);
            UISoundPack.Instance.PlaySound(UISoundType.TrainingFail);
		}
	}

	public void Load(MonsterInfo info)
	{
		_monsterInfo = info;

		viewerMonster.Load(_monsterInfo);

		labelName.text = MonsterDescTool.BuildNameWithStrengthenLevel(_monsterInfo);
		labelLevel.text = string.Format("LV.{0}", _monsterInfo.level);
		labelStrengthenLevel.text = string.Format("+{0}", _monsterInfo.strengthenLevel);
		MonsterDescTool.SetGrade(info, ratingStars, false);

		// On success, the battle power and strengthen panels start hidden for
		// ShowBattlePowerGrowInfo and ShowStrengthenLevel; on failure, the fail exp widget starts
		// hidden for ShowStrengthenFailExp.
		if (success)
		{
            battlePowerInfo.SetActive(false);
            strengthenInfo.SetActive(false);
		}
		else
		{
			failExpWidget.gameObject.SetActive(false);
		}
	}

	public void ShowStrengthenLevel()
	{
		strengthenInfo.SetActive(true);
	}

	public void ShowStrengthenFailExp()
	{
		failExpWidget.gameObject.SetActive(true);
		failExpWidget.Set(_monsterInfo.strengthenFailExp);
	}

	public void ShowBattlePowerGrowInfo(int prev, int current)
	{
		battlePowerInfo.SetActive(true);
		int inc = current - prev;
		labelBattlePower.gameObject.SetActive(true);
		// Example: prev 1000 and current 1080 give "1000 > 1080" followed by a green "(+80)" in
		// bracket color markup.
		labelBattlePower.text = string.Format("{0} > {1} [00FF00](+{2})[-]", prev, current, inc);
	}

	private void GoToMonsterInfo()
	{
		var param = SceneParam.Instance<MonsterInfoSceneParams>();
		// The monster info scene picks the monster up through this parameter.
		param.MonsterUid = _monsterInfo._id;

		SceneLoader.Instance.Load(SceneType.MonsterInfo);
	}
}
