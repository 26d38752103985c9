// Part of the game server stand-in (stubs/GameServer): the stored team and account. A team is
// Core's MonsterTeamInfo with the client-only fields of MonsterTeamScheme (src/MonsterTeamScheme.cs)
// mirrored under the same JSON names, so that Core's Serialize writes what the client reads at
// EnterTeam. Fields marked JsonIgnore are the server's own bookkeeping.
using System;
using System.Collections.Generic;
using Core;
using Newtonsoft.Json;

namespace GameServer
{
	public class Account
	{
		public string userId;
		public string password;
		public string uniUserId;
		public string deviceId;
		public string externalId = string.Empty;
		public readonly List<string> teamNames = new List<string>();
	}

	public class AvatarInfo
	{
		public string monsterUid = string.Empty;
		public int raceType;
		public int roleType;
		public int grade;
	}

	public class LevelRecord
	{
		public int levelIdx;
		public int rank;
	}

	public class StageRecord
	{
		public int stageId;
		public int lastClearedLevelIdx = -1;
		public List<LevelRecord> levels = new List<LevelRecord>();
	}

	/// <summary>
	/// MailSchema's fields: a gift carries one reward; the others keep 0 and -1.
	/// </summary>
	public class Mail
	{
		public string mailUid = string.Empty;
		public int mailType;
		public string sender = string.Empty;
		public string title = string.Empty;
		public string message = string.Empty;
		public string guildName = string.Empty;
		public int eventType;
		public int gold;
		public int crystal;
		public int honorPoint;
		public int energy;
		public int ticket;
		public int clearCard;
		public int fastPlay;
		public int fastGold;
		public int fastGoldRate;
		public int fastGoldType;
		public int fastMExp;
		public int fastMExpRate;
		public int fastMExpType;
		public int fastMDrop;
		public int fastMDropRate;
		public int fastMDropType;
		public int itemType = -1;
		public int itemNum;
		public int monsterRaceType = -1;
		public int monsterRoleType = -1;
		public int monsterGrade = -1;
		public int monsterGotchaGradeMin = -1;
		public int monsterGotchaGradeMax = -1;
	}

	public static class MailType
	{
		public const int Normal = 1, Gift = 2, RequestFriend = 3, RequestMentor = 5, Message = 6, InviteToGuild = 8;
	}

	public class NameRecord
	{
		public string name = string.Empty;
	}

	public class TeamSkillRecord
	{
		public int skillType;
		public int level = 1;
	}

	public class GameEventRecord
	{
		public int gameEventId;
		public bool completed;
	}

	public class EventAreaRecord
	{
		public int areaId;
		public string eventId = string.Empty;
		public int battleCount;
		public long lastEventDate;
	}

	public class MatShopRecord
	{
		public int itemType;
		public int itemBought;
	}

	/// <summary>
	/// A battle that has been started and not yet ended.
	/// </summary>
	public class BattleRecord
	{
		public string kind;
		public int seed;
		public int stageId = -1;
		public int levelIdx = -1;
		public string uid = string.Empty;
		public string opponent = string.Empty;
		public long startTime;
	}

	public class Team : MonsterTeamInfo
	{
		// MonsterTeamScheme's own members, under their JSON names.
		public string phoneNumber = string.Empty;
		public int totalGraduates;
		public int monthlyGraduates;
		public bool acceptMentee;
		public string introduceMsg = string.Empty;
		public int tacticsOpenLevel;
		public bool registerRecommendMentorList;
		public int curEnergy;
		public long lastUseEnergyTime;
		public int curTicket;
		public long lastUseTicketTime;
		public long fastPlayExpireTime;
		public long fastGoldExpireTime;
		public int fastGoldRate;
		public int fastGoldType;
		public long fastMExpExpireTime;
		public int fastMExpRate;
		public int fastMExpType;
		public long fastMDropExpireTime;
		public int fastMDropRate;
		public int fastMDropType;
		public int honorPoint;
		public int clearCard;
		public string joinGuildName = string.Empty;
		public long lastDailyRewardDate;
		public int dailyRewardCounter;
		public int curRemodelPoint;
		public long lastUseRemodelPointTime;
		public long matShopLastTime;
		public int matShopSlotNum;
		public long lastFreeGotchaTime;
		public AvatarInfo avatar = new AvatarInfo();
		public List<StageRecord> stageList = new List<StageRecord>();
		public List<ItemSchema> inventory = new List<ItemSchema>();
		public List<Mail> mailList = new List<Mail>();
		public List<NameRecord> friendList = new List<NameRecord>();
		public List<TeamSkillRecord> teamSkillList = new List<TeamSkillRecord>();
		public List<GameEventRecord> gameEventList = new List<GameEventRecord>();
		public List<int> monsterCollectionList = new List<int>();
		public string mentor = string.Empty;
		public List<NameRecord> menteeList = new List<NameRecord>();
		public string supervisor = string.Empty;
		public List<EventAreaRecord> eventAreas = new List<EventAreaRecord>();
		public List<MatShopRecord> matShopInfos = new List<MatShopRecord>();

		// The server's own.
		[JsonIgnore] public string owner;
		[JsonIgnore] public int teamType;
		[JsonIgnore] public long lastLoginTime;
		[JsonIgnore] public long dailyQuestDay = -1;
		[JsonIgnore] public int lastSeed = -1;
		[JsonIgnore] public BattleRecord battle;
		[JsonIgnore] public int continuedNum;
		[JsonIgnore] public string lastOrderNumber;
		[JsonIgnore] public readonly Dictionary<string, long> helperUsed = new Dictionary<string, long>();
		[JsonIgnore] public readonly Dictionary<string, long> loginGiftDays = new Dictionary<string, long>();

		public StageRecord findStage(int stageId)
		{
			StageRecord stage = stageList.Find(s => s.stageId == stageId);
			if (stage == null)
			{
				stage = new StageRecord { stageId = stageId };
				stageList.Add(stage);
			}
			return stage;
		}

		public int countItem(int itemType)
		{
			int count = 0;
			foreach (ItemSchema item in inventory)
			{
				if (item.itemType == itemType)
				{
					count += item.numItems;
				}
			}
			return count;
		}

		public int countAllItems()
		{
			int count = 0;
			foreach (ItemSchema item in inventory)
			{
				count += item.numItems;
			}
			return count;
		}

		public int teamSkillLevel(int skillType)
		{
			TeamSkillRecord skill = teamSkillList.Find(s => s.skillType == skillType);
			return skill != null ? skill.level : 1;
		}

		public int maxEnergy() { return BalanceManager.getTeamParameter().calcMaxEnergy(level); }
		public int maxHonorPoint() { return BalanceManager.getTeamParameter().calcMaxHonorPoint(level); }
		public int maxMonsters() { return BalanceManager.getTeamParameter().calcMaxNumMonsters(teamSkillLevel(1)); }
		public int maxItems() { return BalanceManager.getTeamParameter().calcMaxNumItems(teamSkillLevel(2)); }

		/// <summary>
		/// Energy, tickets and remodel points come back with time, as the client counts them
		/// (Session.UpdateEnergy and the like).
		/// </summary>
		public void recharge(long now)
		{
			TeamParameter param = BalanceManager.getTeamParameter();
			Recharge(ref curEnergy, ref lastUseEnergyTime, maxEnergy(), param.rechargeEnergyTime, now);
			Recharge(ref curTicket, ref lastUseTicketTime, param.maxTicket, param.rechargeTicketTime, now);
			Recharge(ref curRemodelPoint, ref lastUseRemodelPointTime, param.maxRemodelPoint, param.rechargeRemodelPointTime, now);
		}

		private static void Recharge(ref int amount, ref long lastUse, int max, long rate, long now)
		{
			if (amount >= max || rate <= 0)
			{
				return;
			}
			long delta = now - lastUse;
			long add = delta / rate;
			if (add <= 0)
			{
				return;
			}
			if (amount + add >= max)
			{
				amount = max;
			}
			else
			{
				amount += (int)add;
				lastUse = now - Math.Max(0, delta - add * rate);
			}
		}

		/// <summary>
		/// Spends energy: false when there is too little. A full store starts recharging now.
		/// </summary>
		public bool useEnergy(int amount, long now)
		{
			recharge(now);
			if (curEnergy < amount)
			{
				return false;
			}
			if (curEnergy >= maxEnergy())
			{
				lastUseEnergyTime = now;
			}
			curEnergy -= amount;
			return true;
		}

		public bool useTicket(int amount, long now)
		{
			recharge(now);
			if (curTicket < amount)
			{
				return false;
			}
			if (curTicket >= BalanceManager.getTeamParameter().maxTicket)
			{
				lastUseTicketTime = now;
			}
			curTicket -= amount;
			return true;
		}

		public void addHonorPoint(int amount)
		{
			honorPoint = Math.Max(0, Math.Min(maxHonorPoint(), honorPoint + amount));
		}

		/// <summary>
		/// Puts a monster in the team (stamped with the team's name) and in the collection.
		/// </summary>
		public void addMonster(MonsterInfo monster)
		{
			monster.teamName = _id;
			monsters.Add(monster);
			if (!monsterCollectionList.Contains(monster.raceType))
			{
				monsterCollectionList.Add(monster.raceType);
			}
		}

		public bool isInAnyTactics(string monsterUid)
		{
			if (tactics != null && tactics.find(monsterUid) != null)
			{
				return true;
			}
			return isInTactics(monsterUid);
		}
	}
}
