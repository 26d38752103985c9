/*
 * Drives the survival-mode HUD from the battle world. OnEnable registers the static Instance,
 * fills the team and wave labels, hooks the world's death callback and stores the current survival
 * score and kill count as baselines. Update refreshes the remaining-time label and gauge while the
 * battle runs, and shakes the gauge in the last ten seconds. Each death of a teamFlag 1 combatant
 * refreshes the score widgets. When the kill count enters a new bonus interval, a voice plays and
 * the kill bonus is shown. OnClearWave does the same for a cleared wave.
 */
using UnityEngine;
using System.Collections;

public class BattleHud_Survival : MonoBehaviour
{
    /// <summary>
    /// Seconds left before the gauge may shake again. Starting at 0 lets the first frame under ten
    /// seconds shake at once.
    /// </summary>
    float _shakeDelay = 0;

    private int _lastAccumTime = 0;
    private float _smoothingValue = 0;

	////////////////////////////////////////////////////////////////////////////////////////////
	public static BattleHud_Survival Instance;
	public UILabel LabelTeamName;
	public UILabel LabelHelperTeamName;
    public UILabel LabelRemainTime;
	public BattleScoreWidget ScoreWidget;
	public BattleScoreWidget KillCountWidget;
	public BattleScoreWidget TotalScoreWidget;
	public BattleScoreWidget TotalKillCountWidget;
	public UILabel LabelWave;
	public UISlider	RemainTimeGauge;
	public SurvivalKillBonusWidget	KillBounsWidget;
	public SurvivalKillBonusWidget	ClearBonusWidget;
    public Shake RemainTimeGuageShake;

	private int _startScore = 0, _startKillCount = 0;

    public float ShakeIntensity = 10.0f;
    public float ShakeDecay = 0.02f;
    public float ShakeDuration = 0.2f;
	
	////////////////////////////////////////////////////////////////////////////////////////////
	public AudioClip[] KillVoice = new AudioClip[(int)KillVoiceType.Max];

    /// <summary>
    /// Holds -1 until the first kill is voiced. After that it holds the last announced interval
    /// index, killCount divided by killBonusScoreInterval. OnEnable does not reset it.
    /// </summary>
    int _prevKillBonusEvent = -1;

    ////////////////////////////////////////////////////////////////////////////////////////////
	private void OnEnable()
	{
		Instance = this;
		
		foreach (BattleTeam team in BattleScene.Instance.world.battleTeams) 
		{
			if (team.teamFlag == 0)
			{
				LabelTeamName.text = TeamDescTool.BuildTeamName(team.teamName, false);
				break;
			}
		}

		LabelWave.text = string.Format("{0}/{1}", BattleScene.Instance.param.curWave, BattleScene.Instance.param.maxWave);

		// This is a plain assignment, so any handler set earlier on the world is replaced.
		BattleScene.Instance.world.OnCombatantDie = OnCombatantDie;
        InvalidateRemainTime();

		// The baselines must be read before the forced refresh below, so the per-session widgets
		// start from 0.
		_startScore = BattleScene.Instance.world.proxy.getSurvivalScore();
		_startKillCount = BattleScene.Instance.world.proxy.getSurvivalKillCount();
        RemainTimeGuageShake.Stop();

		InvalidateScoreAndKillCount(true);

		// Reset here because the InvalidateRemainTime call above has already added one frame's
		// time.
		_smoothingValue = 0;
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////
	private void OnDisable()
	{
		Instance = null;
	}

    ////////////////////////////////////////////////////////////////////////////////////////////
    void InvalidateRemainTime()
    {
        int accum = Global.tickToTime(BattleScene.Instance.world.accumTick);
        int limit = Global.tickToTime(BattleScene.Instance.world.limitTick);
        int remain = limit - accum;

        if (remain < 0) remain = 0;

		LabelRemainTime.text = string.Format(Localizer.LT("code.battlehud_survival.cs.1"), remain / 1000);

		// When world time steps, the smoothing restarts. Between steps it grows with frame time,
		// so the gauge keeps moving. Example: accum 5000, limit 60000 and smoothing 0.5 give
		// 5000.5 / 60000 ≈ 0.0833, so the slider is about 0.917.
		if (_lastAccumTime != accum)
		{
			_smoothingValue = 0;
			_lastAccumTime = accum;
		}

		float gaugeValue = (accum + _smoothingValue) / limit;
		RemainTimeGauge.sliderValue = 1.0f - gaugeValue;

		float smoothingValueDelta = 1.0f;

		if (BattleScene.Instance.fastMode)
			smoothingValueDelta = 2;

		_smoothingValue += Time.deltaTime * smoothingValueDelta;
    }

	////////////////////////////////////////////////////////////////////////////////////////////
	private void OnCombatantDie(Combatant combatant)
	{
		if (combatant.teamFlag != 1)
			return;
		
		StartCoroutine(ShowBonousScoreInfo());
	}

	////////////////////////////////////////////////////////////////////////////////////////////
	IEnumerator ShowBonousScoreInfo()
	{
        int curScore = BattleScene.Instance.param.worldProxy.getSurvivalScore();
        int curKillCount = BattleScene.Instance.param.worldProxy.getSurvivalKillCount();

		InvalidateScoreAndKillCount(false);

        // The first kill after startup only plays the FirstKill voice and sets the index to 0. No
        // banner is shown for it.
        if (_prevKillBonusEvent == -1)
        {
            SoundPlayer.Instance.PlaySfx(KillVoice[(int)KillVoiceType.FirstKill], 1, 0);
            _prevKillBonusEvent = 0;
            yield break;
        }
        
        // Integer division gives the interval reached: with an interval of 10, 23 kills gives 2.
        int curEvent = curKillCount / BalanceManager.getStageTable().survivalInfo.killBonusScoreInterval;

        if (curEvent == _prevKillBonusEvent)
            yield break;

        // The index is stored only after this wait, so deaths within the same second all get this
        // far. The greater-than check below lets only the first of them announce the new interval.
        yield return new WaitForSeconds(1);
        
        if (curEvent > _prevKillBonusEvent)
        {
			_prevKillBonusEvent = curEvent;

            // Index 1 is the first interval crossed. Later intervals pick one of two voices at
            // random; the int form of Random.Range excludes its upper bound.
            if (curEvent == 1)
            {
                SoundPlayer.Instance.PlaySfx(KillVoice[(int)KillVoiceType.TenKill], 1, 0);
            }
            else
            {
				int idx = Random.Range(0, 2);
				switch (idx)
				{
					case 0:
						SoundPlayer.Instance.PlaySfx(KillVoice[(int)KillVoiceType.Amzaing], 1, 0);
						break;
					case 1:
						SoundPlayer.Instance.PlaySfx(KillVoice[(int)KillVoiceType.Incredible], 1, 0);
						break;
					default:
						break;
				}
            }

			// The message shows the kill threshold reached, curEvent times the interval (2 × 10 =
			// 20), and the killBonusScore value.
			string msg = string.Format(Localizer.LT("code.battlehud_survival.cs.2"),
			                           curEvent * BalanceManager.getStageTable().survivalInfo.killBonusScoreInterval, BalanceManager.getStageTable().survivalInfo.killBonusScore);
			KillBounsWidget.Show(msg);
        }
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////
	private enum KillVoiceType
	{
		FirstKill,
		TenKill,
		MultiKill,
		Amzaing,
		Incredible,
		Fantastic,
		Max,
	}

	////////////////////////////////////////////////////////////////////////////////////////////
	public void	InvalidateScoreAndKillCount(bool force)
	{
		int curScore = BattleScene.Instance.world.proxy.getSurvivalScore();
		int curKillCount = BattleScene.Instance.world.proxy.getSurvivalKillCount();

		int score = curScore - _startScore;
		int killCount = curKillCount - _startKillCount;
		ScoreWidget.SetScore(score, force);
		KillCountWidget.SetScore(killCount, force);
		TotalScoreWidget.SetScore(curScore, force);
		TotalKillCountWidget.SetScore(curKillCount, force);
	}

	////////////////////////////////////////////////////////////////////////////////////////////
	public void OnClearWave()
	{
		// The bonus grows with the wave number: waveClearBonus 100 on wave 3 gives 300. It is only
		// displayed; the score widgets read the proxy.
		int clearBonus = BalanceManager.getStageTable().survivalInfo.waveClearBonus * BattleScene.Instance.param.curWave;

		string text = string.Format(Localizer.LT("code.battlehud_survival.cs.3"), clearBonus);
		ClearBonusWidget.Show(text);

		InvalidateScoreAndKillCount(false);

		SoundPlayer.Instance.PlaySfx(KillVoice[(int)KillVoiceType.Fantastic], 1, 0);
	}

    void Update()
    {
        if (BattleScene.Instance.paused || BattleScene.Instance.world.advanceId == -1)
            return;
        
        int limit = Global.tickToTime(BattleScene.Instance.world.limitTick);
        int accum = Global.tickToTime(BattleScene.Instance.world.accumTick);

        InvalidateRemainTime();

		// Under 10 seconds remaining, the gauge shakes at most once per second.
		if (limit - accum < 10 * 1000)
		{
			_shakeDelay -= Time.deltaTime;
			if (_shakeDelay <= 0)
			{
				// Reset to one second so shakes are at least a second apart. The countdown only
				// runs below ten seconds.
				_shakeDelay = 1;
			    RemainTimeGuageShake.Begin(ShakeIntensity, ShakeDecay, ShakeDuration);
			}
		}
    }
}
