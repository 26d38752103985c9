/*
 * Holds a player team's client-side state on top of MonsterTeamInfo. That state covers counters
 * and timers for energy, tickets, boosts, honor, remodel points and the final-form monster mart,
 * plus lists for stages, inventory, mail, friends, mentees, team skills, events and collected
 * races. The stage, level, skill and game-event lookups append a missing entry instead of
 * returning null, while the item, mail, friend and achievement lookups return null. Many methods
 * read BalanceManager tables, StageEventManager or Session.Instance, so those must be ready first.
 * Battle substitution tracking needs initBattleMemberChangeInfo before
 * updateBattleMemberChangeInfo and calcRemainedMemberChangeNum.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;
using Core;
using CodeStage.AntiCheat.ObscuredTypes;


[Serializable]
public class MonsterTeamScheme : MonsterTeamInfo
{
	public string phoneNumber;
	public int totalGraduates; // 총 졸업생수
	public int monthlyGraduates; // 이달의 졸업생수
	public bool acceptMentee; // 신규 멘티 희망 여부(true 희망 false 비희망)
	public string introduceMsg; // 홍보 메시지
	public int tacticsOpenLevel; // 몬사 전술 공개 팀 레벨. 0 이면 공개하지 않음.
	public bool registerRecommendMentorList; // 덱 등록 여부(true 희망 false 비희망)
	
	//------------------
	// 최종형 몬스터마트
	//------------------
	private ObscuredLong _matShopLastTime;
	/// <summary>
	/// GetCurMatShopSlotNum reads this value through Session.Instance.teamInfo and treats zero or
	/// less as unset, falling back to the table's initial slot count.
	/// </summary>
	private ObscuredInt _matShopSlotNum;	
	
	//------------------
	// v1.1 추가사항
	//------------------
	// hp,부활포션
	private ObscuredInt _curEnergy;
	private ObscuredLong _lastUseEnergyTime;
	// 뽑기티켓
	private ObscuredInt _curTicket;
	private ObscuredLong _lastUseTicketTime;
	// 신속플레이(_fastPlayExpireTime 이 유효기간임)
	private ObscuredLong _fastPlayExpireTime;
	// 신속골드적용(등급에 따라 %로 적용, _fastGoldRate 이 등급임)
	private ObscuredLong _fastGoldExpireTime;
	private ObscuredInt _fastGoldRate;
	private ObscuredInt _fastGoldType;
	// 신속경험치(등급에 따라 %로 적용, _fastMExpRate 이 등급임)
	private ObscuredLong _fastMExpExpireTime;
	private ObscuredInt _fastMExpRate;
	private ObscuredInt _fastMExpType;
	// 신속드랍확률(등급에 따라 %로 적용, _fastMDropRate이 등급임)
	private ObscuredLong _fastMDropExpireTime; // 유효기간
	private ObscuredInt _fastMDropRate; // 등급
	private ObscuredInt _fastMDropType;
	// 명예점수(투기장에 사용)
	private ObscuredInt _honorPoint;
	// 일일보상 관련
	private ObscuredInt _clearCard; // 클리어 카드 갯수
	private ObscuredString _joinGuildName;
	private	ObscuredLong _lastDailyRewardDate;
	private	ObscuredInt _dailyRewardCounter;
	//
	private ObscuredInt _curRemodelPoint;
	private ObscuredLong _lastUseRemodelPointTime;
	//
	public AvatarSchema avatar = new AvatarSchema();
	public List<StageSchema> stageList = new List<StageSchema>();
	public List<ItemSchema> inventory = new List<ItemSchema>();
	public List<MailSchema> mailList = new List<MailSchema>();
	public List<FriendSchema> friendList = new List<FriendSchema>();
	public List<TeamSkillSchema> teamSkillList = new List<TeamSkillSchema>();
	public List<GameEventSchema> gameEventList = new List<GameEventSchema>();
	/// <summary>
	/// Race types the team has ever owned. addMonster appends a race only when isCollectedMonster
	/// does not already find it, so entries stay unique when added that way.
	/// </summary>
	public List<int> monsterCollectionList = new List<int>();
	public string mentor = string.Empty; // 멘토
	public List<MenteeSchema> menteeList = new List<MenteeSchema>();
	public string supervisor = string.Empty; // 관리자
	public List<EventAreaSchema> eventAreas = new List<EventAreaSchema>();
	public List<MatShopInfoSchema> matShopInfos = new List<MatShopInfoSchema>();
	/// <summary>
	/// Filled only by cancelGameEvent, which skips ids already present. Nothing in this class
	/// removes ids from it.
	/// </summary>
	private readonly List<int> _canceledGameEvents = new List<int>();
	/// <summary>
	/// Set by initBattleMemberChangeInfo and exposed read-only through maxMemberChangeNum. It is
	/// the starting budget that calcRemainedMemberChangeNum subtracts from.
	/// </summary>
	private ObscuredInt _maxMemberChangeNum = 0;
	//lastFreeGotchaTime
	private ObscuredLong _lastFreeGotchaTime;

	/// <summary>
	/// Sets most counters and timers to zero through their properties, so each Obscured backing
	/// field starts from a defined value. gold and crystal are inherited from MonsterTeamInfo.
	/// </summary>
	public MonsterTeamScheme()
	{
		gold = 0;
		crystal = 0;
		curEnergy = 0;
		lastUseEnergyTime = 0;
		curTicket = 0;
		lastUseTicketTime = 0;
		fastPlayExpireTime = 0;
		fastGoldExpireTime = 0;
		fastGoldRate = 0;
		fastGoldType = 0;
		fastMExpExpireTime = 0;
		fastMExpRate = 0;
		fastMExpType = 0;
		fastMDropExpireTime = 0;
		fastMDropRate = 0;
		fastMDropType = 0;
		honorPoint = 0;
		clearCard = 0;
		lastDailyRewardDate = 0;
		dailyRewardCounter = 0;
		curRemodelPoint = 0;
		lastUseRemodelPointTime = 0;
		matShopLastTime = 0;
		matShopSlotNum = 0;
		lastFreeGotchaTime = 0;
	}

	/// <summary>
	/// These properties wrap the Obscured backing fields through implicit conversions, so callers
	/// read and write plain int, long and string values.
	/// </summary>
	public int curEnergy
	{
		get { return _curEnergy;}
		set { _curEnergy = value; }
	}

	public long lastUseEnergyTime
	{
		get { return _lastUseEnergyTime;}
		set { _lastUseEnergyTime = value; }
	}
	
	public int curTicket
	{
		get { return _curTicket;}
		set { _curTicket = value; }
	}

	public long lastUseTicketTime
	{
		get { return _lastUseTicketTime;}
		set { _lastUseTicketTime = value; }
	}
	
	public long fastPlayExpireTime
	{
		get { return _fastPlayExpireTime;}
		set { _fastPlayExpireTime = value; }
	}
	
	public long fastGoldExpireTime
	{
		get { return _fastGoldExpireTime;}
		set { _fastGoldExpireTime = value; }
	}

	public int fastGoldRate
	{
		get { return _fastGoldRate;}
		set { _fastGoldRate = value; }
	}

	public int fastGoldType
	{
		get { return _fastGoldType;}
		set { _fastGoldType = value; }
	}

	public long fastMExpExpireTime
	{
		get { return _fastMExpExpireTime;}
		set { _fastMExpExpireTime = value; }
	}

	public int fastMExpRate
	{
		get { return _fastMExpRate;}
		set { _fastMExpRate = value; }
	}

	public int fastMExpType
	{
		get { return _fastMExpType;}
		set { _fastMExpType = value; }
	}

	public long fastMDropExpireTime
	{
		get { return _fastMDropExpireTime;}
		set { _fastMDropExpireTime = value; }
	}

	public int fastMDropRate
	{
		get { return _fastMDropRate;}
		set { _fastMDropRate = value; }
	}

	public int fastMDropType
	{
		get { return _fastMDropType;}
		set { _fastMDropType = value; }
	}

	public int honorPoint
	{
		get { return _honorPoint;}
		set { _honorPoint = value; }
	}

	public int clearCard
	{
		get { return _clearCard; }
		set { _clearCard = value; }
	}

	public string joinGuildName
	{
		get { return _joinGuildName;}
		set { _joinGuildName = value; }
	}
	
	public long lastDailyRewardDate
	{
		get { return _lastDailyRewardDate;}
		set { _lastDailyRewardDate = value; }
	}

	public int dailyRewardCounter
	{
		get { return _dailyRewardCounter;}
		set { _dailyRewardCounter = value; }
	}
	
	public int curRemodelPoint
	{
		get { return _curRemodelPoint;}
		set { _curRemodelPoint = value; }
	}

	public long lastUseRemodelPointTime
	{
		get { return _lastUseRemodelPointTime;}
		set { _lastUseRemodelPointTime = value; }
	}
	
	public long matShopLastTime
	{
		get { return _matShopLastTime;}
		set { _matShopLastTime = value; }
	}

	public int matShopSlotNum
	{
		get { return _matShopSlotNum;}
		set { _matShopSlotNum = value; }
	}
	
	public long lastFreeGotchaTime
	{
		get { return _lastFreeGotchaTime;}
		set { _lastFreeGotchaTime = value; }
	}

	[JsonIgnore] public int maxMemberChangeNum { get { return _maxMemberChangeNum; } }
	/// <summary>
	/// Stays null until initBattleMemberChangeInfo runs. calcRemainedMemberChangeNum returns 0
	/// while it is null.
	/// </summary>
	[JsonIgnore] public List<BattleMemberInfo> battleMemberInfos;

	/// <summary>
	/// The four last*Rank values are JsonIgnore, so create never fills them from JSON. They hold 0
	/// until other code assigns them.
	/// </summary>
	[JsonIgnore]
	public int lastColosseumRank
	{
	    get { return _lastColosseumRank; }
	    set { _lastColosseumRank = value; }
	}
    private int _lastColosseumRank;

    [JsonIgnore]
    public int lastSurvivalRank
    {
        get { return _lastSurvivalRank; }
        set { _lastSurvivalRank = value; }
    }
    private int _lastSurvivalRank;

    [JsonIgnore]
    public int lastRaidRank
    {
        get { return _lastRaidRank; }
        set { _lastRaidRank = value; }
    }
    private int _lastRaidRank;

	[JsonIgnore]
	public int lastRaidGuildRank
	{
		get { return _lastRaidGuildRank; }
		set { _lastRaidGuildRank = value; }
	}
	private int _lastRaidGuildRank;
	
#region API
	public mgMonsterTeamIterator getIterator()
	{
		return new mgMonsterTeamIterator(this);
	}
	
	public static MonsterTeamScheme create(string str)
	{
		return Serialize.deserializeFromJson<MonsterTeamScheme>(str);
	}
	
	/// <summary>
	/// Turns a MonsterTeamInfo into this subtype by serializing it to JSON and deserializing that
	/// text as MonsterTeamScheme. Only what the JSON form carries reaches the result.
	/// </summary>
	public static MonsterTeamScheme create(MonsterTeamInfo info)
	{
		return Serialize.deserializeFromJson<MonsterTeamScheme>(Serialize.serializeToJson(info));
	}
	
	/// <summary>
	/// Returns false without changes when a monster with the same _id exists. Otherwise it writes
	/// this team's _id into teamName, appends the monster, and records its race once. Passing
	/// addCollection false leaves the collection untouched.
	/// </summary>
	public bool addMonster(MonsterInfo info, bool addCollection = true)
	{
		if (null != findMonster(info._id))
			return false;
		
		info.teamName = _id;
		monsters.Add(info);

		if (addCollection && false == isCollectedMonster(info.raceType))
			monsterCollectionList.Add(info.raceType);
		
		return true;
	}

	public ItemSchema findItem(string uid)
	{
		foreach (var item in inventory)
		{
			if (item.itemUid == uid)
				return item;
		}
		
		return null;
	}

	/// <summary>
	/// Sums numItems over every stack of the type. For example, stacks of 3 and 5 give 8.
	/// </summary>
	public int countItem(int type)
	{
		int sum = 0;
		foreach (var item in inventory)
		{
			if (item.itemType == type)
				sum += item.numItems;
		}
		return sum;
	}
	
	/// <summary>
	/// Uses the same per-type sum as countItem. An amt of zero or less is always satisfied.
	/// </summary>
	public bool hasItem(int type, int amt)
	{
		int numItems = 0;
		foreach (var item in inventory)
		{
			if (item.itemType == type)
			{
				numItems += item.numItems;
			}
		}
		return numItems >= amt;
	}
		
	/// <summary>
	/// Zeroes the stack's count before removing it, so any other holder of the same object sees it
	/// empty. Returning right after Remove stops the foreach from continuing over the changed list.
	/// </summary>
	public bool removeItem(string itemUid)
	{
		foreach (var item in inventory)
		{
			if (item.itemUid == itemUid)
			{
				item.numItems = 0;
				inventory.Remove(item);
				return true;
			}
		}
		
		return false;
	}

    /// <summary>
    /// A stage counts as cleared when lastClearedLevelIdx reaches the levelIdx of the last entry in
    /// the stage table's level list. For example, a last level of 9 with lastCleared 9 gives true.
    /// findStage adds a progress entry as a side effect.
    /// </summary>
    public bool isClearedStage(int stageId)
	{
		var stageInfo = BalanceManager.getStageTable().findStage(stageId);
		if (stageInfo == null)
			return false;

		var stageSchema = findStage(stageId);
		if (stageSchema == null)
			return false;

		return stageSchema.lastClearedLevelIdx >= stageInfo.levels[stageInfo.levels.Count - 1].levelIdx;
	}

	/// <summary>
	/// findStage creates unplayed stages with lastClearedLevelIdx -1. With that value, levelIdx 0
	/// is not cleared but levelIdx -1 is, which is what lets canEnterLevel open level 0.
	/// </summary>
	public bool isClearedLevel(int stageId, int levelIdx)
	{
		var stageSchema = findStage(stageId);
		return levelIdx <= stageSchema.lastClearedLevelIdx;
	}

    /// <summary>
    /// Requires a stage event for the stage whose data opens the stage, and the previous level
    /// cleared in this team's progress.
    /// </summary>
    private bool canEnterLevelByStageEvent(int stageId, int levelIdx)
	{
		long serverTime;
		var evt = StageEventManager.Instance.GetStageEventInfoByStageId(stageId, out serverTime);
		if (evt == null)
			return false;

		return evt.data.doesOpenStage && isClearedLevel(stageId, levelIdx - 1);
	}

	/// <summary>
	/// The stage-event path is tried first and bypasses the table's unlock prerequisite. Otherwise
	/// the previous level must be cleared. For example, levelIdx 0 checks -1, which always passes.
	/// </summary>
	public bool canEnterLevel(int stageId, int levelIdx)
	{
		if (true == canEnterLevelByStageEvent(stageId, levelIdx))
			return true;

		var stageInfo = BalanceManager.getStageTable().findStage(stageId);
		if (stageInfo == null) // 스테이지 데이터가 존재하지 않으면 무조건 진입 불가
			return false;

		// When a prerequisite is set, its stage must be cleared up to the required level. For
		// example, a requirement of level 2 with lastCleared 1 there returns false.
		if (stageInfo.unlockRequireStageId != -1)
		{
			var stageSchema = findStage(stageInfo.unlockRequireStageId);
			if (stageSchema == null)
				return false;

			if (stageSchema.lastClearedLevelIdx < stageInfo.unlockRequireLevelIdx)
				return false;

			// 클리어 여부는 바로 이전 레벨만 확인하면 됨
			return isClearedLevel(stageId, levelIdx - 1);
		}

		return isClearedLevel(stageId, levelIdx - 1);
	}

	/// <summary>
	/// Collects ids of stages whose unlock requirement is exactly this stage and level pair, in
	/// stageMap enumeration order. The array is empty when none match.
	/// </summary>
	public int[] getUnlockableStageIds(int stageId, int levelIdx)
	{
		var list = new List<int>();
		foreach (var stageInfo in BalanceManager.getStageTable().stageMap.Values)
		{
			if (stageInfo.unlockRequireStageId == stageId && stageInfo.unlockRequireLevelIdx == levelIdx)
				list.Add(stageInfo.stageId);
		}

		return list.ToArray();
	}

	public StageSchema findStage(int stageId)
	{
		foreach (var stageInfo in stageList)
		{
			if (stageInfo.stageId == stageId)
				return stageInfo;
		}

		// An index of -1 marks a stage with no cleared level. The entry is appended so later calls
		// return the same object.
		var newStageInfo = new StageSchema { stageId = stageId, lastClearedLevelIdx = -1 };
		stageList.Add(newStageInfo);
		return newStageInfo;
	}
	
	public LevelSchema findLevel(int stageId, int levelIdx)
	{
		// findStage may also create the stage entry, so looking up a level can add both a stage
		// and a level.
		var stageInfo = findStage(stageId);
		foreach (var levelInfo in stageInfo.levels)
		{
			if (levelInfo.levelIdx == levelIdx)
				return levelInfo;
		}

		var newLevelInfo = new LevelSchema { levelIdx = levelIdx };
		stageInfo.levels.Add(newLevelInfo);
		return newLevelInfo;
	}
	
	public TeamSkillSchema findSkill(int skillType)
	{
		foreach (var skill in teamSkillList)
		{
			if (skill.skillType == skillType)
				return skill;
		}
		
		// A new skill entry starts at level 1 and is stored. getTeamSkillLevel reports 1 for the
		// same case without storing anything.
		var newSkill = new TeamSkillSchema { skillType = skillType, level = 1 };
		teamSkillList.Add(newSkill);
		return newSkill;
	}

	public int getTeamSkillLevel(int skillType)
	{
		foreach (var skill in teamSkillList)
		{
			if (skill.skillType == skillType)
				return skill.level;
		}

		return 1;
	}
	
	public MonsterTeamScheme makeMainTeam(bool onlyIncludeTactics=false)
	{
		return makeForBattle(mainTacticsUid, onlyIncludeTactics);
	}
	
	/// <summary>
	/// Builds a reduced team holding _id, level, exp, tactics, the usable monsters and
	/// achievements. A known tacticsUid gets a cloned tactics object. Otherwise the new team shares
	/// this team's tactics object, so changes to it show on both teams.
	/// </summary>
	public MonsterTeamScheme makeForBattle(int tacticsUid, bool onlyIncludeTactics=false)
	{
		var newTeam = new MonsterTeamScheme { _id = _id, level = level, exp = exp };
		var tactics = getTactics(tacticsUid);
		if (null == tactics)
		{
			newTeam.tactics = this.tactics;
		}
		else
		{
			newTeam.tactics = (TeamTacticsInfo)tactics.Clone();
		}
		
		// copy only available monsters
		for (int i = 0; i < monsters.Count; i++)
		{
			// Offering monsters are left out in both modes.
			if (monsters[i].isOffering())
				continue;
			
			var m = newTeam.tactics.find(monsters[i]._id);
			// With onlyIncludeTactics set, only monsters that the chosen tactics can find are
			// kept.
			if (onlyIncludeTactics)
			{
				if (m != null)
					newTeam.monsters.Add(monsters[i]);
			}
			else
			{
				newTeam.monsters.Add(monsters[i]);
			}
		}
		
		foreach (var achieve in achievement)
			newTeam.achievement.Add(achieve);

		return newTeam;
	}

	/// <summary>
	/// applyAndCalcAll recalculates the monster, then isNew and isLocked are restored so the
	/// recalculation cannot overwrite those flags. Only the first monster with the uid is
	/// refreshed.
	/// </summary>
	public void refreshMonster(string uid)
	{
		for (int i = 0; i < monsters.Count; i++)
		{
			if (monsters[i]._id == uid)
			{
				// 서버에서 넘어온 new 상태를 저장함
				var isnew = monsters[i].isNew;
				var locked = monsters[i].isLocked;
				monsters[i].applyAndCalcAll();
				monsters[i].isNew = isnew;
				monsters[i].isLocked = locked;
				break;
			}
		}
	}

	/// <summary>
	/// Sorts achievements, recalculates every monster while preserving isNew and isLocked, then
	/// sorts monsters. Sorting last means the order is based on the recalculated values.
	/// </summary>
	public void refresh()
	{
		achievement.Sort(MonsterTeamInfo.comparison);
		
		for (int i = 0; i < monsters.Count; i++)
		{
            // 서버에서 넘어온 new 상태를 저장함
            var isnew = monsters[i].isNew;
			var locked = monsters[i].isLocked;
		    monsters[i].applyAndCalcAll();
			monsters[i].isNew = isnew;
			monsters[i].isLocked = locked;
		}
		
		monsters.Sort(comparison);
	}

	public int getWaitForCompleteAchievementCount()
	{
		int count = 0;
		foreach (var achievement in achievement)
		{
			if (achievement.IsWaitForComplete())
				count++;
		}
		return count;
	}

	public int getWaitForCompleteDailyQuestCount()
	{
	    var count = 0;
	    foreach (var achievement in dailyQuest)
	    {
            if (achievement.IsWaitForComplete())
                count++;
        }
        return count;
	}

    /// <summary>
    /// Counts daily quests whose result is neither -99 nor -98. -99 is the value
    /// isCompletedAchievement treats as completed.
    /// </summary>
    public int getNotCompletedDailyQuestCount()
	{
        var count = 0;
        foreach (var achievement in dailyQuest)
        {
            if (achievement.result == -99 ||
                achievement.result == -98)
                continue;
            count++;
        }
        return count;
    }

	public AchievementSchema findAchievement(int id)
	{
		foreach (var ach in achievement)
		{
			if (ach.achievementId == id)
				return ach;
		}
		
		return null;
	}

	public bool isCompletedAchievement(int id)
	{
		foreach (var ach in achievement)
		{
			if (ach.achievementId == id &&
				ach.result == -99)
				return true;
		}
		
		return false;
	}

    public int getMailCount(MailCategoryType category)
	{
		int count = 0;
		foreach (var mail in mailList)
		{
			if (mail.categoryType == category)
				count++;
		}
		return count;
	}

	/// <summary>
	/// Static: it scans Session.Instance.teamInfo's inventory, not this instance's. Each entry
	/// becomes an item info with count 1; unknown types are logged and skipped, and only
	/// Weapon-kind items are tested against the monster's race and role.
	/// </summary>
	public static bool hasEquippableItem(ItemKindType slot, MonsterInfo monster)
	{
		foreach (var item in Session.Instance.teamInfo.inventory)
		{
			var iteminfo = BalanceManager.getItemTable().createItemInfo(-1, item.itemType, 1);
			if (null == iteminfo)
			{
				Debug.Log("invalid item type "+item.itemType);
				continue;
			}
			var kind = (ItemKindType)iteminfo.kindType;
			if (kind != ItemKindType.Weapon)
				continue;
				
			if (iteminfo.canEquip(monster.raceType, monster.roleType))
				return true;
		}
		
		return false;
	}

	public FriendSchema findFriend(string teamName)
	{
		foreach (var item in friendList)
		{
			if (item.name == teamName)
				return item;
		}
		
		return null;
	}
	
	/// <summary>
	/// Rejects a friend whose name is already listed, so names stay unique when added this way.
	/// </summary>
	public bool addFriend(FriendSchema newFriend)
	{
		if (null != findFriend(newFriend.name))
			return false;
		
		friendList.Add(newFriend);
		return true;
	}

	/// <summary>
	/// Removes only the first match. Returning right after Remove stops the enumeration over the
	/// changed list.
	/// </summary>
	public bool removeFriend(string teamName)
	{
		foreach (var item in friendList)
		{
			if (item.name == teamName)
			{
				friendList.Remove(item);
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Returns false for a name already present, otherwise appends a MenteeSchema holding just the
	/// name.
	/// </summary>
	public bool addMentee(string teamName)
	{
		foreach (var item in menteeList)
		{
			if (item.name == teamName)
				return false;
		}
		
		menteeList.Add(new MenteeSchema { name = teamName });
		return true;
	}

	public bool removeMentee(string teamName)
	{
		foreach (var item in menteeList)
		{
			if (item.name == teamName)
			{
				menteeList.Remove(item);
				return true;
			}
		}
		
		return false;
	}

	public MailSchema findMail(string uid)
	{
		foreach (var item in mailList)
		{
			if (item.mailUid == uid)
				return item;
		}
		
		return null;
	}

	public bool removeMail(string uid)
	{
		foreach (var item in mailList)
		{
			if (item.mailUid == uid)
			{
				mailList.Remove(item);
				return true;
			}
		}
		
		return false;
	}

    public GameEventSchema findGameEvent(int id)
	{
		foreach (var ev in gameEventList)
		{
			if (ev.gameEventId == id)
				return ev;
		}

		// Missing events are created with only their id set and appended, so later lookups return
		// the same entry.
		var newGameEventInfo = new GameEventSchema { gameEventId = id };
		gameEventList.Add(newGameEventInfo);
		return newGameEventInfo;
    }

    public void cancelGameEvent(int id)
	{
		if (isCanceledGameEvent(id))
			return;

		_canceledGameEvents.Add(id);
	}
	
	public bool isCanceledGameEvent(int id)
	{
		if (_canceledGameEvents.Contains(id))
			return true;
		return false;
	}

	/// <summary>
	/// Offline mode unlocks everything, and Costume01 is always unlocked. The other listed costumes
	/// need both linked achievements present with progress of at least 1. A missing achievement, a
	/// progress of 0.5, or an unlisted type keeps the costume locked.
	/// </summary>
	public bool isUnlockCostume(int type)
	{
		if (Session.Instance.OfflineMode)
			return true;

		switch ((CostumeType)type)
		{
		case CostumeType.Costume01 : return true;
		case CostumeType.Costume02 :
			AchievementSchema stageComplete11 = findAchievement(500); // 소년 : 검은 소굴 11-1 완료 업적
			AchievementSchema stageComplete12 = findAchievement(501); // 소년 : 검은 소굴 11-2 완료 업적
			if (stageComplete11 != null && stageComplete12 != null
				&& stageComplete11.getProgress() >= 1f && stageComplete12.getProgress() >= 1f)
			{
				return true;
			}
			return false; // 소년 : 검은 소굴 11-1, 검은 소굴 11-2 스테이지 미클리어
		case CostumeType.Costume03 :
			AchievementSchema stageComplete31 = findAchievement(502); // 소녀 : 운명의 계곡 31-1 완료 업적
			AchievementSchema stageComplete32 = findAchievement(503); // 소녀 : 운명의 계곡 31-2 완료 업적
			if (stageComplete31 != null && stageComplete32 != null
				&& stageComplete31.getProgress() >= 1f && stageComplete32.getProgress() >= 1f)
			{
				return true;
			}
			return false; // 소녀 : 운명의 계곡 31-1, 운명의 계곡 31-2 스테이지 미클리어
		case CostumeType.Costume04 :
			AchievementSchema stageComplete51 = findAchievement(504); // 로봇소년 : 미래로 향하는 통로 51-1 완료 업적
			AchievementSchema stageComplete52 = findAchievement(505); // 로봇소년 : 미래로 향하는 통로 51-2 완료 업적
			if (stageComplete51 != null && stageComplete52 != null
				&& stageComplete51.getProgress() >= 1f && stageComplete52.getProgress() >= 1f)
			{
				return true;
			}
			return false; // 로봇소년 : 미래로 향하는 통로 51-1, 미래로 향하는 통로 51-2 스테이지 미클리어
		case CostumeType.Costume05 :
			AchievementSchema stageComplete61 = findAchievement(506); // 요정여왕 : 흔적을 찾아서 61-1 완료 업적
			AchievementSchema stageComplete62 = findAchievement(507); // 요정여왕 : 흔적을 찾아서 61-2 완료 업적
			if (stageComplete61 != null && stageComplete62 != null
				&& stageComplete61.getProgress() >= 1f && stageComplete62.getProgress() >= 1f)
			{
				return true;
			}
			return false; // 요정여왕 : 흔적을 찾아서 61-1, 흔적을 찾아서 61-2 스테이지 미클리어
		}

		return false;
	}
#endregion

#region 편의
	public MonsterInfo getAvatar()
	{
		return findMonster(avatar.monsterUid);
	}

	/// <summary>
	/// The cap comes from the team parameter table and depends on team level. getMaxHonorPoint
	/// works the same way.
	/// </summary>
	public int getMaxEnergy()
	{
		return BalanceManager.getTeamParameter().calcMaxEnergy(this.level);
	}
	
	public bool isFullEnergy()
	{
		return this.curEnergy >= getMaxEnergy();
	}

	public int getMaxTicket()
	{
		return BalanceManager.getTeamParameter().maxTicket;
	}
	
	public bool isFullTicket()
	{
		return this.curTicket >= getMaxTicket();
	}

	public int getMaxHonorPoint()
	{
		return BalanceManager.getTeamParameter().calcMaxHonorPoint(this.level);
	}
	
	public bool isFullHonorPoint()
	{
		return this.honorPoint >= getMaxHonorPoint();
	}

	public int getMaxRemodelPoint()
	{
		return BalanceManager.getTeamParameter().maxRemodelPoint;
	}
	
	public bool isFullRemodelPoint()
	{
		return this.curRemodelPoint >= getMaxRemodelPoint();
	}

	/// <summary>
	/// The monster cap depends on team skill type 1 and the item cap on type 2. A skill the team
	/// lacks counts as level 1.
	/// </summary>
	public int getMaxNumMonsters()
	{
		return BalanceManager.getTeamParameter().calcMaxNumMonsters(getTeamSkillLevel(1));
	}
	
	/// <summary>
	/// Offline mode never reports the monster list or inventory as full.
	/// </summary>
	public bool isFullNumMonsters()
	{
		if (Session.Instance.OfflineMode)
			return false;

		return this.monsters.Count >= getMaxNumMonsters();
	}
	
	public int getMaxNumItems()
	{
		return BalanceManager.getTeamParameter().calcMaxNumItems(getTeamSkillLevel(2));
	}
	
	public bool isFullNumItems()
	{
		if (Session.Instance.OfflineMode)
			return false;

		// Counts total item units, not stacks. For example, two stacks of 3 and 5 count as 8
		// toward the cap.
		return countAllNumItems() >= getMaxNumItems();
	}

	public int countAllNumItems()
	{
		int count = 0;
		foreach (var item in inventory)
		{
			count += item.numItems;
		}

		return count;
	}

	public bool isCollectedMonster(int raceType)
	{
		for (int i=0; i<this.monsterCollectionList.Count; ++i)
		{
			if (this.monsterCollectionList[i] == raceType)
				return true;
		}
		return false;
	}

	public bool isMyMentee(string teamName)
	{
		var mentee = this.menteeList.Find(val =>
		{
			if(val.name == teamName) return true;
			return false;
		});

		if(mentee != null) return true;
		return false;
	}

	/// <summary>
	/// Sorts mailUid in descending string order. removeOldMails reads the creation time from the
	/// uid's first eight characters, so with uids of one format newer mail comes first.
	/// </summary>
	public void sortMailByTime()
	{
		mailList.Sort((MailSchema a, MailSchema b)=>
		{
			return -a.mailUid.CompareTo(b.mailUid);
		});
	}

	/// <summary>
	/// Parses the uid's first eight characters as hex seconds and multiplies by 1000 to match
	/// GetCurrentServerTick. A mail is removed once its age reaches mailKeepTime. For example,
	/// "00000010" gives 16000; with keep 10000 and now 30000 the remainder is -4000, so it is
	/// removed. Uids shorter than eight characters or not hex throw.
	/// </summary>
	public void removeOldMails()
	{
		mailList.RemoveAll(mail =>
		{
			var strTime = mail.mailUid.Substring(0, 8);
			var createTime = (long.Parse(strTime, System.Globalization.NumberStyles.HexNumber))*1000;
			long now = TimeUtil.GetCurrentServerTick();
			var timeout = BalanceManager.getTeamParameter().mailKeepTime;
			var remainTime = timeout - (now - createTime);
			return remainTime <= 0;
		});
	}
	
	/// <summary>
	/// Replaces any earlier list with one entry per member of the current tactics.personal, each
	/// flagged as an original member, and stores the new change budget.
	/// </summary>
	public void initBattleMemberChangeInfo(int newMaxMemberChangeNum, int tacticUid = -1)
	{
		battleMemberInfos = new List<BattleMemberInfo>();
		foreach (var tactic in this.tactics.personal)
		{
			var member = new BattleMemberInfo { monsterUid = tactic.monsterUid, originalMember = true };
			battleMemberInfos.Add(member);
		}

		_maxMemberChangeNum = newMaxMemberChangeNum;
	}

	/// <summary>
	/// Members new to the tactics are added as non-original entries, and known members get
	/// removedMember cleared. The second pass then flags every tracked entry the tactics no longer
	/// contains. This order makes a monster removed and re-added end up unflagged.
	/// </summary>
	public void updateBattleMemberChangeInfo()
	{
		foreach (var tactic in this.tactics.personal)
		{
			BattleMemberInfo btM = null;
			foreach (var memberInfo in battleMemberInfos)
			{
				if (memberInfo.monsterUid == tactic.monsterUid)
				{
					btM = memberInfo;
					break;
				}
			}

			// 원래는 battleMemberInfos에는 없는 몬스터지만 팀덱에 추가된 경우 처리
			if (null == btM)
			{
				var member = new BattleMemberInfo { monsterUid = tactic.monsterUid };
				battleMemberInfos.Add(member);
			}
			else
			{
				btM.removedMember = false;
			}
		}

		// 원래 배틀멤버 인포에는 존재했지만 팀덱에서 제외된 경우의 몬스터
		if (null != this.tactics)
		{
			foreach (var memberInfo in battleMemberInfos)
			{
				// add를 통해 tactics를 갈아엎게 되면 removeMember가 false가 되면서 초기화되는데 보정하기 위해서 uid값으로 확인
				if(null == this.tactics.find(memberInfo.monsterUid))
				{
					memberInfo.removedMember = true;
				}
			}
		}
	}

	// 출전앤 차감 포함된 조정가능한 숫자
	public int calcRemainedMemberChangeNum(TeamTacticsInfo val)
	{
		// 멤버체인지 테이블 정보가 없다면 보상받기 전 튜토리얼 상황이므로... 리턴 숫자 0으로 리턴 
		if(null == battleMemberInfos) return 0;

		// For example, with a budget of 3 and tracked A and B as originals plus C as added and
		// still owned, a lineup of A, C and D costs 1 for C and 1 for D, leaving 1.
		int remainedMemberChangeNum = maxMemberChangeNum;

		// 취소이력에서 체크하는 것이정확할거 같아서 수정 
		// 체인지이력이 있는 몬스터 체크전에 들어가 있다보니 취소시 이상하게 동작하던것
		var removedList = battleMemberInfos;
		foreach(var removedOne in removedList)
		{
			// Tracked monsters the team no longer owns cost nothing. Each owned non-original entry
			// uses one change.
			if(null == findMonster(removedOne.monsterUid)) continue;
			if(!removedOne.originalMember)
				remainedMemberChangeNum -= 1;
		}

		// 배틀멤버에 없으면 체인지 가능한 숫자를 차감한다.  
		var listBattle = val.personal;
		foreach(var battleOne in listBattle)
		{
			bool bFound = false;
			foreach(var removedOne in removedList)
			{
				if(removedOne.monsterUid == battleOne.monsterUid)
				{
					bFound = true;
					break;
				}
			}
			// Lineup members absent from the tracked list use one change each, so the result can
			// drop below zero.
			if(!bFound) remainedMemberChangeNum -= 1;
		}

		return remainedMemberChangeNum;
	}

	/// <summary>
	/// Looks up the stored record for the area. The count is reported as 0 when the record names
	/// another event, or when the first matching schedule started after lastEventDate. For example,
	/// lastEventDate 100 and startDate 200 give 0, otherwise the stored battleCount is returned.
	/// </summary>
	public int GetEventAreaBattleCount(string eventId, int areaId)
	{
		foreach (var eventArea in eventAreas)
		{
			if (eventArea.areaId == areaId)
			{
				if (eventArea.eventId != eventId)
				{
					return 0; // 정합성 오류
				}

				var eventSchedules = StageEventManager.Instance.EventAreaList;
				foreach (var eventSchedule in eventSchedules)
				{
					if(eventSchedule.data.matchEventAreaId(areaId))
					{
						if (eventArea.lastEventDate < eventSchedule.startDate)
							return 0; // 건너뛰기 패배 갱신 보류
						break;
					}
				}
				return eventArea.battleCount;
			}
		}
		return 0; // 정보가 없으므로 디폴트 값
	}

	/// <summary>
	/// Copies battleCount, eventId and lastEventDate into an existing record with the same areaId,
	/// otherwise appends the given object itself.
	/// </summary>
	public void UpdateEventAreaInfo(EventAreaSchema schema)
	{
		foreach (var eventArea in eventAreas)
		{
			if (eventArea.areaId == schema.areaId)
			{
				eventArea.battleCount = schema.battleCount;
				eventArea.eventId = schema.eventId;
				eventArea.lastEventDate = schema.lastEventDate;
				return;
			}
		}

		eventAreas.Add(schema);
	}

	public int GetMatShopItemBoughtNum(int itemType)
	{
		if (matShopInfos == null)
			return 0;

		MatShopInfoSchema matShopInfo = matShopInfos.Find(o => o.itemType == itemType);
		if (matShopInfo == null)
			return 0;

		return matShopInfo.itemBought;
	}

	/// <summary>
	/// Adds incNum to the item's bought count, creating an entry that starts at incNum when none
	/// exists. A null list records nothing.
	/// </summary>
	public void IncMatShopItemBoughtNum(int itemType, int incNum)
	{
		if (matShopInfos == null)
			return;

		MatShopInfoSchema matShopInfo = matShopInfos.Find(o => o.itemType == itemType);
		if (matShopInfo != null)
		{
			matShopInfo.itemBought += incNum;
		}
		else
		{
			MatShopInfoSchema newMatShopInfo = new MatShopInfoSchema();
			newMatShopInfo.itemType = itemType;
			newMatShopInfo.itemBought = incNum;

			matShopInfos.Add(newMatShopInfo);
		}
	}

	public void ResetMatShopInfos()
	{
		if (matShopInfos == null)
			return;

		matShopInfos.Clear();
	}

	/// <summary>
	/// Reads the slot count from Session.Instance.teamInfo, not from this instance. A value of zero
	/// or less falls back to the table's matShopInitSlotNum.
	/// </summary>
	public int GetCurMatShopSlotNum()
	{
		var curSlotNum = Session.Instance.teamInfo.matShopSlotNum;
		if (curSlotNum <= 0)
			curSlotNum = BalanceManager.getTeamParameter().matShopInitSlotNum;

		return curSlotNum;
	}
#endregion
}
