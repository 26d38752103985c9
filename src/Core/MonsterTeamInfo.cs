/*
 * Holds a player team's profile. Id, level, experience, VIP values, currency and the main tactics
 * id are kept in obscured fields behind plain int and string properties, alongside the monster
 * roster, the achievement and quest lists and the saved tactics sets. tactics is a cloned working
 * copy of the main entry in tacticsList; setMainTacticsUid refreshes it, and so does setTactics
 * when the replaced set is the main one. Removing a monster also strips it from the working copy
 * and from every saved set. The comparison overloads supply sort orders for achievements, tactics
 * and monsters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Core
{
public class MonsterTeamInfo
{
	/// <summary>
	/// Each property converts to and from its obscured backing field on every access, so callers
	/// work with plain values.
	/// </summary>
	public string _id						{ get { return (string)__id;} set{ __id = value;} }
	public int level						{ get { return (int)_level;} 	set{_level = value;} }
	public int exp							{ get { return (int)_exp;} 		set{_exp = value;} }
	public int vipLevel					{ get { return (int)_vipLevel;} set{_vipLevel = value;} }
	public int vipExp						{ get { return (int)_vipExp;} set{_vipExp = value;} }
	public int mainTacticsUid				{ get { return (int)_mainTacticsUid;} 	set{_mainTacticsUid = value;} }
	public int gold							{ get { return (int)_gold;} 	set{_gold = value;} }
	public int crystal						{ get { return (int)_crystal;} 	set{_crystal = value;} }
	
	public readonly List<MonsterInfo> monsters;
	public TeamTacticsInfo tactics;
	public readonly List<AchievementSchema> achievement;
	public readonly List<AchievementSchema> dailyQuest;
	public List<RecommenderDBSchema> recommenderList = new List<RecommenderDBSchema>();
	public string recommendee;
	public readonly List<InviteSchema> inviteList;
	public List<TeamTacticsInfo> tacticsList;
	public List<int> unlock;
	
	ObscuredString __id;
	
	ObscuredInt _level;
	ObscuredInt _exp;
	ObscuredInt _vipLevel;
	ObscuredInt _vipExp;
	
	ObscuredInt _mainTacticsUid;
	
	ObscuredInt _gold;
	ObscuredInt _crystal;
	
	public MonsterTeamInfo()
	{
		monsters		= new List<MonsterInfo>();
		tactics 		= new TeamTacticsInfo();
		achievement 	= new List<AchievementSchema>();
		dailyQuest     	= new List<AchievementSchema>();
		recommendee		= string.Empty;
		inviteList      = new List<InviteSchema>();
		tacticsList   	= new List<TeamTacticsInfo>();
		unlock          = new List<int>();
		
		
		level = 0;
		exp = 0;
		vipLevel = 0;
		vipExp = 0;
		gold = 0;
		crystal = 0;
		// -1 matches no tactics set unless one with uid -1 is added, so getMainTactics returns
		// null until a real main id is set.
		mainTacticsUid = (int)-1;
	}
	

	public void applyAndCalcAll(bool doApplyCondition=true, 
								bool doApplyEquipItem=true, 
								bool doApplyPassiveSkill=true)
	{
		for( int i=0; i<monsters.Count; i++)
		{
			monsters[i].applyAndCalcAll(this, doApplyCondition, doApplyEquipItem, doApplyPassiveSkill);
		}
	}
	
	public MonsterInfo findMonster(string uid)
	{
		for (int i = 0; i < monsters.Count; i++)
		{
			if( monsters[i]._id == uid )
				return monsters[i];
		}
		return null;
	}
	
	/// <summary>
	/// Uses the first personal entry flagged as leader; returns null when none is flagged or when
	/// that monster is not in the roster.
	/// </summary>
	public MonsterInfo getLeader()
	{
		for (int i = 0; i < tactics.personal.Count; i++)
		{
			if(tactics.personal[i].isLeader)
				return findMonster(tactics.personal[i].monsterUid);
		}
		
		return null;
	}
	
	public List<MonsterInfo> findMonstersByRaceType(int raceType)
	{
		List<MonsterInfo> result = new List<MonsterInfo>();
		for (int i = 0; i < monsters.Count; i++)
		{
			if (monsters[i].raceType == raceType)
				result.Add(monsters[i]);
		}
		return result;
	}
	
	/// <summary>
	/// Removes the first monster with this id, then removes the same id from the working tactics
	/// and from each saved set. Returns false when no monster matched, leaving all tactics
	/// untouched.
	/// </summary>
	public bool removeMonster(string id)
	{
		for (int i = 0; i < monsters.Count; i++)
		{
			if (monsters[i]._id != id)
				continue;

			monsters.RemoveAt(i);
			monsters.TrimExcess();

			if (tactics != null) {
				tactics.remove(id);
			}
			
			foreach (var t in tacticsList)
			{
				t.remove(id);
			}
			
			return true;
		}
		return false;
	}
	
	public TeamTacticsInfo getTactics(int uid)
	{
		foreach (var info in tacticsList)
		{
			if (info.tacticsUid == uid)
				return info;
		}

		if( uid == 50 || uid == 60 )		// 노가다 전략, 보스전 전략에 대해서 개방.
		{
			// Sets created here are appended at the end without sorting, whereas setTactics
			// re-sorts the list by uid.
			var tactics = new TeamTacticsInfo { tacticsUid = uid };
			tacticsList.Add(tactics);
			return tactics;
		}

		return null;
	}
	
	public TeamTacticsInfo getMainTactics()
	{
		return getTactics((int)_mainTacticsUid);
	}
	
	public int getBattlePower(TeamTacticsInfo tactics)
	{
		return BalanceManager.getBattleParameter().calcTeamBattlePower(this,tactics);
	}

	public int getMaxExp()
	{
		return BalanceManager.getTeamParameter().calcMaxExp(level);
	}
	
	public float getExpRatio()
	{
		// Float division: exp 30 out of a max of 120 gives 0.25. A max of 0 gives Infinity, or NaN
		// when exp is also 0, instead of throwing.
		float ratio = (float)exp/(float)getMaxExp();
		return ratio;
	}
	
	public bool isInTactics(string monsterUid)
	{
		foreach (var tactics in tacticsList)
		{
			if (tactics.find(monsterUid) != null)
				return true;
		}
		return false;
	}

	public bool isInColosseumTactics(string monsterUid)
	{
		// Looks up the set with uid 99; only 50 and 60 are created on demand, so this lookup never
		// adds a set.
		var tactics = getTactics(99);
		if (tactics != null)
		{
			return tactics.find(monsterUid) != null;
		}
		return false;
	}

	/// <summary>
	/// Only replaces an existing set with the same uid; an unknown uid returns false and nothing is
	/// added.
	/// </summary>
	public bool setTactics(TeamTacticsInfo newTactics)
	{
		foreach (var tactics in tacticsList)
		{
			if (newTactics.tacticsUid != tactics.tacticsUid)
				continue;

			// The list is changed inside the foreach, which works only because the method returns
			// before the enumerator advances again.
			tacticsList.Remove(tactics);
			tacticsList.Add(newTactics);
			tacticsList.Sort(comparison);

			// When the replaced set is the main one, the working copy is refreshed with a Clone of
			// the new set.
			if (mainTacticsUid == newTactics.tacticsUid)
				this.tactics = (TeamTacticsInfo)newTactics.Clone();
			
			return true;
		}
		return false;
	}

	/// <summary>
	/// The uid is stored even when no saved set has it; in that case the working tactics keep their
	/// previous value.
	/// </summary>
	public void setMainTacticsUid(int uid)
	{
		mainTacticsUid = uid;
		
		foreach (var tactics in tacticsList)
		{
			if (mainTacticsUid == tactics.tacticsUid)
			{
				this.tactics = (TeamTacticsInfo)tactics.Clone();
				break;
			}
		}
	}

	/// <summary>
	/// Orders achievements by progress, highest first, then by ascending achievementId.
	/// </summary>
	public static int comparison(AchievementSchema a, AchievementSchema b)
	{
		if (a.getProgress() < b.getProgress())
			return 1;
		if (a.getProgress() > b.getProgress())
			return -1;
		
		if (a.achievementId < b.achievementId)
			return -1;
		if (a.achievementId > b.achievementId)
			return 1;

		return 0;
	}

	public static int comparison(TeamTacticsInfo a, TeamTacticsInfo b)
	{
		return a.tacticsUid.CompareTo(b.tacticsUid);
	}

	/// <summary>
	/// An instance method because it consults this team's saved tactics. Monsters in any saved set
	/// come first, then new ones, then higher battle power, with an ordinal id comparison as the
	/// final tie-break.
	/// </summary>
	public int comparison(MonsterInfo a, MonsterInfo b)
	{
		bool isInTactics1 = isInTactics(a._id);
		bool isInTactics2 = isInTactics(b._id);
		if (isInTactics1 == true && isInTactics2 == false)
			return -1;
		if (isInTactics1 == false && isInTactics2 == true)
			return 1;
		
		if (a.isNew == true && b.isNew == false)
			return -1;
		if (a.isNew == false && b.isNew == true)
			return 1;
		
		int battlePower1 = a.getBattlePower();
		int battlePower2 = b.getBattlePower();
		if (battlePower1 > battlePower2)
			return -1;
		if (battlePower1 < battlePower2)
			return 1;
		
		return String.Compare( a._id, b._id, StringComparison.Ordinal);
	}
 
}

}
