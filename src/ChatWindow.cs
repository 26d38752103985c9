/*
 * Runs the chat panel. It keeps public, whisper and guild tabs over the shared log in ChatClient.
 * Start restores the tab used when the window was last hidden and begins polling the connection
 * once a second. A change in connection or public channel refreshes the input state and the target
 * field. Chat lines are filtered per tab before display. Input starting with '/' is treated as a
 * block, unblock or block-list command instead of being sent. Hide slides the panel away and
 * destroys it, keeping only the last tab in a static field.
 */
using UnityEngine;
using System.Collections;

public class ChatWindow : MonoBehaviour 
{
    public UITextList TextList;
    public UIInput InputChat;
    public UILabel LabelInputChat;
    public UIInput InputTarget;
    public UILabel LabelTabInfo;
    public ConnectStateGroup ConnectStates;
    public UISprite BalloonIcon;
    public GameObject TabList;
    
    [System.Serializable]
    public class ConnectStateGroup
    {
        /// <summary>
        /// Objects shown while connected; the NotConnected ones are always set to the opposite
        /// state.
        /// </summary>
        public GameObject[] Connected;
        public GameObject[] NotConnected;
        
        public void Set (bool val)
        {
            foreach (GameObject obj in this.Connected) {
                obj.SetActive (val);
            }
            foreach (GameObject obj in this.NotConnected) {
                obj.SetActive (!val);
            }
        }
    }
    
    public enum TabType
    {
        Public = 0,
        Whisper = 1,
        Guild = 2,
    }

    private int _lastChannelId = 0;
    private bool _lastConnectState = false;
    private bool _hiding = false;
    private TabType _tab = TabType.Public;
    
    private float _lastAlarmSoundPlayTime = 0.0f;
    
    /// <summary>
    /// Static, so the selected tab survives the window being destroyed; Hide writes it and Start
    /// reads it.
    /// </summary>
    private static TabType _lastTab = TabType.Public;
    
    public static void Show()
    {
        // Only one chat window is created; a call while one exists does nothing.
        if (Instance != null) return;
        GameObject window = ResourceManager.LoadByPath("Ui/_Prefab/Chat/Chat_Window_Prefab");
        UIUtil.AttachToCamera(window);
    }
    
    public static ChatWindow Instance
    {
        get
        {
            // Searches the scene on every access and returns null when no chat window exists.
            ChatWindow instance = Object.FindObjectOfType(typeof(ChatWindow)) as ChatWindow;            
            return instance;
        }
    }
    
    void Start()
    {
        InputTarget.validator = this.TargetValidator;
        InputTarget.text = string.Empty;
        
        Refresh();
        StartCoroutine(UpdateConnectState());
        // The window starts on Public, so a tab is switched only when the stored tab differs.
        if(_lastTab != _tab)
        {
            switch(_lastTab)
            {
                case TabType.Public: SelectPublicTab(); break;
                case TabType.Whisper: SelectWhisperTab(); break;
                case TabType.Guild: SelectGuildTab(); break;
            }
        }
    }
    
    public void Refresh()
    {
        // Clears the list and rebuilds it from the full client log, applying the current tab's
        // filter.
        TextList.Clear();
        foreach(ChatLog log in ChatClient.Instance.ChatLogs)
        {
            if(IsFiltered(log)) continue;
            AddMsg(log);
        }
    }
    
    public bool IsFiltered(ChatLog log)
    {
        // The Public tab shows every type. Whisper keeps whisper, error, notice and system lines.
        // Guild also keeps guild chat and guild channel enter or leave lines.
        switch(_tab)
        {
            case TabType.Whisper:
            {
                if(log.Type == ChatType.Whisper || log.Type == ChatType.Error || log.Type == ChatType.Notice || log.Type == ChatType.System) return false;
                return true;
            }
            case TabType.Guild:
            {
                if(log.Type == ChatType.Whisper || log.Type == ChatType.Error || log.Type == ChatType.Notice || log.Type == ChatType.System || log.Type == ChatType.ChatToGuild || log.Type == ChatType.EnterGuildChannel || log.Type == ChatType.LeaveGuildChannel) return false;
                return true;
            }
            default:
                return false;
        
        }    
    }

    IEnumerator UpdateConnectState()
    {
        InvalidateConnectState();

        while(true)
        {            
            // A connection change or a public channel change triggers a full refresh; otherwise
            // only the one-second wait repeats.
            if(ChatClient.Instance.IsConnected() != _lastConnectState)
            {
                InvalidateConnectState();
            }
            else if(ChatClient.Instance.PublicChannelId != _lastChannelId)
            {
                InvalidateConnectState();
            }         
            
            yield return new WaitForSeconds(1.0f);          
        }
    }
    
    private void InvalidateConnectState()
    {
        _lastConnectState = ChatClient.Instance.IsConnected();
        _lastChannelId = ChatClient.Instance.PublicChannelId;
        ConnectStates.Set(ChatClient.Instance.IsConnected());
        
        // Evaluates to the current connection state, so chat input is clickable only while
        // connected.
        InputChat.collider.enabled = (!ChatClient.Instance.IsConnected() == false);
        if(_lastConnectState)
        {
            LabelInputChat.text = Localizer.LT("code.chatwindow.cs.1");
            LabelInputChat.color = Color.white;
            BalloonIcon.color = Color.white;
        }
        else
        {
            LabelInputChat.text = Localizer.LT("code.chatwindow.cs.2");
            // The offline state recolors both the input label and the balloon icon with one fixed
            // hex color.
            LabelInputChat.color = UIUtil.HexToColor("ffae00");
            BalloonIcon.color = UIUtil.HexToColor("ffae00");
        }

        InvalidateTargetInfo();
    }
    
    private void InvalidateTargetInfo()
    {
        if(_lastConnectState)
        {
            switch(_tab)
            {
                case TabType.Public:
                    LabelTabInfo.text = Localizer.LT("code.chatwindow.cs.3");
                    
                    this.InputTarget.type = UIInput.KeyboardType.NumberPad;
                    // For example, public channel 3 shows as "CH.3". The same text is also made
                    // the placeholder.
                    this.InputTarget.text = string.Format("CH.{0}",ChatClient.Instance.PublicChannelId);
                    this.InputTarget.defaultText = InputTarget.text;
                    this.InputTarget.collider.enabled = true;
                    break;
                case TabType.Whisper:
                    LabelTabInfo.text = Localizer.LT("code.chatwindow.cs.4");
                    
                    this.InputTarget.type = UIInput.KeyboardType.Default;
                    string target = ChatClient.Instance.LastWhisperTarget;
                    this.InputTarget.text = string.IsNullOrEmpty(target) ? Localizer.LT("code.chatwindow.cs.5") : target;
                    this.InputTarget.defaultText = InputTarget.text;
                    this.InputTarget.collider.enabled = true;
                    break;
                case TabType.Guild:
                    LabelTabInfo.text = Localizer.LT("code.chatwindow.cs.6");
                    // The guild tab shows the joined guild's name, and its collider is turned off
                    // so it cannot be edited.
                    this.InputTarget.text = Session.Instance.teamInfo.joinGuildName;
                    this.InputTarget.defaultText = InputTarget.text;
                    this.InputTarget.collider.enabled = false;
                    break;
            }
        }
        else
        {
            // Offline shows this text whatever the tab, and the tab info label is left unchanged.
            this.InputTarget.text = "OFFLINE";
        }
    }
    
    public void AddMsg(ChatLog log)
    {
        string msg = log.BuildMsg(true,true);
        // Lines that build to an empty message are dropped before filtering.
        if(string.IsNullOrEmpty(msg))
        {
            return;
        }
        
        if(IsFiltered(log)) return;
        TextList.Add( log.BuildMsg( true, true ) );
        
        float delta = Time.time - _lastAlarmSoundPlayTime;
        // The alarm plays at most once every five seconds. With the last play at 10.0, a line at
        // 13.0 stays silent and one at 15.0 plays.
        if(delta >= 5.0f )
        {
            _lastAlarmSoundPlayTime = Time.time;
            UISoundPack.Instance.PlaySound(UISoundType.ChatAlarm, true, 1);
        }
    }
    
    public void SendChat()
    {
        if(string.IsNullOrEmpty(this.InputChat.text)) return;
        
        string msg = this.InputChat.text;
        // NGUI symbol codes are stripped before the command check and before sending.
        msg = NGUITools.StripSymbols(msg);
        if(!string.IsNullOrEmpty(msg) && msg[0] == '/')
        {
            ProcessCommand(msg);
            this.InputChat.text = string.Empty;
            return;
        }
        switch(_tab)
        {
            case TabType.Public:
                ChatClient.Instance.ChatToPublic(msg);
                break;
            case TabType.Whisper:
                // Whispers always go to the stored last whisper target, which ChangeTarget sets.
                ChatClient.Instance.Whisper(ChatClient.Instance.LastWhisperTarget, msg);
                break;
            case TabType.Guild:
                ChatClient.Instance.ChatToGuild(msg);
                break;
        }
        this.InputChat.text = string.Empty;
    }

    // 명령어를 처리한다.
    private void ProcessCommand(string msg)
    {
        // 명렁어(공백) 인자형태로 구분한다.
        int spaceIndex = msg.IndexOf(' ');
        // For example, "/cmd name" has its space at index 4, giving command "cmd" and arg "name".
        // Everything after the first space, further spaces included, becomes the argument.
        string command;
        string arg;
        if (spaceIndex == -1)
        {
            command = msg.Substring(1);     // '/' 포함하지 않는 것으로 저장 
            arg = string.Empty;
        }
        else
        {
            command = msg.Substring(1, spaceIndex - 1);
            arg = msg.Substring(spaceIndex + 1);
        }

        // Command words are compared with localized strings, so they follow the current language.
        // Unknown commands are silently ignored.
        if( command.Equals(Localizer.LT("code.chatwindow.cs.8")) )
        { // 특정 대상을 차단한다.
            BlockUser(arg);
        }
        else if (command.Equals(Localizer.LT("code.chatwindow.cs.9")))
        { // 이전에 차단한 대상을 차단해제 한다.
            UnblockUser(arg);
        }
        else if (command.Equals(Localizer.LT("code.chatwindow.cs.10")))
        { // 차단한 목록을 보여준다.
            ShowBlockUserList(arg);
        }		
    }

    public void ChangeTarget()
    {
        switch(_tab)
        {
            case TabType.Public:
                if(string.IsNullOrEmpty(this.InputTarget.text)) return;
                try
                {
                    // A non-numeric entry throws and is swallowed, so the channel and the field
                    // stay unchanged.
                    int index = System.Convert.ToInt32(InputTarget.text);
                    ChatClient.Instance.ChangePublicChannel(index);
                    this.InputTarget.text = string.Empty;
                }
                catch
                {
                    
                }
                break;
            case TabType.Whisper:
                // The typed name becomes the whisper target, and the field is rebuilt from it.
                ChatClient.Instance.LastWhisperTarget = InputTarget.text;
                InvalidateTargetInfo();
                break;
        }
    }
    
    public void Hide()
    {
        // The guard stops a second slide-out from starting while one is running.
        if(_hiding) return;
        
        _lastTab = _tab;
        // Open on-screen keyboards are cleared and closed before the panel leaves.
        if(InputChat.Keyboard != null)
        {
            InputChat.Keyboard.text = string.Empty;
            InputChat.Keyboard.active = false;
        }
        if(InputTarget.Keyboard != null)
        {
            InputTarget.Keyboard.text = string.Empty;
            InputTarget.Keyboard.active = false;
        }
        
        StartCoroutine(Hide_Internal());
    }

    IEnumerator Hide_Internal()
    {
        _hiding = true;
        Vector3 toPos = Vector3.zero;
        // The panel tweens to y -674 over 0.3 seconds and is destroyed after the same delay.
        toPos.y = -674.0f;
        TweenPosition.Begin(gameObject, 0.3f, toPos);    
        
        yield return new WaitForSeconds(0.3f);    
        Destroy(this.gameObject);
    }
    
    private char TargetValidator(string text, char nextChar)
    {
        // Checks the text as it would be after this key. Returning char 0 rejects the key.
        string targetText = text + nextChar;
        try
        {
            switch(_tab)
            {
                case TabType.Public:
                    int a = System.Convert.ToInt32(targetText);
                    // For example, with a maximum of 20, typing '5' after "2" gives 25, so the key
                    // is rejected. A non-numeric result is rejected by the catch.
                    if(a > ChatClient.Instance.MaxChannelNo) return (char)0;
                    return nextChar;
                default:
                    return nextChar;
            }
        }
        catch
        {
            return (char)0;
        }
    }
    
    private void ShowTabList()
    {
        this.TabList.SetActive(true);
    }
    
    private void HideTabList()
    {
        this.TabList.SetActive(false);
    }
    
    private void SelectPublicTab()
    {
        HideTabList();
        _tab = TabType.Public;
        Refresh();
        InvalidateTargetInfo();
    }

    private void SelectWhisperTab()
    {
        HideTabList();
        _tab = TabType.Whisper;
        Refresh();
        InvalidateTargetInfo();
    }

    private void SelectGuildTab()
    {
        // The guild tab opens only when the team has a guild; otherwise an error notice is shown.
        if (string.IsNullOrEmpty(Session.Instance.teamInfo.joinGuildName) == false)
        {
            HideTabList();
            _tab = TabType.Guild;
            Refresh();
            InvalidateTargetInfo();
        }
        else
        {
            NoticeWindow.Show(Localizer.LT("code.chatwindow.cs.7"), NoticeWindow.NoticeType.Error);
        }
    }

    // 해당대상을 차단한다.
    private void BlockUser(string arg)
    {
        // Empty names, the player's own team name and already blocked names are ignored, with no
        // message.
        if(string.IsNullOrEmpty(arg)) return;       // 인자필터
        if (arg.Equals(Session.Instance.TeamName)) return;  // 본인
        if(BlockUserList.Instance.IsBlocked(arg)) return;   // 이미 차단
        BlockUserList.Instance.Block(arg);                  // 차단

        // 채팅 매시지를 보여준다.
        ChatLog log = new ChatLog () { Type = ChatType.System, Msg = string.Format(Localizer.LT("code.chatwindow.cs.11"),arg), TimeStamp = System.DateTime.Now };
        // The confirmation is a system line, which no tab filters out.
        AddMsg(log);
    }

    // 해당대상을 차단해제한다.
    private void UnblockUser(string arg)
    {
        if(string.IsNullOrEmpty(arg)) return;       // 인자필터
        if (arg.Equals(Session.Instance.TeamName)) return;  // 본인
        // Unblocking only runs for a name that is currently blocked; any other name is ignored
        // silently.
        if(BlockUserList.Instance.IsBlocked(arg)==false) return;   // 차단되지않음
        BlockUserList.Instance.Unblock(arg);                  // 차단해제

        // 채팅 매시지를 보여준다.
        ChatLog log = new ChatLog () { Type = ChatType.System, Msg = string.Format(Localizer.LT("code.chatwindow.cs.12"),arg), TimeStamp = System.DateTime.Now };
        AddMsg(log);
    }

    // 차단한 유저목록을 보여준다.   
    private void ShowBlockUserList(string arg)
    {
        System.Collections.Generic.List<string> list = BlockUserList.Instance.BlockList;
        // Nothing is shown when the list is null or empty.
        if (list == null || list.Count <= 0) return;

        // 메세지를 구성한다.
        string msg = string.Empty;
        // Names are joined with ", ". For example, a, b and c become "a, b, c".
        for (int i = 0; i < list.Count; ++i)
        {
            msg += list[i];
            if (i < list.Count - 1) msg += ", ";
        }

        // 채팅 매시지를 보여준다.
        ChatLog log = new ChatLog() { Type = ChatType.System, Msg = msg, TimeStamp = System.DateTime.Now };
        AddMsg(log);
    }

    // 도움말.
    private void ShowHelp()
    {
        ChatHelpWindow.Show();
    }
}
