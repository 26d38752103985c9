/*
 * Drives the in-battle control bar. The pause, play and fast handlers each stop any running
 * message coroutine, start ShowPlayInfo with a message, and pause or resume BattlePlayer. The
 * _fixedText field is shared between the handlers and ShowPlayInfo. This lets a temporary
 * two-second notice fall back to the current pause or fast text instead of hiding.
 * InvalidateFastModeState reads BattleSceneParam to choose which FastMode object is visible.
 * OnEnable reapplies that choice, the camera mode checkbox, and any fast mode already active.
 */
using Core;
using UnityEngine;

public class BattleGameMenuWidget : MonoBehaviour
{
    public UICheckbox CameraMode;
    public UICheckbox Pause;
    public UICheckbox Play;
    public GameObject[] FastMode = new GameObject[2];
    public GameObject playInfoRoot;
    public UILabel playInfoLabel;

    /// <summary>
    /// Persistent message for the current play state. It is null during normal play, which makes
    /// ShowPlayInfo hide the message root.
    /// </summary>
    private string _fixedText;

    void OnEnable()
    {
        var param = SceneParam.Find<BattleSceneParam>();
        if (param == null)
            return;

        InvalidateFastModeState();
        CameraMode.isChecked = BattleCamera.Instance.Mode == BattleCamera.CameraModeType.Manual;

        // When the scene is already in fast mode, the fast handler runs and the first fast
        // checkbox is marked checked, both as its start state and now.
        if (BattleScene.Instance.fastMode)
        {
            PressedFast();
            FastMode[0].GetComponent<UICheckbox>().startsChecked = true;
            FastMode[0].GetComponent<UICheckbox>().isChecked = true;
        }
    }

    public void SetCheckedPause()
    {
        Pause.isChecked = true;
        PressedPause();
    }

    void PressedPause()
    {
        // Stored so a later timed notice can return to this text after its two seconds.
        _fixedText = Localizer.LT("code.battlegamemenuwidget.cs.1");

        // Cancels any earlier ShowPlayInfo, so only one message sequence controls the label at a
        // time.
        StopAllCoroutines();
        StartCoroutine(ShowPlayInfo(_fixedText));

        BattlePlayer.Instance.OnPause();
    }

    public void SetCheckedPlay()
    {
        Play.isChecked = true;
        PressedPlay();
    }

    void PressedPlay()
    {
        // Null makes ShowPlayInfo hide the root at once, and makes later timed notices fade out
        // instead of reverting.
        _fixedText = null;

        StopAllCoroutines();
        StartCoroutine(ShowPlayInfo(_fixedText));

        BattlePlayer.Instance.OnResume();
    }

    public void SetCheckedFast()
    {
        FastMode[0].GetComponent<UICheckbox>().isChecked = true;
        PressedFast();
    }

    void PressedFast()
    {
        _fixedText = Localizer.LT("code.battlegamemenuwidget.cs.2");

        StopAllCoroutines();
        StartCoroutine(ShowPlayInfo(_fixedText));

        BattlePlayer.Instance.OnResume();
    }

    void PressedNeedFast()
    {
        StopAllCoroutines();
        // With fadeOut true the notice is temporary: after two seconds the label reverts to
        // _fixedText or fades away.
        StartCoroutine(ShowPlayInfo(Localizer.LT("code.battlegamemenuwidget.cs.3"), true));
    }

    void PressedNoFast()
    {
        StopAllCoroutines();
        StartCoroutine(ShowPlayInfo(Localizer.LT("code.battlegamemenuwidget.cs.4"), true));
    }

    System.Collections.IEnumerator ShowPlayInfo(string msg, bool fadeOut = false)
    {
        if (msg != null)
        {
            playInfoRoot.SetActive(true);
            playInfoLabel.text = msg;
            TweenAlpha.Begin(playInfoRoot, 0.03f, 1f);

            if (fadeOut)
            {
                yield return new WaitForSeconds(2);

                // After the wait, a persistent state message takes the label back and the root
                // stays visible. Without one, the root fades over one second and is then
                // deactivated.
                if (_fixedText != null)
                {
                    playInfoLabel.text = _fixedText;
                }
                else
                {
                    TweenAlpha.Begin(playInfoRoot, 1f, 0f);
                    yield return new WaitForSeconds(1f);
                    playInfoRoot.SetActive(false);
                }
            }
        }
        else
        {
            playInfoRoot.SetActive(false);
        }
    }

    public void InvalidateFastModeState()
    {
        var param = SceneParam.Find<BattleSceneParam>();
        if (param == null)
            return;

        // Fast mode allowed with fast play gives 0, allowed without it gives 2, and not allowed
        // gives 1. Only the entry at that index is activated; with two entries, index 2 matches
        // none and all are hidden.
        int index = -1;
        if (param.canUseFastMode)
        {
            if (param.hasFastPlay)
                index = 0;
            else
                index = 2;
        }
        else
        {
            index = 1;
        }

        for (int i = 0; i < FastMode.Length; ++i)
        {
            FastMode[i].SetActive(index == i);
        }
    }
}
