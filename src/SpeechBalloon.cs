/*
 * Pops up a text balloon with a scale tween, holds it for a time measured in battle time, then
 * shrinks and deactivates it. Each Show bumps an id, so a newer message cancels the pending hide
 * of an older one. Create instantiates one of three balloon prefabs under a given parent.
 */
using System.Collections;
using UnityEngine;

public class SpeechBalloon : MonoBehaviour
{
    public UILabel labelMsg;
    
    public float keepingTime = 1.0f;
    public float hideWaitTime = 0.3f;

    public float showDuration = 0.3f;
    public UITweener.Method showMethod = UITweener.Method.BounceIn;
    public Vector3 showFrom = new Vector3(0f, 0f, 0f);
    public Vector3 showTo = new Vector3(0.7f, 0.7f, 0.7f);

    public float hideDuration = 0.3f;
    public UITweener.Method hideMethod = UITweener.Method.BounceOut;
    public Vector3 hideFrom = new Vector3(0.7f, 0.7f, 0.7f);
    public Vector3 hideTo = new Vector3(0f, 0f, 0f);

    private int _id = 0;

    bool _hide = true;

    // This balloon can be removed?
    // You need active false on your own, don't call this fucntion when you want to keep this object.
    public static GameObject Create(GameObject root, bool isPlayerTeam, bool reaction)
    {
        // The reaction prefab takes precedence over the team choice; otherwise player and enemy
        // teams each get their own prefab.
        string path = string.Empty;

        if (reaction)
        {
            path = "Ui/Combat/Balloon/SpeechBallon_ReAction_Prefab"; 
        } 
        else if (isPlayerTeam)
        {
            path = "Ui/Combat/Balloon/SpeechBallon_Prefab";
        }
        else
        {
            path = "Ui/Combat/Balloon/SpeechBallon_Enemy_Prefab";
        }

        GameObject balloon = NGUITools.AddChildInstance(root, 
                                                        Instantiate(UnityEngine.Resources.Load(path)) as GameObject);
        return balloon;
    }

    /// <summary>
    /// Keeps a balloon that was never shown, or has finished hiding, from appearing when its parent
    /// is activated.
    /// </summary>
    void OnEnable()
    {
        if(_hide)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// The given duration overwrites keepingTime, so it also applies to later shows that do not
    /// pass their own.
    /// </summary>
    void Show(string msg, float duration)
    {
        _hide = false;
        labelMsg.text = msg;
        gameObject.SetActive(true);
        keepingTime = duration;

        TweenScale show = TweenScale.Begin(gameObject, showDuration, showTo);
        show.method = showMethod;
        show.from = showFrom;

        StartCoroutine(Hide (++_id));
    }

    /// <summary>
    /// Counts elapsed time as deltaTime times the battle time scale and skips paused frames. With
    /// duration 1.5 and time scale 2, the balloon holds for about 0.75 s of real time. The outer
    /// loop runs at most once, and the id checks end this run if Show was called again.
    /// </summary>
    IEnumerator Hide(int id)
    {
        while (id == _id)
        {
            float elapsedTime = 0;
            while (elapsedTime <= keepingTime)
            {
                if (!BattleScene.Instance.paused) 
                {
                    elapsedTime += Time.deltaTime * BattleScene.Instance.timeScale;
                }

                yield return null;
            }

            if (id != _id)
                break;

            TweenScale tweenOut = TweenScale.Begin(gameObject, hideDuration, hideTo);
            tweenOut.method = hideMethod;
            tweenOut.from = hideFrom;

            // hide speech balloon after hideDuration
            yield return new WaitForSeconds (hideDuration + 0.1f);

            // Only the latest Show may deactivate the balloon, so a new message that arrives
            // during the shrink keeps it up.
            if (_id == id)
            {
                gameObject.SetActive(false);
                _hide = true;
            }
            break;
        }
    }

    /// <summary>
    /// Builds a localization key from the skill type's name and appends a bang; the default hold is
    /// 1.5 s.
    /// </summary>
    public void ShowCastMessage(Core.MonsterSkillType skillType, float duration = 1.5f)
    {
        string name = StringResourceManager.localize("SkillName_" + skillType.ToString());
        Show (name + "!", duration);
    }

    public void ShowCastMessage(string msg)
    {
        Show (msg + "!", 1.5f);
    }
}
