/*
 * Shows the latest chat message and an optional frame-rate readout on each live chat widget, and
 * routes incoming chat logs. The static AddMsg sends each log to every registered widget that is
 * active in the hierarchy. It keeps the latest ban log in shared static state and forwards non-ban
 * logs to the chat window when one exists. Widgets join the static list in Start and leave it in
 * OnDestroy. Update adds up per-frame rates, and the UpdateFps coroutine averages and resets them
 * every half second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChatWidget : MonoBehaviour
{
    [System.Serializable]
    public class FpsInfo
    {
        public float Accum = 0f;
        public int Frames = 0;
        public int Decimal = 1;
    }

    public UILabel labelRecentChatMsg;
    public UILabel labelFps;
    public FpsInfo Fps = new FpsInfo();
    /// <summary>
    /// Shared registry of widgets. A widget receives messages from AddMsg only after its Start has
    /// run, and stops once it is destroyed.
    /// </summary>
    static public List<ChatWidget> _widgets = new List<ChatWidget>();

    /// <summary>
    /// Latest ban log. It is set by a Ban message and cleared by Unban, and ToggleChatWindow checks
    /// it to show the ban notice instead of opening the chat window.
    /// </summary>
    static ChatLog banLog = null;
    static AnnouncementWindowCallback ahw;

    //
    // MonoBehaviour interfaces
    //

    void Start()
    {
        _widgets.Add(this);
    }

    void OnDestroy()
    {
        _widgets.Remove(this);
    }

    void OnEnable()
    {
        // The counter shows in debug builds or when the option is on. Otherwise the label is
        // hidden and no sampling coroutine starts.
        if (Debug.isDebugBuild || Option.ShowFps)
        {
            labelFps.gameObject.SetActive(true);
            StartCoroutine(UpdateFps());
        }
        else
        {
            labelFps.gameObject.SetActive(false);
        }

        ChatLog log = ChatClient.Instance.GetLastChatLog();
        if (log != null)
        {
            // Restores the last message's text with alpha 0, so enabling a widget does not flash
            // an old message.
            SetRecentMsg(log, false);
        }
    }

    IEnumerator UpdateFps()
    {
        while (true)
        {
            // Averages the per-frame rates gathered since the last sample. For example, 25 frames
            // summing 1250 give 50.
            float fps = Fps.Accum / Fps.Frames;
            string sFps = fps.ToString("f" + Mathf.Clamp(Fps.Decimal, 0, 10));
            Fps.Accum = 0f;
            Fps.Frames = 0;

            string color;
            // Below 20 is red, 20 up to 30 is yellow, and 30 or more is green. The NGUI color tag
            // is placed before the number.
            if (fps < 20f)
            {
                color = "[FF0000]";
            }
            else if (fps < 30f)
            {
                color = "[FFD800]";
            }
            else
            {
                color = "[00FF00]";
            }
            labelFps.text = string.Format("fps:{0}{1}", color, sFps);
            yield return new WaitForSeconds(0.5f);
        }
    }

    void Update()
    {
        // timeScale divided by deltaTime is the instantaneous frame rate scaled by game speed. For
        // example, a deltaTime of 0.02 at timeScale 1 adds 50.
        Fps.Accum += Time.timeScale / Time.deltaTime;
        ++Fps.Frames;
    }

    //
    // private methods
    //

    void SetRecentMsg(ChatLog log, bool newMsg)
    {
        string msg = log.BuildMsg(false, true);
        if (string.IsNullOrEmpty(msg))
        {
            return;
        }

        labelRecentChatMsg.text = msg;

        if (newMsg)
        {
            // Fades the label in over one second. HideRecentMsg fades it out about five seconds
            // later.
            TweenAlpha.Begin(labelRecentChatMsg.gameObject, 1f, 1f);
            StartCoroutine(HideRecentMsg(msg));
        }
        else
        {
            labelRecentChatMsg.alpha = 0f;
        }
    }

    IEnumerator HideRecentMsg(string msg)
    {
        yield return new WaitForSeconds(5f);

        // If a newer message replaced the text during the wait, that message's own coroutine
        // handles hiding.
        if (msg != labelRecentChatMsg.text)
        {
            yield break;
        }

        TweenAlpha.Begin(labelRecentChatMsg.gameObject, 1f, 0f);
    }

    //
    // public methods
    //

    public static void AddMsg(ChatLog log)
    {
        for (int i = 0; i < _widgets.Count; ++i)
        {
            if (_widgets[i].gameObject.activeInHierarchy)
            {
                _widgets[i].AddMsg_Internal(log);
            }
        }

        // A ban closes the chat window and shows the ban notice instead; ban logs never reach
        // ChatWindow.AddMsg.
        if (log.Type == ChatType.Ban)
        {
            banLog = log;
            if (ChatWindow.Instance != null)
            {
                ChatWindow.Instance.Hide();
                ShowBanLog();
            }
        }
        else if (log.Type == ChatType.Unban)
        {
            banLog = null;
        }

        if (ChatWindow.Instance != null && log.Type != ChatType.Ban)
        {
            ChatWindow.Instance.AddMsg(log);
        }
    }

    void AddMsg_Internal(ChatLog log)
    {
        string msg = log.BuildMsg(false, true);
        if (!string.IsNullOrEmpty(msg))
        {
            SetRecentMsg(log, true);
        }
    }

    void ToggleRecentMsg()
    {
        bool active = labelRecentChatMsg.transform.transform.gameObject.activeSelf;
        labelRecentChatMsg.transform.transform.gameObject.SetActive(!active);
    }

    void ToggleChatWindow()
    {
        if (ChatWindow.Instance != null)
        {
            ChatWindow.Instance.Hide();
        }
        else if (banLog != null)
        {
            ShowBanLog();
        }
        else
        {
            ChatWindow.Show();
        }
    }

    static void ShowBanLog()
    {
        string message = string.Format(
            Localizer.LT("code.chatwidget.cs.1"),
            TimeUtil.ConvertToTimeString(banLog.TimeStamp),
            banLog.Msg);

        AnnouncementWindow.Show(message, delegate { return; });
    }
}
