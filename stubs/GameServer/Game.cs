// Part of the game server stand-in (stubs/GameServer): the state of the run and the routing of
// requests. Each handler is a method of Game named after its RequestType and marked [Request];
// the other Game.*.cs files hold them by subject. Requests are answered one at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Core;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	[AttributeUsage(AttributeTargets.Method)]
	public class RequestAttribute : Attribute
	{
	}

	/// <summary>
	/// One request: the envelope's fields and its data, with readers that refuse a missing or
	/// mistyped field as a bad request.
	/// </summary>
	public class Req
	{
		public string Name;
		public string UserId;
		public string TeamName;
		public string SessionId;
		public JObject Data;

		public JToken Opt(string key)
		{
			JToken token = Data[key];
			return token == null || token.Type == JTokenType.Null ? null : token;
		}

		private static ApiError Missing(string key)
		{
			return ApiError.BadRequest("missing or invalid field: " + key);
		}

		public string Str(string key)
		{
			JToken token = Opt(key);
			if (token == null || token.Type != JTokenType.String)
			{
				throw Missing(key);
			}
			return (string)token;
		}

		public string OptStr(string key, string fallback)
		{
			JToken token = Opt(key);
			return token != null && token.Type == JTokenType.String ? (string)token : fallback;
		}

		public int Int(string key)
		{
			JToken token = Opt(key);
			if (token == null || (token.Type != JTokenType.Integer && token.Type != JTokenType.Float))
			{
				throw Missing(key);
			}
			try
			{
				return (int)token;
			}
			catch (OverflowException)
			{
				throw Missing(key);
			}
		}

		public int OptInt(string key, int fallback)
		{
			return Opt(key) == null ? fallback : Int(key);
		}

		public double OptDouble(string key, double fallback)
		{
			JToken token = Opt(key);
			return token != null && (token.Type == JTokenType.Integer || token.Type == JTokenType.Float) ? (double)token : fallback;
		}

		public bool Bool(string key)
		{
			JToken token = Opt(key);
			if (token == null || token.Type != JTokenType.Boolean)
			{
				throw Missing(key);
			}
			return (bool)token;
		}

		public bool OptBool(string key, bool fallback)
		{
			return Opt(key) == null ? fallback : Bool(key);
		}

		public JArray Arr(string key)
		{
			JArray array = Opt(key) as JArray;
			if (array == null)
			{
				throw Missing(key);
			}
			return array;
		}

		public JObject Obj(string key)
		{
			JObject obj = Opt(key) as JObject;
			if (obj == null)
			{
				throw Missing(key);
			}
			return obj;
		}

		public List<string> Strings(string key)
		{
			List<string> list = new List<string>();
			foreach (JToken token in Arr(key))
			{
				if (token.Type != JTokenType.String)
				{
					throw Missing(key);
				}
				list.Add((string)token);
			}
			return list;
		}
	}

	public partial class Game
	{
		private readonly object _lock = new object();
		private readonly Server _server;
		private readonly string _resources;
		private readonly Dictionary<string, string> _balanceFiles = new Dictionary<string, string>();
		private readonly Dictionary<string, Func<Req, JToken>> _handlers = new Dictionary<string, Func<Req, JToken>>();
		private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
		private readonly Dictionary<string, Team> _teams = new Dictionary<string, Team>(StringComparer.OrdinalIgnoreCase);
		private readonly Random _random = new Random();
		private int _uidCount;

		public Game(string resources, Server server)
		{
			_server = server;
			_resources = resources;
			foreach (string path in Directory.GetFiles(Path.Combine(resources, "BalanceData"), "*.json"))
			{
				_balanceFiles[Path.GetFileNameWithoutExtension(path)] = File.ReadAllText(path);
			}
			// One process may hold the client too (the tests): its loaded tables are the same.
			lock (typeof(BalanceManager))
			{
				if (!BalanceManager.isLoaded && !BalanceManager.instance.load(_balanceFiles))
				{
					throw new InvalidDataException("the balance data in " + resources + " did not load");
				}
			}

			foreach (MethodInfo method in typeof(Game).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (method.IsDefined(typeof(RequestAttribute)))
				{
					_handlers[method.Name] = (Func<Req, JToken>)method.CreateDelegate(typeof(Func<Req, JToken>), this);
				}
			}
		}

		/// <summary>
		/// The RequestType names answered.
		/// </summary>
		public ICollection<string> RequestNames { get { return _handlers.Keys; } }

		public JToken Dispatch(string name, JObject envelope)
		{
			if (string.IsNullOrEmpty(name))
			{
				name = (string)envelope["typeName"];
			}
			Func<Req, JToken> handler;
			if (name == null || !_handlers.TryGetValue(name, out handler))
			{
				throw ApiError.NotFound("unknown request: " + name);
			}
			Req req = new Req {
				Name = name,
				UserId = envelope["userId"]?.Type == JTokenType.String ? (string)envelope["userId"] : string.Empty,
				TeamName = envelope["teamName"]?.Type == JTokenType.String ? (string)envelope["teamName"] : string.Empty,
				SessionId = envelope["sessionId"]?.Type == JTokenType.String ? (string)envelope["sessionId"] : string.Empty,
				Data = envelope["data"] as JObject ?? new JObject(),
			};
			lock (_lock)
			{
				return handler(req) ?? new JObject();
			}
		}

		#region Helpers
		/// <summary>
		/// Server time: milliseconds since 1970 (UTC), as the client's ticks.
		/// </summary>
		public static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		/// <summary>
		/// A unique id that starts with the time in seconds as 8 hex digits (mails are aged by it).
		/// </summary>
		private string NewUid()
		{
			return string.Format("{0:x8}{1:x8}", Now() / 1000, ++_uidCount);
		}

		private int NewSeed()
		{
			return _random.Next(1, int.MaxValue);
		}

		public static JToken ToJson(object value)
		{
			return JToken.Parse(Serialize.serializeToJson(value));
		}

		private Account AccountOf(Req req)
		{
			Account account;
			if (string.IsNullOrEmpty(req.UserId) || !_accounts.TryGetValue(req.UserId, out account))
			{
				throw ApiError.BadRequest("unknown account: " + req.UserId);
			}
			return account;
		}

		/// <summary>
		/// The team the request is made for: the envelope's, which must be the account's.
		/// </summary>
		private Team TeamOf(Req req)
		{
			Account account = AccountOf(req);
			string name = string.IsNullOrEmpty(req.TeamName) && account.teamNames.Count > 0 ? account.teamNames[0] : req.TeamName;
			Team team = FindTeam(name);
			if (team == null || team.owner != account.userId)
			{
				throw ApiError.BadRequest("unknown team: " + name);
			}
			team.recharge(Now());
			return team;
		}

		private Team FindTeam(string name)
		{
			Team team;
			return name != null && _teams.TryGetValue(name, out team) ? team : null;
		}

		/// <summary>
		/// Another team named in a request; an unknown name is a bad request.
		/// </summary>
		private Team OtherTeam(string name)
		{
			Team team = FindTeam(name);
			if (team == null)
			{
				throw ApiError.BadRequest("unknown team: " + name);
			}
			return team;
		}

		private static MonsterInfo Monster(Team team, string uid)
		{
			MonsterInfo monster = team.findMonster(uid);
			if (monster == null)
			{
				throw ApiError.BadRequest("unknown monster: " + uid);
			}
			return monster;
		}

		private static void PayGold(Team team, int amount)
		{
			if (amount < 0 || team.gold < amount)
			{
				throw ApiError.Named("NotEnoughGold");
			}
			team.gold -= amount;
		}

		private static void PayCrystal(Team team, int amount)
		{
			if (amount < 0 || team.crystal < amount)
			{
				throw ApiError.Named("NotEnoughCrystal");
			}
			team.crystal -= amount;
		}

		private static void PayHonorPoint(Team team, int amount)
		{
			if (amount < 0 || team.honorPoint < amount)
			{
				throw ApiError.Named("NotEnoughHonorPoint");
			}
			team.honorPoint -= amount;
		}

		private static bool Stacks(int itemType)
		{
			return ItemTypeUtil.isMaterial(itemType) || ItemTypeUtil.isTreasure(itemType);
		}

		/// <summary>
		/// Adds items: a material or treasure joins its stack, anything else is a new item. The
		/// entry as it now stands in the inventory comes back (the client takes its count).
		/// </summary>
		private ItemSchema AddItem(Team team, int itemType, int itemLevel, int count, int randSeed)
		{
			if (count <= 0)
			{
				return null;
			}
			if (Stacks(itemType))
			{
				ItemSchema stack = team.inventory.Find(i => i.itemType == itemType && i.itemLevel == itemLevel);
				if (stack != null)
				{
					stack.numItems += count;
					return (ItemSchema)stack.Clone();
				}
				randSeed = -1;
			}
			ItemSchema item = new ItemSchema { itemUid = NewUid(), itemType = itemType, itemLevel = itemLevel, numItems = count, randSeed = randSeed };
			team.inventory.Add(item);
			return (ItemSchema)item.Clone();
		}

		/// <summary>
		/// Takes count items of a type, from its stacks in turn; each touched stack comes back with
		/// what is left of it (0: gone), as the client's removedItems are read.
		/// </summary>
		private static List<ItemSchema> TakeItems(Team team, int itemType, int count)
		{
			if (count < 0 || team.countItem(itemType) < count)
			{
				throw ApiError.Named("NotEnoughItem");
			}
			List<ItemSchema> touched = new List<ItemSchema>();
			foreach (ItemSchema item in team.inventory.ToArray())
			{
				if (count <= 0)
				{
					break;
				}
				if (item.itemType != itemType)
				{
					continue;
				}
				int n = Math.Min(count, item.numItems);
				item.numItems -= n;
				count -= n;
				touched.Add((ItemSchema)item.Clone());
				if (item.numItems <= 0)
				{
					team.inventory.Remove(item);
				}
			}
			return touched;
		}

		private Mail NewMail(Team team, int mailType, string sender, string title, string message)
		{
			Mail mail = new Mail { mailUid = NewUid(), mailType = mailType, sender = sender ?? string.Empty, title = title ?? string.Empty, message = message ?? string.Empty };
			team.mailList.Add(mail);
			return mail;
		}

		/// <summary>
		/// A gift mail holding what a reward preset gives (gold, crystal, honor, energy); items
		/// and monsters each get a mail of their own, one reward per mail.
		/// </summary>
		private List<Mail> GiftMails(Team team, string title, Reward.RewardInfo reward, int randSeed)
		{
			List<Mail> mails = new List<Mail>();
			if (reward == null)
			{
				return mails;
			}
			if (reward.gold > 0 || reward.crystal > 0 || reward.honorPoint > 0 || reward.energy > 0)
			{
				Mail mail = NewMail(team, MailType.Gift, FriendDummy, title, string.Empty);
				mail.gold = reward.gold;
				mail.crystal = reward.crystal;
				mail.honorPoint = reward.honorPoint;
				mail.energy = reward.energy;
				mails.Add(mail);
			}
			foreach (ItemSchema item in reward.items)
			{
				Mail mail = NewMail(team, MailType.Gift, FriendDummy, title, string.Empty);
				mail.itemType = item.itemType;
				mail.itemNum = item.numItems;
				mails.Add(mail);
			}
			foreach (int raceType in reward.monsters)
			{
				Mail mail = NewMail(team, MailType.Gift, FriendDummy, title, string.Empty);
				mail.monsterRaceType = raceType;
				mails.Add(mail);
			}
			return mails;
		}

		/// <summary>
		/// The sender name of mail from the game itself (FriendSchema.dummyName).
		/// </summary>
		private const string FriendDummy = "#dummy";
		#endregion
	}
}
