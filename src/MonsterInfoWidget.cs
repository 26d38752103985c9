/*
 * Shows one monster's level, name, grade, experience bar, role, battle type, portrait, attributes,
 * battle power, max HP, 3D model and status marks. The data comes from an owned MonsterInfo, from
 * a race type and level, or from an evolution result. Each Set overload copies its data into
 * private fields and then calls Invalidate(true), which pushes those fields into whichever UI
 * references are assigned. StartIncExp plays an animated experience gain on a coroutine. During
 * that gain, level-ups change the level fields and refresh the level and name labels.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Core;

public class MonsterInfoWidget : MonoBehaviour
{
	public enum WidgetType
	{
		Default,
		Collection,
	}
	
	public delegate void StartIncCallback();
	
	public WidgetType Type;
    public UILabel labelLevel;
    public UILabel labelName;
	public UILabel labelLevelName;
	public bool dontShowMaxLevel;
    public GameObject grade;
    public UISlider sliderExp;
    public UILabel labelExp;
    public UILabel labelRole;
    public UILabel labelBattleType;
    public MonsterPortraitWidget portrait;
    public MonsterAttrTypeInfoWidget attrWidget;
    public UILabel labelBattlePower;
	public UILabel labelMaxHealth;
    public ModelViewer modelViewer;
	public GameObject teamLeaderMark;
	public GameObject entryMark;
	public GameObject newMark;
	public UIGrid markGrid;
	
	/// <summary>
	/// When this is null, the widget was filled from race data, and the branches below show
	/// placeholders such as "??" or "N+?" instead of live monster values.
	/// </summary>
	private MonsterInfo _monsterInfo;
	private bool _useHazardLevel;
	private MonsterRaceInfo _raceInfo;
	private int _level;
	private int _maxLevel;
	private int _strengthenLevel;
	private int _curExp;
	private int _grade;
	/// <summary>
	/// Only SetAsEvolutionResult assigns this. Invalidate shows it as the battle power whenever no
	/// MonsterInfo is set.
	/// </summary>
	private int _evoBattlePower;
	
	public void Set(MonsterInfo monsterInfo, bool useHazardLevel = false)
	{
		_monsterInfo = monsterInfo;
		_useHazardLevel = useHazardLevel;
		
		if (_monsterInfo != null)
		{
			// The race record is looked up from the monster's race type and is read by nearly
			// every display step in Invalidate.
			_raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(_monsterInfo.raceType);
			_level = _monsterInfo.level;
			_maxLevel = _monsterInfo.maxLevel;
			_strengthenLevel = _monsterInfo.strengthenLevel;
			_curExp = _monsterInfo.exp;
			_grade = _monsterInfo.grade;
		}
		else
		{
			// With a null monster, both _monsterInfo and _raceInfo are null, so Invalidate(true)
			// hides the widget and cleans up the model.
			_raceInfo = null;
			_level = 1;
			_maxLevel = 0;
			_strengthenLevel = 0;
			_curExp = 0;
			_grade = 0;
		}
		
		Invalidate(true);
	}
	
	public void Set(int raceType, int level, int grade = -1)
	{
		_monsterInfo = null;
		_useHazardLevel = false;
		
		_raceInfo   = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
		_level      = level;
		_strengthenLevel = 0;
		_curExp     = 0;
		// A grade of -1 falls back to the race's own grade. The max level is then derived from
		// whichever grade was chosen.
		_grade 	    = (grade == -1) ? _raceInfo.grade : grade;
		_maxLevel 	= BalanceManager.getMonsterParameter().getMaxMonsterLevel(_grade);
		
		Invalidate(true);
	}
	
	public void SetAsEvolutionResult(int raceType, int grade, int evoBattlePower)
	{
		_monsterInfo = null;
		_useHazardLevel = false;
		
		_raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
		_level = 1;
		_strengthenLevel = 0;
		_curExp = 0;
		_grade = grade;
		_evoBattlePower = evoBattlePower;
		_maxLevel = BalanceManager.getMonsterParameter().getMaxMonsterLevel(_grade);
		
		Invalidate(true);
	}

	public void Invalidate(bool renew = false)
	{
		if (renew)
		{
			// With neither source set, the widget hides and returns before any step that reads
			// _raceInfo. This check runs only when renew is true.
			if (_monsterInfo == null && _raceInfo == null)
			{
				gameObject.SetActive(false);
				if (modelViewer != null)
					modelViewer.Cleanup();
				return;
			}
			
			gameObject.SetActive(true);
		}

        InvalidateLevelName();

        if (grade != null)
        {
            if (_monsterInfo != null)
            {
                MonsterDescTool.SetGrade(_monsterInfo, grade, _useHazardLevel);
            }
            else
            {
                MonsterDescTool.SetGrade(_grade, grade);
            }
        }

		if (labelExp != null && sliderExp != null)
		{
			// An owned monster uses its own stored max level for the bar. Race-only data uses the
			// max level derived from _grade.
			int maxLevel = BalanceManager.getMonsterParameter().getMaxMonsterLevel(_grade);
			MonsterDescTool.SetExp(_level, (_monsterInfo != null) ? _monsterInfo.maxLevel : maxLevel, _curExp, labelExp, sliderExp);
		}

        if( labelRole != null ) {
            // Offering mobs hide the role label. The battle type label then shows the role text in
            // place of a battle type name.
            if( WildMobUtil.IsOfferingMob(_raceInfo.type) ) {
                labelRole.gameObject.SetActive(false);
            } else {
                labelRole.gameObject.SetActive(true);
                labelRole.text = MonsterDescTool.getLocallizeRoleType(_raceInfo.type, _raceInfo.roleType);
            }
        }

        if (labelBattleType != null)
        {
            if (WildMobUtil.IsOfferingMob(_raceInfo.type)) {
                labelBattleType.text = MonsterDescTool.getLocallizeRoleType(_raceInfo.type, _raceInfo.roleType);
            } else {
                labelBattleType.text = MonsterDescTool.BuildBattleTypeName(_raceInfo.battleType);
            }
        }

        if (portrait != null)
        {
            portrait.Set(_raceInfo.type, _raceInfo.roleType);
        }

        if (attrWidget != null)
        {
            attrWidget.Set(_raceInfo.type, _raceInfo.roleType);
        }

        if (labelBattlePower != null)
        {
			// Without a MonsterInfo, the text is the evolution power with a suffix, e.g. 1200
			// becomes "1200+?".
			if (_monsterInfo != null)
			{
            labelBattlePower.text = _monsterInfo.getBattlePower().ToString();
			}
			else
			{
				labelBattlePower.text = string.Format("{0}+?", _evoBattlePower);
			}
        }

		if (labelMaxHealth != null)
		{
            if (_monsterInfo != null)
            {
                int maxHP = _monsterInfo.getMaxHp();

                // In the tactics scene, the leader's HP bonus percentage is added using integer
                // math. For example, 1000 HP at 15% gives 1000 + 15000 / 100 = 1150, and any
                // fraction is dropped.
                if(SceneLoader.Instance.CurrentSceneType == SceneType.Tactics) {
                    TeamTacticsInfo teamTactics = TacticsScene.Instance.formationGrid.teamTacticsInfo;
                    int maxHpIncValue = FormationGridIcon.GetLeaderIncMaxHpRate(teamTactics);
                    
                    maxHP += maxHP * maxHpIncValue / 100;
                }

                labelMaxHealth.text = maxHP.ToString();
            }
            else
            {
                labelMaxHealth.text = "??";
            }
		}

        // The model is reloaded only on renew, so a plain Invalidate() refreshes the labels
        // without reloading the model.
        if (renew && modelViewer != null)
            modelViewer.LoadByRaceType(_raceInfo.type, _grade);
		
		if (teamLeaderMark != null)
		{
			if (_monsterInfo != null)
			{
				// The leader mark shows only when the team avatar's monster uid matches this
				// monster's id.
				if (Session.Instance.teamInfo.avatar.monsterUid == _monsterInfo._id)
				{ teamLeaderMark.SetActive(true); }
				else
				{ teamLeaderMark.SetActive(false); }
			}
			else
			{ teamLeaderMark.SetActive(false); }
		}
		
		if (entryMark != null)
		{
			if (_monsterInfo != null)
			{
				entryMark.SetActive(Session.Instance.teamInfo.isInTactics(_monsterInfo._id));
			}
			else
			{
				entryMark.SetActive(false);
			}
		}
		
		if (newMark != null)
		{
			if (_monsterInfo != null)
			{
				newMark.SetActive(_monsterInfo.isNew);
			}
			else
			{
				newMark.SetActive(false);
			}
		}
		
		if (markGrid != null)
		{
			// The marks toggled above can change which grid children are visible, so the grid is
			// flagged to re-layout.
			markGrid.repositionNow = true;
		}
	}
	
	/// <summary>
	/// Writes "LV.5/30" or, when dontShowMaxLevel is set, "LV.5". It also writes the name with its
	/// strengthen level. IncExp calls this on its own after level-ups.
	/// </summary>
	private void InvalidateLevelName()
	{
		if (labelLevel != null)
		{
			if (dontShowMaxLevel == false)
			{
	            labelLevel.text = string.Format("LV.{0}/{1}", _level, _maxLevel);
			}
			else
			{
                labelLevel.text = string.Format("LV.{0}", _level);
			}
		}

        if (labelName != null)
        {
			labelName.text = MonsterDescTool.BuildNameWithStrengthenLevel(_raceInfo.type, _strengthenLevel);
        }

        if (labelLevelName != null)
        {
			labelLevelName.text = string.Format("{0} {1}", string.Format("LV.{0}", _level), MonsterDescTool.BuildNameWithStrengthenLevel(_raceInfo.type, _strengthenLevel));
        }
	}
	
	/// <summary>
	/// Stores the uid in the scene parameters before loading, so the info scene can read it.
	/// Race-only widgets do nothing.
	/// </summary>
	private void GoToMonsterInfo()
	{
		if (_monsterInfo != null)
		{
			SceneParam.Instance<MonsterInfoSceneParams>().MonsterUid = _monsterInfo._id;
			SceneLoader.Instance.Load(SceneType.MonsterInfo, null);
		}
	}
	
	/// <summary>
	/// StopIncExp stops every coroutine on this component, so only one gain animation runs at a
	/// time. Both callbacks are invoked without a null check.
	/// </summary>
	public void StartIncExp(int incExp, StartIncCallback onLevelUp, StartIncCallback onEnd)
	{
		StopIncExp();
		StartCoroutine(IncExp(incExp, onLevelUp, onEnd));
	}
	
	private IEnumerator IncExp(int incExp, StartIncCallback onLevelUp, StartIncCallback onEnd)
	{
		// A zero or negative gain finishes immediately without animating.
		if (incExp <= 0)
		{
			onEnd();
			yield break;
		}
		
		int maxExp = BalanceManager.getMonsterParameter().calcMaxExp(_level);
		
		int curExp = _curExp;
		// Both ratios are relative to the current level's cap. The end is clamped to 1, so one
		// pass never fills the bar past full.
		float startRatio = ((float)curExp / maxExp);
		float endRatio = ((float)(curExp + incExp) / maxExp);
		float minDuration = 0.3f;
		float durationFactor = 1.0f;
		
		// Exp animation
		float s = startRatio;
		float e = Mathf.Clamp01(endRatio);
		// The duration equals the bar distance, with a floor. For example, 0.2 to 1.0 lasts 0.8 s,
		// while 0.5 to 0.6 is raised from 0.1 s to 0.3 s.
		float dur = Mathf.Max((e - s) * durationFactor, minDuration);
		float elapsed = 0;
		
		// The last two arguments are derived from dur in 0.1-second steps, e.g. 8 and 0.1 for a
		// 0.8 s animation.
		UISoundPack.Instance.PlaySound(UISoundType.ResultHeroExp, true, (int)(dur / 0.1f), 0.1f);

		while (elapsed < dur)
		{
			elapsed += Time.deltaTime;
			// Clamping elapsed makes the final frame land exactly on e.
			if (elapsed > dur) elapsed = dur;
		
			float progress = Mathf.Lerp(s, e, elapsed / dur);
			
			MonsterDescTool.SetExp(_level, _maxLevel, (int)(progress * maxExp), labelExp, sliderExp);
			
			yield return null;
		}
		
		// On a level-up, the whole stored exp is folded into incExp and a level cap is subtracted
		// per level. For example, current 80 plus 50 against a cap of 100 gives 130. After one
		// level, 30 remains, and the next pass animates 30 from zero. onLevelUp fires once per
		// pass, even if several levels are gained.
		if (curExp + incExp >= maxExp)
		{
			onLevelUp();

			incExp += _curExp;
			_curExp = 0;
			while (incExp >= maxExp)
			{
				incExp -= maxExp;
				_level += 1;
				maxExp = BalanceManager.getMonsterParameter().calcMaxExp(_level);
			}
			
			// At max level, the level is pinned and any leftover exp is discarded.
			if (_level >= _maxLevel)
			{
				_level = _maxLevel;
				incExp = 0;
			}
			
			InvalidateLevelName();
			
			if (incExp > 0)
			{
				// The remaining exp is animated by a fresh coroutine, which starts from _curExp =
				// 0 on the new level.
				StartCoroutine(IncExp(incExp, onLevelUp, onEnd));
			}
			else
			{
				MonsterDescTool.SetExp(_level, _maxLevel, _curExp, labelExp, sliderExp);
				onEnd();
			}
		}
		else
		{
			// Without a level-up, the gain is simply added to the stored exp.
			_curExp += incExp;
			
			MonsterDescTool.SetExp(_level, _maxLevel, _curExp, labelExp, sliderExp);
			onEnd();
		}
    }
	
	private void StopIncExp()
	{
		// This stops all coroutines on this MonoBehaviour, not just the gain animation.
		StopAllCoroutines();
	}
}
