/*
 * Runs the login flow. After a short delay it starts the SDK account login. It then exchanges keys
 * with the login server, fetches and shows the game server list, and once a server is picked
 * checks its status and brings balance data up to date. Next it logs in, creating or binding an
 * account when needed, and finally loads notices and shows the entry screen with the team name.
 * Each step starts from the callback of the one before, so the chain moves on only after an OK
 * response. Failures end in notice windows that log out or reload the login scene. _teamName and
 * _tempProgressWindow carry state between these callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

using BrivoRix.Unity3d;

using LitJson;

using Protocol;

public class LoginScene : MonoBehaviour
{
    static LoginScene _instance = null;
    /// <summary>
    /// Finds the scene object with FindObjectOfType on first use and caches it. Unity's bool check
    /// treats a destroyed object as false, so a destroyed cached instance triggers a new search.
    /// The result is null when no LoginScene exists.
    /// </summary>
    public static LoginScene Instance
    {
        get
        {
            if (_instance) return _instance;
            _instance = FindObjectOfType(typeof(LoginScene)) as LoginScene;
            return _instance;
        }
    }

    // Resource References
    public AudioClip bgMusic;
    
    // UI references
    public GameObject loginSuccessUI;
    public UILabel labelTeamName;
    public GameObject loginStatusNormal;
    public GameObject loginStatusFacebook;
    public UILabel labelVersion;

    public GameObject loginButtons;
    public ServerListWidget serverListWidget;
    
    public GameObject announcementWidget;
    public UILabel labelAnnouncement;
    
    /// <summary>
    /// Holds the first team name from a successful login response. It stays null until then, and
    /// also when the account has no team. In that case GuiEnterTeam loads the Intro scene instead
    /// of entering a team.
    /// </summary>
    string _teamName = null;

    public GameObject devMenu;
    public GameObject devMenuToggle;
    public GameObject duplicateAccountUI;
    public GameObject devLoginUI;
    public UIInput inputDuplicateTeamName;
    public UIInput inputDevLoginTeamName;

    /// <summary>
    /// Holds the progress window shown while the SDK login runs. onLoginDone clears it, so
    /// ReserveCancelUniLogin can tell whether the login already answered before its timeout ran
    /// out.
    /// </summary>
    private GameObject _tempProgressWindow = null;
    
    /// <summary>
    /// Setup runs in this order. The dev UI is removed, the pools and music start, and every panel
    /// group is hidden. Two managers are destroyed, and only then is the login chain scheduled.
    /// </summary>
    void Start()
    {
        // Remove UI for dev (preprocessor didn't remove all UI objects) 
        Destroy (devMenu);
        Destroy (devMenuToggle);
        Destroy (duplicateAccountUI);
        Destroy (devLoginUI);

        // 메모리 최적화 (배틀 끝나도 해제안될 수 있는 위젯의 텍스쳐 미리 삭제)
        inputDuplicateTeamName = null;
        inputDevLoginTeamName = null;

        GlobalPrefabPool.Instance.Init();
        API.Instance.DoNothing();

        SoundPlayer.Instance.PlayMusic(bgMusic, true, 0f);
        ChangeToInitialScreen();

        StageEventManager.Destroy();
        MatShopManager.Destroy();
        
        // The login chain is not started directly in Start; it runs one tenth of a second later
        // through DelayedRequestUniAccountLogin.
        StartCoroutine (DelayedRequestUniAccountLogin ());
    }

    IEnumerator DelayedRequestUniAccountLogin ()
    {
        yield return new WaitForSeconds (0.1f);
        RequestUniAccountLogin ();
    }
        
    #region GUI
    
    /// <summary>
    /// Hides all four panel groups. Nothing on screen can be used until the login chain shows the
    /// server list.
    /// </summary>
    private void ChangeToInitialScreen()
    {
        loginButtons.SetActive(false);
        serverListWidget.gameObject.SetActive(false);
        loginSuccessUI.SetActive(false);
        announcementWidget.SetActive(false);
    }
    
    private void ChangeToLoginScreen()
    {
        loginButtons.SetActive(true);
        serverListWidget.gameObject.SetActive(false);
        loginSuccessUI.SetActive(false);
        announcementWidget.SetActive(false);
    }
    
    /// <summary>
    /// Init runs every time this screen is shown, so the widget is rebuilt from the current
    /// contents of ServerList.Instance.
    /// </summary>
    private void ChangeToServerSelectScreen()
    {
        serverListWidget.gameObject.SetActive(true);
        serverListWidget.Init();
        
        loginButtons.SetActive(false);
        loginSuccessUI.SetActive(false);
        announcementWidget.SetActive(false);
    }
    
    /// <summary>
    /// The team label shows _teamName, set by RequestLogin's callback. The announcement label stays
    /// empty until GetNoticeMessageListResultCallback fills it from the notice request sent just
    /// before this call.
    /// </summary>
    private void ChangeToEntryScreen()
    {
        loginSuccessUI.SetActive(true);
        labelTeamName.text = _teamName;

        announcementWidget.SetActive(true);
        labelAnnouncement.text = string.Empty; // placeholder(loading)
        
        serverListWidget.gameObject.SetActive(false);
        loginButtons.SetActive(false);
    }
    
    /// <summary>
    /// Every call shows the server selection screen; no branch skips it.
    /// </summary>
    private void ShowOrJumpServerSelectScreen()
    {
        ChangeToServerSelectScreen();
    }
    #endregion

    #region GUI Callback
    /// <summary>
    /// An unknown server name is ignored and the list stays open. Otherwise the list is hidden, and
    /// the name is stored in Session.CurrentServerName. The status, device session and dev UI steps
    /// all read the server from there.
    /// </summary>
    public void GuiSelectServer(string serverName)
    {
        GameServerInfo si = ServerList.Instance.GetServerInfo(serverName);
        if (si == null)
        {
            return;
        }

        serverListWidget.gameObject.SetActive(false);
        
        Session.CurrentServerName = serverName;
        
        RequestGetServerStatus();
    }
    
    /// <summary>
    /// An empty or null team name reloads the Intro scene. This happens when the login found no
    /// team.
    /// </summary>
    public void GuiEnterTeam()
    {
        if (!String.IsNullOrEmpty(_teamName)) RequestEnterTeam();
        else
        {
            SceneLoader.Instance.Load(SceneType.Intro); // no team data, move to initial screen
        }
    }
    
    /// <summary>
    /// Clears the scene parameters and marks the session offline. It then loads Camp and applies
    /// the local balance data once loading has finished.
    /// </summary>
    public void GuiOfflineMode()
    {
        SceneParamManager.Instance.Clear ();

        Session.Instance.OfflineMode = true;
        SceneLoader.Instance.Load (SceneType.Camp, () => {
            API.Instance.loadLocalBalanceData ( );//so, 내부 데이타 최신으로 적용하기 
        });
    }

    public void GuiBattleTest ()
    {
        Session.Instance.OfflineMode = true;
        SceneLoader.Instance.Load (SceneType.TestGroupBegin);
    }

    /// <summary>
    /// Deletes every PlayerPrefs key and then reloads the login scene. When the social account is
    /// logged in, the reload waits for its logout callback.
    /// </summary>
    public void GuiClearAccountCache ()
    {
        PlayerPrefs.DeleteAll();
        if (SocialManager.Default.IsLoggedIn)
        {
            SocialManager.Default.Logout(delegate(int e)
            {
                SceneLoader.Instance.Load(SceneType.Login);
                return true; 
            });
        }
        else
        {
            SceneLoader.Instance.Load(SceneType.Login);
        }
    }

    /// <summary>
    /// devMenu is destroyed in Start, and Unity's null comparison is true for destroyed objects, so
    /// this toggle then does nothing.
    /// </summary>
    public void GuiToggleDevMenu()
    {
        if (null == devMenu) return;
        devMenu.SetActive(!devMenu.activeSelf);
    }


    public void GuiPopUpAnnouncement()
    {
        // Shows whatever the announcement label currently holds. That is an empty string if the
        // notice list has not arrived yet.
        AnnouncementWindow.Show(labelAnnouncement.text, delegate() { });
    }

    /// <summary>
    /// On OK the server returns a new userId and password. These replace the saved credentials, and
    /// the session logs out. The callback returns true for every response type.
    /// </summary>
    public void GuiDuplicateAccount()
    {
        GameClient.Instance.DuplicateAccount(inputDuplicateTeamName.text, delegate (ResponseType responseType, JsonData data)
            {
                if (responseType == ResponseType.OK)
                {
                    // refresh id, pw
                    string userId = data["userId"].ToString();
                    string password = data["password"].ToString();
                    LocalSaveData.UserID = userId;
                    LocalSaveData.UserPassword =  password;
                    
                    Session.Instance.Logout();
                    return true;
                }
                return true;
            });
    }

    /// <summary>
    /// Looks up the account credentials for the typed team name. On OK they are stored as the saved
    /// credentials and the session logs out. Every response type returns true.
    /// </summary>
    public void GuiDevLogin()
    {
        GameClient.Instance.GetAccountIdPwByTeamName(inputDevLoginTeamName.text, delegate(ResponseType responseType, JsonData data)
        {
            if (responseType == ResponseType.OK)
            {
                // refresh id, pw
                string userId = data["userId"].ToString();
                string password = data["password"].ToString();
                LocalSaveData.UserID = userId;
                LocalSaveData.UserPassword = password;

                Session.Instance.Logout();
                return true;
            }
            return true;
        });
    }
    #endregion
    
    /// <summary>
    /// Opens the panel only when Session.CurrentServerName matches a known server; otherwise it
    /// returns without changes. The inner braces only form a block.
    /// </summary>
    void OpenDuplicateAccountUI()
    {
        GameServerInfo serverInfo = ServerList.Instance.GetServerInfo(Session.CurrentServerName);
        {
            if (null == serverInfo)
            {
                return;
            }
            
            duplicateAccountUI.SetActive(true);
        }
    }
    
    void CloseDuplicateAccountUI()
    {
        duplicateAccountUI.SetActive(false);
    }

    /// <summary>
    /// Opens the dev login panel only when Session.CurrentServerName matches a known server.
    /// </summary>
    void OpenDevLoginUI()
    {
        GameServerInfo serverInfo = ServerList.Instance.GetServerInfo(Session.CurrentServerName);
        {
            if (null == serverInfo)
            {
                return;
            }
            
            devLoginUI.SetActive(true);
        }
    }
    
    void CloseDevLoginUI()
    {
        devLoginUI.SetActive(false);
    }
    
    /// <summary>
    /// Used by RequestBindUniAccount to continue the login chain, and called only after the bind
    /// request succeeds.
    /// </summary>
    private delegate void RequestBindUniAccountCallback();

    /// <summary>
    /// Shows an exclusive progress window and starts a 10 second timeout. It registers onLoginDone
    /// before calling ntLogin, so the handler is in place when the SDK answers. Code 0 moves on to
    /// the server list; any other code reloads the login scene.
    /// </summary>
    private void RequestUniAccountLogin ()
    {
        GameObject prog = ProgressWindow.ShowExclusive(Localizer.LT("code.loginscene.cs.6"));
        _tempProgressWindow = prog;

        // Started by name because Unity's StopCoroutine with a string only stops coroutines that
        // were started with the string overload.
        base.StartCoroutine ("ReserveCancelUniLogin");

        // Assigning replaces any earlier handler. A retry from the timeout therefore leaves only
        // the handler holding the latest progress window.
        SdkU3d.onLoginDone = ((code, data, uid, session) =>
        {
            // Clearing the field before stopping the timeout tells ReserveCancelUniLogin that the
            // login has already answered.
            _tempProgressWindow = null;
            base.StopCoroutine ("ReserveCancelUniLogin");
            ProgressWindow.HideExclusive(prog);
            if (code == 0)
            {
                RequestGetServerList();
            }
            else
            {
                //   BrivoRix 로그인화면에서 취소 됨 
                SceneLoader.Instance.Load (SceneType.Login);
            }
        });
        
        SdkU3d.ntLogin();
    }

    /// <summary>
    /// Waits 10 seconds plus three frames. If the login has not answered by then, it hides the
    /// progress window and asks the user. CANCEL quits the app. Any other result calls
    /// RequestUniAccountLogin again, which opens a new window and starts a new timeout.
    /// </summary>
    IEnumerator ReserveCancelUniLogin ()
    {
        yield return new WaitForSeconds (10.0f);

        yield return null;
        yield return null;
        yield return null;

        // A null field means onLoginDone already ran, so there is nothing to cancel.
        if (_tempProgressWindow == null)
        {
            yield break;
        }
        
        ProgressWindow.HideExclusive (_tempProgressWindow);

        MessageWindow.Show (Localizer.LT("code.backbuttonhandler.cs.1"), (result) => 
        {
            if (result == MessageWindowResultType.CANCEL)
            {
                AppHelper.Quit ();
            }
            else
            {
                RequestUniAccountLogin ();
            }
        });
    }
    
    /// <summary>
    /// When a login server is set, the calls run in order: LoginExchangeKey, then xcgCB stores the
    /// server key and uses the returned sessionId to request the list, then srvListCB rebuilds
    /// ServerList. When no login server is set, the existing list is shown as is.
    /// </summary>
    void RequestGetServerList ()
    {
        if (ServerList.Instance.LoginServer != null)
        {
            GameRequestCallback srvListCB = delegate(ResponseType responseType, JsonData serverData)
            {
                if (ResponseType.OK == responseType)
                {
                    JsonData serverList = serverData.OptArray("serverList", null);
                    string packageUrl = serverData.OptString("packageUrl", string.Empty);
                    // The package URL defaults to an empty string when the response has none.
                    ServerList.Instance.PackageUrl = packageUrl;
                    // The list is cleared before the new entries are added, so fetching again does
                    // not duplicate servers.
                    ServerList.Instance.List.Clear();
                    
                    if (null != serverList)
                    {
                        for (int i = 0; i < serverList.Count; ++i)
                        {
                            GameServerInfo serverInfo = GameServerInfo.Create(serverList[i]);
                            ServerList.Instance.AddGameServerInfo(serverInfo);
                        }

                        ShowOrJumpServerSelectScreen();
                    }
                    else
                    {
                        // serverList가 없는데 성공했다 => 아직 버전이 낮아서 데이타를 안보낸것
                        GameClient.Instance.ForceHandleSpecifiedError("InvalidVersion", string.Empty);
                    }
                    
                    return true;
                }
                else
                {
                    // A failed list request shows an error, and closing it logs out.
                    NoticeWindow.Show(
                        Localizer.LT("code.loginscene.cs.7"),
                        Session.Instance.Logout,
                        NoticeWindow.NoticeType.Error);
                    return true;
                }
            };
            
            GameRequestCallback xcgCB = delegate(ResponseType responseType, JsonData data)
            {
                if (ResponseType.OK == responseType)
                {
                    // extract session id
                    string sessionId = (string)data["sessionId"];
                    
                    // set server public key
                    string serverPublicKey = (string)data["serverPublicKey"];
                    // The server public key is stored before the server list request is sent.
                    API.Instance.setPublicKey(new StringBuilder(serverPublicKey));

                    GameClient.Instance.GetServerList(sessionId, srvListCB);
                    return true;
                }
                return false;
            };
            
            GameClient.Instance.LoginExchangeKey(xcgCB);
        }
        else
        {
            ShowOrJumpServerSelectScreen();
        }
    }
    
    /// <summary>
    /// There are three exits. An unknown server shows an error and logs out. A status other than
    /// "ok" shows the server's message, or a generic error, and stops. A usable server sends the
    /// device session and then requests the full status.
    /// </summary>
    void RequestGetServerStatus()
    {
        GameServerInfo serverInfo = ServerList.Instance.GetServerInfo(Session.CurrentServerName);
        if (null == serverInfo)
        {
            NoticeWindow.Show(
                Localizer.LT("code.loginscene.cs.8"),
                Session.Instance.Logout,
                NoticeWindow.NoticeType.Error);
            return;
        }
        
        // The comparison is exact, so any other string, including a different letter case, counts
        // as unavailable.
        if (serverInfo.status != "ok")
        {
            if (!string.IsNullOrEmpty(serverInfo.message))
            {
                AnnouncementWindow.Show(serverInfo.message,  delegate() { });
            }
            else
            {
                NoticeWindow.Show(
                    Localizer.LT("code.loginscene.cs.9"),
                    NoticeWindow.NoticeType.Error);
            }
            
            return;
        }
        
        // Send device session to streaming service.
        SetupDeviceSession();
        
        // 'Get server status' retry when fail.
        GameClient.Instance.GetServerStatus(serverInfo, LocalSaveData.GetServerStatusTryCount, delegate(ResponseType responseType, JsonData data)
        {
            if (responseType == ResponseType.OK)
            {
                serverInfo.serverVersion = data.OptInt("serverVersion", -1); // fallback value = -1 if there was no serverVersion section.
                // Unlike serverVersion, these two keys have no fallback and are read by direct
                // cast.
                serverInfo.balanceDataVersion = (int)data["balanceDataVersion"];
                serverInfo.skipPacketEncodeDecode = (bool)data["skipPacketEncodeDecode"];
                
                RequestGetBalanceData();
                
                // The try count is passed with each status request and rises only after an OK
                // response.
                ++LocalSaveData.GetServerStatusTryCount;
                return true;
            }
            else
            {
                NoticeWindow.Show(
                    Localizer.LT("code.loginscene.cs.9"),
                    Session.Instance.Logout,
                    NoticeWindow.NoticeType.Error);
                return true;
            }
        });
    }
    
    /// <summary>
    /// The server version is checked first. If balance data is not loaded yet, it is loaded, and
    /// the version then decides between fetching new data and logging in. If it is already loaded,
    /// a version mismatch fetches new data from the server. Otherwise login starts at once.
    /// </summary>
    void RequestGetBalanceData()
    {
        if (!Session.CheckServerVersion())
        {
            GameClient.Instance.ForceHandleSpecifiedError("InvalidVersion", string.Empty);
            return;
        }
        
        GameRequestCallback callback = delegate(ResponseType responseType, JsonData response)
        {
            if (responseType == ResponseType.OK)
            {
                StartCoroutine(API.Instance.loadServerBalanceData(delegate(bool success) {
                    if (success)
                    {
                        // Null credentials make RequestLogin ask for account info through the SDK
                        // account first.
                        RequestLogin(null, null);
                    }
                    else
                    {
                        // A failed load of the fetched balance data shows an error, and closing it
                        // logs out.
                        string noticeText = string.Format (Localizer.LT ("code.loginscene.cs.2"));

                        NoticeWindow.Show (noticeText, delegate()
                        {
                            Session.Instance.Logout ();
                        }, NoticeWindow.NoticeType.Error);
                    }
                }));
                
                return true;
            }
            
            return false;
        };
        
        if (!Core.BalanceManager.isLoaded)
        {
            StartCoroutine(API.Instance.loadServerBalanceData(delegate(bool success) {
                if (!Session.CheckBalanceDataVersion())
                {
                    GameClient.Instance.GetBalanceData(callback);
                }
                else
                {
                    RequestLogin(null, null);
                }
            }));
        }
        else if (!Session.CheckBalanceDataVersion())
        {
            GameClient.Instance.GetBalanceData(callback);
        }
        else
        {
            RequestLogin(null, null);
        }
    }
    
    /// <summary>
    /// uniUserId is read by indexer with no fallback; accessToken and uniUsername default to empty
    /// strings. All three are passed to SdkU3d.setPropStr.
    /// </summary>
    void ApplyUniAccountInfo (JsonData data)
    {
        string uin = data["uniUserId"].ToString( );
        string at = data.OptString ("accessToken", string.Empty);
        string fulluin = data.OptString("uniUsername", string.Empty);

        SdkU3d.setPropStr ("UIN", uin);
        SdkU3d.setPropStr ("FULL_UIN", fulluin);
        SdkU3d.setPropStr ("_ACCESS_TOKEN", at);
    }
    
    /// <summary>
    /// On OK the SDK account info is applied. If the response holds both a userId and a password,
    /// those are used to log in; if either is missing, a new account is created. NotAuthorized and
    /// every other response show an error whose close logs out of both the SDK and the session.
    /// </summary>
    void RequestGetAccountInfoWithUniAccount ()
    {
        GameRequestCallback callback = delegate(ResponseType responseType, JsonData response)
        {
            switch (responseType)
            {
                case ResponseType.OK:
                {
                    string _id = response.OptString ("userId", null);
                    string _pw = response.OptString ("password", null);
                    
                    ApplyUniAccountInfo (response);

                    if (!String.IsNullOrEmpty (_id) && !String.IsNullOrEmpty (_pw))
                    {
                        RequestLogin (_id, _pw);
                    }
                    else
                    {
                        RequestCreateAccount ();
                    }
                    
                    return true;
                }
                    
                case ResponseType.NotAuthorized:
                {
                    string noticeText = Localizer.LT("code.loginscene.cs.11");
                    NoticeWindow.Show(noticeText, delegate() {
                        SdkU3d.ntLogout();
                        Session.Instance.Logout();
                    }, NoticeWindow.NoticeType.Error);
                    return true;
                }

                default:
                {
                    string noticeText = Localizer.LT("code.loginscene.cs.12");
                    NoticeWindow.Show(noticeText, delegate() {
                        SdkU3d.ntLogout();
                        Session.Instance.Logout();
                    }, NoticeWindow.NoticeType.Error);
                    return true;
                }
            }
        };
        
        GameClient.Instance.GetAccountInfoWithUniAccount (callback);
    }
    
    /// <summary>
    /// Checks the account creation limit first. On OK a limit notice is shown, and the account is
    /// created with null credentials only when that notice's callback runs. The server-issued
    /// userId and password are then used to log in.
    /// </summary>
    void RequestCreateAccount()
    {
        GameRequestCallback callback = delegate(ResponseType responseType, JsonData data)
        {
            if (responseType == ResponseType.OK)
            {
                // refresh id, pw
                string _id = data["userId"].ToString();
                string _pw = data["password"].ToString();
                
                RequestLogin(_id, _pw);
                return true;
            }
            
            return false;
        };

        GameClient.Instance.CheckCreateAccountLimit(delegate(ResponseType responseType, JsonData data) 
        {
            if (responseType == ResponseType.OK)
            {
                CreateAccountLimitNoticeWindow.Show(delegate() 
                {
                    GameClient.Instance.CreateAccount(null, null, callback);
                });

                return true;
            }

            return false;
        });
    }
    
    /// <summary>
    /// The version label is updated on every call. With both credentials present this logs in. With
    /// either one missing it asks for SDK account info, which calls back here with credentials, so
    /// the usual flow passes through twice.
    /// </summary>
    void RequestLogin (string id, string password)
    {
        labelVersion.text = string.Format("Game Ver.{0}", Core.CoreVersion.version);

        if (!String.IsNullOrEmpty (id) && !String.IsNullOrEmpty (password))
        {
            GameRequestCallback callback = delegate(ResponseType responseType, JsonData data)
            {
                if (responseType == ResponseType.OK)
                {
                    string serverPublicKey = (string)data["serverPublicKey"];

                    // 팀명들을 가져온다.
                    JsonData jdTeamNames = (JsonData)data["teamNames"];
                    string externalId = data.OptString("externalId", string.Empty);

                    // set server public key
                    API.Instance.setPublicKey(new StringBuilder(serverPublicKey));
                    
                    // The session user id and online mode are set only after the login response is
                    // OK.
                    Session.Instance.UserId = id;

                    Session.Instance.OfflineMode = false;
                    
                    // Only the first team name is kept. An empty array leaves _teamName unchanged.
                    if (jdTeamNames.Count > (int)0)
                    {
                        this._teamName = jdTeamNames[0].ToString();
                    }
                    
                    // An empty externalId starts a bind request before notices and the entry
                    // screen. resultCallback runs only when binding returns OK, so a failed bind
                    // does not show the entry screen.
                    if (string.IsNullOrEmpty(externalId))
                    {
                        RequestBindUniAccount(delegate() {
                            RequestNoticeMessageList();
                            ChangeToEntryScreen();
                        });
                    }
                    else
                    {
                        RequestNoticeMessageList();
                        ChangeToEntryScreen();
                    }
                    
                    return true;
                }
                return false;
            };
            
            GameClient.Instance.LoginAccount(id, password, API.Instance.getPublicKey(), callback);
        }
        else
        {
            RequestGetAccountInfoWithUniAccount();
        }
    }

    void RequestBindUniAccount(RequestBindUniAccountCallback resultCallback)
    {
        GameRequestCallback cb = delegate(ResponseType responseType, JsonData data)
        {
            if (responseType == ResponseType.OK)
            {
                ApplyUniAccountInfo (data);
                resultCallback();
                return true;
            }
            return false;
        };
        
        GameClient.Instance.BindUniAccount(cb);
    }
    
    /// <summary>
    /// On OK it plays the login sound and fades the music out. It then builds the team info from
    /// the response, syncs local time to the server tick, clears the scene parameters and loads
    /// Camp.
    /// </summary>
    void RequestEnterTeam()
    {
        GameRequestCallback callback = delegate(ResponseType responseType, JsonData data)
        {
            if (responseType == ResponseType.OK)
            {
                UISoundPack.Instance.PlaySound (UISoundType.Login);
                SoundPlayer.Instance.FadeOutMusic (0.5f);

                // Save server time.
                JsonData teamInfoData = data["teamInfo"];
                long curTick = (long)data["curTick"];
                Session.Instance.teamInfo = MonsterTeamScheme.create(teamInfoData.ToJson(false, true));
                TimeManager.Instance.SyncTick(curTick);

                SceneParamManager.Instance.Clear ();

                // 게임 시작!
                SceneLoader.Instance.Load (SceneType.Camp);
    
                return true;
            }
            return false;
        };

        GameClient.Instance.EnterTeam(_teamName, callback);
    }
    
    /// <summary>
    /// Keeps only Notice entries that have a message and sorts them by eventOrder, lowest first. It
    /// then joins them with a blank line between each. Example: entries with order 2 and 1 give
    /// message 1, then "\n\n", then message 2. OK data that is not an array leaves the label
    /// unchanged.
    /// </summary>
    bool GetNoticeMessageListResultCallback(ResponseType responseType, JsonData data)
    {
        if (responseType == ResponseType.OK)
        {
            if (data.IsArray == true)
            {
                List<ServiceEventScheduleSchema> _noticeMessageList = new List<ServiceEventScheduleSchema>();

                for(int i=0; i<data.Count; i++)
                {
                    ServiceEventScheduleSchema _noticeMessageSchema = Serialize.deserializeFromJson<ServiceEventScheduleSchema> ( data[i] );

                    if (_noticeMessageSchema.eventType != Core.ServiceEventScheduleType.Notice)
                        continue;

                    if (string.IsNullOrEmpty(_noticeMessageSchema.data.eventMessage))
                        continue;

                    _noticeMessageList.Add( _noticeMessageSchema );
                }

                // sort
                _noticeMessageList.Sort((ServiceEventScheduleSchema a, ServiceEventScheduleSchema b) => {
                    return a.data.eventOrder - b.data.eventOrder;
                });

                string resultText = string.Empty;

                foreach(var notice in _noticeMessageList)
                {
                    // The separator goes only between messages, never before the first one.
                    if (!string.IsNullOrEmpty(resultText))
                        resultText += "\n\n";

                    resultText += notice.data.eventMessage;
                }

                labelAnnouncement.text = resultText;
            }

            return true;
        }

        return false;
    }


    void RequestNoticeMessageList ()
    {
        GameRequestCallback cb = GetNoticeMessageListResultCallback;

        GameClient.Instance.GetNoticeMessageList(cb);
    }
    
    /// <summary>
    /// Runs only when a server name is set and that server is found. It passes the server IP, port,
    /// platform, device id and balance data version to the static Java method jniSetServer. It is
    /// called before balance data is refreshed, so the version sent is whatever is loaded at that
    /// moment.
    /// </summary>
    private void SetupDeviceSession()
    {
        if (!string.IsNullOrEmpty(Session.CurrentServerName))
        {
            GameServerInfo serverInfo = ServerList.Instance.GetServerInfo(Session.CurrentServerName);
            AndroidJavaClass jc = new AndroidJavaClass("net.galrario.gundo.plugins.DeviceSession");
            if (serverInfo != null && jc != null)
            {
                jc.CallStatic("jniSetServer", serverInfo.serverIP, serverInfo.serverPort, PlatformUtil.GetPlatform(), PlatformUtil.GetDeviceId(),  Core.BalanceManager.version);
            }
        }
    }
}
