/*
 * Shows a raid result. Show reads BattleReportSceneParams and the raid's table entry, then fills
 * boss repulse progress, shield gauges, added damage, and member and guild rank, points,
 * percentile and rank-change icons. It then starts Advance. Advance reveals the boss, added-point
 * and rank sections in turn with sounds and timed waits, tells BattleReportScene it is done, and
 * disables the TweenReset components found under it. When the params or the raid entry are
 * missing, Show returns before activating anything.
 */
using UnityEngine;
using System.Collections;

public class RaidBattleResultWidget : MonoBehaviour
{
    public MonsterPortraitWidget BossPortrait;
    public UILabel LabelBossName;

    public UILabel LabelRepulseHp;
    public UISlider RepulseGauge;
    public UILabel LabelAddDamage;

    [System.Serializable]
    public class ShieldStateWidget
    {
        public GameObject Root;
        public UILabel LabelRate;
        public RaidShieldWidget ShieldWidget;

        public void Show(int cur, int max)
        {
            Root.SetActive(true);
            // Integer division truncates the percentage: cur 37 and max 120 give 3700 / 120 = 30,
            // while the gauge gets 0.308. A max of zero throws in the integer division.
            LabelRate.text = string.Format(Localizer.LT("code.raidbattleresultwidget.cs.1"), cur * 100 / max);
            ShieldWidget.SetGauge((float)cur / max);
        }

        public void Hide()
        {
            Root.SetActive(false);
        }
    }
    /// <summary>
    /// Slots beyond the raid's shield count are hidden. Raid shields beyond the array length are
    /// not shown.
    /// </summary>
    public ShieldStateWidget[] ShieldStates;

    public CountingWidget AddPointWidget;

    public UILabel LabelMemberRank;
    public UILabel LabelMemberRankDelta;
    public UILabel LabelMemberRankPercentile;
    public UILabel LabelMemberPoint;

    [System.Serializable]
    public class RankIcon
    {
        public GameObject Up;
        public GameObject Down;
        public GameObject Same;
    }
    /// <summary>
    /// After Show, exactly one of Up, Down or Same is active for each RankIcon.
    /// </summary>
    public RankIcon IconMember;

    public UILabel LabelGuildRank;
    public UILabel LabelGuildRankDelta;
    public UILabel LabelGuildRankPercentile;
    public UILabel LabelGuildPoint;
    public RankIcon IconGuild;

    public GameObject BossRoot;
    public GameObject AddPointRoot;
    public GameObject RankRoot;

    public void Show()
    {
        BattleReportSceneParams param = SceneParam.Find<BattleReportSceneParams>();
        if (!param) return;

        Core.RaidInfo raidInfo = Core.BalanceManager.getStageTable().findRaid(param.raidReport.raidType);
        if (raidInfo == null) return;

        gameObject.SetActive(true);

        BossPortrait.Set(raidInfo.bossInfo.mobType);
        // The text is the current repulse HP from RaidDescTool over the raid's bossRepulseDamage.
        LabelRepulseHp.text = string.Format("{0}/{1}", RaidDescTool.getCurRepulseHp(param.raidReport.raidType, param.raidReport.totalDamage),raidInfo.bossRepulseDamage);

		// The remainder is the damage dealt within the current repulse cycle. With
		// bossRepulseDamage 1000 and totalDamage 2350, repulse is 350 and the gauge is 0.65. An
		// exact multiple fills the gauge to 1.0, and a bossRepulseDamage of zero throws in the
		// modulus.
		int repulse = param.raidReport.totalDamage % raidInfo.bossRepulseDamage;
		float progress = 1.0f-((float)repulse/(float)raidInfo.bossRepulseDamage);
    	
		RepulseGauge.sliderValue = progress;

        LabelBossName.text = MonsterDescTool.BuildRaceName(raidInfo.bossInfo.mobType);

        // Each slot is hidden or shown by its index against the raid's shield list. Shown slots
        // get the report's shield value over that shield's hp.
        for (int i = 0 ; i < ShieldStates.Length ; ++i)
        {
            if (i >= raidInfo.shields.Count)
                ShieldStates[i].Hide();
            else
                ShieldStates[i].Show(param.raidReport.GetShield(i), raidInfo.shields[i].hp);
        }

        LabelAddDamage.text = string.Format(Localizer.LT("code.raidbattleresultwidget.cs.2"), param.raidReport.resultInfo.addDamage);

        // Member and guild lines share the same localized format keys.
        LabelMemberRank.text = string.Format(Localizer.LT("code.raidbattleresultwidget.cs.3"), param.raidReport.memberRank.ToString());
        LabelMemberPoint.text = string.Format(Localizer.LT("code.raidbattleresultwidget.cs.4"), param.raidReport.memberPoint.ToString());
        LabelMemberRankPercentile.text = string.Format(Localizer.LT("code.raidbattleresultwidget.cs.5"), param.rankPercentile);

        LabelGuildRank.text = string.Format(Localizer.LT("code.raidbattleresultwidget.cs.3"), param.raidReport.guildRank.ToString());
        LabelGuildPoint.text = string.Format(Localizer.LT("code.raidbattleresultwidget.cs.4"), param.raidReport.guildTotalPoint.ToString());
        LabelGuildRankPercentile.text = string.Format(Localizer.LT("code.raidbattleresultwidget.cs.5"), param.guildRankPercentile);

        // The sign of the delta picks the icon and the format. A positive delta uses the good
        // color and shows the delta, a negative one uses the bad color, and zero uses white with
        // no delta argument.
        if (param.rankDelta > 0)
        {
            IconMember.Up.SetActive(true);
            IconMember.Down.SetActive(false);
            IconMember.Same.SetActive(false);
            LabelMemberRankDelta.text = string.Format(Localizer.LT("code.battlereportscorewidget.cs.4"), ColorPack.GoodResultColorHex, param.rankDelta);
        }
        else if (param.rankDelta < 0)
        {
            IconMember.Up.SetActive(false);
            IconMember.Down.SetActive(true);
            IconMember.Same.SetActive(false);
            LabelMemberRankDelta.text = string.Format(Localizer.LT("code.battlereportscorewidget.cs.5"), ColorPack.BadResultColorHex, param.rankDelta);
        }
        else
        {
            IconMember.Up.SetActive(false);
            IconMember.Down.SetActive(false);
            IconMember.Same.SetActive(true);
            LabelMemberRankDelta.text = string.Format(Localizer.LT("code.battlereportscorewidget.cs.6"), ColorPack.ColorToHex(Color.white));
        }

        // Same three-way choice as for the member rank, applied to the guild delta.
        if (param.guildRankDelta > 0)
        {
            IconGuild.Up.SetActive(true);
            IconGuild.Down.SetActive(false);
            IconGuild.Same.SetActive(false);
            LabelGuildRankDelta.text = string.Format(Localizer.LT("code.battlereportscorewidget.cs.4"), ColorPack.GoodResultColorHex, param.guildRankDelta);
        }
        else if (param.guildRankDelta < 0)
        {
            IconGuild.Up.SetActive(false);
            IconGuild.Down.SetActive(true);
            IconGuild.Same.SetActive(false);
            LabelGuildRankDelta.text = string.Format(Localizer.LT("code.battlereportscorewidget.cs.5"), ColorPack.BadResultColorHex, param.guildRankDelta);
        }
        else
        {
            IconGuild.Up.SetActive(false);
            IconGuild.Down.SetActive(false);
            IconGuild.Same.SetActive(true);
            LabelGuildRankDelta.text = string.Format(Localizer.LT("code.battlereportscorewidget.cs.6"), ColorPack.ColorToHex(Color.white));
        }

        StartCoroutine(Advance());
    }


    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Timeline: the boss section appears at once. After 1 s the added-point section appears and
    /// counts from 0 to addPoint over 2 s. After those 2 s the rank section appears. After 1 s more
    /// the scene is notified.
    /// </summary>
    IEnumerator Advance()
    {
        BattleReportSceneParams param = SceneParam.Find<BattleReportSceneParams>();
        // Returns before any sound or reveal when the params are gone.
        if (!param) yield break;

        UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
        BossRoot.SetActive(true);

        yield return new WaitForSeconds(1.0f);
        UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
        AddPointRoot.SetActive(true);
        AddPointWidget.BeginCounting(0, param.raidReport.resultInfo.addPoint, 2.0f);

        yield return new WaitForSeconds(2.0f);
        UISoundPack.Instance.PlaySound(UISoundType.ResultMenuSwish);
        RankRoot.SetActive(true);

        // A gain in either rank takes precedence. For example, rankDelta +2 with guildRankDelta -1
        // plays the success sound. When both deltas are zero, no result sound plays.
        if(param.rankDelta > 0 || param.guildRankDelta > 0)
        {
            UISoundPack.Instance.PlaySound(UISoundType.TrainingSuccess);
        }
        else if(param.rankDelta < 0 || param.guildRankDelta < 0)
        {
            UISoundPack.Instance.PlaySound(UISoundType.TrainingFail);
        }

        yield return new WaitForSeconds(1.0f);

        BattleReportScene.Instance.OnBattleScoreWidgetDone();

        // GetComponentsInChildren without arguments returns only active components, including any
        // on this object. They are disabled only after the scene has been notified.
        TweenReset[] trs = GetComponentsInChildren<TweenReset>();
        for (int i = 0; i < trs.Length; ++i)
        {
            trs[i].enabled = false;
        }
    }
}
