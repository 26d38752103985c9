/*
 * Shows a raid boss's state: name, repulse count, HP left in the current repulse, up to five
 * shield gauges and the boss model. Set copies the five shield values and destroyed times into
 * public arrays. OnSelectShield later reads those arrays to open the info panel for the checked
 * shield, with its remaining regen delay. OnHide releases the model.
 */
using System.Collections.Generic;
using Core;
using UnityEngine;

public class RaidBossStateWidget : MonoBehaviour
{
    public UILabel labelBossName;
    public UILabel labelRepulseCount;
    public UILabel labelHpState;
    public UISlider sliderHpState;

    public RaidShieldWidget[] shieldWidgets;
    public int[] remainedShields;
    public long[] shieldDestroyedTime;

    public RaidShieldInfoWidget shieldInfoWidget;

    public ModelViewer viewer;

    private RaidStateInfo _raidStateInfo;
    public RaidStateInfo StateInfo
    {
        get { return this._raidStateInfo; }
    }
    
    public void Set( RaidStateInfo raidStateInfo )
    {
        this._raidStateInfo = raidStateInfo;
        // With no raid entry, only the state is stored and the display is left unchanged.
        RaidInfo raidInfo = BalanceManager.getStageTable().findRaid( raidStateInfo.raidType );
        if ( raidInfo == null )
            return;
            
        labelBossName.text = RaidDescTool.buildName( raidStateInfo.raidType );
        int currentRepulseCount = RaidDescTool.getRepulseCount( raidStateInfo.raidType, raidStateInfo.totalDamage );
        // A count of 0 uses its own text; otherwise count+1 is shown, e.g. 2 repulses shows 3.
        if ( currentRepulseCount == 0 )
            labelRepulseCount.text = Localizer.LT("code.raidbossstatewidget.cs.1");
        else
            labelRepulseCount.text = string.Format( Localizer.LT("code.raidbossstatewidget.cs.2"), currentRepulseCount+1 );
        
        int currentHp = RaidDescTool.getCurRepulseHp( raidStateInfo.raidType, raidStateInfo.totalDamage );   
        labelHpState.text = string.Format( "{0}/{1}", currentHp, raidInfo.bossRepulseDamage );
        // HP is a fraction of the per-repulse damage, e.g. 300 of 1000 gives a slider value of
        // 0.3.
        sliderHpState.sliderValue = (float)currentHp / (float)raidInfo.bossRepulseDamage;

        remainedShields = new List<int>() {
            raidStateInfo.shield1, raidStateInfo.shield2, raidStateInfo.shield3, raidStateInfo.shield4, raidStateInfo.shield5 }.ToArray();

        shieldDestroyedTime = new List<long>() {
            raidStateInfo.shield1DestroyedTime, raidStateInfo.shield2DestroyedTime, raidStateInfo.shield3DestroyedTime, 
            raidStateInfo.shield4DestroyedTime, raidStateInfo.shield5DestroyedTime }.ToArray();

        // Needs raidInfo.shields.Count to be at most five and shieldWidgets to hold at least five
        // entries, because of the fixed five-slot loop below.
        for ( int i = 0; i < raidInfo.shields.Count; ++i )
        {
            MonsterShield shield = raidInfo.shields[ i ];
            this.shieldWidgets[ i ].gameObject.SetActive( true );
            shieldWidgets[ i ].Set( shield );

            // Gauge is remaining over max, e.g. 50 of 200 gives 0.25.
            float percent = (float)remainedShields[ i ] / (float)shield.hp;
            this.shieldWidgets[ i ].SetGauge( percent );
        }

        // Hides the slots past the raid's shield count.
        for ( int i = raidInfo.shields.Count; i < 5; ++i )
        {
            this.shieldWidgets[ i ].gameObject.SetActive( false );
        }

        // Cleans up before loading so only the current boss model is shown.
        viewer.Cleanup();
        viewer.LoadByRaceType( raidInfo.bossInfo.mobType );
    }

    public void OnHide()
    {
        viewer.Cleanup();
    }

    private void OnSelectShield()
    {
        // Uses the first checked shield widget; -1 means none is checked.
        int selIndex = -1;
        for ( int i = 0; i < this.shieldWidgets.Length; ++i )
        {
            if ( shieldWidgets[ i ].GetComponent<UICheckbox>().isChecked == true )
            {
                selIndex = i;
                break;
            }
        }

        if ( selIndex != -1 )
        {
            RaidShieldWidget shieldWidget = shieldWidgets[ selIndex ];

            int delayRemain = 0;
            // A destroyed time of 0 means the shield is not destroyed, so the delay stays 0.
            if ( shieldDestroyedTime[ selIndex ] > 0 )
            {
                // Remaining delay is regenDelay minus the server ticks elapsed since destruction,
                // floored at 0, e.g. 600 − 200 gives 400. It is then capped at the ticks left
                // until nextBattleCountResetTime.
                delayRemain = shieldWidget.Info.regenDelay - (int)( TimeUtil.GetCurrentServerTick() - shieldDestroyedTime[ selIndex ] );
                if ( delayRemain < 0 )
                    delayRemain = 0;

                long curRepulseRemain = this.StateInfo.nextBattleCountResetTime - TimeUtil.GetCurrentServerTick();
                if ( delayRemain > curRepulseRemain )
                    delayRemain = (int)curRepulseRemain;
            }

            shieldInfoWidget.Show( shieldWidget, remainedShields[ selIndex ], delayRemain );
        }
        else
        {
            // Nothing checked closes the panel.
            CloseShieldInfo();
        }
    }

    /// <summary>
    /// Hides the info panel and unchecks every shield.
    /// </summary>
    private void CloseShieldInfo()
    {
        shieldInfoWidget.gameObject.SetActive( false );
        for ( int i = 0; i < this.shieldWidgets.Length; ++i )
        {
            shieldWidgets[ i ].GetComponent<UICheckbox>().isChecked = false;
        }
    }
}
