/*
 * Fills the battle HUD when enabled: it starts the stopwatch and writes the team names, the helper
 * names and the wave counter. It then runs a coroutine that turns each team's morale into a gauge
 * fill. That coroutine loops every frame for as long as the object is enabled. It eases large
 * rises in morale and shakes a gauge whenever the shown value moves. labelTeamName and gauges are
 * indexed by team flag, with 0 read as red and 1 as blue.
 */
using UnityEngine;

public class BattleHud : MonoBehaviour
{
    public UILabel[] labelTeamName;
    public UILabel[] labelHelperTeamName;
    public UISlider[] gauges;
    public BattleTimer timer;
    public UILabel labelWave;
    public float shakeIntensity = 10f;
    public float shakeDecay = 0.02f;

    void OnEnable()
    {
        // Without a battle world there are no teams to read, so the HUD is left as it was.
        if (BattleScene.Instance.world == null)
            return;

        timer.StartStopwatch();

        // Each non-helper team writes its name into the label at its team flag index. A later team
        // with the same flag overwrites an earlier one.
        foreach (BattleTeam team in BattleScene.Instance.world.battleTeams)
        {
            if (!team.proxy.isHelper)
            {
                SetTeamName(team.proxy.teamFlag, TeamDescTool.BuildTeamName(team.teamName));
            }
        }
        SetHelperTeamName(0, TeamDescTool.BuildTeamName(SceneParam.Find<BattleSceneParam>().getHelperTeamName(0)));
        SetHelperTeamName(1, TeamDescTool.BuildTeamName(SceneParam.Find<BattleSceneParam>().getHelperTeamName(1)));

        labelWave.text = string.Format("{0}/{1}", BattleScene.Instance.param.curWave, BattleScene.Instance.param.maxWave);

        // Stops any shake left from an earlier enable, so the gauges start still.
        foreach (var gauge in gauges)
        {
            Shake shake = gauge.GetComponent<Shake>();
            if (shake != null)
                shake.Stop();
        }

        StartCoroutine(UpdateMoraleGauge());
    }

    void SetTeamName(int teamFlag, string teamName)
    {
        labelTeamName[teamFlag].text = teamName;
    }

    void SetHelperTeamName(int teamFlag, string teamName)
    {
        // A null or empty name leaves the helper label and its parent in their current state, so
        // the parent is only ever switched on here.
        if (string.IsNullOrEmpty(teamName))
            return;

        labelHelperTeamName[teamFlag].transform.parent.gameObject.SetActive(true);
        labelHelperTeamName[teamFlag].text = teamName;
    }

    System.Collections.IEnumerator UpdateMoraleGauge()
    {
        // The last ratios start at 1, so the gauges begin from full. Falls from there appear at
        // once, and large rises are eased.
        float lastRedRatio = 1;
        float lastBlueRatio = 1;

        int maxRedTeamGauge = 0;
        int maxBlueTeamGauge = 0;

        var world = BattleScene.Instance.world;

        // FindLast takes the last team in the list with each flag, so when several share a flag
        // only that team's morale is shown.
        BattleTeam redTeam = world.battleTeams.FindLast(t => t.teamFlag == 0);
        BattleTeam blueTeam = world.battleTeams.FindLast(t => t.teamFlag == 1);

        if (redTeam != null)
        {
            // Max morale is read once before the loop, so later changes to it are not reflected in
            // the ratios.
            maxRedTeamGauge = redTeam.getMaxMorale();
        }
        if (blueTeam != null)
        {
            maxBlueTeamGauge = blueTeam.getMaxMorale();
        }

        Shake redTeamShake = gauges[0].gameObject.AddComponent<Shake>();
        Shake blueTeamShake = gauges[1].gameObject.AddComponent<Shake>();
        
        while (true)
        {
            int curRedTeamGauge = 0;
            int curBlueTeamGauge = 0;

            if (redTeam != null)
            {
                curRedTeamGauge = redTeam.getCurrentMorale();
            }
            if (blueTeam != null)
            {
                curBlueTeamGauge = blueTeam.getCurrentMorale();
            }

            float curRedRatio = 0;
            // A missing team or a max of zero leaves the ratio at 0 and avoids a division by zero.
            if (maxRedTeamGauge > 0)
            {
                curRedRatio = (float)curRedTeamGauge / maxRedTeamGauge;
            }
            float curBlueRatio = 0;
            if (maxBlueTeamGauge > 0)
            {
                curBlueRatio = (float)curBlueTeamGauge / maxBlueTeamGauge;
            }

            float diffRedRatio = curRedRatio - lastRedRatio;
            float diffBlueRatio = curBlueRatio - lastBlueRatio;

            // Only rises larger than 0.1 are eased, moving diff × deltaTime × 2 per frame. For
            // example, last 0.5, target 0.9 and deltaTime 0.02 gives 0.5 + 0.4 × 0.04 = 0.516.
            // Drops and small rises apply in a single step.
            if (diffRedRatio > 0.1f)
            {
                curRedRatio = lastRedRatio + diffRedRatio * (Time.deltaTime * 2.0f);
            }
            if (diffBlueRatio > 0.1f)
            {
                curBlueRatio = lastBlueRatio + diffBlueRatio * (Time.deltaTime * 2.0f);
            }

            lastRedRatio = curRedRatio;
            lastBlueRatio = curBlueRatio;

            // The 0.001 threshold keeps tiny float differences from restarting the shake every
            // frame. Any real change both sets the slider and shakes it for 0.2 seconds.
            if (Mathf.Abs(gauges[0].sliderValue - curRedRatio) > 0.001f)
            {
                gauges[0].sliderValue = curRedRatio;
                redTeamShake.Begin(shakeIntensity, shakeDecay, 0.2f);
            }
            if (Mathf.Abs(gauges[1].sliderValue - curBlueRatio) > 0.001f)
            {
                gauges[1].sliderValue = curBlueRatio;
                blueTeamShake.Begin(shakeIntensity, shakeDecay, 0.2f);
            }

            yield return null;
        }
    }
}
