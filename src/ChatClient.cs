/*
 * Keeps one chat connection alive as a scene-surviving singleton. The TCP client is pumped every
 * frame, one coroutine reconnects about every 60 seconds, and another keeps the guild channel in
 * step with the session once a second. Incoming JSON becomes ChatLog entries in a bounded history
 * that is also forwarded to ChatWidget. Outgoing requests pass through Send, which attaches
 * session data and can set a lock that drops further sends until the server echoes our matching
 * message. While the app is paused, a background thread shuts the socket if the pause lasts too
 * long.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Cute;

public class ChatClient : MonoBehaviour
{
	/// <summary>
	/// Watchdog run on its own thread during a pause: DoWork polls until RequestStop or until
	/// 3,000,000,000 ticks pass, which at 100 ns per tick is 300 seconds.
	/// </summary>
	private class TcpClientTimeout
	{
		private TcpClient _tcpClient;
		private bool _shouldStop;

		private System.Threading.Thread _thread;

		public TcpClientTimeout(TcpClient client)
		{
			this._tcpClient = client;
		}

		public void SetThread(System.Threading.Thread thread)
		{
			this._thread = thread;
		}

		public void DoWork()
		{
			DateTime now = DateTime.Now;
			while (!this._shouldStop)
			{
				if (DateTime.Now.Ticks - now.Ticks >= 3000000000L)
				{
					break;
				}
			}
			// Checked again so that a stop request that ended the loop does not also shut the
			// socket.
			if (!this._shouldStop)
			{
				this._tcpClient.Shutdown();
			}
		}

		public void RequestStop()
		{
			this._shouldStop = true;
		}

		public void Join()
		{
			this._thread.Join();
		}
	}

	public int MaxChannelNo = 999;

	public int MaxLog = 100;

	public List<ChatLog> ChatLogs = new List<ChatLog>();

	private TcpClient _tcpClient = new TcpClient();
	private static ChatClient _instance;
	/// <summary>
	/// -1 until the server confirms our own EnterUser message, whose Msg carries the channel
	/// number.
	/// </summary>
	private int _currentPublicChannel = -1;
	private float _connectionCheckDelay;

	public bool EnableChat = true;

	private string _lastWhisperTarget;

	/// <summary>
	/// Chat type of a request still waiting for its echo; while it is not None, Send drops every
	/// outgoing message.
	/// </summary>
	private ChatType _syncLock = ChatType.None;
	/// <summary>
	/// Guild channel the server last confirmed; emptied on connect and disconnect so
	/// UpdateGuildChannel enters again.
	/// </summary>
	private string _currentGuildChannel;

	/// <summary>
	/// Set by StartConnect and cleared by StopConnect; OnEnable restarts the coroutines only while
	/// it is true.
	/// </summary>
	private bool _connect;

	private ChatClient.TcpClientTimeout _clientTimeout;

	public static ChatClient Instance
	{
		get
		{
			if (ChatClient._instance == null)
			{
				ChatClient._instance = (UnityEngine.Object.FindObjectOfType(typeof(ChatClient)) as ChatClient);
				if (ChatClient._instance == null)
				{
					GameObject gameObject = new GameObject("ChatClient");
					ChatClient._instance = gameObject.AddComponent<ChatClient>();
				}
			}
			return ChatClient._instance;
		}
	}

	public string LastWhisperTarget
	{
		get
		{
			return this._lastWhisperTarget;
		}
		set
		{
			this._lastWhisperTarget = value;
		}
	}

	public int PublicChannelId
	{
		get
		{
			return this._currentPublicChannel;
		}
	}

	private void Start()
	{
		this._tcpClient.ConnectEvent = new TcpClient.ConnectEventType(this.OnConnect);
		this._tcpClient.DisconnectEvent = new TcpClient.DisconnectEventType(this.OnDisconnect);
		this._tcpClient.ReceiveEvent = new TcpClient.ReceiveEventType(this.OnRecv);
	}

	private void OnEnable()
	{
		this.StartConnect_Internal();
	}

	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	public void StartConnect()
	{
		this._connect = true;
		this.StartConnect_Internal();
	}

	private void StartConnect_Internal()
	{
		// Coroutines need an enabled component on an active object, so the start is skipped
		// otherwise and retried by OnEnable.
		if (!this._connect || !base.enabled || !base.gameObject.activeInHierarchy)
		{
			return;
		}
		base.StartCoroutine(this.TryToConnectContinuously());
		base.StartCoroutine(this.UpdateGuildChannel());
	}

	/// <summary>
	/// Stops both loops but leaves the socket open; Logout also shuts it down.
	/// </summary>
	public void StopConnect()
	{
		base.StopAllCoroutines();
		this._connect = false;
	}

	public void ResetConnectionCheckDelay()
	{
		// Zero ends the waiting loop on the next frame, so the connection check runs at once.
		this._connectionCheckDelay = 0f;
	}

	private IEnumerator TryToConnectContinuously()
	{
		for (;;)
		{
			if (!this.IsConnected() && !Session.Instance.OfflineMode)
			{
				this.Connect();
			}
			// The delay starts at 0, so the first pass connects at once; after that the check
			// repeats about every 60 seconds of frame time.
			while (this._connectionCheckDelay > 0f)
			{
				this._connectionCheckDelay -= Time.deltaTime;
				yield return null;
			}
			this._connectionCheckDelay = 60f;
		}
	}

	private IEnumerator UpdateGuildChannel()
	{
		for (;;)
		{
			// The stored channel changes only when the server's reply arrives, and the lock set by
			// Send keeps later ticks from resending the request meanwhile.
			if (this.IsConnected() && Session.Instance.teamInfo != null && Session.Instance.teamInfo.joinGuildName != this._currentGuildChannel)
			{
				if (!string.IsNullOrEmpty(Session.Instance.teamInfo.joinGuildName))
				{
					this.EnterGuildChannel();
				}
				else
				{
					this.LeaveGuildChannel();
				}
			}
			yield return new WaitForSeconds(1f);
		}
	}

	public bool IsConnected()
	{
		return this._tcpClient.State == TcpClient.StateType.Connected;
	}

	private void Connect()
	{
		// Only a shut-down client starts a new attempt, so checks made while connecting or
		// connected do nothing.
		if (this._tcpClient.State != TcpClient.StateType.Shutdown)
		{
			return;
		}
		GameServerInfo serverInfo = ServerList.Instance.GetServerInfo(Session.CurrentServerName);
		if (serverInfo == null)
		{
			return;
		}
		this._tcpClient.Connect(serverInfo.chattingIP, serverInfo.chattingPort);
	}

	public void Logout()
	{
		this._currentGuildChannel = string.Empty;
		this.ChatLogs.Clear();
		this._tcpClient.Shutdown();
		this.StopConnect();
	}

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			if (this._clientTimeout != null)
			{
				this._clientTimeout.RequestStop();
				// Join blocks until the previous watchdog sees its stop flag, so at most one
				// watchdog runs.
				this._clientTimeout.Join();
			}
			this._clientTimeout = new ChatClient.TcpClientTimeout(this._tcpClient);
			System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(this._clientTimeout.DoWork));
			this._clientTimeout.SetThread(thread);
			thread.Start();
		}
		else
		{
			if (this._clientTimeout != null)
			{
				this._clientTimeout.RequestStop();
				this._clientTimeout.Join();
				this._clientTimeout = null;
			}
			// On resume, reconnects at once instead of waiting for the next 60 second check.
			if (!Session.Instance.OfflineMode && !this.IsConnected())
			{
				this.Connect();
			}
		}
	}

	private void OnApplicationQuit()
	{
		this._tcpClient.Shutdown();
	}

	private void Update()
	{
		this._tcpClient.Work();
	}

	private void OnConnect(bool isConnected)
	{
		Debug.Log("OnConnect1");
		if (!isConnected)
		{
			return;
		}
		// Send reads teamInfo, so authentication waits until the session has it.
		if (Session.Instance.teamInfo == null)
		{
			return;
		}
		Debug.Log("OnConnect2 " + Session.Instance.TeamName);
		this._currentPublicChannel = -1;
		this._currentGuildChannel = string.Empty;
		// The auth key is sent empty; channels are confirmed again later through EnterUser and
		// EnterGuildChannel replies.
		this.SetAuth(Session.Instance.TeamName, string.Empty);
		ChatLog log = new ChatLog
		{
			Type = ChatType.System,
			Msg = Localizer.LT("code.chatclient.cs.1"),
			TimeStamp = DateTime.Now
		};
		this.InvokeEvent(log);
	}

	private void OnDisconnect()
	{
		// Releasing the lock keeps a reply lost with the connection from blocking later sends.
		this._syncLock = ChatType.None;
		this._currentGuildChannel = string.Empty;
		ChatLog log = new ChatLog
		{
			Type = ChatType.System,
			Msg = Localizer.LT("code.chatclient.cs.2"),
			TimeStamp = DateTime.Now
		};
		this.InvokeEvent(log);
	}

	private void OnRecv(JsonData data)
	{
		ChatLog chatLog = ChatLog.Create(data);
		if (chatLog == null)
		{
			return;
		}
		if (BlockUserList.Instance.IsBlocked(chatLog.Sender))
		{
			return;
		}
		// A lock is released only when our own message of the locked type comes back.
		if (this._syncLock != ChatType.None && this._syncLock == chatLog.Type && chatLog.IsMyMsg())
		{
			this._syncLock = ChatType.None;
		}
		// Our own leave reply builds no text, so the left channel is cleared before that check.
		if (chatLog.Type == ChatType.LeaveGuildChannel && chatLog.IsMyMsg())
		{
			this._currentGuildChannel = string.Empty;
		}
		string text = chatLog.BuildMsg(false, true);
		// Messages that build no text, such as other users' enter notices or types BuildMsg has no
		// case for, are neither stored nor shown.
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		// Ban notices are shown but never kept in the history.
		if (chatLog.Type != ChatType.Ban)
		{
			this.ChatLogs.Add(chatLog);
		}
		if (chatLog.IsMyMsg())
		{
			ChatType type = chatLog.Type;
			if (type != ChatType.EnterUser)
			{
				if (type == ChatType.EnterGuildChannel)
				{
					this._currentGuildChannel = chatLog.Msg;
				}
			}
			else
			{
				this._currentPublicChannel = Convert.ToInt32(chatLog.Msg);
			}
		}
		if (chatLog.Type == ChatType.Notice)
		{
			SystemMessage.Show(chatLog.BuildMsg(false, false), 3f);
		}
		// The first whisper from someone else becomes the reply target; later ones do not replace
		// it until it is cleared.
		if (chatLog.Type == ChatType.Whisper && !chatLog.IsMyMsg() && string.IsNullOrEmpty(this._lastWhisperTarget))
		{
			this._lastWhisperTarget = chatLog.Sender;
		}
		// Entries arrive one at a time, so dropping one keeps the list at MaxLog; with 100, the
		// 101st entry removes index 0.
		if (this.ChatLogs.Count > this.MaxLog)
		{
			this.ChatLogs.RemoveAt(0);
		}
		this.InvokeEvent(chatLog);
	}

	private void EnterGuildChannel()
	{
		JsonData product = new JsonData
		{
			["type"] = "enterGuildChannel",
			["sender"] = Session.Instance.TeamName,
			["guildName"] = Session.Instance.teamInfo.joinGuildName
		};
		// Locking on EnterGuildChannel holds all further sends until the server echoes our entry.
		this.Send(product, ChatType.EnterGuildChannel);
	}

	private void LeaveGuildChannel()
	{
		JsonData product = new JsonData
		{
			["type"] = "leaveGuildChannel",
			["sender"] = Session.Instance.TeamName
		};
		this.Send(product, ChatType.LeaveGuildChannel);
	}

	private void InvokeEvent(ChatLog log)
	{
		ChatWidget.AddMsg(log);
	}

	private void SetAuth(string teamName, string authKey)
	{
		JsonData product = new JsonData
		{
			["type"] = "setAuth",
			["name"] = teamName,
			["authKey"] = authKey
		};
		this.Send(product, ChatType.None);
	}

	public void ChatToPublic(string msg)
	{
		if (!this.EnableChat)
		{
			return;
		}
		JsonData product = new JsonData
		{
			["type"] = "chatToPublic",
			["sender"] = Session.Instance.TeamName,
			["msg"] = msg
		};
		this.Send(product, ChatType.None);
	}

	public void ChatToGuild(string msg)
	{
		if (!this.EnableChat)
		{
			return;
		}
		JsonData product = new JsonData
		{
			["type"] = "chatToGuild",
			["sender"] = Session.Instance.TeamName,
			["msg"] = msg
		};
		this.Send(product, ChatType.None);
	}

	public void GetUserCount()
	{
		// The type is the lowered enum name, e.g. getusercount; ChatLog.Create parses types
		// ignoring case, so replies map back.
		JsonData product = new JsonData
		{
			["type"] = ChatType.GetUserCount.ToString().ToLower(),
			["sender"] = Session.Instance.TeamName
		};
		this.Send(product, ChatType.None);
	}

	public void Brag(string msg)
	{
		JsonData product = new JsonData
		{
			["type"] = ChatType.Brag.ToString().ToLower(),
			["sender"] = Session.Instance.TeamName,
			["msg"] = msg
		};
		this.Send(product, ChatType.None);
	}

	public void ChangePublicChannel(int channelId)
	{
		JsonData product = new JsonData
		{
			["type"] = "changePublicChannel",
			["sender"] = Session.Instance.TeamName,
			["channelId"] = channelId
		};
		this.Send(product, ChatType.None);
	}

	public void Whisper(string target, string msg)
	{
		JsonData product = new JsonData
		{
			["type"] = ChatType.Whisper.ToString().ToLower(),
			["sender"] = Session.Instance.TeamName,
			["target"] = target,
			["msg"] = msg
		};
		this.Send(product, ChatType.None);
	}

	public ChatLog GetLastChatLog()
	{
		// Null when no message has been kept.
		return (this.ChatLogs.Count <= 0) ? null : this.ChatLogs[this.ChatLogs.Count - 1];
	}

	private void Send(JsonData data, ChatType syncLock = ChatType.None)
	{
		if (this._syncLock != ChatType.None)
		{
			return;
		}
		// Every request carries team, level, channel, scene and device identifiers, so teamInfo
		// must be set.
		data["teamName"] = Session.Instance.TeamName;
		data["teamLevel"] = Session.Instance.teamInfo.level;
		data["teamVipLevel"] = Session.Instance.teamInfo.vipLevel;
		data["chatChannel"] = this._currentPublicChannel;
		data["scene"] = SceneLoader.Instance.CurrentSceneType.ToString();
		data["sys_macAddr"] = PlatformUtil.GetMacAddr();
		data["sys_udid"] = PlatformUtil.GetUDID();
		// Most callers pass None, so only guild enter and leave requests hold the lock.
		this._syncLock = syncLock;
		this._tcpClient.Send(data);
	}
}
