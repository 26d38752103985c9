/*
 * Slides the world-boss HUD into place and starts a once-a-second score refresh. The score is the
 * damage dealt to the boss: max HP minus current HP.
 */
using UnityEngine;
using System.Collections;
using Core;

public class BattleHud_WorldBoss : MonoBehaviour
{
	public BattleScoreWidget	scoreWidget;
    public BattleTimer timer;

	////////////////////////////////////////////////////////////////////////////////////////////
	public void	Show()
	{
        timer.StartStopwatch();
		StartCoroutine(UpdateScore());

		// Eases over half a second from y 900 at the current x to x 0 at the current y.
		TweenPosition tp = TweenPosition.Begin(gameObject, 0.5f, new Vector3(0, transform.localPosition.y, 0));
        tp.from      = new Vector3(transform.localPosition.x, 900, transform.localPosition.z);
        tp.method    = UITweener.Method.EaseInOut;
    }
	
	////////////////////////////////////////////////////////////////////////////////////////////
	IEnumerator UpdateScore()
	{
        // The boss is looked up only once. The loop ends only when Unity stops the coroutine, for
        // example when the object is deactivated.
        Combatant boss = BattleScene.Instance.world.findWorldBoss();
        while (true)
        {
            int score = (int)boss.combatantHp.Max - (int)boss.combatantHp.Cur;
			scoreWidget.SetScore(score, false);
			
			yield return new WaitForSeconds(1.0f);
		}
	}
}
