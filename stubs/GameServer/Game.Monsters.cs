// Part of the game server stand-in (stubs/GameServer): tactics, a team seen by others, the team's
// skills, and the plain monster operations (lock, avatar, sell).
using System;
using System.Collections.Generic;
using Core;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Game
	{
		private const int ColosseumTacticsUid = 99;
		private const int SurvivalTacticsUid = 50;
		private const int RaidTacticsUid = 60;

		private static void SetAvatarOf(Team team, MonsterInfo monster)
		{
			team.avatar = new AvatarInfo { monsterUid = monster._id, raceType = monster.raceType, roleType = monster.roleType, grade = monster.grade };
		}

		/// <summary>
		/// The tactics uid of a TeamInfoTacticsType (Main, Colosseum, Survival, Raid).
		/// </summary>
		private static int TacticsUidOf(Team team, int tacticsType)
		{
			switch (tacticsType)
			{
			case 1: return ColosseumTacticsUid;
			case 2: return SurvivalTacticsUid;
			case 3: return RaidTacticsUid;
			default: return team.mainTacticsUid;
			}
		}

		/// <summary>
		/// The formation of a kind, falling back to the main one when that kind is empty.
		/// </summary>
		private static TeamTacticsInfo TacticsOf(Team team, int tacticsType)
		{
			TeamTacticsInfo tactics = team.getTactics(TacticsUidOf(team, tacticsType));
			if (tactics == null || tactics.personal.Count == 0)
			{
				tactics = team.getMainTactics() ?? team.tactics;
			}
			return tactics;
		}

		/// <summary>
		/// The team as another player gets it: its monsters, with the formation asked for as the
		/// only one; its mail and bag stay private.
		/// </summary>
		private static JObject PublicTeam(Team team, int tacticsType)
		{
			JObject json = (JObject)ToJson(team);
			JToken tactics = ToJson(TacticsOf(team, tacticsType));
			json["tactics"] = tactics;
			json["tacticsList"] = new JArray(tactics.DeepClone());
			json["mailList"] = new JArray();
			json["inventory"] = new JArray();
			json["friendList"] = new JArray();
			json["phoneNumber"] = string.Empty;
			return json;
		}

		[Request]
		private JToken GetTeamInfoForBattle(Req req)
		{
			TeamOf(req);
			Team other = OtherTeam(req.Str("teamName"));
			int tacticsType = req.OptInt("tacticsType", 0);
			req.OptBool("useLimitCount", false);
			return new JObject { ["teamInfo"] = PublicTeam(other, tacticsType) };
		}

		/// <summary>
		/// A formation from the client, checked against the team: its monsters must be the team's,
		/// each placed once, and no more than a formation holds.
		/// </summary>
		private static TeamTacticsInfo ReadTactics(Team team, JToken json)
		{
			TeamTacticsInfo tactics;
			try
			{
				tactics = json is JObject ? Serialize.deserializeFromJson<TeamTacticsInfo>(json.ToString()) : null;
			}
			catch (Exception)
			{
				tactics = null;
			}
			if (tactics == null || tactics.tacticsUid <= 0)
			{
				throw ApiError.BadRequest("invalid tactics");
			}
			int max = Math.Max(BalanceManager.getTeamParameter().maxNumMonstersInTactics, BalanceManager.getStageTable().raidCommonInfo.maxNumMonstersInTactics);
			if (max > 0 && tactics.personal.Count > max)
			{
				throw ApiError.BadRequest("too many monsters in the tactics");
			}
			HashSet<string> seen = new HashSet<string>();
			foreach (MonsterTacticsInfo placed in tactics.personal)
			{
				if (placed.monsterUid == null || team.findMonster(placed.monsterUid) == null || !seen.Add(placed.monsterUid))
				{
					throw ApiError.BadRequest("invalid monster in the tactics: " + placed.monsterUid);
				}
			}
			return tactics;
		}

		private static void StoreTactics(Team team, TeamTacticsInfo tactics)
		{
			if (!team.setTactics(tactics))
			{
				team.tacticsList.Add(tactics);
				team.tacticsList.Sort((a, b) => a.tacticsUid.CompareTo(b.tacticsUid));
			}
			if (team.mainTacticsUid == tactics.tacticsUid)
			{
				team.tactics = (TeamTacticsInfo)tactics.Clone();
			}
		}

		[Request]
		private JToken ChangeTeamTactics(Req req)
		{
			Team team = TeamOf(req);
			StoreTactics(team, ReadTactics(team, req.Obj("tactics")));
			return new JObject();
		}

		[Request]
		private JToken ChangeTeamTacticsList(Req req)
		{
			Team team = TeamOf(req);
			List<TeamTacticsInfo> list = new List<TeamTacticsInfo>();
			foreach (JToken json in req.Arr("tacticsList"))
			{
				list.Add(ReadTactics(team, json));
			}
			foreach (TeamTacticsInfo tactics in list)
			{
				StoreTactics(team, tactics);
			}
			return new JObject();
		}

		[Request]
		private JToken SelectMainTactics(Req req)
		{
			Team team = TeamOf(req);
			int uid = req.Int("tacticsUid");
			if (team.getTactics(uid) == null)
			{
				throw ApiError.BadRequest("unknown tactics: " + uid);
			}
			team.setMainTacticsUid(uid);
			return new JObject();
		}

		/// <summary>
		/// Raises a team skill a level for Core's price of that level, in gold and crystal; past the
		/// skill's last level, or with either short, it is refused.
		/// </summary>
		[Request]
		private JToken UpgradeTeamSkill(Req req)
		{
			Team team = TeamOf(req);
			int skillType = req.Int("skillType");
			TeamParameter param = BalanceManager.getTeamParameter();
			TeamSkillInfo info = param.findTeamSkill(skillType);
			int level = team.teamSkillLevel(skillType) + 1;
			if (info == null || level > info.maxLevel)
			{
				throw ApiError.BadRequest("no next level of team skill " + skillType);
			}
			int crystal = param.getTeamSkillUpgradeCrystal(skillType, level);
			if (team.crystal < crystal)
			{
				throw ApiError.Named("NotEnoughCrystal");
			}
			PayGold(team, param.getTeamSkillUpgradeGold(skillType, level));
			PayCrystal(team, crystal);
			TeamSkillRecord skill = team.teamSkillList.Find(s => s.skillType == skillType);
			if (skill == null)
			{
				skill = new TeamSkillRecord { skillType = skillType };
				team.teamSkillList.Add(skill);
			}
			skill.level = level;
			return new JObject { ["newGold"] = team.gold, ["newCrystal"] = team.crystal, ["newLevel"] = level };
		}

		[Request]
		private JToken SetAvatar(Req req)
		{
			Team team = TeamOf(req);
			SetAvatarOf(team, Monster(team, req.Str("monsterUid")));
			return new JObject { ["avatar"] = ToJson(team.avatar) };
		}

		[Request]
		private JToken LockMonster(Req req)
		{
			Team team = TeamOf(req);
			Monster(team, req.Str("monsterUid")).isLocked = req.Bool("isLock");
			return new JObject();
		}

		/// <summary>
		/// Takes monsters out of the team (they go from every formation too); a locked one, one of
		/// the main formation's only monsters, or the team's last is refused.
		/// </summary>
		private static void RemoveMonsters(Team team, IList<string> uids)
		{
			HashSet<string> seen = new HashSet<string>();
			foreach (string uid in uids)
			{
				MonsterInfo monster = Monster(team, uid);
				if (!seen.Add(uid))
				{
					throw ApiError.BadRequest("a monster is given twice: " + uid);
				}
				if (monster.isLocked)
				{
					throw ApiError.Named("LockedMonster");
				}
			}
			if (seen.Count >= team.monsters.Count)
			{
				throw ApiError.BadRequest("a team keeps at least one monster");
			}
			foreach (string uid in uids)
			{
				team.removeMonster(uid);
			}
			if (team.findMonster(team.avatar.monsterUid) == null)
			{
				SetAvatarOf(team, team.monsters[0]);
			}
		}

		[Request]
		private JToken SellMonster(Req req)
		{
			Team team = TeamOf(req);
			MonsterInfo monster = Monster(team, req.Str("monsterUid"));
			int price = monster.getPrice();
			RemoveMonsters(team, new[] { monster._id });
			team.gold += price;
			return new JObject { ["newGold"] = team.gold };
		}
	}
}
