using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using Core;

// Request envelope: each call is one HTTP POST of UTF-8 JSON with GameClientConfig.Headers to
//   http://<ip>:<port>/<RequestType name>
// on the login server of ServerConfig_Live (LoginExchangeKey, GetServerList) or else on the game
// server that Session.CurrentServerName names in the ServerList (GetServerStatus: the one given).
//   {"type": <RequestType int>, "typeName": "<RequestType name>", "userId": "<Session.UserId>",
//    "teamName": "<team entered, or empty>", "sessionId": "<from LoginExchangeKey, or empty>",
//    "packetCount": <requests sent so far>, "data": {<the call's parameters, below>}}
// The body goes out plain: no packet encoding is written here (the server sends
// skipPacketEncodeDecode: true in its status).
// Response: HTTP 200 with the JSON value the callback reads (an object, or an array where noted).
// Any other status with a body {"error": "<code>"} is ResponseType.SpecifiedError (the code is what
// GetSpecifiedErrorMsg returns; ForceHandleSpecifiedError shows it); otherwise the status is the
// ResponseType (400, 401, 404, 408, 409, 503; others Unknown). No answer: ConnectError; a body that
// is not JSON: RecvError; no answer within ServerList.Timeout seconds: Timeout.
// A callback that returns false leaves a failed response to the client's own notice.
//
// RequestType: data -> response fields the callbacks read (? optional, [] array of)
//  LoginExchangeKey: clientPublicKey -> sessionId, serverPublicKey
//  GetServerList: sessionId, clientVersion -> serverList?[GameServerInfo: serverName, serverIP,
//    serverPort, chattingIP, chattingPort, status, message, ...], packageUrl?
//  GetServerStatus: tryCount, clientVersion -> serverVersion?, balanceDataVersion, skipPacketEncodeDecode
//  GetBalanceData: version -> balanceData {<balance file name>: <file text>}
//  GetAccountInfoWithUniAccount: uniUserId, uniSession, channel -> uniUserId, accessToken?,
//    uniUsername?, userId?, password? (no userId/password: no account yet)
//  CheckCreateAccountLimit: deviceId -> {}
//  CreateAccount: userId?, password?, uniUserId, deviceId -> userId, password
//  LoginAccount: userId, password, clientPublicKey -> serverPublicKey, teamNames[], externalId?
//  BindUniAccount: uniUserId, uniSession -> uniUserId, accessToken?, uniUsername?
//  DuplicateAccount, GetAccountIdPwByTeamName: teamName -> userId, password
//  ChangeAccountPassword: oldPassword, newPassword -> {} (error "WrongPw")
//  CreateTeam: teamName, teamType -> {};  EnterTeam: teamName -> teamInfo (MonsterTeamScheme), curTick
//  GetNoticeMessageList, GetEventImageUrlList: - -> [ServiceEventScheduleSchema]
//  GetStageEventList: - -> curTick, events[], dungeonSchedules[];  GetIapEventList: - -> curTick, events[]
//  ParticipateLoginGiftEvent: - -> noEvent? | curTick, sentMails[MailSchema]
//  GetMailCount: - -> mailCount;  GetMailList: - -> curTick, mailList[]
//  ConfirmMail: mailUid, accept -> curTick (gift) + Session.ApplyGiftRewardFromJson's new* fields,
//    addedItem?, addedMonster?, newFriend?
//  FindFriendInfo: teamName -> friendInfo;  GuildChangeJoinOption: joinType, joinReqLevel -> {}
//  GetTeamInfoForBattle: teamName, tacticsType, useLimitCount -> teamInfo
//  ChangeTeamTactics: tactics;  ChangeTeamTacticsList: tacticsList[];  SelectMainTactics: tacticsUid;
//    LockMonster: monsterUid, isLock -> {}
//  SetAvatar: monsterUid -> avatar;  SellMonster: monsterUid -> newGold
//  RemodelMonster: monsterUid, remodelLevel -> newGold, newRemodelPoint, newLastUseRemodelPointTime, rewardInfo?
//  Strengthen/Evolution/MixMonster (APIRequest): monsterUid, costMonsterUids[], useItemType
//    -> newGold, newGrade, newExp, newMaxLevel, rewardInfo?
//  TranscendMonster: monsterUid, costMonsterUids[], transcendCount -> newGold, newMaxLevel, newExp
//  LearnSkill: monsterUid, skillType -> newGold, isSuccess, removedItems[], rewardInfo?;  DeleteSkill: same in -> {}
//  GotchaMonster: gotchaType -> newCrystal, newHonorPoint, newLastFreeGotchaTime, monster, rewardInfo?
//  GetGotcha10Info: - -> lastRouletteInfo;  Gotcha10: lastRouletteInfo -> newCrystal, monsters[], rewardInfo?
//  CraftAndEquipItem: monsterUid, itemType, itemLevel, usePremium -> newGold, removedItems[], equipItem, rewardInfo?
//  SalvageCraftedItem: monsterUid, itemUid, usePremium -> newGold, addedItems[]
//  GetMaterialShopInfos: - -> newMatShopInfos[], newMatShopLastTime, nextTime, matShopSalesTable[]
//  RefreshMaterialShop, OpenMaterialShopSlot: - -> newCrystal
//  GetCashStoreItemList: - -> [CashStoreItemSchema];  CheckIapEventLimit: productId, eventId -> {}
//  GenerateOrderNumber: productId -> orderNumber
//  BuyCrystalWithUniCash, BuyMonthCardWithUniCash: productId, orderNumber, receipt, signature, isTest
//    -> newCrystal, newVipLevel?, newVipExp?, giftMails?[]
//  BuyGoldWithCrystal: productId -> newGold, newCrystal
//  BuyEnergyWithCrystal: productId -> newEnergy, newCrystal, newHonorPoint, rewardInfo?
//  BuyFastPlayWithCrystal: productId -> newFastPlayExpireTime, newCrystal, newHonorPoint
//  BuyFast{Gold,MExp,MDrop}WithCrystal: productId -> newFastXExpireTime, newFastXRate, newFastXType, newCrystal
//  BuyBlueprintWithGold: productId -> newGold, addedItem
//  GetBattleRandSeed: battleType -> randSeed;  LeaveAdventureBattle: - -> {}
//  UseClearCard: isEventArea, areaId, stageId, stageEventId, useCrystal -> randSeed, curTick, curEnergy,
//    lastUseEnergyTime, newClearCard, rewardInfo?, monsterRewards?, addedItems?, unlocks?
//  JoinColosseum: colosseumUid -> {};  GetColosseumReward: - -> sentMails?[]
//  GetColosseumOpponent: colosseumUid, isRefresh -> opponents[], lastOpponentUpdateTime, newCrystal (refresh)
//  GetMyColosseumRankList: colosseumUid, limitCount -> myRankNo, rankList[], totalCount
//  GetTopColosseumRankList: colosseumUid, startRankNo, count -> rankList[]
//  GetWorldBossInfo: - -> (WorldBossStateInfo fields);  StartWorldBossBattle: bossUid -> randSeed,
//    curEnergy, lastUseEnergyTime
//  GetMyWorldBossRankList: bossUid, limitCount -> rankList[], myScore, myRankNo, totalCount
//  GetTopWorldBossRankList: bossUid -> rankList[]
//  GetWorldBossReward: bossUid -> newGold, newCrystal, monsterRewards[], addedItems[], seed
//  StartSurvivalBattle: survivalUid, helperTeamName -> curTick, canUseFastPlay
//  EndSurvivalBattle: survivalUid, seed, playTime, score, helperTeamName, report -> rank,
//    rankPercentile (an integer: LitJson casts float through long), totalScore, incHonorPoint,
//    newHonorPoint?, rewardInfo?
// Numbers the callbacks cast to int must be JSON integers within int range; to long, integers.
// Requests without a method here go out through Send(type, data, callback) from their callers.
public class GameClient : MonoBehaviour
{
	private static GameClient _instance;
	public static GameClient Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			_instance = FindObjectOfType(typeof(GameClient)) as GameClient;
			if (_instance != null)
			{
				return _instance;
			}
			GameObject go = new GameObject("GameClient");
			_instance = go.AddComponent<GameClient>();
			return _instance;
		}
	}

	private const int DefaultTimeoutSeconds = 30;

	private readonly Queue<GameRequest> _queue = new Queue<GameRequest>();
	private bool _processing = false;
	private string _sessionId = string.Empty;

	private int _eventImageCheckCount = 0;
	private DateTime _lastEventImageCheckTime = DateTime.MinValue;
	private DateTime _loginGiftEventDate = DateTime.MinValue;
	private DateTime _colosseumRewardDate = DateTime.MinValue;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	#region Sending
	/// <summary>
	/// Queues the request; requests go out one at a time, in the order they were made.
	/// </summary>
	internal GameRequest Send(RequestType type, JsonData data, GameRequestCallback callback, string serverName = null)
	{
		GameRequest request = new GameRequest();
		request.type = type;
		request.userId = Session.Instance.UserId;
		request.serverName = serverName;
		request.data = data ?? Obj();
		request.callback = callback;
		request.timeout = ServerList.Instance.Timeout > 0 ? ServerList.Instance.Timeout : DefaultTimeoutSeconds;

		_queue.Enqueue(request);
		if (!_processing)
		{
			StartCoroutine(ProcessQueue());
		}
		return request;
	}

	private IEnumerator ProcessQueue()
	{
		_processing = true;
		// Answers always come in a later frame than the request, as over the network.
		yield return null;
		while (_queue.Count > 0)
		{
			yield return StartCoroutine(Process(_queue.Dequeue()));
		}
		_processing = false;
	}

	private IEnumerator Process(GameRequest request)
	{
		string url = GetUrl(request);
		ResponseType responseType;
		JsonData response = null;

		if (url == null)
		{
			responseType = ResponseType.ConnectError;
		}
		else
		{
			byte[] body = Encoding.UTF8.GetBytes(BuildBody(request));
			WWW www = new WWW(url, body, GameClientConfig.Headers);
			DateTime deadline = DateTime.Now.AddSeconds(request.timeout);
			while (!www.isDone && DateTime.Now < deadline)
			{
				yield return null;
			}
			Session.Instance.PacketCount++;
			Session.Instance.LastOperation = request.type.ToString();

			if (!www.isDone)
			{
				www.Dispose();
				responseType = ResponseType.Timeout;
			}
			else
			{
				responseType = ReadResponse(www, out response);
			}
		}

		Complete(request, responseType, response);
	}

	private void Complete(GameRequest request, ResponseType responseType, JsonData response)
	{
		if (responseType != ResponseType.OK)
		{
			Debug.Log(string.Format("GameClient: {0} failed: {1}", request.type, responseType));
		}

		// A failure in the callback or the notice is logged, so that the requests queued after this
		// one still go out.
		try
		{
			bool handled = request.callback != null && request.callback(responseType, response);
			if (!handled && responseType != ResponseType.OK)
			{
				HandleError(responseType, response);
			}
		}
		catch (Exception e)
		{
			Debug.LogError(string.Format("GameClient: {0} handling failed: {1}", request.type, e));
		}
	}

	private string GetUrl(GameRequest request)
	{
		string ip;
		int port;
		if (request.type == RequestType.LoginExchangeKey || request.type == RequestType.GetServerList)
		{
			LoginServerInfo login = ServerList.Instance.LoginServer;
			if (login == null)
			{
				return null;
			}
			ip = login.IP;
			port = login.Port;
		}
		else
		{
			GameServerInfo server = ServerList.Instance.GetServerInfo(request.serverName ?? Session.CurrentServerName);
			if (server == null)
			{
				return null;
			}
			ip = server.serverIP;
			port = server.serverPort;
		}
		return string.Format("http://{0}:{1}/{2}", ip, port, request.type);
	}

	private string BuildBody(GameRequest request)
	{
		JsonData body = Obj();
		body["type"] = (int)request.type;
		body["typeName"] = request.type.ToString();
		body["userId"] = request.userId ?? string.Empty;
		body["teamName"] = Session.Instance.TeamName ?? string.Empty;
		body["sessionId"] = _sessionId ?? string.Empty;
		body["packetCount"] = Session.Instance.PacketCount;
		if (request.data.GetJsonType() == JsonType.None)
		{
			request.data.SetJsonType(JsonType.Object);
		}
		body["data"] = request.data;
		return body.ToJson();
	}

	private static ResponseType ReadResponse(WWW www, out JsonData response)
	{
		response = null;
		int status = ReadStatus(www);
		string text = www.text;

		if (status == 0 && !string.IsNullOrEmpty(www.error))
		{
			return ResponseType.ConnectError;
		}

		bool ok = (status == 0 || status == 200);
		if (!string.IsNullOrEmpty(text))
		{
			try
			{
				response = JsonMapper.ToObject(text);
			}
			catch (Exception)
			{
				// An error page that is not JSON still counts by its status.
				if (ok)
				{
					return ResponseType.RecvError;
				}
			}
		}

		if (ok)
		{
			return response != null ? ResponseType.OK : ResponseType.RecvError;
		}
		if (response.OptString("error", null) != null)
		{
			return ResponseType.SpecifiedError;
		}
		if (Enum.IsDefined(typeof(ResponseType), status))
		{
			return (ResponseType)status;
		}
		return ResponseType.Unknown;
	}

	/// <summary>
	/// The HTTP status from the STATUS header ("HTTP/1.1 409 Conflict") or from an error text that
	/// starts with it ("409 Conflict"); 0 when neither holds one.
	/// </summary>
	private static int ReadStatus(WWW www)
	{
		string line = null;
		if (www.responseHeaders != null)
		{
			www.responseHeaders.TryGetValue("STATUS", out line);
		}
		int status;
		if (!string.IsNullOrEmpty(line))
		{
			string[] parts = line.Split(' ');
			if (parts.Length > 1 && int.TryParse(parts[1], out status))
			{
				return status;
			}
		}
		if (!string.IsNullOrEmpty(www.error))
		{
			string[] parts = www.error.Split(' ');
			if (int.TryParse(parts[0], out status))
			{
				return status;
			}
		}
		return 0;
	}
	#endregion

	#region Errors
	private void HandleError(ResponseType responseType, JsonData response)
	{
		if (responseType == ResponseType.SpecifiedError)
		{
			ForceHandleSpecifiedError(response.OptString("error", string.Empty), response.OptString("param", string.Empty));
			return;
		}

		string msg = StringResourceManager.localize("Msg_ResponseError_" + responseType);
		if (responseType == ResponseType.NotAuthorized)
		{
			// The session is no longer valid on the server, so the player signs in again.
			NoticeWindow.Show(msg, Session.Instance.Logout, NoticeWindow.NoticeType.Error);
		}
		else
		{
			NoticeWindow.Show(msg, NoticeWindow.NoticeType.Error);
		}
	}

	/// <summary>
	/// Shows the notice for a named error, as when the server answers with that error code; param
	/// fills the message's placeholder.
	/// </summary>
	public void ForceHandleSpecifiedError(string errorCode, string param)
	{
		string msg = StringResourceManager.localize("Msg_SpecifiedError_" + errorCode);
		if (!string.IsNullOrEmpty(param))
		{
			try
			{
				msg = string.Format(msg, param);
			}
			catch (FormatException)
			{
			}
		}
		NoticeWindow.Show(msg, NoticeWindow.NoticeType.Error);
	}

	/// <summary>
	/// The error code of a SpecifiedError response; empty for any other response.
	/// </summary>
	public static string GetSpecifiedErrorMsg(ResponseType responseType, JsonData data)
	{
		if (responseType != ResponseType.SpecifiedError)
		{
			return string.Empty;
		}
		return data.OptString("error", string.Empty);
	}
	#endregion

	public void Logout()
	{
		StopAllCoroutines();
		_queue.Clear();
		_processing = false;
		_sessionId = string.Empty;
		_eventImageCheckCount = 0;
		_lastEventImageCheckTime = DateTime.MinValue;
		_loginGiftEventDate = DateTime.MinValue;
		_colosseumRewardDate = DateTime.MinValue;
	}

	#region Helpers
	internal static JsonData Obj()
	{
		JsonData data = new JsonData();
		data.SetJsonType(JsonType.Object);
		return data;
	}

	/// <summary>
	/// The object as JSON data through the project's serializer, so it goes out nested, not as a
	/// string.
	/// </summary>
	private static JsonData ToData(object obj)
	{
		return obj == null ? null : JsonMapper.ToObject(Serialize.serializeToJson(obj));
	}

	private static JsonData Parse(string json)
	{
		return string.IsNullOrEmpty(json) ? null : JsonMapper.ToObject(json);
	}

	internal static JsonData Strings(IEnumerable<string> items)
	{
		JsonData list = new JsonData();
		list.SetJsonType(JsonType.Array);
		foreach (string item in items)
		{
			list.Add(item);
		}
		return list;
	}

	private void SendProduct(RequestType type, string productId, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["productId"] = productId;
		Send(type, data, callback);
	}

	private void SendMonster(RequestType type, string monsterUid, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["monsterUid"] = monsterUid;
		Send(type, data, callback);
	}
	#endregion

	#region Login
	public void LoginExchangeKey(GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["clientPublicKey"] = API.Instance.getPublicKey();
		Send(RequestType.LoginExchangeKey, data, (responseType, response) =>
		{
			if (responseType == ResponseType.OK)
			{
				_sessionId = response.OptString("sessionId", string.Empty);
			}
			return callback(responseType, response);
		});
	}

	public void GetServerList(string sessionId, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["sessionId"] = sessionId;
		data["clientVersion"] = CoreVersion.version;
		Send(RequestType.GetServerList, data, callback);
	}

	public void GetServerStatus(GameServerInfo serverInfo, int tryCount, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["tryCount"] = tryCount;
		data["clientVersion"] = CoreVersion.version;
		Send(RequestType.GetServerStatus, data, callback, serverInfo.serverName);
	}

	/// <summary>
	/// The downloaded tables are handed to API before the callback runs, so its
	/// loadServerBalanceData loads them.
	/// </summary>
	public void GetBalanceData(GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["version"] = BalanceManager.version;
		Send(RequestType.GetBalanceData, data, (responseType, response) =>
		{
			if (responseType == ResponseType.OK)
			{
				API.Instance.setServerBalanceData(response.OptObject("balanceData", null));
			}
			return callback(responseType, response);
		});
	}

	public void GetAccountInfoWithUniAccount(GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["uniUserId"] = BrivoRix.Unity3d.SdkU3d.getPropStr("UIN");
		data["uniSession"] = BrivoRix.Unity3d.SdkU3d.getPropStr("SESSION");
		data["channel"] = BrivoRix.Unity3d.SdkU3d.getChannel();
		Send(RequestType.GetAccountInfoWithUniAccount, data, callback);
	}

	public void CheckCreateAccountLimit(GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["deviceId"] = PlatformUtil.GetDeviceId();
		Send(RequestType.CheckCreateAccountLimit, data, callback);
	}

	/// <summary>
	/// A null id or password lets the server make them.
	/// </summary>
	public void CreateAccount(string userId, string password, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["userId"] = userId;
		data["password"] = password;
		data["uniUserId"] = BrivoRix.Unity3d.SdkU3d.getPropStr("UIN");
		data["deviceId"] = PlatformUtil.GetDeviceId();
		Send(RequestType.CreateAccount, data, callback);
	}

	public void LoginAccount(string userId, string password, string clientPublicKey, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["userId"] = userId;
		data["password"] = password;
		data["clientPublicKey"] = clientPublicKey;
		GameRequest request = Send(RequestType.LoginAccount, data, callback);
		request.userId = userId;
	}

	public void BindUniAccount(GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["uniUserId"] = BrivoRix.Unity3d.SdkU3d.getPropStr("UIN");
		data["uniSession"] = BrivoRix.Unity3d.SdkU3d.getPropStr("SESSION");
		Send(RequestType.BindUniAccount, data, callback);
	}

	public void ChangeAccountPassword(string oldPassword, string newPassword, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["oldPassword"] = oldPassword;
		data["newPassword"] = newPassword;
		Send(RequestType.ChangeAccountPassword, data, callback);
	}

	public void DuplicateAccount(string teamName, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["teamName"] = teamName;
		Send(RequestType.DuplicateAccount, data, callback);
	}

	public void GetAccountIdPwByTeamName(string teamName, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["teamName"] = teamName;
		Send(RequestType.GetAccountIdPwByTeamName, data, callback);
	}

	public void CreateTeam(string teamName, int teamType, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["teamName"] = teamName;
		data["teamType"] = teamType;
		Send(RequestType.CreateTeam, data, callback);
	}

	public void EnterTeam(string teamName, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["teamName"] = teamName;
		Send(RequestType.EnterTeam, data, callback);
	}
	#endregion

	#region Events and notices
	public void GetNoticeMessageList(GameRequestCallback callback)
	{
		Send(RequestType.GetNoticeMessageList, null, callback);
	}

	/// <summary>
	/// True on the first check after login and again once 10 minutes have passed; count is the
	/// number of checks so far, this one included.
	/// </summary>
	public bool ShouldCheckEventImage(out int count)
	{
		if (_eventImageCheckCount > 0 && (DateTime.Now - _lastEventImageCheckTime).TotalMinutes < 10)
		{
			count = _eventImageCheckCount;
			return false;
		}
		_lastEventImageCheckTime = DateTime.Now;
		count = ++_eventImageCheckCount;
		return true;
	}

	public void GetEventImageUrlList(GameRequestCallback callback)
	{
		Send(RequestType.GetEventImageUrlList, null, callback);
	}

	public void GetStageEventList(GameRequestCallback callback)
	{
		Send(RequestType.GetStageEventList, null, callback);
	}

	public void GetIapEventList(GameRequestCallback callback)
	{
		Send(RequestType.GetIapEventList, null, callback);
	}

	/// <summary>
	/// Once a day per login: true until a participation has been answered OK today.
	/// </summary>
	public bool ShouldParticipateLoginGiftEvent()
	{
		return _loginGiftEventDate != DateTime.Now.Date;
	}

	public void ParticipateLoginGiftEvent(GameRequestCallback callback)
	{
		Send(RequestType.ParticipateLoginGiftEvent, null, (responseType, response) =>
		{
			if (responseType == ResponseType.OK)
			{
				_loginGiftEventDate = DateTime.Now.Date;
			}
			return callback(responseType, response);
		});
	}
	#endregion

	#region Mail and friends
	public void GetMailCount(GameRequestCallback callback)
	{
		Send(RequestType.GetMailCount, null, callback);
	}

	public void GetMailList(GameRequestCallback callback)
	{
		Send(RequestType.GetMailList, null, callback);
	}

	public void ConfirmMail(string mailUid, bool accept, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["mailUid"] = mailUid;
		data["accept"] = accept;
		Send(RequestType.ConfirmMail, data, callback);
	}

	public void FindFriendInfo(string teamName, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["teamName"] = teamName;
		Send(RequestType.FindFriendInfo, data, callback);
	}

	public void ChangeJoinOption(int joinType, int joinReqLevel, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["joinType"] = joinType;
		data["joinReqLevel"] = joinReqLevel;
		Send(RequestType.GuildChangeJoinOption, data, callback);
	}
	#endregion

	#region Team and monsters
	public void GetTeamInfoForBattle(string teamName, TeamInfoTacticsType tacticsType, bool useLimitCount, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["teamName"] = teamName;
		data["tacticsType"] = (int)tacticsType;
		data["useLimitCount"] = useLimitCount;
		Send(RequestType.GetTeamInfoForBattle, data, callback);
	}

	public void ChangeTeamTactics(TeamTacticsInfo tactics, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["tactics"] = ToData(tactics);
		Send(RequestType.ChangeTeamTactics, data, callback);
	}

	public void ChangeTeamTacticsList(List<TeamTacticsInfo> tacticsList, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["tacticsList"] = ToData(tacticsList);
		Send(RequestType.ChangeTeamTacticsList, data, callback);
	}

	public void SelectMainTactics(int tacticsUid, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["tacticsUid"] = tacticsUid;
		Send(RequestType.SelectMainTactics, data, callback);
	}

	public void SetAvatar(string monsterUid, GameRequestCallback callback)
	{
		SendMonster(RequestType.SetAvatar, monsterUid, callback);
	}

	public void LockMonster(string monsterUid, bool isLock, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["monsterUid"] = monsterUid;
		data["isLock"] = isLock;
		Send(RequestType.LockMonster, data, callback);
	}

	public void SellMonster(string monsterUid, GameRequestCallback callback)
	{
		SendMonster(RequestType.SellMonster, monsterUid, callback);
	}

	public void RemodelMonster(string monsterUid, int remodelLevel, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["monsterUid"] = monsterUid;
		data["remodelLevel"] = remodelLevel;
		Send(RequestType.RemodelMonster, data, callback);
	}

	/// <summary>
	/// A coroutine that ends once the callback has run.
	/// </summary>
	public IEnumerator TranscendMonsterProanc(int transcendCount, MonsterInfo monster, List<MonsterInfo> costs, GameRequestCallback callback)
	{
		bool done = false;
		List<string> costUids = new List<string>();
		foreach (MonsterInfo cost in costs)
		{
			costUids.Add(cost._id);
		}
		JsonData data = Obj();
		data["monsterUid"] = monster._id;
		data["costMonsterUids"] = Strings(costUids);
		data["transcendCount"] = transcendCount;
		Send(RequestType.TranscendMonster, data, (responseType, response) =>
		{
			done = true;
			return callback(responseType, response);
		});
		while (!done)
		{
			yield return null;
		}
	}

	public void LearnSkill(string monsterUid, int skillType, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["monsterUid"] = monsterUid;
		data["skillType"] = skillType;
		Send(RequestType.LearnSkill, data, callback);
	}

	public void DeleteSkill(string monsterUid, int skillType, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["monsterUid"] = monsterUid;
		data["skillType"] = skillType;
		Send(RequestType.DeleteSkill, data, callback);
	}

	public void GotchaMonster(int gotchaType, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["gotchaType"] = gotchaType;
		Send(RequestType.GotchaMonster, data, callback);
	}

	public void GetGotcha10Info(GameRequestCallback callback)
	{
		Send(RequestType.GetGotcha10Info, null, callback);
	}

	public void Gotcha10(string lastRouletteInfoJson, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["lastRouletteInfo"] = Parse(lastRouletteInfoJson);
		Send(RequestType.Gotcha10, data, callback);
	}
	#endregion

	#region Items
	public void CraftAndEquipItem(string monsterUid, int itemType, int itemLevel, bool usePremium, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["monsterUid"] = monsterUid;
		data["itemType"] = itemType;
		data["itemLevel"] = itemLevel;
		data["usePremium"] = usePremium;
		Send(RequestType.CraftAndEquipItem, data, callback);
	}

	public void SalvageCraftedItem(string monsterUid, string itemUid, bool usePremium, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["monsterUid"] = monsterUid;
		data["itemUid"] = itemUid;
		data["usePremium"] = usePremium;
		Send(RequestType.SalvageCraftedItem, data, callback);
	}

	public void GetMaterialShopInfos(GameRequestCallback callback)
	{
		Send(RequestType.GetMaterialShopInfos, null, callback);
	}

	public void RefreshMaterialShop(GameRequestCallback callback)
	{
		Send(RequestType.RefreshMaterialShop, null, callback);
	}

	public void OpenMaterialShopSlot(GameRequestCallback callback)
	{
		Send(RequestType.OpenMaterialShopSlot, null, callback);
	}
	#endregion

	#region Store
	public void GetCashStoreItemList(GameRequestCallback callback)
	{
		Send(RequestType.GetCashStoreItemList, null, callback);
	}

	public void CheckIapEventLimit(string productId, string eventId, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["productId"] = productId;
		data["eventId"] = eventId;
		Send(RequestType.CheckIapEventLimit, data, callback);
	}

	public void GenerateOrderNumber(string productId, GameRequestCallback callback)
	{
		SendProduct(RequestType.GenerateOrderNumber, productId, callback);
	}

	public void BuyCrystalWithUniCash(string productId, string orderNumber, string receipt, string signature, bool isTest, GameRequestCallback callback)
	{
		SendUniCash(RequestType.BuyCrystalWithUniCash, productId, orderNumber, receipt, signature, isTest, callback);
	}

	public void BuyMonthCardWithUniCash(string productId, string orderNumber, string receipt, string signature, bool isTest, GameRequestCallback callback)
	{
		SendUniCash(RequestType.BuyMonthCardWithUniCash, productId, orderNumber, receipt, signature, isTest, callback);
	}

	private void SendUniCash(RequestType type, string productId, string orderNumber, string receipt, string signature, bool isTest, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["productId"] = productId;
		data["orderNumber"] = orderNumber;
		data["receipt"] = receipt;
		data["signature"] = signature;
		data["isTest"] = isTest;
		Send(type, data, callback);
	}

	public void BuyGoldWithCrystal(string productId, GameRequestCallback callback)
	{
		SendProduct(RequestType.BuyGoldWithCrystal, productId, callback);
	}

	public void BuyEnergyWithCrystal(string productId, GameRequestCallback callback)
	{
		SendProduct(RequestType.BuyEnergyWithCrystal, productId, callback);
	}

	public void BuyFastPlayWithCrystal(string productId, GameRequestCallback callback)
	{
		SendProduct(RequestType.BuyFastPlayWithCrystal, productId, callback);
	}

	public void BuyFastGoldWithCrystal(string productId, GameRequestCallback callback)
	{
		SendProduct(RequestType.BuyFastGoldWithCrystal, productId, callback);
	}

	public void BuyFastMExpWithCrystal(string productId, GameRequestCallback callback)
	{
		SendProduct(RequestType.BuyFastMExpWithCrystal, productId, callback);
	}

	public void BuyFastMDropWithCrystal(string productId, GameRequestCallback callback)
	{
		SendProduct(RequestType.BuyFastMDropWithCrystal, productId, callback);
	}

	public void BuyBlueprintWithGold(string productId, GameRequestCallback callback)
	{
		SendProduct(RequestType.BuyBlueprintWithGold, productId, callback);
	}
	#endregion

	#region Battles
	/// <summary>
	/// Asks for a new seed, stores it in the param and loads the battle scene. A replay keeps the
	/// seed it was played with and loads the scene at once.
	/// </summary>
	public void GetBattleRandSeedAndGoToBattleScene(BattleSceneParam param)
	{
		if (param.replayMode)
		{
			SceneLoader.Instance.Load(SceneType.Battle);
			return;
		}

		JsonData data = Obj();
		data["battleType"] = (int)param.battleType;
		Send(RequestType.GetBattleRandSeed, data, (responseType, response) =>
		{
			if (responseType != ResponseType.OK)
			{
				return false;
			}
			param.seed = (int)response["randSeed"];
			SceneLoader.Instance.Load(SceneType.Battle);
			return true;
		});
	}

	public void UseClearCard(bool isEventArea, int areaId, int stageId, string stageEventId, bool useCrystal, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["isEventArea"] = isEventArea;
		data["areaId"] = areaId;
		data["stageId"] = stageId;
		data["stageEventId"] = stageEventId;
		data["useCrystal"] = useCrystal;
		Send(RequestType.UseClearCard, data, callback);
	}

	public void LeaveAdventureBattle(GameRequestCallback callback)
	{
		Send(RequestType.LeaveAdventureBattle, null, callback);
	}

	public void JoinColosseum(string colosseumUid, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["colosseumUid"] = colosseumUid;
		Send(RequestType.JoinColosseum, data, callback);
	}

	/// <summary>
	/// Once a day per login: true until a reward request has been answered OK today.
	/// </summary>
	public bool ShouldGetColosseumReward()
	{
		return _colosseumRewardDate != DateTime.Now.Date;
	}

	public void GetColosseumReward(GameRequestCallback callback)
	{
		Send(RequestType.GetColosseumReward, null, (responseType, response) =>
		{
			if (responseType == ResponseType.OK)
			{
				_colosseumRewardDate = DateTime.Now.Date;
			}
			return callback(responseType, response);
		});
	}

	public void GetColosseumOpponent(string colosseumUid, bool isRefresh, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["colosseumUid"] = colosseumUid;
		data["isRefresh"] = isRefresh;
		Send(RequestType.GetColosseumOpponent, data, callback);
	}

	public void GetMyColosseumRankList(string colosseumUid, int limitCount, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["colosseumUid"] = colosseumUid;
		data["limitCount"] = limitCount;
		Send(RequestType.GetMyColosseumRankList, data, callback);
	}

	public void GetTopColosseumRankList(string colosseumUid, int startRankNo, int count, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["colosseumUid"] = colosseumUid;
		data["startRankNo"] = startRankNo;
		data["count"] = count;
		Send(RequestType.GetTopColosseumRankList, data, callback);
	}

	public void GetWorldBossInfo(GameRequestCallback callback)
	{
		Send(RequestType.GetWorldBossInfo, null, callback);
	}

	public void GetMyWorldBossRankList(string bossUid, int limitCount, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["bossUid"] = bossUid;
		data["limitCount"] = limitCount;
		Send(RequestType.GetMyWorldBossRankList, data, callback);
	}

	public void GetTopWorldBossRankList(string bossUid, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["bossUid"] = bossUid;
		Send(RequestType.GetTopWorldBossRankList, data, callback);
	}

	public void GetWorldBossReward(string bossUid, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["bossUid"] = bossUid;
		Send(RequestType.GetWorldBossReward, data, callback);
	}

	public void StartWorldBossBattle(string bossUid, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["bossUid"] = bossUid;
		Send(RequestType.StartWorldBossBattle, data, callback);
	}

	public void StartSurvivalBattle(string survivalUid, string helperTeamName, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["survivalUid"] = survivalUid;
		data["helperTeamName"] = helperTeamName;
		Send(RequestType.StartSurvivalBattle, data, callback);
	}

	public void EndSurvivalBattle(string survivalUid, int seed, float playTime, int score, string helperTeamName, string reportJson, GameRequestCallback callback)
	{
		JsonData data = Obj();
		data["survivalUid"] = survivalUid;
		data["seed"] = seed;
		data["playTime"] = (double)playTime;
		data["score"] = score;
		data["helperTeamName"] = helperTeamName;
		data["report"] = Parse(reportJson);
		Send(RequestType.EndSurvivalBattle, data, callback);
	}
	#endregion
}
