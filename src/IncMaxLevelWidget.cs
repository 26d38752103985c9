/*
 * Plays a short, timed level-up banner. Each Show method caches the child tweeners once, restarts
 * them, toggles the object off and on, and starts a coroutine. The coroutine swaps the label texts
 * between alpha fades while the monster model moves from its win pose to idle. Fade tweeners
 * created during a run are kept in _instantTweeners and destroyed at the start of the next run.
 * Each Show call first stops every coroutine on this component, so an interrupted run never
 * reaches its callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class IncMaxLevelWidget : MonoBehaviour 
{
	public UILabel LabelType;
	public UILabel LabelValue;
	public ModelViewer MonsterViewer;

    public float FadeDuration = 0.2f;
    public CountingWidget BattlePowerCountingWidget;
    private bool _init = false;
    private UITweener[] _tweeners;

    public delegate void Callback();

    private List<UITweener> _instantTweeners = new List<UITweener>();

    private void Init()
    {
        // Runs only once; the true argument makes the cached array include tweeners under inactive
        // children too.
        if (_init)
            return;
        _init = true;

        _tweeners = GetComponentsInChildren<UITweener>(true);
    }

	public void ShowIncMaxLevel( Core.MonsterInfo monsterInfo, int incAmount, Callback callback )
	{
        Init();

        Array.ForEach(_tweeners, delegate(UITweener tween)
        {
            tween.gameObject.SetActive(true);
            tween.Reset();
            tween.enabled = true;
        });
        
        // Deactivating before reactivating gives the object a fresh enable even when it is already
        // showing.
        StopAllCoroutines();
		if (gameObject.activeSelf)
			gameObject.SetActive(false);
		gameObject.SetActive(true);

		StartCoroutine(AdvanceIncMaxLevel(monsterInfo, incAmount, callback));
	}

	private IEnumerator AdvanceIncMaxLevel( Core.MonsterInfo info, int incAmount, Callback callback)
	{
        // Frame Out
		_instantTweeners.ForEach(delegate(UITweener tween)
        {
            // Fade tweeners left from an earlier run are disabled and destroyed so they cannot
            // keep changing label alpha during this run.
            tween.enabled = false;
            UnityEngine.Object.Destroy(tween);
        });
        _instantTweeners.Clear();

        // Win Pose
		MonsterViewer.PlayAnimation(AnimationStateType.Win, true);

        // First phase: the labels show the increase, e.g. incAmount 5 gives "+5", held for one
        // second before fading.
        SetText(UIUtil.HexToColor("abd102"), Localizer.LT("code.incmaxlevelwidget.cs.1"), string.Format("+{0}", incAmount));

		yield return new WaitForSeconds(1.0f);

        // Text Fade out
        FadeOut(FadeDuration);
		// The extra 0.1 seconds lets the fade-out end before the text is swapped.
		yield return new WaitForSeconds(FadeDuration + 0.1f);

		// The swapped text shows the new maxLevel and is faded in right after.
		SetText(UIUtil.HexToColor("00b5ff", 0.0f), Localizer.LT("code.incmaxlevelwidget.cs.2"), info.maxLevel.ToString());

        // Text Fade in
        FadeIn(FadeDuration);

        // Idle Pose
		MonsterViewer.PlayAnimation(AnimationStateType.Idle, true);

		yield return new WaitForSeconds(1.0f);
        
        // Text Fade out
        FadeOut(FadeDuration);

        // The callback fires as the last fade-out starts, not after it ends; a null callback is
        // allowed.
        if (callback != null)
            callback();

	}



    /// <summary>
    /// Same restart sequence as ShowIncMaxLevel, but its coroutine also animates a battle power
    /// count.
    /// </summary>
    public void ShowIncLevel(Core.MonsterInfo monsterInfo, int incAmount, int curBattlePower, int incBattlePower, Callback callback)
    {
        Init();

        Array.ForEach(_tweeners, delegate(UITweener tween)
        {
            tween.gameObject.SetActive(true);
            tween.Reset();
            tween.enabled = true;
        });

        StopAllCoroutines();
        if (this.gameObject.activeSelf)
            this.gameObject.SetActive(false);
        this.gameObject.SetActive(true);

        StartCoroutine(AdvanceIncLevel(monsterInfo, incAmount, curBattlePower, incBattlePower, callback));
    }

    private IEnumerator AdvanceIncLevel(Core.MonsterInfo info, int incAmount, int curBattlePower, int incBattlePower, Callback callback)
    {
        // Frame Out
        _instantTweeners.ForEach(delegate(UITweener tween)
        {
            tween.enabled = false;
            UnityEngine.Object.Destroy(tween);
        });
        _instantTweeners.Clear();

        // Win Pose
        MonsterViewer.PlayAnimation(AnimationStateType.Win, true);

        SetText(UIUtil.HexToColor("abd102"), Localizer.LT("code.incmaxlevelwidget.cs.3"), string.Format("+{0}", incAmount));

        yield return new WaitForSeconds(1.0f);

        // Text Fade out
        FadeOut(FadeDuration);
        yield return new WaitForSeconds(FadeDuration + 0.1f);

        // Battle Power
        SetText(UIUtil.HexToColor(ColorPack.GoodResultColorHex, 0.0f), Localizer.LT("code.incmaxlevelwidget.cs.4"), string.Format("+{0}", incBattlePower));

        // fade in battle power
        FadeIn(FadeDuration);

        // counting up
        BattlePowerCountingWidget.BeginCounting(curBattlePower, curBattlePower + incBattlePower, 0.6f);

        // Idle Pose
        MonsterViewer.PlayAnimation(AnimationStateType.Idle, true);

        // Before this wait, the counting widget runs from curBattlePower to curBattlePower +
        // incBattlePower over 0.6 seconds; e.g. 1200 and 35 count from 1200 to 1235 while the
        // label reads "+35".
        yield return new WaitForSeconds(1.0f);

        // Text Fade out
        FadeOut(FadeDuration);

        if (callback != null)
            callback();

    }


    private void SetText(Color color, string type, string value)
    {
        LabelType.text = type;
        LabelValue.text = value;
        LabelType.color = color;
        LabelValue.color = color;
    }

    private void FadeIn(float duration)
    {
        // Each label gets its own alpha tween with the arguments duration, 1 and 0; FadeOut passes
        // 0 and 1 in the other order.
        var tween1 = TweenAlpha.Begin(LabelType.gameObject, duration, 1f, 0f);
        var tween2 = TweenAlpha.Begin(LabelValue.gameObject, duration, 1f, 0f);

        AddToInstanceList(tween1);
        AddToInstanceList(tween2);
    }

    private void FadeOut(float duration)
    {
        var tween1 = TweenAlpha.Begin(LabelType.gameObject, 0.2f, 0, 1);
        var tween2 = TweenAlpha.Begin(LabelValue.gameObject, 0.2f, 0, 1);

        // The returned tweeners are recorded so that the next run can remove them.
        AddToInstanceList(tween1);
        AddToInstanceList(tween2);
    }

    private void AddToInstanceList(UITweener tweener)
    {
        // The reference check keeps the list free of duplicates when Begin returns a tweener that
        // is already recorded.
        foreach (var c in _instantTweeners)
        {
            if (c == tweener)
            {
                return;
            }
        }
        _instantTweeners.Add(tweener);
    }
}
