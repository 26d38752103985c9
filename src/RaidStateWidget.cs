/*
 * Shows the raid boss's repulse progress and shield gauges. Show runs a one-time setup, guarded by
 * _init, that builds a widget for each table shield and sets the repulse gauge at once. Later
 * calls to SetRepulseState and UpdateShields ease the gauges with Mathf.SmoothDamp, whose velocity
 * fields persist between calls. Clicking a shield toggles the shared info widget for it.
 */
using UnityEngine;
using Core;

public class RaidStateWidget : MonoBehaviour
{
	public UISlider			repulseGauge = null;
    public UILabel			labelRepulseInfo = null;
	public UILabel			labelRepulse = null;
    public RaidShieldInfoWidget	shieldInfoWidget	= null;
    public RaidShieldWidget[]	shields				= null;

	RaidShieldWidget _selectedShield = null;
	/// <summary>
	/// These are SmoothDamp velocities. _shieldGaugeVel is sized in InitShield, so Show must run
	/// before UpdateShields.
	/// </summary>
	float		_repulseGaugeVel;
    float[] 	_shieldGaugeVel;
    bool		_init       = false;

	////////////////////////////////////////////////////////////////////////////////////////////
	public void Show()
	{
        gameObject.SetActive(true);

        if (!_init)
        {
            _init = true;
            InitShield();

            int curPoint  = BattleScene.Instance.world.proxy.getRaidPoint();
            int curDamage = BattleScene.Instance.world.proxy.getRaidDamage();
            int remainTick = BattleScene.Instance.world.proxy.getRaidRemainTick();

			SetRepulseState(curDamage, true);
        }
	}

    void InitShield()
    {
        RaidBattleSceneParam param  = SceneParam.Instance<RaidBattleSceneParam>();
        RaidInfo  raidInfo          = BalanceManager.getStageTable().findRaid(param.StartInfo.raidType);
        Combatant boss              = BattleScene.Instance.world.findRaidBoss();

		// All widgets are hidden, then one is shown for each table shield. The table must not list
		// more shields than the shields array holds.
		System.Array.ForEach(shields, shield => shield.gameObject.SetActive(false));

        int idx = 0;
		raidInfo.shields.ForEach(shieldInfo => {
			// idx is captured and advanced in ForEach order. Each gauge starts at saved shield HP
			// over table HP, e.g. 300 / 1000 = 0.3.
			int shieldHp = param.StartInfo.GetShield(idx);

            shields[idx].gameObject.SetActive(true);
			shields[idx].SetGauge((float)shieldHp / shieldInfo.hp);
			shields[idx].GetComponent<RaidShieldWidget>().Set(shieldInfo);
			shields[idx].GetComponent<UIButtonMessage>().functionName = "ToggleShieldInfo";
            shields[idx].GetComponent<UIButtonMessage>().target = gameObject;

            ++idx;
		});

        _shieldGaugeVel = new float[raidInfo.shields.Count];
    }
	
	////////////////////////////////////////////////////////////////////////////////////////////
	public void	SetRepulseState(int curDamage, bool force = false)
	{
		RaidBattleSceneParam param  = SceneParam.Instance<RaidBattleSceneParam>();
		RaidInfo  raidInfo          = BalanceManager.getStageTable().findRaid(param.StartInfo.raidType);

		// Example: bossRepulseDamage 1000, saved damage 2300 and current damage 400 give a total
		// of 2700. That leaves a remainder of 700 and a gauge of 1 − 0.7 = 0.3.
		int totalDamage = param.StartInfo.totalDamage + curDamage;
		int remainRepulse = totalDamage % raidInfo.bossRepulseDamage;
		
		labelRepulse.text = string.Format("{0}/{1}", RaidDescTool.getCurRepulseHp(param.StartInfo.raidType, totalDamage), raidInfo.bossRepulseDamage);

		int count = RaidDescTool.getRepulseCount(param.StartInfo.raidType, totalDamage);
		// With no repulse yet, a plain label is shown; otherwise count + 1 is shown.
		if (count == 0)
			labelRepulseInfo.text = Localizer.LT("code.battlehud_raid.cs.1");
		else
			labelRepulseInfo.text = string.Format(Localizer.LT("code.battlehud_raid.cs.2"), count + 1);

		float toBeGauge = 1.0f - ((float)remainRepulse / raidInfo.bossRepulseDamage);
		// An eased call moves only part of the way toward the target, with a 0.5 s smooth time, so
		// it must be repeated to converge.
		if (!force)
			toBeGauge = Mathf.SmoothDamp(repulseGauge.sliderValue, toBeGauge, ref _repulseGaugeVel, 0.5f);

		repulseGauge.sliderValue = toBeGauge;
	}

	////////////////////////////////////////////////////////////////////////////////////////////
	public void UpdateShields()
	{
        RaidBattleSceneParam param = SceneParam.Instance<RaidBattleSceneParam>();
        RaidInfo  raidInfo = BalanceManager.getStageTable().findRaid(param.StartInfo.raidType);
        Combatant boss = BattleScene.Instance.world.findRaidBoss();

        int idx = 0;
        raidInfo.shields.ForEach(shield => {
            int hpMax = shield.hp;
			// The target is the boss's current shield HP over table HP, eased with a 1 s smooth
			// time.
			float toBeGauge = (float)boss.proxy.getShieldHp(idx) / hpMax;
			toBeGauge = Mathf.SmoothDamp(shields[idx].shieldGauge.sliderValue, toBeGauge, ref _shieldGaugeVel[idx], 1.0f);
			shields[idx].SetGauge(toBeGauge);

            ++idx;
        });
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////
	void ToggleShieldInfo(GameObject obj)
	{
		// Clicking the open shield closes it; clicking another shield switches the panel to it.
		if (_selectedShield != null && _selectedShield.gameObject == obj)
		{
			CloseShieldInfo();
		}
		else
		{
			_selectedShield = obj.GetComponent<RaidShieldWidget>();
			shieldInfoWidget.Show(_selectedShield, -1, 0);

            Combatant host = BattleScene.Instance.world.findRaidBoss();

            shieldInfoWidget.StopCoroutine("UpdateShield");
            // The coroutine runs on shieldInfoWidget, so deactivating that object in
            // CloseShieldInfo stops it.
            shieldInfoWidget.StartCoroutine(shieldInfoWidget.updateShield(host));
		}
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////
	void CloseShieldInfo()
	{
		if (_selectedShield != null)
		{
			_selectedShield.GetComponent<UICheckbox>().Set(false, true);
			_selectedShield = null;
		}
		
		shieldInfoWidget.gameObject.SetActive(false);
	}
}
