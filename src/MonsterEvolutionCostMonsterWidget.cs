/*
 * Shows the monster chosen as the evolution offering and keeps the evolution info gauge in step
 * with it. Invalidate reads the main and offering selections from the shared
 * TrainingCenterSceneParams. It drops an offering that is the main monster itself or shares no
 * strong magic attribute bit with it. It then switches between the Selected and NotSelected object
 * sets and passes the accepted offering, or null, to MonsterEvolutionWidget's EvolutionInfo.
 * OnConsume plays the consume effect and clears the held monster, so MonsterInfo reads null until
 * the next Invalidate.
 */
using Core;
using UnityEngine;

public class MonsterEvolutionCostMonsterWidget : MonoBehaviour
{
	/// <summary>
	/// Group of objects shown or hidden together; Toggle gives every entry of ToggleObjects the
	/// same active state.
	/// </summary>
	[System.Serializable]
	public class StateSet
	{
		public GameObject[] ToggleObjects;

		public void Toggle(bool onoff)
		{
			foreach (var obj in ToggleObjects)
				obj.SetActive(onoff);
		}
	}
	public StateSet Selected;
	public StateSet NotSelected;

	public UILabel LabelMonsterName;
	public UILabel LabelReqCostMonsterMagicAttrType;

	public GameObject Grade;
	public ModelViewer MonsterViewer;
	public MagicAttrIconWidget MagicAttrIcon;

	public ParticleReset ConsumeEffect;

	/// <summary>
	/// Offering accepted by the last Invalidate, or null when none is selected, it was rejected, or
	/// OnConsume ran.
	/// </summary>
	private MonsterInfo _monsterInfo;
	public MonsterInfo MonsterInfo
	{
		get { return _monsterInfo; }
	}

	public void OnConsume()
	{
		if (MonsterViewer != null)
			MonsterViewer.Cleanup();

		ConsumeEffect.gameObject.SetActive(true);
		ConsumeEffect.Reset();

		_monsterInfo = null;
	}

	public void Invalidate()
	{
		var param = SceneParam.Instance<TrainingCenterSceneParams>();
		var mainMonster = param.GetSelectedMonster(SelectTrainingMonsterType.MainMonster);
		if (mainMonster == null)
		{
			// 메인 몬스터가 선택되지 않은 경우 Invalidate하지 않는다.
			_monsterInfo = null;
			return;
		}

		// The attribute test is a bitwise AND of strong magic attribute flags: flags 0b01 and 0b10
		// give 0, so the offering is dropped; 0b11 and 0b10 give 0b10, so it is kept.
		_monsterInfo = param.GetSelectedMonster(SelectTrainingMonsterType.EvolutionOfferingMonster);
		// 동일한 몬스터를 선택한 경우 선택 해제한다.
		if (mainMonster != null && _monsterInfo != null && (mainMonster == _monsterInfo || (mainMonster.getStrongMagicAttrType() & _monsterInfo.getStrongMagicAttrType()) == 0))
			_monsterInfo = null;

		if (_monsterInfo == null)
		{
			Selected.Toggle(false);
			NotSelected.Toggle(true);

			// With no offering, the label and icon show the main monster's magic attribute, which
			// an accepted offering must share.
			LabelReqCostMonsterMagicAttrType.text = string.Format(Localizer.LT("code.monsterevolutioncostmonsterwidget.cs.1"), MonsterDescTool.BuildMagicAttrName(mainMonster));
			MagicAttrIcon.Set(mainMonster);
			// Passing null makes the info widget show "+0" as the increase.
			MonsterEvolutionWidget.Instance.EvolutionMonster.EvolutionInfo.SetOfferingMonster(null);
			return;
		}

		if (MonsterViewer != null)
		{
			// Cleanup runs before Load so the previous model is cleared first.
			MonsterViewer.Cleanup();
			MonsterViewer.Load(_monsterInfo);
		}

		Selected.Toggle(true);
		NotSelected.Toggle(false);

		// Example: level 30 gives "LV.30 " followed by the name built from race type and
		// strengthen level.
		LabelMonsterName.text = string.Format("LV.{0} {1}", _monsterInfo.level, MonsterDescTool.BuildNameWithStrengthenLevel(_monsterInfo.raceType, _monsterInfo.strengthenLevel));
		MonsterDescTool.SetGrade(_monsterInfo.grade, Grade);

		MonsterEvolutionWidget.Instance.EvolutionMonster.EvolutionInfo.SetOfferingMonster(_monsterInfo);
	}
}
