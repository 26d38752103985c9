/*
 * Draws one numbered tactics slot as a radio button. The team's main tactics gets an "M" label and
 * an optional tween and particle effect. A click asks the tactics scene to load that slot's
 * tactics. Init adds the reset components to the main marker only once; Start, SetDisable and
 * SetMain all call it, so the last two work even before Start runs.
 */
using UnityEngine;

public class TacticsSlotWidget : MonoBehaviour
{
    public UILabel labelIndex;
    public UICheckbox radioButton;
    public GameObject isMain;
    public GameObject disabled;
    public GameObject[] Particles;

    public int TeamTacticsUid { get; private set; }

    private TweenReset _mainTweenReset;
    private ParticleReset _particleReset;
    private int _index;
    private bool _init;

    void Start()
    {
        Init();
    }

    void Init()
    {
        if (_init == true)
        {
            return;
        }

        _init = true;
        _mainTweenReset = isMain.AddComponent<TweenReset>();
        _mainTweenReset.resetOnAwake = false;
        _particleReset = isMain.AddComponent<ParticleReset>();
        _particleReset.resetOnAwake = false;
        _particleReset.includeInActive = true;
    }

    /// <summary>
    /// Uses the reset components without calling Init, so it relies on Init having run already.
    /// </summary>
    void OnDisable()
    {
        _mainTweenReset.Stop();
        _particleReset.Stop();
        foreach (var vfx in Particles)
        {
            vfx.SetActive(false);
        }
    }

    /// <summary>
    /// A disabled slot loses its collider and gets no clicks. SetMain also skips replaying the main
    /// effect for it.
    /// </summary>
    public void SetDisable()
    {
        Init();
        disabled.SetActive(true);
        collider.enabled = false;
        _mainTweenReset.Stop();
        _particleReset.Stop();
    }

    /// <summary>
    /// Turns the main mark on only when this slot's uid equals the team's main uid. It never turns
    /// the mark off.
    /// </summary>
    public void Set(GameObject radioButtonRoot, int idx, Core.TeamTacticsInfo teamTactics, bool showEffect)
    {
        _index = idx;
        radioButton.radioButtonRoot = radioButtonRoot.transform;
        labelIndex.text = _index.ToString();

        name = _index.ToString();
        TeamTacticsUid = teamTactics.tacticsUid;

        if (Session.Instance.teamInfo.mainTacticsUid == teamTactics.tacticsUid)
        {
            SetMain(true, showEffect);
        }
    }

    void OnClick()
    {
        if (TacticsScene.Instance.CurrentTacticsUid == TeamTacticsUid)
        {
            return;
        }

        // The radio button may change state only when the scene allows slot changes, and this is
        // checked before loading.
        radioButton.canStateChange = TacticsScene.Instance.CanChangeTacticsSlot;
        TacticsScene.Instance.LoadTacticsWithPrompt(TeamTacticsUid);
    }

    public void SetMain(bool val, bool showEffect)
    {
        Init();
        isMain.SetActive(val);

        if (val == true)
        {
            if (disabled.activeSelf == false && showEffect == true)
            {
                _mainTweenReset.Reset();
                _particleReset.Reset();
            }

            labelIndex.text = "M";
        }
        else
        {
            labelIndex.text = _index.ToString();
        }
    }
}
