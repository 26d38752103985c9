/*
 * Holds the statistics gathered for a battle: PersonalRecord keeps one monster's counters and lets
 * callers read them, or their display cap, by a text name. MatchRecord keeps per-team totals in
 * name/value lists plus a list pairing team names with flags. The inc methods grow the totals and
 * create an entry on first use. Totals are read back either per team name or summed over every
 * team registered with a given flag. Teams must be registered with addTeam before the flag sums
 * include them, because the sums look up each total's team name in that list. Clear resets a
 * MatchRecord so it can be reused.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Core;

namespace Core.BattleHistory
{
	/// <summary>
	/// One monster's battle counters; every numeric field starts at 0 and both flags start false.
	/// </summary>
	public class PersonalRecord
	{
		public int kill;
		public int assist;
		public int damage;
		public int attackCount;
		public int defaultDamage;	// 실제 기본 공격 데미지
		public int defaultAttackCount;
		public int criticalCount;
		public int harm;
		public int harmNoDef;
		public int hitedCount;
		public int evadeCount;
		public int healAmount;
		public int healCount;
		public int buffCount;
		public int debuffCount;
		public int blessCount;
		public int curseCount;
		public bool isNewtype;
		public bool isMvp;
		public int score;
		public PersonalRecord()
		{
			kill = 0;
			assist = 0;
			damage = 0;
			attackCount = 0;
			defaultAttackCount = 0;
			criticalCount = 0;
			harm = 0;
			harmNoDef = 0;
			hitedCount = 0;
			evadeCount = 0;
			healAmount = 0;
			healCount = 0;
			buffCount = 0;
			debuffCount = 0;
			blessCount = 0;
			curseCount = 0;
			isNewtype = false;
			isMvp = false;
			score = 0;
		}
		static Dictionary<string, int> so;
		static Dictionary<string, int> sq;
		// 속성 이름을 통해 속성값을 읽는다.
		public object getProperty(string name)
		{
			// The name is lowercased and trimmed first, so " AttackCount " and "attackcount" reach
			// the same case. A name with no case, including defaultDamage and defaultAttackCount,
			// gives null.
			string _name = name.ToLower();
			_name = _name.Trim();
			
			switch(_name)
			{
				case "kill": return kill;
				case "assist": return assist;
				case "damage": return damage;
				case "attackcount": return attackCount;
				case "criticalcount": return criticalCount;
				case "harm": return harm;
				case "harmnodef": return harmNoDef;
				case "hitedcount": return hitedCount;
				case "evadecount": return evadeCount;
				case "healamount": return healAmount;
				case "healcount": return healCount;
				case "buffcount": return buffCount;
				case "debuffcount": return debuffCount;
				case "blesscount": return blessCount;
				case "cursecount": return curseCount;
				// The two flags come back as localized text chosen by key rather than as bool, so
				// callers get a string here and a boxed int for the numeric cases.
				case "isnewtype": return isNewtype == true ? Localizer.LT("code.battlereport.cs.1") : Localizer.LT("code.battlereport.cs.2");
				case "ismvp": return isMvp == true ? Localizer.LT("code.battlereport.cs.1") : Localizer.LT("code.battlereport.cs.2");
				case "score": return score;
			}
			
			return null;
		}
		
		
		/// <summary>
		/// Gives the upper bound for a stat and matches names with the same lowercase-and-trim rule
		/// as getProperty. Counts are capped at 30, kill and assist at 6, and amounts at 9999.
		/// </summary>
		public int getMaxAbility(string name)
		{
			string _name = name.ToLower();
			_name = _name.Trim();
			
			switch(_name)
			{
				case "kill": return 6;
				case "assist": return 6;
				case "damage": return 9999;
				case "attackcount": return 30;
				case "criticalcount": return 30;
				case "harm": return 9999;
				case "harmnodef": return 9999;
				case "hitedcount": return 30;
				case "evadecount": return 30;
				case "healamount": return 9999;
				case "healcount": return 30;
				case "buffcount": return 30;
				case "debuffcount": return 30;
				case "blesscount": return 30;
				case "cursecount": return 30;
				case "score": return 10;
			}
			
			// Any other name, including isnewtype and ismvp, falls back to 10, the same value as
			// score.
			return 10;
		}
	}

	/// <summary>
	/// Identifies one monster for the match highlights. A fresh instance has nameType and roleType
	/// 0, while MatchRecord.Clear sets them to -1 and sets uid and teamName to empty.
	/// </summary>
	public class MonsterBriefInfo
	{
		public string uid;
		public int nameType;
		public int roleType;
		public string teamName;
		public MonsterBriefInfo()
		{
			nameType = 0;
			roleType = 0;
		}
	}
	
	public class MonsterTeamBriefInfo
	{
		public string name;
		public int teamFlag;	// User, Enemy, Any?
		public MonsterTeamBriefInfo()
		{
		}
	}
	
	/// <summary>
	/// A team-name/value pair; MatchRecord keeps lists of these and treats the name as the key.
	/// </summary>
	public class MonsterTeamNameInt
	{
		public string name;
		public int value;
		public MonsterTeamNameInt()
		{
		}
	}
	
	/// <summary>
	/// Per-match team totals; winTeamFlag starts at -1 and the three highlight slots start as empty
	/// instances.
	/// </summary>
	public class MatchRecord
	{
		public List<MonsterTeamBriefInfo> teams;
		public int winTeamFlag;
		public List<MonsterTeamNameInt> totalDamages;
		public List<MonsterTeamNameInt> totalHarms;
		public List<MonsterTeamNameInt> killCounts;
		public List<MonsterTeamNameInt> deathCounts;
		
		public MonsterBriefInfo bestKiller;
		public MonsterBriefInfo bestAssister;
		public MonsterBriefInfo mvp;
		
		public MatchRecord()
		{
			teams = new List<MonsterTeamBriefInfo>();
			totalDamages = new List<MonsterTeamNameInt>();
			totalHarms = new List<MonsterTeamNameInt>();
			killCounts = new List<MonsterTeamNameInt>();
			deathCounts = new List<MonsterTeamNameInt>();
			
			bestKiller = new MonsterBriefInfo();
			bestAssister = new MonsterBriefInfo();
			mvp = new MonsterBriefInfo();
			
			winTeamFlag = -1;
		}
		
		
		/// <summary>
		/// Linear search that returns the first matching entry's value, or -1 when the name is
		/// absent. As a result, getTotalDamage and its siblings return -1 for an unknown team
		/// rather than 0.
		/// </summary>
		private static int findValueinNameIntVec(List<MonsterTeamNameInt> vec, string name)
		{
			for(int i=0;i<vec.Count;i++)
			{
				if( vec[i].name == name )
				{
					return vec[i].value;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// True only when a team with this exact name was registered with this exact flag;
		/// unregistered names never match.
		/// </summary>
		public bool checkTeamFlag(string teamName, int teamFlag)
		{
			for(int i = 0; i < teams.Count; i++)
				if( teams[i].name == teamName && teams[i].teamFlag == teamFlag )
					return true;
			
			return false;
		}
		
		public int getTotalDamage(string teamName)
		{
			return findValueinNameIntVec(totalDamages, teamName);
		}
		
		public int getTotalHarm(string teamName)
		{
			return findValueinNameIntVec(totalHarms, teamName);
		}
		
		public int getKillCount(string teamName)
		{
			return findValueinNameIntVec(killCounts, teamName);
		}
		
		public int getDeathCount(string teamName)
		{
			return findValueinNameIntVec(deathCounts, teamName);
		}
		
		
		/// <summary>
		/// Sums the damage of every team whose name is registered with teamFlag; for example,
		/// entries A=300 and B=200 with only A registered under flag 0 give 300 for flag 0. No
		/// match gives 0, unlike the per-name getters.
		/// </summary>
		public int getAccumTotalDamage(int teamFlag)
		{
			int total = 0;
			foreach( MonsterTeamNameInt ti in totalDamages )
			{
				if( checkTeamFlag( ti.name, teamFlag ) )
					total += ti.value;
			}
			return total;
		}
		
		public int getAccumTotalHarm(int teamFlag)
		{
			int total = 0;
			foreach( MonsterTeamNameInt ti in totalHarms )
			{
				if( checkTeamFlag( ti.name, teamFlag ) )
					total += ti.value;
			}
			return total;
		}
		
		public int getAccumKillCount(int teamFlag)
		{
			int total = 0;
			foreach( MonsterTeamNameInt ti in killCounts )
			{
				if( checkTeamFlag( ti.name, teamFlag ) )
					total += ti.value;
			}
			return total;
		}
		
		public int getAccumDeathCount(int teamFlag)
		{
			int total = 0;
			foreach( MonsterTeamNameInt ti in deathCounts )
			{
				if( checkTeamFlag( ti.name, teamFlag ) )
					total += ti.value;
			}
			return total;
		}
		
		
		/// <summary>
		/// Adds to the team's existing entry, or appends a new entry holding this amount on first
		/// use. The other inc methods follow the same pattern, so names stay unique in each list as
		/// long as only these methods add to it.
		/// </summary>
		public void incTotalDamage(string teamName, int damage)
		{
			for(int i=0;i<totalDamages.Count;i++)
			{
				if( totalDamages[i].name == teamName)
				{
					totalDamages[i].value += damage;
					return;
				}
			}
			
			MonsterTeamNameInt tni = new MonsterTeamNameInt();
			tni.name = teamName;
			tni.value = damage;
			totalDamages.Add(tni);
		}
		
		
		public void incTotalHarm(string teamName, int harm)
		{
			for(int i=0;i<totalHarms.Count;i++)
			{
				if( totalHarms[i].name == teamName)
				{
					totalHarms[i].value += harm;
					return;
				}
			}
			
			MonsterTeamNameInt tni = new MonsterTeamNameInt();
			tni.name = teamName;
			tni.value = harm;
			totalHarms.Add(tni);
		}
		
		
		public void incKillCount(string teamName, int kill)
		{
			for(int i=0;i<killCounts.Count;i++)
			{
				if( killCounts[i].name == teamName)
				{
					killCounts[i].value += kill;
					return;
				}
			}
			
			MonsterTeamNameInt tni = new MonsterTeamNameInt();
			tni.name = teamName;
			tni.value = kill;
			killCounts.Add(tni);
		}
		
		
		public void incDeathCount(string teamName, int death)
		{
			for(int i=0;i<deathCounts.Count;i++)
			{
				if( deathCounts[i].name == teamName)
				{
					deathCounts[i].value += death;
					return;
				}
			}
			
			MonsterTeamNameInt tni = new MonsterTeamNameInt();
			tni.name = teamName;
			tni.value = death;
			deathCounts.Add(tni);
		}
		
		
		/// <summary>
		/// A name already present is ignored, so the first flag registered for a team is kept even
		/// if a later call passes a different flag.
		/// </summary>
		public void addTeam(string teamName, int teamFlag)
		{
			for(int i=0;i<teams.Count;i++)
			{
				if( teams[i].name == teamName )
					return;
			}
			
			MonsterTeamBriefInfo teamBrief = new MonsterTeamBriefInfo();
			teamBrief.name = teamName;
			teamBrief.teamFlag = teamFlag;
			teams.Add(teamBrief);
		}
		
		
		/// <summary>
		/// The highlight objects are kept and overwritten rather than replaced, so any references
		/// to them held elsewhere see the cleared values.
		/// </summary>
		public void Clear()
		{
			winTeamFlag = -1;
			teams.Clear();
			totalDamages.Clear();
			totalHarms.Clear();
			killCounts.Clear();
			deathCounts.Clear();
			bestKiller.uid = string.Empty;
			bestKiller.roleType = -1;
			bestKiller.nameType = -1;
			bestKiller.teamName = string.Empty;
			
			bestAssister.uid = string.Empty;
			bestAssister.roleType = -1;
			bestAssister.nameType = -1;
			bestAssister.teamName = string.Empty;
			
			mvp.uid = string.Empty;
			mvp.roleType = -1;
			mvp.nameType = -1;
			mvp.teamName = string.Empty;
		}
	}
	
}
