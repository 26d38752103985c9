// Part of the game server stand-in (stubs/GameServer): the colosseum, the world boss, the raid and
// survival. Each runs in rounds timed by the stage table's keep times, the first opening when the
// server starts: open (the world boss emerging), then reward, then waiting for the next round; a
// colosseum round is only open, the next opening as it ends (the client counts 24 hours from the
// state's start and then asks for the reward). Rankings are over the teams of the run; rewards are
// those of Core's stage table.
using System;
using System.Collections.Generic;
using Core;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>
	/// A mode's rounds: the current one's uid, type and state (Waiting 1, Open 2, Reward 3).
	/// </summary>
	public class Round
	{
		public const int Waiting = 1, Open = 2, Reward = 3;

		public string uid;
		public string prevUid = string.Empty;
		public int type;
		public int prevType;
		public long start;
		public long openTime, rewardTime, waitTime;
		public Func<int, int> nextType;
		public readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);
		public Dictionary<string, Entry> prevEntries = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);

		public int state(long now)
		{
			long t = now - start;
			return t < openTime ? Open : (t < openTime + rewardTime ? Reward : Waiting);
		}

		public long stateTime(long now)
		{
			int s = state(now);
			return s == Open ? start : (s == Reward ? start + openTime : start + openTime + rewardTime);
		}

		public Entry entry(string teamName, bool create)
		{
			Entry e;
			if (!entries.TryGetValue(teamName, out e) && create)
			{
				e = new Entry { teamName = teamName };
				entries[teamName] = e;
			}
			return e;
		}

		/// <summary>
		/// The entries ranked: score, then wins, then name.
		/// </summary>
		public static List<Entry> ranked(Dictionary<string, Entry> entries)
		{
			List<Entry> list = new List<Entry>(entries.Values);
			list.Sort((a, b) => a.score != b.score ? b.score.CompareTo(a.score) : (a.winCount != b.winCount ? b.winCount.CompareTo(a.winCount) : string.CompareOrdinal(a.teamName, b.teamName)));
			for (int i = 0; i < list.Count; i++)
			{
				list[i].rank = i + 1;
			}
			return list;
		}
	}

	public class Entry
	{
		public string teamName;
		public int score;
		public int winCount;
		public int loseCount;
		public int damage;
		public int battleCount;
		public int rank;
		public bool rewarded;
		public long lastOpponentUpdateTime;
		public List<string> opponents = new List<string>();
	}

	public partial class Game
	{
		private Round _colosseum, _worldBoss, _raid, _survival;

		private Round NewRound(int type, long open, long reward, long wait, Func<int, int> nextType)
		{
			return new Round { uid = NewUid(), type = type, start = Now(), openTime = Math.Max(1, open), rewardTime = Math.Max(0, reward), waitTime = Math.Max(0, wait), nextType = nextType };
		}

		/// <summary>
		/// The round of a mode as it stands now; a round past its waiting time gives way to the next.
		/// </summary>
		private Round Current(ref Round round, Func<Round> create)
		{
			if (round == null)
			{
				round = create();
			}
			long now = Now();
			long cycle = round.openTime + round.rewardTime + round.waitTime;
			while (now - round.start >= cycle)
			{
				Round next = new Round {
					uid = NewUid(), prevUid = round.uid, prevType = round.type, type = round.nextType(round.type), start = round.start + cycle,
					openTime = round.openTime, rewardTime = round.rewardTime, waitTime = round.waitTime, nextType = round.nextType,
					prevEntries = round.entries,
				};
				round = next;
			}
			return round;
		}

		private static int FirstOf(List<int> order)
		{
			return order.Count > 0 ? order[0] : 1;
		}

		private Round Colosseum()
		{
			StageTable table = BalanceManager.getStageTable();
			ColosseumCommonInfo info = table.colosseumCommonInfo;
			return Current(ref _colosseum, () => NewRound(FirstOf(info.colosseumTypeOrder), info.openKeepTime, 0, 0, table.getNextColosseumType));
		}

		private Round WorldBoss()
		{
			StageTable table = BalanceManager.getStageTable();
			WorldBossCommonInfo info = table.worldBossCommonInfo;
			return Current(ref _worldBoss, () => NewRound(FirstOf(info.bossTypeOrder), info.emergingKeepTime, info.completingKeepTime, info.waitingKeepTime, table.getNextWorldBossType));
		}

		private Round Raid()
		{
			StageTable table = BalanceManager.getStageTable();
			RaidCommonnInfo info = table.raidCommonInfo;
			return Current(ref _raid, () => NewRound(FirstOf(info.raidTypeOrder), info.openKeepTime, info.completingKeepTime, info.waitingKeepTime, table.getNextRaidType));
		}

		private Round Survival()
		{
			StageTable table = BalanceManager.getStageTable();
			SurvivalInfo info = table.survivalInfo;
			return Current(ref _survival, () => NewRound(0, info.openKeepTime, info.completingKeepTime, info.waitingKeepTime, t => t));
		}

		/// <summary>
		/// The uid a request names must be the current round's; an empty one means it.
		/// </summary>
		private static void CheckUid(Round round, string uid, bool mustBeOpen)
		{
			if (!string.IsNullOrEmpty(uid) && uid != round.uid)
			{
				throw ApiError.Named("InvalidRound");
			}
			if (mustBeOpen && round.state(Now()) != Round.Open)
			{
				throw ApiError.Named("NotOpen");
			}
		}

		/// <summary>
		/// The team's battle of the kind ends; one started in an earlier round counts for none.
		/// </summary>
		private static void EndRoundBattle(Team team, string kind, Round round)
		{
			BattleRecord battle = Battle(team, kind);
			team.battle = null;
			if (round.uid != battle.uid)
			{
				throw ApiError.Named("InvalidRound");
			}
		}

		private static int Percentile(int rank, int total)
		{
			return total <= 0 ? 0 : Math.Max(1, rank * 100 / total);
		}

		private static JArray RankList(List<Entry> ranked, int start, int count, bool worldBoss, int limit)
		{
			JArray list = new JArray();
			for (int i = Math.Max(0, start); i < ranked.Count && list.Count < count; i++)
			{
				Entry e = ranked[i];
				JObject item = new JObject { ["teamName"] = e.teamName, ["rank"] = e.rank, ["score"] = e.score };
				if (worldBoss)
				{
					item["battleRemainCount"] = Math.Max(0, limit - e.battleCount);
				}
				else
				{
					item["winCount"] = e.winCount;
					item["loseCount"] = e.loseCount;
				}
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// The ranks around the team's own (limitCount of them, the team's in the middle).
		/// </summary>
		private static JObject MyRankList(Dictionary<string, Entry> entries, string teamName, int limitCount, bool worldBoss, int limit)
		{
			List<Entry> ranked = Round.ranked(entries);
			int index = ranked.FindIndex(e => string.Equals(e.teamName, teamName, StringComparison.OrdinalIgnoreCase));
			int count = Math.Max(1, limitCount);
			int start = index < 0 ? 0 : Math.Max(0, index - count / 2);
			JObject answer = new JObject {
				["myRankNo"] = index < 0 ? 0 : index + 1,
				["rankList"] = RankList(ranked, start, count, worldBoss, limit),
				["totalCount"] = ranked.Count,
			};
			if (worldBoss)
			{
				answer["myScore"] = index < 0 ? 0 : ranked[index].score;
			}
			return answer;
		}

		#region Colosseum
		[Request]
		private JToken GetColosseumInfo(Req req)
		{
			Team team = TeamOf(req);
			Round round = Colosseum();
			long now = Now();
			Entry e = round.entry(team._id, false);
			return new JObject {
				["colosseumUid"] = round.uid,
				["prevColosseumUid"] = round.prevUid,
				["colosseumType"] = round.type,
				["state"] = round.state(now),
				["needToJoin"] = e == null,
				["lastStateUpdateTime"] = round.stateTime(now),
				["lastOpponentUpdateTime"] = e != null ? e.lastOpponentUpdateTime : 0L,
				["winCount"] = e != null ? e.winCount : 0,
				["loseCount"] = e != null ? e.loseCount : 0,
				["score"] = e != null ? e.score : 0,
			};
		}

		[Request]
		private JToken JoinColosseum(Req req)
		{
			Team team = TeamOf(req);
			Round round = Colosseum();
			CheckUid(round, req.Str("colosseumUid"), true);
			if (round.entry(team._id, false) != null)
			{
				throw ApiError.Named("AlreadyJoined");
			}
			round.entry(team._id, true);
			return new JObject();
		}

		private Entry ColosseumEntry(Team team, Round round)
		{
			Entry e = round.entry(team._id, false);
			if (e == null)
			{
				throw ApiError.Named("NotJoined");
			}
			return e;
		}

		/// <summary>
		/// Opponents of the team: other teams of the colosseum nearest its score first, then any
		/// other team; a new list after updateOpponentDelay, or at once for crystal.
		/// </summary>
		[Request]
		private JToken GetColosseumOpponent(Req req)
		{
			Team team = TeamOf(req);
			Round round = Colosseum();
			CheckUid(round, req.Str("colosseumUid"), true);
			bool refresh = req.OptBool("isRefresh", false);
			Entry mine = ColosseumEntry(team, round);
			long now = Now();
			ColosseumCommonInfo info = BalanceManager.getStageTable().colosseumCommonInfo;
			JObject answer = new JObject();
			if (refresh)
			{
				PayCrystal(team, info.colosseumOpponentRefreshPrice);
				answer["newCrystal"] = team.crystal;
			}
			if (refresh || mine.opponents.Count == 0 || now - mine.lastOpponentUpdateTime >= info.updateOpponentDelay)
			{
				List<Team> others = new List<Team>();
				foreach (Team other in _teams.Values)
				{
					if (other != team && other.monsters.Count > 0)
					{
						others.Add(other);
					}
				}
				others.Sort((a, b) => {
					Entry ea = round.entry(a._id, false), eb = round.entry(b._id, false);
					if ((ea == null) != (eb == null))
					{
						return ea == null ? 1 : -1;
					}
					int da = ea == null ? 0 : Math.Abs(ea.score - mine.score), db = eb == null ? 0 : Math.Abs(eb.score - mine.score);
					return da != db ? da.CompareTo(db) : string.CompareOrdinal(a._id, b._id);
				});
				int max = Math.Max(1, BalanceManager.getTeamParameter().colosseumSearchOpponentNum);
				mine.opponents = others.GetRange(0, Math.Min(max, others.Count)).ConvertAll(t => t._id);
				mine.lastOpponentUpdateTime = now;
			}
			Round.ranked(round.entries);
			JArray opponents = new JArray();
			foreach (string name in mine.opponents)
			{
				Team other = FindTeam(name);
				if (other == null)
				{
					continue;
				}
				Entry e = round.entry(name, false);
				opponents.Add(new JObject {
					["colosseumUid"] = round.uid,
					["teamName"] = other._id,
					["teamLevel"] = other.level,
					["rank"] = e != null ? e.rank : 0,
					["teamBattlePower"] = BattlePower(other),
					["avatar"] = ToJson(other.avatar),
				});
			}
			answer["opponents"] = opponents;
			answer["lastOpponentUpdateTime"] = mine.lastOpponentUpdateTime;
			return answer;
		}

		[Request]
		private JToken GetMyColosseumRankList(Req req)
		{
			Team team = TeamOf(req);
			Round round = Colosseum();
			string uid = req.Str("colosseumUid");
			if (uid != round.uid && uid != round.prevUid)
			{
				throw ApiError.Named("InvalidRound");
			}
			return MyRankList(uid == round.uid ? round.entries : round.prevEntries, team._id, req.OptInt("limitCount", 10), false, 0);
		}

		[Request]
		private JToken GetTopColosseumRankList(Req req)
		{
			TeamOf(req);
			Round round = Colosseum();
			string uid = req.Str("colosseumUid");
			if (uid != round.uid && uid != round.prevUid)
			{
				throw ApiError.Named("InvalidRound");
			}
			List<Entry> ranked = Round.ranked(uid == round.uid ? round.entries : round.prevEntries);
			return new JObject { ["rankList"] = RankList(ranked, req.OptInt("startRankNo", 1) - 1, Math.Max(0, req.OptInt("count", 10)), false, 0) };
		}

		[Request]
		private JToken StartColosseumBattle(Req req)
		{
			Team team = TeamOf(req);
			Round round = Colosseum();
			CheckUid(round, req.Str("colosseumUid"), true);
			Entry mine = ColosseumEntry(team, round);
			Team target = OtherTeam(req.Str("targetTeamName"));
			if (target == team)
			{
				throw ApiError.BadRequest("a team does not fight itself");
			}
			if (!team.useTicket(BalanceManager.getStageTable().colosseumCommonInfo.decTicketAmount, Now()))
			{
				throw ApiError.Named("NotEnoughTicket");
			}
			team.battle = new BattleRecord { kind = "colosseum", seed = TakeSeed(team), uid = round.uid, opponent = target._id, startTime = Now() };
			return new JObject { ["curTicket"] = team.curTicket, ["lastUseTicketTime"] = team.lastUseTicketTime, ["randSeed"] = team.battle.seed, ["curTick"] = Now() };
		}

		/// <summary>
		/// A win adds the colosseum's win points and honor, a loss its loss points.
		/// </summary>
		[Request]
		private JToken EndColosseumBattle(Req req)
		{
			Team team = TeamOf(req);
			string opponent = Battle(team, "colosseum").opponent;
			int winTeamFlag = req.Int("winTeamFlag");
			if (req.Str("targetTeamName") != opponent)
			{
				throw ApiError.BadRequest("the battle was started against another team");
			}
			Round round = Colosseum();
			EndRoundBattle(team, "colosseum", round);
			Entry mine = ColosseumEntry(team, round);
			ColosseumCommonInfo info = BalanceManager.getStageTable().colosseumCommonInfo;
			int honor = 0;
			if (winTeamFlag == 0)
			{
				mine.winCount++;
				mine.score += info.winPoint;
				int before = team.honorPoint;
				team.addHonorPoint(BalanceManager.getStageTable().colosseumHonorPoint);
				honor = team.honorPoint - before;
			}
			else
			{
				mine.loseCount++;
				mine.score += info.lossPoint;
			}
			List<Entry> ranked = Round.ranked(round.entries);
			return new JObject {
				["incHonorPoint"] = honor,
				["newHonorPoint"] = team.honorPoint,
				["rank"] = mine.rank,
				["rankPercentile"] = Percentile(mine.rank, ranked.Count),
				["totalScore"] = mine.score,
			};
		}

		/// <summary>
		/// The reward of the round before, by the rank the team ended at, once, as gift mail.
		/// </summary>
		[Request]
		private JToken GetColosseumReward(Req req)
		{
			Team team = TeamOf(req);
			Round round = Colosseum();
			Entry e;
			if (!round.prevEntries.TryGetValue(team._id, out e) || e.rewarded)
			{
				return new JObject();
			}
			List<Entry> ranked = Round.ranked(round.prevEntries);
			e.rewarded = true;
			Reward.RewardInfo reward = BalanceManager.getStageTable().createColosseumRewardInfo(round.prevType, NewSeed(), e.rank, ranked.Count);
			return new JObject { ["sentMails"] = ToJson(GiftMails(team, "ColosseumReward", reward, 0)), ["rank"] = e.rank };
		}
		#endregion

		#region World boss
		private static int BossLimit(Round round)
		{
			WorldBossInfo boss = BalanceManager.getStageTable().findWorldBoss(round.type);
			return boss != null ? boss.battleLimitCount : 0;
		}

		[Request]
		private JToken GetWorldBossInfo(Req req)
		{
			Team team = TeamOf(req);
			Round round = WorldBoss();
			long now = Now();
			Entry e = round.entry(team._id, false);
			int limit = BossLimit(round);
			return new JObject {
				["bossUid"] = round.uid,
				["bossType"] = round.type,
				["state"] = round.state(now),
				["lastStateUpdateTime"] = round.stateTime(now),
				["battleLimitCount"] = limit,
				["battleRemainCount"] = Math.Max(0, limit - (e != null ? e.battleCount : 0)),
			};
		}

		[Request]
		private JToken StartWorldBossBattle(Req req)
		{
			Team team = TeamOf(req);
			Round round = WorldBoss();
			CheckUid(round, req.Str("bossUid"), true);
			WorldBossInfo boss = BalanceManager.getStageTable().findWorldBoss(round.type);
			Entry e = round.entry(team._id, true);
			if (boss == null || e.battleCount >= boss.battleLimitCount)
			{
				throw ApiError.Named("BattleLimit");
			}
			NeedEnergy(team, boss.decEnergyAmount);
			e.battleCount++;
			team.battle = new BattleRecord { kind = "worldboss", seed = TakeSeed(team), uid = round.uid, startTime = Now() };
			JObject answer = EnergyAnswer(team);
			answer["randSeed"] = team.battle.seed;
			return answer;
		}

		/// <summary>
		/// The damage dealt (score) adds to the team's total on the boss's rank; each battle gives the
		/// world boss honor points.
		/// </summary>
		[Request]
		private JToken EndWorldBossBattle(Req req)
		{
			Team team = TeamOf(req);
			Round round = WorldBoss();
			EndRoundBattle(team, "worldboss", round);
			if (req.Str("bossUid") != round.uid)
			{
				throw ApiError.Named("InvalidRound");
			}
			Entry e = round.entry(team._id, true);
			e.score += Math.Max(0, req.Int("score"));
			int before = team.honorPoint;
			team.addHonorPoint(BalanceManager.getStageTable().worldBossHonorPoint);
			Round.ranked(round.entries);
			return new JObject { ["rank"] = e.rank, ["totalScore"] = e.score, ["incHonorPoint"] = team.honorPoint - before, ["newHonorPoint"] = team.honorPoint };
		}

		[Request]
		private JToken GetMyWorldBossRankList(Req req)
		{
			Team team = TeamOf(req);
			Round round = WorldBoss();
			CheckUid(round, req.Str("bossUid"), false);
			return MyRankList(round.entries, team._id, req.OptInt("limitCount", 10), true, BossLimit(round));
		}

		[Request]
		private JToken GetTopWorldBossRankList(Req req)
		{
			TeamOf(req);
			Round round = WorldBoss();
			CheckUid(round, req.Str("bossUid"), false);
			return new JObject { ["rankList"] = RankList(Round.ranked(round.entries), 0, 10, true, BossLimit(round)) };
		}

		/// <summary>
		/// Once the boss is gone (reward state), a team that fought it takes the reward of its rank.
		/// </summary>
		[Request]
		private JToken GetWorldBossReward(Req req)
		{
			Team team = TeamOf(req);
			Round round = WorldBoss();
			CheckUid(round, req.Str("bossUid"), false);
			if (round.state(Now()) != Round.Reward)
			{
				throw ApiError.Named("NotRewardState");
			}
			Entry e = round.entry(team._id, false);
			if (e == null || e.rewarded)
			{
				throw ApiError.Named("NoReward");
			}
			e.rewarded = true;
			List<Entry> ranked = Round.ranked(round.entries);
			int seed = NewSeed();
			Reward.RewardInfo reward = BalanceManager.getStageTable().createWorldBossRewardInfo(round.type, seed, e.rank, ranked.Count);
			JArray addedItems = new JArray();
			JArray monsterRewards = new JArray();
			if (reward != null)
			{
				ApplyReward(team, reward, seed, addedItems, monsterRewards);
			}
			return new JObject { ["newGold"] = team.gold, ["newCrystal"] = team.crystal, ["monsterRewards"] = monsterRewards, ["addedItems"] = addedItems, ["seed"] = seed };
		}
		#endregion

		#region Raid
		private static int TotalDamage(Round round)
		{
			int total = 0;
			foreach (Entry e in round.entries.Values)
			{
				total += e.damage;
			}
			return total;
		}

		[Request]
		private JToken GetRaidHelperList(Req req)
		{
			Team team = TeamOf(req);
			CheckUid(Raid(), req.OptStr("raidUid", null), false);
			JArray helpers = Helpers(team, 10);
			if (!string.IsNullOrEmpty(team.joinGuildName))
			{
				JArray members = new JArray();
				foreach (JToken helper in helpers)
				{
					if ((string)helper["guildName"] == team.joinGuildName)
					{
						members.Add(helper);
					}
				}
				helpers = members;
			}
			return new JObject { ["helpers"] = helpers };
		}

		[Request]
		private JToken StartRaidBattle(Req req)
		{
			Team team = TeamOf(req);
			Round round = Raid();
			CheckUid(round, req.OptStr("raidUid", null), true);
			RaidInfo raid = BalanceManager.getStageTable().findRaid(round.type);
			Entry e = round.entry(team._id, true);
			if (raid == null || (raid.battleLimitCount > 0 && e.battleCount >= raid.battleLimitCount))
			{
				throw ApiError.Named("BattleLimit");
			}
			foreach (JToken helper in req.Opt("helperTeamNames") as JArray ?? new JArray())
			{
				CheckHelper(team, helper.Type == JTokenType.String ? (string)helper : null);
			}
			NeedEnergy(team, raid.decEnergyAmount);
			e.battleCount++;
			team.battle = new BattleRecord { kind = "raid", seed = TakeSeed(team), uid = round.uid, startTime = Now() };
			JObject answer = EnergyAnswer(team);
			answer["randSeed"] = team.battle.seed;
			return answer;
		}

		/// <summary>
		/// The damage and points of the battle join the team's and its guild's totals.
		/// </summary>
		[Request]
		private JToken EndRaidBattle(Req req)
		{
			Team team = TeamOf(req);
			Round round = Raid();
			EndRoundBattle(team, "raid", round);
			Entry e = round.entry(team._id, true);
			e.damage += Math.Max(0, req.OptInt("addDamage", 0));
			e.score += Math.Max(0, req.OptInt("addPoint", 0));
			List<Entry> ranked = Round.ranked(round.entries);

			Dictionary<string, int> guildPoints = new Dictionary<string, int>();
			foreach (Entry other in round.entries.Values)
			{
				Team t = FindTeam(other.teamName);
				string guild = t != null && !string.IsNullOrEmpty(t.joinGuildName) ? t.joinGuildName : null;
				if (guild != null)
				{
					int points;
					guildPoints.TryGetValue(guild, out points);
					guildPoints[guild] = points + other.score;
				}
			}
			int guildTotal = 0, guildRank = 0;
			if (!string.IsNullOrEmpty(team.joinGuildName) && guildPoints.TryGetValue(team.joinGuildName, out guildTotal))
			{
				guildRank = 1;
				foreach (int points in guildPoints.Values)
				{
					if (points > guildTotal)
					{
						guildRank++;
					}
				}
			}
			return new JObject {
				["totalDamage"] = TotalDamage(round),
				["memberRank"] = e.rank,
				["memberPoint"] = e.score,
				["memberRankPercentile"] = Percentile(e.rank, ranked.Count),
				["guildRank"] = guildRank,
				["guildTotalPoint"] = guildTotal,
				["guildRankPercentile"] = Percentile(guildRank, guildPoints.Count),
			};
		}
		#endregion

		#region Survival
		[Request]
		private JToken StartSurvivalBattle(Req req)
		{
			Team team = TeamOf(req);
			Round round = Survival();
			CheckUid(round, req.OptStr("survivalUid", null), true);
			CheckHelper(team, req.OptStr("helperTeamName", null));
			long now = Now();
			if (!team.useTicket(BalanceManager.getStageTable().survivalInfo.decTicketAmount, now))
			{
				throw ApiError.Named("NotEnoughTicket");
			}
			team.battle = new BattleRecord { kind = "survival", seed = TakeSeed(team), uid = round.uid, startTime = now };
			return new JObject {
				["curTick"] = now,
				["canUseFastPlay"] = team.fastPlayExpireTime > now,
				["curTicket"] = team.curTicket,
				["lastUseTicketTime"] = team.lastUseTicketTime,
				["randSeed"] = team.battle.seed,
			};
		}

		/// <summary>
		/// The team's best score counts for its rank; each run gives the survival honor points.
		/// </summary>
		[Request]
		private JToken EndSurvivalBattle(Req req)
		{
			Team team = TeamOf(req);
			Battle(team, "survival");
			int score = Math.Max(0, req.Int("score"));
			Round round = Survival();
			EndRoundBattle(team, "survival", round);
			Entry e = round.entry(team._id, true);
			e.score = Math.Max(e.score, score);
			e.battleCount++;
			int before = team.honorPoint;
			team.addHonorPoint(BalanceManager.getStageTable().survivalHonorPoint);
			List<Entry> ranked = Round.ranked(round.entries);
			return new JObject {
				["rank"] = e.rank,
				["rankPercentile"] = Percentile(e.rank, ranked.Count),
				["totalScore"] = e.score,
				["incHonorPoint"] = team.honorPoint - before,
				["newHonorPoint"] = team.honorPoint,
			};
		}

		#endregion
	}
}
