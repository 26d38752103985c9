// Part of the game server stand-in (stubs/GameServer): sign-in, accounts, teams, and what the
// client asks for between the login screen and the camp (events, notices, the daily rewards).
using System;
using System.Collections.Generic;
using System.IO;
using Core;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Game
	{
		private readonly HashSet<string> _sessions = new HashSet<string>();

		#region Login server
		[Request]
		private JToken LoginExchangeKey(Req req)
		{
			req.OptStr("clientPublicKey", string.Empty);
			string sessionId = NewUid();
			_sessions.Add(sessionId);
			return new JObject { ["sessionId"] = sessionId, ["serverPublicKey"] = "stand-in-" + sessionId };
		}

		/// <summary>
		/// The game servers of ServerConfig_Live, all pointing back at this server's ports.
		/// </summary>
		[Request]
		private JToken GetServerList(Req req)
		{
			req.Int("clientVersion");
			JArray list = new JArray();
			string path = Path.Combine(_resources, "Text", "ServerConfig_Live.json");
			JArray configured = File.Exists(path) ? JObject.Parse(File.ReadAllText(path))["gameServerList"] as JArray : null;
			foreach (JToken entry in configured ?? new JArray(new JObject { ["serverID"] = 1, ["serverName"] = "Local" }))
			{
				JObject server = (JObject)entry.DeepClone();
				server["serverIP"] = "127.0.0.1";
				server["serverPort"] = _server.Port;
				server["billingIP"] = "127.0.0.1";
				server["billingPort"] = _server.Port;
				server["chattingIP"] = "127.0.0.1";
				server["chattingPort"] = _server.ChatPort;
				server["status"] = "ok";
				server["message"] = string.Empty;
				list.Add(server);
			}
			return new JObject { ["serverList"] = list, ["packageUrl"] = string.Empty };
		}
		#endregion

		#region Game server: status and accounts
		// The version this server runs; a client older than it is told to update.
		public int ServerVersion = CoreVersion.version;

		[Request]
		private JToken GetServerStatus(Req req)
		{
			return new JObject {
				["serverVersion"] = ServerVersion,
				["balanceDataVersion"] = BalanceManager.version,
				["skipPacketEncodeDecode"] = true,
			};
		}

		[Request]
		private JToken GetBalanceData(Req req)
		{
			JObject files = new JObject();
			foreach (KeyValuePair<string, string> file in _balanceFiles)
			{
				files[file.Key] = file.Value;
			}
			return new JObject { ["balanceData"] = files, ["version"] = BalanceManager.version };
		}

		private Account AccountByUni(string uniUserId)
		{
			foreach (Account account in _accounts.Values)
			{
				if (account.uniUserId == uniUserId)
				{
					return account;
				}
			}
			return null;
		}

		/// <summary>
		/// The account bound to the platform user; without one, no userId or password (the client
		/// then creates an account). An empty platform user is not signed in.
		/// </summary>
		[Request]
		private JToken GetAccountInfoWithUniAccount(Req req)
		{
			string uniUserId = req.Str("uniUserId");
			if (uniUserId.Length == 0)
			{
				throw ApiError.NotAuthorized("not signed in to the platform");
			}
			JObject answer = UniAnswer(uniUserId);
			Account account = AccountByUni(uniUserId);
			if (account != null)
			{
				answer["userId"] = account.userId;
				answer["password"] = account.password;
			}
			return answer;
		}

		private static JObject UniAnswer(string uniUserId)
		{
			return new JObject { ["uniUserId"] = uniUserId, ["accessToken"] = "stand-in", ["uniUsername"] = uniUserId };
		}

		[Request]
		private JToken CheckCreateAccountLimit(Req req)
		{
			req.Str("deviceId");
			return new JObject();
		}

		[Request]
		private JToken CreateAccount(Req req)
		{
			string userId = req.OptStr("userId", null);
			string password = req.OptStr("password", null);
			string uniUserId = req.Str("uniUserId");
			string deviceId = req.Str("deviceId");
			if (string.IsNullOrEmpty(userId))
			{
				userId = "u" + NewUid();
			}
			else if (_accounts.ContainsKey(userId))
			{
				throw ApiError.Conflict("the account exists: " + userId);
			}
			if (string.IsNullOrEmpty(password))
			{
				// 12 letters or digits: a password ChangePasswordWindow takes (6 to 12).
				password = NewSeed().ToString("x8") + (NewSeed() & 0xffff).ToString("x4");
			}
			Account account = new Account { userId = userId, password = password, uniUserId = uniUserId, deviceId = deviceId, externalId = uniUserId };
			_accounts[userId] = account;
			return new JObject { ["userId"] = userId, ["password"] = password };
		}

		[Request]
		private JToken LoginAccount(Req req)
		{
			string userId = req.Str("userId");
			string password = req.Str("password");
			req.OptStr("clientPublicKey", string.Empty);
			Account account;
			if (!_accounts.TryGetValue(userId, out account))
			{
				throw ApiError.BadRequest("unknown account: " + userId);
			}
			if (account.password != password)
			{
				throw ApiError.Named("WrongPw");
			}
			return new JObject {
				["serverPublicKey"] = "stand-in-" + userId,
				["teamNames"] = new JArray(account.teamNames.ToArray()),
				["externalId"] = account.externalId ?? string.Empty,
			};
		}

		[Request]
		private JToken BindUniAccount(Req req)
		{
			Account account = AccountOf(req);
			string uniUserId = req.Str("uniUserId");
			req.OptStr("uniSession", string.Empty);
			if (uniUserId.Length == 0)
			{
				throw ApiError.NotAuthorized("not signed in to the platform");
			}
			Account other = AccountByUni(uniUserId);
			if (other != null && other != account)
			{
				other.uniUserId = null;
			}
			account.uniUserId = uniUserId;
			account.externalId = uniUserId;
			return UniAnswer(uniUserId);
		}

		[Request]
		private JToken ChangeAccountPassword(Req req)
		{
			Account account = AccountOf(req);
			string oldPassword = req.Str("oldPassword");
			string newPassword = req.Str("newPassword");
			if (account.password != oldPassword)
			{
				throw ApiError.Named("WrongPw");
			}
			if (newPassword.Length == 0)
			{
				throw ApiError.BadRequest("empty password");
			}
			account.password = newPassword;
			return new JObject();
		}

		[Request]
		private JToken GetAccountIdPwByTeamName(Req req)
		{
			Team team = OtherTeam(req.Str("teamName"));
			Account owner = _accounts[team.owner];
			return new JObject { ["userId"] = owner.userId, ["password"] = owner.password };
		}

		/// <summary>
		/// A new account holding a copy of the named team (under the first free name made of the
		/// name and a number).
		/// </summary>
		[Request]
		private JToken DuplicateAccount(Req req)
		{
			Team source = OtherTeam(req.Str("teamName"));
			string name = source._id;
			for (int n = 2; FindTeam(name) != null; n++)
			{
				name = source._id + n;
			}
			Team copy = Serialize.deserializeFromJson<Team>(Serialize.serializeToJson(source));
			copy._id = name;
			foreach (MonsterInfo monster in copy.monsters)
			{
				monster.teamName = name;
			}
			Account account = new Account { userId = "u" + NewUid(), password = NewSeed().ToString("x8") };
			copy.owner = account.userId;
			account.teamNames.Add(name);
			_accounts[account.userId] = account;
			_teams[name] = copy;
			return new JObject { ["userId"] = account.userId, ["password"] = account.password };
		}
		#endregion

		#region Teams
		/// <summary>
		/// A name of the length the team parameter allows, without control characters or blanks at
		/// its ends, other than the game's own sender name; one team per account; a name in use
		/// (in any case) is a conflict (409).
		/// </summary>
		[Request]
		private JToken CreateTeam(Req req)
		{
			Account account = AccountOf(req);
			string name = req.Str("teamName");
			int teamType = req.Int("teamType");
			TeamParameter param = BalanceManager.getTeamParameter();
			if (name.Length < Math.Max(1, param.minTeamNameLength) || (param.maxTeamNameLength > 0 && name.Length > param.maxTeamNameLength)
				|| name.Trim() != name || name == FriendDummy)
			{
				throw ApiError.BadRequest("invalid team name: " + name);
			}
			foreach (char c in name)
			{
				if (char.IsControl(c))
				{
					throw ApiError.BadRequest("invalid team name: " + name);
				}
			}
			if (param.getInitialMonsterRaces(teamType) == null)
			{
				throw ApiError.BadRequest("invalid team type: " + teamType);
			}
			if (FindTeam(name) != null)
			{
				throw ApiError.Conflict("the team name is in use: " + name);
			}
			if (account.teamNames.Count > 0)
			{
				throw ApiError.Conflict("the account has a team");
			}

			Team team = Serialize.deserializeFromJson<Team>(Serialize.serializeToJson(Sandbox.generateInitialTeam(teamType)));
			long now = Now();
			team._id = name;
			team.owner = account.userId;
			team.teamType = teamType;
			// Uids unique over the run, so that two teams can meet in one battle.
			foreach (MonsterInfo monster in team.monsters)
			{
				string uid = NewUid();
				MonsterTacticsInfo placed = team.tactics.find(monster._id);
				if (placed != null)
				{
					placed.monsterUid = uid;
				}
				monster._id = uid;
				monster.teamName = name;
				if (!team.monsterCollectionList.Contains(monster.raceType))
				{
					team.monsterCollectionList.Add(monster.raceType);
				}
			}
			team.tactics.tacticsUid = 1;
			team.tacticsList.Add((TeamTacticsInfo)team.tactics.Clone());
			TeamTacticsInfo colosseum = (TeamTacticsInfo)team.tactics.Clone();
			colosseum.tacticsUid = 99;
			team.tacticsList.Add(colosseum);
			team.mainTacticsUid = 1;
			team.curEnergy = team.maxEnergy();
			team.lastUseEnergyTime = now;
			team.curTicket = param.maxTicket;
			team.lastUseTicketTime = now;
			team.curRemodelPoint = param.maxRemodelPoint;
			team.lastUseRemodelPointTime = now;
			team.matShopSlotNum = param.matShopInitSlotNum;
			if (team.monsters.Count > 0)
			{
				SetAvatarOf(team, team.monsters[0]);
			}
			List<int> unlocks = Reward.GetUnlocks(team.unlock, team.level, -1, -1);
			if (unlocks != null)
			{
				team.unlock.AddRange(unlocks);
			}
			AchievementHelper.CombineWithNewAchievement(team, team.level);

			_teams[name] = team;
			account.teamNames.Add(name);
			return new JObject();
		}

		[Request]
		private JToken EnterTeam(Req req)
		{
			Account account = AccountOf(req);
			string name = req.Str("teamName");
			Team team = FindTeam(name);
			if (team == null || team.owner != account.userId)
			{
				throw ApiError.BadRequest("unknown team: " + name);
			}
			long now = Now();
			team.recharge(now);
			team.lastLoginTime = now;
			RefreshDailyQuests(team, now);
			RemoveOldMails(team, now);
			return new JObject { ["teamInfo"] = ToJson(team), ["curTick"] = now };
		}

		/// <summary>
		/// A new day brings new daily quests.
		/// </summary>
		private static void RefreshDailyQuests(Team team, long now)
		{
			long day = now / 86400000L;
			if (team.dailyQuestDay == day)
			{
				return;
			}
			team.dailyQuestDay = day;
			List<int> picks = new List<int>();
			DailyQuestHelper.SelectRandomDailyQuests(ref picks);
			team.dailyQuest.Clear();
			foreach (int id in picks)
			{
				team.dailyQuest.Add(new AchievementSchema { achievementId = id, result = 0 });
			}
		}

		private static void RemoveOldMails(Team team, long now)
		{
			long keep = BalanceManager.getTeamParameter().mailKeepTime;
			if (keep > 0)
			{
				team.mailList.RemoveAll(m => now - Convert.ToInt64(m.mailUid.Substring(0, 8), 16) * 1000 >= keep);
			}
		}
		#endregion

		#region Events and notices
		/// <summary>
		/// The service events of the run, as ServiceEventScheduleSchema objects (_id, eventType,
		/// startDate, endDate, data): none at start; the console's --events file or a test adds them.
		/// A login gift event (eventType 5) holds its reward in data.reward (a RewardPresetInfo) and
		/// the clear cards it gives in data.clearCard; an image event (eventType 2) names its picture
		/// in data.eventImageUrl, which Server serves as a blank placeholder image when it is on the
		/// stand-in's own address.
		/// </summary>
		public readonly List<JObject> ServiceEvents = new List<JObject>();

		private List<JObject> Scheduled(params int[] eventTypes)
		{
			long now = Now();
			return ServiceEvents.FindAll(e => Array.IndexOf(eventTypes, (int)e["eventType"]) >= 0
				&& ((long?)e["startDate"] ?? 0) <= now && now < ((long?)e["endDate"] ?? long.MaxValue));
		}

		[Request]
		private JToken GetNoticeMessageList(Req req)
		{
			return new JArray(Scheduled(1).ToArray());
		}

		[Request]
		private JToken GetEventImageUrlList(Req req)
		{
			return new JArray(Scheduled(2).ToArray());
		}

		/// <summary>
		/// Whether the path is that of a picture that GetEventImageUrlList lists.
		/// </summary>
		public bool ListsEventImage(string path)
		{
			lock (_lock)
			{
				return Scheduled(2).Exists(e => Uri.TryCreate((string)e["data"]?["eventImageUrl"], UriKind.Absolute, out Uri url) && url.AbsolutePath == path);
			}
		}

		[Request]
		private JToken GetStageEventList(Req req)
		{
			return new JObject { ["curTick"] = Now(), ["events"] = new JArray(Scheduled(3, 9).ToArray()), ["dungeonSchedules"] = new JArray() };
		}

		[Request]
		private JToken GetIapEventList(Req req)
		{
			return new JObject { ["curTick"] = Now(), ["events"] = new JArray() };
		}

		/// <summary>
		/// The reward of each login gift event under way, as gift mail, once a day a team.
		/// </summary>
		[Request]
		private JToken ParticipateLoginGiftEvent(Req req)
		{
			Team team = TeamOf(req);
			long now = Now();
			long day = now / 86400000L;
			JArray mails = new JArray();
			foreach (JObject e in Scheduled(5))
			{
				string id = (string)e["_id"] ?? string.Empty;
				long last;
				if (team.loginGiftDays.TryGetValue(id, out last) && last == day)
				{
					continue;
				}
				team.loginGiftDays[id] = day;
				RewardPresetInfo preset = Serialize.deserializeFromJson<RewardPresetInfo>(e["data"]?["reward"]?.ToString() ?? "{}");
				Reward.RewardInfo reward = Reward.createRewardInfo(NewSeed(), -1, -1, 0, null, null, null, preset);
				foreach (Mail mail in GiftMails(team, "LoginGift", reward, 0))
				{
					mails.Add(ToJson(mail));
				}
				int clearCards = (int?)e["data"]?["clearCard"] ?? 0;
				if (clearCards > 0)
				{
					Mail mail = NewMail(team, MailType.Gift, FriendDummy, "LoginGift", string.Empty);
					mail.clearCard = clearCards;
					mails.Add(ToJson(mail));
				}
			}
			if (mails.Count == 0)
			{
				return new JObject { ["noEvent"] = true };
			}
			return new JObject { ["curTick"] = now, ["sentMails"] = mails };
		}

		/// <summary>
		/// No IAP event is scheduled, so none has a limit to reach.
		/// </summary>
		[Request]
		private JToken CheckIapEventLimit(Req req)
		{
			TeamOf(req);
			req.Str("productId");
			req.Str("eventId");
			throw ApiError.Named("NoEvent");
		}

		/// <summary>
		/// The login reward of the day from the daily reward table, sent as gift mail; the day
		/// counts as the client's Session.ShouldGetDailyReward counts it.
		/// </summary>
		[Request]
		private JToken GetDailyReward(Req req)
		{
			Team team = TeamOf(req);
			long now = Now();
			List<RewardPresetInfo> rewards = BalanceManager.getDailyRewardTable().rewards;
			int day;
			if (team.dailyRewardCounter == 0)
			{
				day = 1;
			}
			else
			{
				long days = (now - team.lastDailyRewardDate) / 86400000L;
				if (days < 1)
				{
					throw ApiError.Named("AlreadyReceived");
				}
				day = days > 1 || team.dailyRewardCounter + 1 > rewards.Count ? 1 : team.dailyRewardCounter + 1;
			}
			JArray mails = new JArray();
			if (day <= rewards.Count)
			{
				Reward.RewardInfo reward = Reward.createRewardInfo(NewSeed(), -1, -1, 0, null, null, null, rewards[day - 1]);
				foreach (Mail mail in GiftMails(team, "DailyReward", reward, 0))
				{
					mails.Add(ToJson(mail));
				}
			}
			team.lastDailyRewardDate = now;
			team.dailyRewardCounter = day;
			return new JObject { ["newLastDailyRewardDate"] = now, ["newDailyRewardCounter"] = day, ["sentMails"] = mails };
		}

		/// <summary>
		/// The stand-in knows no coupon codes.
		/// </summary>
		[Request]
		private JToken UseCoupon(Req req)
		{
			TeamOf(req);
			req.Str("couponCode");
			throw ApiError.Named("InvalidCoupon");
		}

		#endregion
	}
}
