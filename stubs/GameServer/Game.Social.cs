// Part of the game server stand-in (stubs/GameServer): mail, friends, guilds and achievements.
using System;
using System.Collections.Generic;
using Core;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Guild
	{
		public string guildName;
		public string master;
		public int joinType;
		public int joinReqLevel;
		public readonly List<string> members = new List<string>();
	}

	public partial class Game
	{
		private readonly Dictionary<string, Guild> _guilds = new Dictionary<string, Guild>(StringComparer.OrdinalIgnoreCase);

		#region Mail
		[Request]
		private JToken GetMailCount(Req req)
		{
			Team team = TeamOf(req);
			RemoveOldMails(team, Now());
			return new JObject { ["mailCount"] = team.mailList.Count };
		}

		[Request]
		private JToken GetMailList(Req req)
		{
			Team team = TeamOf(req);
			long now = Now();
			RemoveOldMails(team, now);
			return new JObject { ["curTick"] = now, ["mailList"] = ToJson(team.mailList) };
		}

		/// <summary>
		/// Takes a mail: a gift's reward joins the team (the new totals come back under the names
		/// Session.ApplyGiftRewardFromJson reads); a friend, mentor or guild request is accepted or
		/// declined; any other mail is just read. The mail is gone after.
		/// </summary>
		[Request]
		private JToken ConfirmMail(Req req)
		{
			Team team = TeamOf(req);
			string mailUid = req.Str("mailUid");
			bool accept = req.OptBool("accept", true);
			Mail mail = team.mailList.Find(m => m.mailUid == mailUid);
			if (mail == null)
			{
				throw ApiError.BadRequest("no such mail: " + mailUid);
			}
			long now = Now();
			JObject answer = new JObject { ["curTick"] = now };
			switch (mail.mailType)
			{
			case MailType.Gift:
				TakeGift(team, mail, answer, now);
				break;
			case MailType.RequestFriend:
			{
				Team other = FindTeam(mail.sender);
				if (accept && other != null && !team.friendList.Exists(f => f.name == other._id))
				{
					int max = BalanceManager.getTeamParameter().calcMaxFriendNum(team.level);
					if (team.friendList.Count >= max || other.friendList.Count >= BalanceManager.getTeamParameter().calcMaxFriendNum(other.level))
					{
						throw ApiError.Named("FriendIsFull");
					}
					team.friendList.Add(new NameRecord { name = other._id });
					if (!other.friendList.Exists(f => f.name == team._id))
					{
						other.friendList.Add(new NameRecord { name = team._id });
					}
					answer["newFriend"] = new JObject { ["name"] = other._id };
				}
				break;
			}
			case MailType.RequestMentor:
				if (accept && FindTeam(mail.sender) != null && !team.menteeList.Exists(m => m.name == mail.sender))
				{
					team.menteeList.Add(new NameRecord { name = mail.sender });
					FindTeam(mail.sender).mentor = team._id;
				}
				break;
			case MailType.InviteToGuild:
				if (accept)
				{
					Guild guild;
					if (!_guilds.TryGetValue(mail.guildName, out guild))
					{
						throw ApiError.Named("NoGuild");
					}
					JoinGuild(team, guild);
				}
				break;
			}
			team.mailList.Remove(mail);
			return answer;
		}

		private void TakeGift(Team team, Mail mail, JObject answer, long now)
		{
			if (mail.gold != 0) { team.gold += mail.gold; answer["newGold"] = team.gold; }
			if (mail.crystal != 0) { team.crystal += mail.crystal; answer["newCrystal"] = team.crystal; }
			if (mail.honorPoint != 0) { team.addHonorPoint(mail.honorPoint); answer["newHonorPoint"] = team.honorPoint; }
			if (mail.clearCard != 0) { team.clearCard += mail.clearCard; answer["newClearCard"] = team.clearCard; }
			if (mail.energy != 0)
			{
				team.curEnergy += mail.energy;
				answer["newEnergy"] = team.curEnergy;
				answer["newLastUseEnergyTime"] = team.lastUseEnergyTime;
			}
			if (mail.ticket != 0)
			{
				team.curTicket += mail.ticket;
				answer["newTicket"] = team.curTicket;
				answer["newLastUseTicketTime"] = team.lastUseTicketTime;
			}
			if (mail.fastPlay > 0)
			{
				Boost(team, "FastPlay", mail.fastPlay * 24L, 0, 0, answer);
				answer["incFastPlayDay"] = mail.fastPlay;
			}
			if (mail.fastGold > 0)
			{
				Boost(team, "FastGold", mail.fastGold, mail.fastGoldRate, mail.fastGoldType, answer);
				answer["incFastGoldHours"] = mail.fastGold;
			}
			if (mail.fastMExp > 0)
			{
				Boost(team, "FastMExp", mail.fastMExp, mail.fastMExpRate, mail.fastMExpType, answer);
				answer["incFastMExpHours"] = mail.fastMExp;
			}
			if (mail.fastMDrop > 0)
			{
				Boost(team, "FastMDrop", mail.fastMDrop, mail.fastMDropRate, mail.fastMDropType, answer);
				answer["incFastMDropHours"] = mail.fastMDrop;
			}
			if (mail.itemType != -1 && mail.itemNum > 0)
			{
				answer["addedItem"] = ToJson(AddItem(team, mail.itemType, 1, mail.itemNum, NewSeed()));
			}
			if (mail.monsterRaceType != -1 || mail.monsterGrade != -1)
			{
				int grade = mail.monsterGrade;
				if (grade == -1 && mail.monsterGotchaGradeMin != -1)
				{
					grade = _random.Next(mail.monsterGotchaGradeMin, Math.Max(mail.monsterGotchaGradeMin, mail.monsterGotchaGradeMax) + 1);
				}
				MonsterInfo monster = new MonsterGenerator(NewSeed()).giftMonster(mail.monsterRaceType, grade, mail.monsterRoleType, -1);
				if (monster != null)
				{
					monster._id = NewUid();
					monster.isNew = true;
					team.addMonster(monster);
					answer["addedMonster"] = ToJson(monster);
				}
			}
		}

		[Request]
		private JToken SendMessage(Req req)
		{
			Team team = TeamOf(req);
			Team receiver = OtherTeam(req.Str("receiver"));
			string message = req.Str("message");
			if (message.Length == 0)
			{
				throw ApiError.BadRequest("empty message");
			}
			NewMail(receiver, MailType.Message, team._id, string.Empty, message.Length > 500 ? message.Substring(0, 500) : message);
			return new JObject();
		}
		#endregion

		#region Friends
		private static JObject FriendInfo(Team team)
		{
			return new JObject {
				["name"] = team._id,
				["level"] = team.level,
				["lastLoginTime"] = team.lastLoginTime,
				["guildName"] = team.joinGuildName ?? string.Empty,
				["avatar"] = ToJson(team.avatar),
			};
		}

		/// <summary>
		/// A friend request: a RequestFriend mail from the team to the one named; its ConfirmMail
		/// makes the two friends.
		/// </summary>
		[Request]
		private JToken RequestFriend(Req req)
		{
			Team team = TeamOf(req);
			Team other = OtherTeam(req.Str("teamName"));
			if (other == team || team.friendList.Exists(f => f.name == other._id))
			{
				throw ApiError.BadRequest("already a friend: " + other._id);
			}
			NewMail(other, MailType.RequestFriend, team._id, string.Empty, string.Empty);
			return new JObject();
		}

		[Request]
		private JToken FindFriendInfo(Req req)
		{
			TeamOf(req);
			return new JObject { ["friendInfo"] = FriendInfo(OtherTeam(req.Str("teamName"))) };
		}

		#endregion

		#region Guild
		private Guild GuildOf(Team team)
		{
			Guild guild;
			if (string.IsNullOrEmpty(team.joinGuildName) || !_guilds.TryGetValue(team.joinGuildName, out guild))
			{
				throw ApiError.Named("NoGuild");
			}
			return guild;
		}

		private static void JoinGuild(Team team, Guild guild)
		{
			if (!string.IsNullOrEmpty(team.joinGuildName))
			{
				throw ApiError.Named("AlreadyInGuild");
			}
			if (team.level < guild.joinReqLevel)
			{
				throw ApiError.Named("NotEnoughLevel");
			}
			int max = BalanceManager.getTeamParameter().guildInfo.maxNumMembers;
			if (max > 0 && guild.members.Count >= max)
			{
				throw ApiError.Named("GuildIsFull");
			}
			guild.members.Add(team._id);
			team.joinGuildName = guild.guildName;
		}

		private static JObject GuildInfo(Guild guild)
		{
			return new JObject {
				["guildName"] = guild.guildName,
				["joinType"] = guild.joinType,
				["joinReqLevel"] = guild.joinReqLevel,
				["master"] = guild.master,
				["memberCount"] = guild.members.Count,
			};
		}

		[Request]
		private JToken GuildGetBasicInfo(Req req)
		{
			Team team = TeamOf(req);
			string name = req.Str("guildName");
			Guild guild;
			if (!_guilds.TryGetValue(name, out guild))
			{
				throw ApiError.Named("NoGuild");
			}
			int role = guild.master == team._id ? 1 : 0;
			return new JObject { ["guildInfo"] = GuildInfo(guild), ["roleType"] = role };
		}

		[Request]
		private JToken GuildChangeJoinOption(Req req)
		{
			Team team = TeamOf(req);
			Guild guild = GuildOf(team);
			int joinType = req.Int("joinType");
			int joinReqLevel = req.Int("joinReqLevel");
			if (guild.master != team._id)
			{
				throw ApiError.Named("NotGuildMaster");
			}
			if (joinType < 0 || joinReqLevel < 0)
			{
				throw ApiError.BadRequest("invalid join option");
			}
			guild.joinType = joinType;
			guild.joinReqLevel = joinReqLevel;
			return new JObject();
		}
		#endregion

		#region Achievements
		private JToken CompleteAchievement(Req req, bool daily)
		{
			Team team = TeamOf(req);
			int id = req.Int("achievementId");
			AchievementSchema achievement = (daily ? team.dailyQuest : team.achievement).Find(a => a.achievementId == id);
			AchievementInfo info = BalanceManager.getAchievementTable().find(id);
			if (achievement == null || info == null)
			{
				throw ApiError.BadRequest("no such achievement: " + id);
			}
			if (achievement.result != AchievementResultType.WaitForComplete)
			{
				throw ApiError.Named("NotCompletedAchievement");
			}
			achievement.result = AchievementResultType.Completed;
			int seed = NewSeed();
			Reward.RewardInfo reward = Reward.createRewardInfo(seed, -1, -1, 0, team, null, null, info.reward ?? new RewardPresetInfo());
			JArray addedItems = new JArray();
			JArray addedMonsters = new JArray();
			ApplyReward(team, reward, seed, addedItems, null, addedMonsters);
			return new JObject { ["rewardInfo"] = ToJson(reward), ["addedItems"] = addedItems, ["addedMonsters"] = addedMonsters };
		}

		[Request]
		private JToken CompleteAchievement(Req req)
		{
			return CompleteAchievement(req, false);
		}

		[Request]
		private JToken CompleteDailyQuest(Req req)
		{
			return CompleteAchievement(req, true);
		}
		#endregion
	}
}
