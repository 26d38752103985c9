/*
 * Drives one timer label from the battle's accumulated tick count. It either counts up as a
 * stopwatch or counts down from a given remaining time. Each starter stops the other's coroutine
 * first, so only one mode runs at a time. The label is checked at most once per second and shows
 * whole seconds.
 */
using UnityEngine;

public class BattleTimer : MonoBehaviour
{
    public UILabel labelTimer;

    private static BattleTimer _instance;
    public static BattleTimer Instance
    {
        get 
        {
            if (_instance == null)
            {
                _instance = (BattleTimer)FindObjectOfType(typeof(BattleTimer));
            }
            return _instance;
        }
    }

    public void StartStopwatch()
    {
        StopAllCoroutines();
        gameObject.SetActive(true);
        StartCoroutine(StopWatch_Internal());
    }

    public void StartCountdown(int remainTime)
    {
        StopAllCoroutines();
        gameObject.SetActive(true);
        StartCoroutine(Countdown_Internal(remainTime));
    }

    System.Collections.IEnumerator StopWatch_Internal()
    {
        labelTimer.gameObject.SetActive(true);
        labelTimer.text = "0";

        int lastTick = 0;
        while (true)
        {
            if (lastTick != BattleScene.Instance.accumTick)
            {
                // Converted time divided by 1000 gives whole seconds, truncated; for example, 4500
                // shows "4".
                int time = Core.Global.tickToTime(BattleScene.Instance.accumTick) / 1000;
                labelTimer.text = time.ToString();
                lastTick = BattleScene.Instance.accumTick;
            }

            yield return new WaitForSeconds(1);
        }
    }

    System.Collections.IEnumerator Countdown_Internal(int remainTime)
    {
        // remainTime uses the same unit that tickToTime returns, since both are divided by 1000
        // for display.
        int remainTick = Core.Global.timeToTick(remainTime);

        labelTimer.gameObject.SetActive(true);
        labelTimer.text = (remainTime / 1000).ToString();

        int lastRemainTick = remainTick;
        while (true)
        {
            // Remaining ticks are the start amount minus accumTick. Nothing clamps this, so the
            // label can go negative once accumTick passes remainTick.
            int curRemainTick = remainTick - BattleScene.Instance.accumTick;
            if (lastRemainTick != curRemainTick)
            {
                labelTimer.text = (Core.Global.tickToTime(curRemainTick) / 1000).ToString();
                lastRemainTick = curRemainTick;
            }

            yield return new WaitForSeconds(1);
        }
    }
}
