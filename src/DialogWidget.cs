/*
 * Plays a scripted NPC conversation in a single dialog window. Show replaces any open dialog with
 * a new prefab instance, which becomes the static instance in its Start. Begin hides chat and
 * store windows, fills in the team name and starts Advance. Advance types the script one character
 * at a time, copying NGUI symbols whole and handing angle-bracket tags to ParseTag. ParseTag
 * changes the talker, expression, scale, sound, shake, image or costume, or ends the paragraph
 * with a chosen button set. Button handlers call Next to continue, or Yes, No or Ignore to report
 * a result to the end callback and destroy the window.
 */
using UnityEngine;
using System.Collections;

public class DialogWidget : MonoBehaviour
{
    public delegate void DialogEndCallbackType(DialogResult result);

    /// <summary>
    /// Tag delimiters in the script, as in "&lt;Smile&gt;" or "&lt;Talker:Pan&gt;". They also build
    /// the "&lt;TeamName&gt;" placeholder that Begin replaces.
    /// </summary>
    private const char BeginTag = '<';
    private const char EndTag = '>';
    private const string ResourcePath = "Ui/_Prefab/Conversation/Dialog_Prefab";
    /// <summary>
    /// Set only in Start, so IsVisible and Instance report a new window only after its Start has
    /// run.
    /// </summary>
    private static DialogWidget _instance;

    public UILabel LabelTalkerName;
    public UILabel LabelTalkText;

    public UnityEngine.GameObject[] Buttons;
    public NpcPortraitWidget[] NpcPortraits;
    public UnityEngine.GameObject[] Flags;
    public UnityEngine.Transform ImageAnchor;

    /// <summary>
    /// Seconds between typed characters. The pause is dropped while the left mouse button is held
    /// or skip is set.
    /// </summary>
    public float LetterPause = 0.1f;
    public bool PlayEmotionSound = true;

    private string _dialog;
    private int _curPos;
    private float _textLabelScale;
    private float _currentTextLabelScale;
    private NpcPortraitWidget _currentNpc;
    private DialogEndCallbackType _endCallback;
    private UnityEngine.GameObject _currentImage;
    /// <summary>
    /// Set by OnBackButton while text is typing. Advance then writes the rest of the paragraph
    /// without pauses, and the flag clears when the paragraph stops.
    /// </summary>
    private bool _skip = false;
    /// <summary>
    /// These flags record which store windows Begin hid, so DoDestroy can bring them back on Yes or
    /// close them otherwise.
    /// </summary>
    private bool _prevOpenedCashStore = false;
    private bool _prevOpenedLimitedStore = false;

    public static bool IsVisible
    {
        get
        {
            if (_instance != null)
            {
                return true;
            }

            return false;
        }
    }

    public static DialogWidget Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// 대화창을 열고 다이얼로그 위젯(DialogWidget)의 인스턴스를 반환합니다
    /// </summary>
    /// <returns></returns>
    public static DialogWidget Show()
    {
        // Only one dialog exists at a time; an open one is destroyed before the new prefab loads.
        if (_instance != null)
        {
            Close();
        }

        // 대화창 오브젝트를 생성
        UnityEngine.GameObject obj = ResourceManager.LoadByPath(ResourcePath);

        // 카메라 하위에 위치시킵니다
        UIUtil.AttachToCamera(obj);

        // 스케일 조정
        obj.transform.localScale = Vector3.one;

        // 컴포넌트 반환
        return obj.GetComponent<DialogWidget>();
    }

    /// <summary>
    /// 대화창을 제거합니다
    /// </summary>
    public static void Close()
    {
        if (_instance != null)
        {
            _instance.gameObject.SetActive(false);
            Destroy(_instance.gameObject);

            _instance = null;
        }
    }

    private void Start()
    {
        _instance = this;
    }

    private void OnDestroy()
    {
        if (_instance != null)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// 대화 시작
    /// </summary>
    /// <param name='dialog'>
    /// 대화 스크립트
    /// </param>
    /// <param name='callback'>
    /// 대화가 끝났을 때 불려지는 콜백
    /// </param>
    public void Begin(string dialog, DialogEndCallbackType callback, string teamName = null)
    {
        if (ChatWindow.Instance != null)
        {
            ChatWindow.Instance.Hide();
        }

        if (CashStoreWindow.ActiveWindow != null)
        {
            _prevOpenedCashStore = true;
            CashStoreWindow.ActiveWindow.gameObject.SetActive(false);
        }

        if (LimitedStoreWindow.ActiveWindow != null)
        {
            _prevOpenedLimitedStore = true;
            LimitedStoreWindow.ActiveWindow.gameObject.SetActive(false);

            if (LimitedStoreMercInfoWindow.Instance != null)
            {
                LimitedStoreMercInfoWindow.Instance.Close();
            }

            if (LimitedStoreItemInfoWindow.Instance != null)
            {
                LimitedStoreItemInfoWindow.Instance.Close();
            }
        }

        // 대화창에 표시되는 텍스트의 스케일을 구합니다
        _textLabelScale = Mathf.Abs(LabelTalkText.cachedTransform.localScale.x);
        _currentTextLabelScale = _textLabelScale;

        if (teamName != null)
        {
            // An explicit team name wins over the session's. With neither, the "<TeamName>"
            // placeholder stays in the text.
            _dialog = dialog.Replace(BeginTag + "TeamName" + EndTag, teamName);
        }
        else if (Session.Instance.teamInfo != null)
        {
            _dialog = dialog.Replace(BeginTag + "TeamName" + EndTag, Session.Instance.TeamName);
        }
        else
        {
            _dialog = dialog;
        }

        _endCallback = callback;

        // Typing restarts from the start of the script, and every button stays hidden until a
        // paragraph ends.
        _curPos = 0;

        // 버튼들을 모두 비활성화 시킵니다
        foreach (UnityEngine.GameObject button in Buttons)
        {
            button.SetActive(false);
        }

        StartCoroutine(Advance());
    }

    //
    // private methods
    //
    private void DoDestroy(DialogResult result)
    {
        // Stores hidden by Begin come back only on a Yes result; No or Ignore closes them.
        if (_prevOpenedCashStore)
        {
            if (result == DialogResult.Yes)
            {
                CashStoreWindow.ActiveWindow.gameObject.SetActive(true);
            }
            else
            {
                CashStoreWindow.Hide();
            }
        }

        if (_prevOpenedLimitedStore)
        {
            if (result == DialogResult.Yes)
            {
                LimitedStoreWindow.ActiveWindow.gameObject.SetActive(true);
            }
            else
            {
                LimitedStoreWindow.Hide();
            }
        }

        Destroy(gameObject);
    }

    private void Next()
    {
        // When the whole script has been typed, Next finishes the conversation as Yes. Otherwise
        // it hides the Next button and types the following paragraph.
        if (_curPos == _dialog.Length)
        {
            if (_endCallback != null)
            {
                _endCallback(DialogResult.Yes);
            }
            DoDestroy(DialogResult.Yes);
        }
        else
        {
            Buttons[0].SetActive(false);
            StartCoroutine(Advance());
        }
    }

    private void Yes()
    {
        if (_endCallback != null)
        {
            _endCallback(DialogResult.Yes);
        }

        DoDestroy(DialogResult.Yes);
    }

    private void No()
    {
        if (_endCallback != null)
        {
            _endCallback(DialogResult.No);
        }

        DoDestroy(DialogResult.No);
    }

    private void Ignore()
    {
        if (_endCallback != null)
        {
            _endCallback(DialogResult.Ignore);
        }

        DoDestroy(DialogResult.Ignore);
    }

    private System.Collections.IEnumerator Advance()
    {
        // Each paragraph starts at the base scale with an empty label.
        ChangeScale(_textLabelScale);

        LabelTalkText.text = string.Empty;

        while (_curPos < _dialog.Length)
        {
            if (_dialog[_curPos] == '[')
            {
                // For an NGUI symbol such as a color code, ParseSymbol returns its length, and the
                // whole symbol goes into the label in one step without a pause.
                int ret = NGUITools.ParseSymbol(_dialog, _curPos, null, false);
                if (ret > 0)
                {
                    for (int i = 0; i < ret; ++i)
                    {
                        LabelTalkText.text += _dialog[_curPos];
                        ++_curPos;
                    }
                    continue;
                }
            }

            int buttonIdx = 0;
            bool endParagraph;

            // Tags are consumed without being displayed. An ending tag stops typing and shows its
            // button set; any other tag continues immediately with the next character.
            if (ParseTag(out endParagraph, out buttonIdx))
            {
                if (endParagraph)
                {
                    EndParagraph(buttonIdx);
                    _skip = false;
                    yield break;
                }

                continue;
            }

            // Tests the next character before adding it. If the symbol-stripped text would not
            // fit, the paragraph ends with the Next button, and that character opens the next
            // paragraph.
            string nextText = LabelTalkText.text + _dialog[_curPos];
            if (CheckOverflow(NGUITools.StripSymbols(nextText)))
            {
                EndParagraph();
                _skip = false;
                yield break;
            }

            LabelTalkText.text += _dialog[_curPos];
            ++_curPos;

            if (Input.GetMouseButton(0))
            {
                continue;
            }

            if (_skip)
            {
                continue;
            }

            yield return new WaitForSeconds(LetterPause);
        }

        _skip = false;
        // The script is used up, so the Next button appears, and pressing it makes Next end the
        // dialog.
        Buttons[0].SetActive(true);
    }

    private bool ParseTag(out bool endParagraph, out int buttonIdx)
    {
        endParagraph = false;
        buttonIdx = 0;

        // Only '<' starts a tag. Without a closing '>', it returns false and the '<' is typed as
        // ordinary text.
        char beginTag = _dialog[_curPos];
        if (beginTag != BeginTag)
        {
            return false;
        }

        int beginPos = _curPos + 1;
        int endPos = -1;

        for (int i = beginPos; i < _dialog.Length; ++i)
        {
            if (_dialog[i] == EndTag)
            {
                endPos = i;
                break;
            }
        }

        if (endPos == -1)
        {
            return false;
        }

        string rawTag = string.Empty;
        for (int i = beginPos; i < endPos; ++i)
        {
            rawTag += _dialog[i];
        }

        try
        {
            // The part before ':' names the tag type, matched case-insensitively, and the part
            // after it is the argument. For example, "Talker:Pan" calls ChangeTalker and
            // "Scale:0.8" calls ChangeScale.
            string[] tags = rawTag.Split(':');
            if (tags.Length == 0)
            {
                return false;
            }

            // An unknown tag name, a missing argument or a failing handler throws. The message is
            // logged and false is returned, so the '<' is then typed as text.
            var tagType = (DialogTagType)System.Enum.Parse(typeof(DialogTagType), tags[0].ToLower(), true);
            switch (tagType)
            {
                case DialogTagType.Normal:
                case DialogTagType.Smile:
                case DialogTagType.Angry:
                case DialogTagType.Awkward:
                case DialogTagType.Cry:
                case DialogTagType.Serious:
                case DialogTagType.Surprise:
                    if (_currentNpc != null)
                    {
                        _currentNpc.ChangeExpression(tagType.ToString(), PlayEmotionSound);
                    }
                    break;

                case DialogTagType.End:
                    endParagraph = true;
                    break;

                // buttonIdx picks the button set that EndParagraph shows: 0 for End and overflow,
                // 1 for EndYesNo, 2 for EndUpgrade and 3 for EndUpgradeForBattle.
                case DialogTagType.EndYesNo:
                    endParagraph = true;
                    buttonIdx = 1;
                    break;

                case DialogTagType.EndUpgrade:
                    endParagraph = true;
                    buttonIdx = 2;
                    break;

                case DialogTagType.EndUpgradeForBattle:
                    endParagraph = true;
                    buttonIdx = 3;
                    break;

                case DialogTagType.Talker:
                    var talkerType = (DialogTalkerType)System.Enum.Parse(typeof(DialogTalkerType), tags[1].ToLower(), true);
                    ChangeTalker(talkerType);
                    break;

                case DialogTagType.Scale:
                    ChangeScale(System.Convert.ToSingle(tags[1], System.Globalization.CultureInfo.InvariantCulture));
                    break;

                case DialogTagType.Shake:
                    Shake(tags[1]);
                    break;

                case DialogTagType.Sfx:
                    PlaySfx(tags[1]);
                    break;

                case DialogTagType.ShowCamp:
                    ShowCamp();
                    break;

                case DialogTagType.ShowImage:
                    ShowImage(tags[1]);
                    break;

                case DialogTagType.HideImage:
                    HideImage();
                    break;

                case DialogTagType.Costume:
                    ChangeCostume(tags[1]);
                    break;
            }
        }
        catch (System.Exception ex)
        {
            Logger.Log(ex.Message);
            return false;
        }

        // Moves past the closing '>' so typing resumes after the tag.
        _curPos = endPos + 1;

        return true;
    }

    private void ChangeTalker(DialogTalkerType talkerType)
    {
        foreach (NpcPortraitWidget portrait in NpcPortraits)
        {
            // Portraits are matched by GameObject name against the talker enum name. Non-matching
            // portraits are hidden, and the match becomes the target of later expression and
            // costume tags.
            if (string.CompareOrdinal(portrait.name, talkerType.ToString()) != 0)
            {
                portrait.gameObject.SetActive(false);
                continue;
            }

            _currentNpc = portrait;
            portrait.gameObject.SetActive(true);
            portrait.ChangeExpression(string.Empty, PlayEmotionSound);
        }

        // None hides the name label, Unknown shows "?", and any other talker shows the localized
        // "DialogTalkerType_<name>" string.
        if (talkerType == DialogTalkerType.None)
        {
            LabelTalkerName.gameObject.SetActive(false);
        }
        else if (talkerType == DialogTalkerType.Unknown)
        {
            LabelTalkerName.gameObject.SetActive(true);
            LabelTalkerName.text = "?";
        }
        else
        {
            LabelTalkerName.gameObject.SetActive(true);
            LabelTalkerName.text = StringResourceManager.localize(string.Format("DialogTalkerType_{0}", talkerType.ToString()));
        }

        // Flags[0] shows only for Pan, and Flags[1] shows for every other talker.
        Flags[0].SetActive(talkerType == DialogTalkerType.Pan);
        Flags[1].SetActive(talkerType != DialogTalkerType.Pan);
    }

    private void EndParagraph(int buttonId = 0)
    {
        Buttons[buttonId].SetActive(true);
    }

    private bool CheckOverflow(string text)
    {
        string resultText = string.Empty;
        // Wraps at the label's width and height divided by the current scale, limited to
        // maxLineCount lines. If text must be dropped to fit, the result is shorter and this
        // reports overflow; a larger scale leaves less room.
        LabelTalkText.font.WrapText(text,
                                    out resultText,
                                    LabelTalkText.lineWidth / _currentTextLabelScale,
                                    LabelTalkText.lineHeight / _currentTextLabelScale,
                                    LabelTalkText.maxLineCount,
                                    false,
                                    UIFont.SymbolStyle.None);

        return text.Length != resultText.Length;
    }

    private void ChangeScale(float scale)
    {
        _currentTextLabelScale = scale;
        LabelTalkText.cachedTransform.localScale = new Vector3(scale, scale, scale);
    }

    private void Shake(string var)
    {
        // Expects "duration,minInterval,maxInterval" as three comma-separated invariant-culture
        // numbers, for example "1.5,0.02,0.05". Any other count logs an error and does nothing.
        string[] args = var.Split(',');
        if (args.Length != 3)
        {
            Debug.LogError("Invalid shake paramter: " + var);
            return;
        }

        float timeLimit = System.Convert.ToSingle(args[0], System.Globalization.CultureInfo.InvariantCulture);
        float minInterval = System.Convert.ToSingle(args[1], System.Globalization.CultureInfo.InvariantCulture);
        float maxInterval = System.Convert.ToSingle(args[2], System.Globalization.CultureInfo.InvariantCulture);

        Shake shake = GetComponent<Shake>() ?? gameObject.AddComponent<Shake>();
        shake.Begin(timeLimit, minInterval, maxInterval);
    }

    private void PlaySfx(string var)
    {
        // Adds an AudioSource on first use and stops any clip still playing. The comma-separated
        // resource names go to the sound player together.
        if (audio == null)
        {
            gameObject.AddComponent<UnityEngine.AudioSource>();
        }
        audio.Stop();

        string[] resource = var.Split(',');
        if (resource.Length == 0)
        {
            return;
        }

        SoundPlayer.Instance.PlaySfx(resource, audio);
    }

    private void ShowCamp()
    {
        CampManager.Instance.Show();
    }

    private void ShowImage(string path)
    {
        // Only one image shows at a time; the previous one is destroyed before the new path loads.
        if (_currentImage != null)
        {
            Destroy(_currentImage);
        }

        UnityEngine.GameObject attachment = ResourceManager.LoadByPath(path);
        if (attachment == null)
        {
            return;
        }

        _currentImage = attachment;

        NGUITools.AddChildInstance(ImageAnchor.gameObject, _currentImage);
    }

    private void HideImage()
    {
        if (_currentImage != null)
        {
            Destroy(_currentImage);
        }
    }

    private void ChangeCostume(string var)
    {
        // The argument is an integer costume number for the current talker, so a Talker tag has to
        // come first.
        _currentNpc.ChangeCostume(System.Convert.ToInt32(var));
    }

    /// <summary>
    /// Back acts on whichever button set is visible: Next continues, and any answer set replies No.
    /// While text is still typing, it only sets skip.
    /// </summary>
    public void OnBackButton()
    {
        if (Buttons[0].activeSelf)
        {
            Next();
            return;
        }

        if (Buttons[1].activeSelf)
        {
            No();
            return;
        }

        if (Buttons[2].activeSelf)
        {
            No();
            return;
        }

        if (Buttons[3].activeSelf)
        {
            No();
            return;
        }

        _skip = true;
    }
}
