/*
 * Holds the signed-in player's team state as a singleton that survives scene loads, and keeps it
 * in step with server replies. A coroutine runs once per second and recomputes energy, tickets and
 * remodel points from their last-use ticks and the recharge rates in the balance tables, then
 * refreshes the info bar. The apply and update methods merge reward, gift, achievement, quest,
 * invite and daily-reward data from server replies into teamInfo, mostly by overwriting with
 * server values and reporting deltas. Version checks compare the current server's ServerList entry
 * against the local core and balance versions. Several methods dereference teamInfo without a null
 * check, so a team must be set before they run.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Core;
using UnityEngine;
using Monster;
using Team;

public class Session : MonoBehaviour
{
    private static Session _instance;
    /// <summary>
    /// Returns the cached Session, or else one found in the scene, or else a newly created one.
    /// Only the newly created path syncs TimeManager to the current local tick.
    /// </summary>
    public static Session Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            _instance = FindObjectOfType (typeof(Session)) as Session;

            if (_instance != null)
            {
                return _instance;
            }

			GameObject go = new GameObject ("Session");
            _instance = go.AddComponent<Session>();

            TimeManager.Instance.SyncTick(TimeUtil.GetCurrentTick());

            return _instance;
        }
    }

    /// <summary>
    /// The teamInfo setter writes the same object to both fields, so either mode sees the last
    /// assigned team until the offline getter rebuilds a null test team.
    /// </summary>
    private MonsterTeamScheme _teamInfo = null; // use proterty teamInfo;
    private MonsterTeamScheme _testTeamInfo = null; // test team for server connectivity fail.
    private const string DefaultUserId = "default";
    public string UserId = DefaultUserId;

    private bool _offlineMode = false;
    public bool OfflineMode
    {
        get { return false; }
        set { _offlineMode = false; }
    }

    /// <summary>
    /// Logout resets this to zero, and nothing else here changes it.
    /// </summary>
    public int PacketCount { get; set; }

    private string _lastOperation = string.Empty;
    public string LastOperation
    {
        get { return _lastOperation;}
        set { _lastOperation = value; }
    }

    /// <summary>
    /// Uses the team's _id, or an empty string when no team is set.
    /// </summary>
    public string TeamName
    {
        get
        {
            if (teamInfo != null) {
                return teamInfo._id;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Backed by LocalSaveData, so the chosen server name outlives this object. Both version checks
    /// look this name up in ServerList.
    /// </summary>
    public static string CurrentServerName
    {
        get { return LocalSaveData.LastServerName; }
        set { LocalSaveData.LastServerName = value; }
    }

    /// <summary>
    /// In offline mode the getter first makes sure balance data is loaded, because createTestData
    /// reads the balance tables. It then builds the test team once and reuses it. Otherwise it
    /// returns the server-provided team.
    /// </summary>
    public MonsterTeamScheme teamInfo
    {
        get
        {
            if (OfflineMode)
            {
                if (!BalanceManager.isLoaded) {
                    API.Instance.loadLocalBalanceData();
                }
                if (_testTeamInfo == null)
                {
                    _testTeamInfo = createTestData();
                }
            }

            return ((OfflineMode) ? _testTeamInfo : _teamInfo);
        }
        // Writes both backing fields, so assigning null, as Logout does, also drops the cached
        // test team. refresh runs only for a non-null team.
        set
        {
            _teamInfo = value;
            _testTeamInfo = value;
            if (_teamInfo != null) {
                _teamInfo.refresh();
            }
        }
    }

    /// <summary>
    /// Returns false when the current server name is missing from ServerList, or when the server
    /// requires a newer core version. A serverVersion of -1 skips the comparison. Example: server
    /// 12 with client 11 gives false, while client 12 or 13 gives true.
    /// </summary>
    static public bool CheckServerVersion()
    {
        var serverInfo = ServerList.Instance.GetServerInfo(Session.CurrentServerName);
        if (serverInfo == null) {
            return false;
        }

        if (serverInfo.serverVersion != -1 && Core.CoreVersion.version < serverInfo.serverVersion)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true only when balance data is loaded, the current server entry exists and its
    /// balanceDataVersion equals the loaded version exactly. A local version that is older or newer
    /// both give false.
    /// </summary>
    static public bool CheckBalanceDataVersion()
    {
        var serverInfo = ServerList.Instance.GetServerInfo(Session.CurrentServerName);
        if (!Core.BalanceManager.isLoaded) {
            return false;
        }
        if (serverInfo != null && serverInfo.balanceDataVersion == Core.BalanceManager.version)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a level-1 item with a fresh GUID as its uid, so each call yields a distinct uid even
    /// for the same type. randSeed defaults to -1.
    /// </summary>
    static ItemSchema createTestItem(int itemType, int amount = 1, int randSeed = -1)
    {
        ItemSchema ret = new ItemSchema();
        ret.itemUid = System.Guid.NewGuid().ToString();
        ret.itemType = itemType;
        ret.itemLevel = 1;
        ret.numItems = amount;
        ret.randSeed = randSeed;

        return ret;
    }

    /// <summary>
    /// Builds a local team named after the machine. It starts from a Sandbox base team and sets
    /// fixed resource values, adds extra tactics entries and adds monsters for collectable or
    /// offering races that are not wild mobs. It also fills cleared stages, items, quests,
    /// recommenders, achievements and every unlock type. It reads the balance tables, so balance
    /// data must already be loaded.
    /// </summary>
    static MonsterTeamScheme createTestData()
    {
        var testTeamName = System.Environment.MachineName;
        var rand = UnityEngine.Random.Range(0, 9999);
        var _t = Core.Sandbox.createTestMonsterTeamInfo(rand, testTeamName);
        var testTeamInfo = MonsterTeamScheme.create(_t);

        testTeamInfo._id = testTeamName;
        testTeamInfo.curEnergy = 5;
        testTeamInfo.lastUseEnergyTime = TimeUtil.GetCurrentTick();
        testTeamInfo.curTicket = 2;
        testTeamInfo.lastUseTicketTime = TimeUtil.GetCurrentTick();
        testTeamInfo.curRemodelPoint = 8;
        testTeamInfo.lastUseRemodelPointTime = TimeUtil.GetCurrentTick();
        testTeamInfo.level = 40;
        testTeamInfo.exp = 10;
        testTeamInfo.gold = 10000000;
        testTeamInfo.crystal = 10000;
        testTeamInfo.honorPoint = 100;
        testTeamInfo.clearCard = 10;
        // The avatar copies the first monster, so Sandbox.createTestMonsterTeamInfo must return a
        // team with at least one monster, or the indexing throws.
        testTeamInfo.avatar.monsterUid = testTeamInfo.monsters[0]._id;
        testTeamInfo.avatar.raceType = testTeamInfo.monsters[0].raceType;
        testTeamInfo.avatar.roleType = testTeamInfo.monsters[0].roleType;
        testTeamInfo.avatar.grade = testTeamInfo.monsters[0].grade;

        // Runs once and adds a tactics entry whose uid is the current list count plus one.
        for (int t = 0; t < 1; ++t) {
            var _tacticsInfo = new TeamTacticsInfo();
            _tacticsInfo.tacticsUid = testTeamInfo.tacticsList.Count + 1;
            testTeamInfo.tacticsList.Add(_tacticsInfo);
        }

        // 데이터 누락 버그를 위해 corruption 데이터를 테스트 해본다.
        var corruptedData = new TeamTacticsInfo();
        corruptedData.tacticsUid = 99;
        testTeamInfo.tacticsList.Add(corruptedData);
        var lostedData = new TeamTacticsInfo();
        lostedData.tacticsUid = 50;
        testTeamInfo.tacticsList.Add(lostedData);

        // This first pass adds one monster for each qualifying race of grade 5 or higher. The
        // second pass below adds one for every qualifying race regardless of grade, so high-grade
        // races end up with two monsters.
        foreach (var raceInfo in Core.BalanceManager.getMonsterParameter().raceInfoMap.Values)
        {
            if (!raceInfo.collectable && !raceInfo.isOffering) {
                continue;
            }

            // 몹은 테스트용 디버깅에서 제외한다.
            if (WildMobUtil.IsWildMob(raceInfo.type)) {
                continue;
            }

            // exclude low grade monster.
            if (raceInfo.grade < 5)
            {
                continue;
            }

            // Each monster starts as a Sandbox gacha result and is then given the race's type,
            // role and grade plus the test team's name.
            var maxGradeMonster = Core.Sandbox.testGotchaMonster(1);
            maxGradeMonster.raceType = raceInfo.type;
            maxGradeMonster.roleType = raceInfo.roleType;
            maxGradeMonster.grade = raceInfo.grade;
            maxGradeMonster.teamName = testTeamInfo._id;

            testTeamInfo.monsters.Add(maxGradeMonster);
        }

        foreach (MonsterRaceInfo raceInfo in Core.BalanceManager.getMonsterParameter().raceInfoMap.Values)
        {
            if (!raceInfo.collectable && !raceInfo.isOffering) {
                continue;
            }

            // 몹은 테스트용 디버깅에서 제외한다.
            if (WildMobUtil.IsWildMob(raceInfo.type)) {
                continue;
            }

            var m = Core.Sandbox.testGotchaMonster(1);
            m.raceType = raceInfo.type;
            m.roleType = raceInfo.roleType;
            m.grade = raceInfo.grade;
            m.teamName = testTeamInfo._id;

            testTeamInfo.monsters.Add(m);
        }

        // Offering races are pinned to level 1 with max level 1. Other monsters get their grade's
        // max level and a random level from 1 to one below that max, because Unity's integer
        // Random.Range excludes its upper bound. A max of 1 still yields 1. applyAndCalcAll runs
        // after the levels are set.
        foreach (var m in testTeamInfo.monsters)
        {
            if (WildMobUtil.IsOfferingMob(m.raceType))
            {
                m.level = m.maxLevel = 1;
            }
            else
            {
                m.maxLevel = Core.BalanceManager.getMonsterParameter().getMaxMonsterLevel(m.grade);
                m.level = UnityEngine.Random.Range(1, m.maxLevel);
            }
            
            m.strengthenLevel = 0;
            m.strengthenFailExp = 0;
            m.applyAndCalcAll();
        }

        // Marks every stage in the table as cleared through its last level and adds a rank-3
        // record for each level index. findStage's result is used without a null check, so it must
        // return a stage for every stageId.
        foreach (var stageInfo in Core.BalanceManager.getStageTable().stageMap.Values)
        {
            var stage = testTeamInfo.findStage(stageInfo.stageId);
            stage.lastClearedLevelIdx = stageInfo.levels.Count - 1;

            for (int index = 0; index < stageInfo.levels.Count; ++index)
            {
                var level = new LevelSchema();
                level.levelIdx = index;
                level.rank = UnityEngine.Random.Range(3, 3);
                stage.levels.Add(level);
            }
        }

        // Each call makes a separate stack of 50 with its own uid.
        testTeamInfo.inventory.Add(createTestItem(26000, 50));
        testTeamInfo.inventory.Add(createTestItem(26001, 50));
        testTeamInfo.inventory.Add(createTestItem(26002, 50));
        testTeamInfo.inventory.Add(createTestItem(26200, 50));
        testTeamInfo.inventory.Add(createTestItem(26201, 50));
        testTeamInfo.inventory.Add(createTestItem(26202, 50));
        testTeamInfo.inventory.Add(createTestItem(26600, 50));
        testTeamInfo.inventory.Add(createTestItem(26601, 50));
        testTeamInfo.inventory.Add(createTestItem(26602, 50));
        testTeamInfo.inventory.Add(createTestItem(28000, 50));
        testTeamInfo.inventory.Add(createTestItem(28001, 50));
        testTeamInfo.inventory.Add(createTestItem(28002, 50));

        testTeamInfo.dailyQuest.Add(new Core.AchievementSchema { achievementId = 2001000, result = -98 });

        // Adds six placeholder recommenders with name suffixes 0 to 5 and levels 1 to 6.
        for (int i = 0; i < 6; ++i)
        {
            testTeamInfo.recommenderList.Add(new Core.RecommenderDBSchema { name = "Hello" + i, level = i + 1 });
        }

        // test for multilanguage
        testTeamInfo.achievement.Add(new Core.AchievementSchema { achievementId = 40000, result = -99 });
        testTeamInfo.achievement.Add(new Core.AchievementSchema { achievementId = 40301, result = 2 });   // Complete!

        // Unlick local test data.
        foreach (int key in Enum.GetValues(typeof(UnlockType)))
        {
            testTeamInfo.unlock.Add(key);
        }

        return testTeamInfo;
    }

    /// <summary>
    /// Keeps this object, and with it the Advance coroutine, alive across scene loads.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Launches the update loop once. It runs until this component's GameObject is disabled or
    /// destroyed.
    /// </summary>
    void Start()
    {
        StartCoroutine(Advance());
    }

    /// <summary>
    /// Clears the team first, so the update loop's methods return early during teardown. It then
    /// resets the packet count, shuts down the dependent managers and clients, clears the saved
    /// world map cursor and loads the login scene last.
    /// </summary>
    public void Logout()
    {
        teamInfo = null;
        OfflineMode = true;
        PacketCount = 0;

        AchievementNotifer.Instance.Destroy();

        CampManager.Destroy();
        GameEventManager.Instance.Logout();
        ChatClient.Instance.Logout();
        GameClient.Instance.Logout();

        LocalSaveData.ClearWorldMapCursor();

        SceneLoader.Instance.Load(SceneType.Login);
    }

    /// <summary>
    /// Each update derives gains from elapsed ticks rather than counting loop passes, so a delayed
    /// or skipped pass still adds the right amount on the next one.
    /// </summary>
    IEnumerator Advance()
    {
        while (true)
        {
            UpdateEnergy();
            UpdateTicket();
            UpdateRemodelPoint();
            InfoBar.Refresh();
            yield return new WaitForSeconds(1.0f); // second
        }
    }

    /// <summary>
    /// Adds one energy per full recharge interval elapsed since lastUseEnergyTime, capped at the
    /// team maximum. Example: a rate of 300 with 750 ticks elapsed adds 2 and moves
    /// lastUseEnergyTime to curTick - 150, keeping the 150 partial ticks toward the next point.
    /// </summary>
    public void UpdateEnergy()
    {
        if (!Core.BalanceManager.isLoaded) {
            return;
        }
        if (teamInfo == null)
        {
            return;
        }

        long rechargeRate = Core.BalanceManager.getTeamParameter().rechargeEnergyTime;
        int maxEnergy = teamInfo.getMaxEnergy();

        if (teamInfo.curEnergy < maxEnergy)
        {
            var curTick = TimeUtil.GetCurrentServerTick();

            // server message (e.g. stamina action) received latency => error fixed
            long lastTick = Session.Instance.teamInfo.lastUseEnergyTime;
            long deltaTick = curTick - lastTick;

            // Integer division truncates, so a partial interval adds nothing, and a negative delta
            // (server tick behind the last use) adds nothing either. rechargeRate must be
            // non-zero, because dividing by zero throws.
            long addingEnergy = deltaTick / rechargeRate;
            if (addingEnergy > 0)
            {
                teamInfo.curEnergy += (int)addingEnergy;
                // On reaching the cap the timestamp is not moved. GetRemainedEnergyTime reports 0
                // while energy stays at the cap.
                if (teamInfo.curEnergy >= maxEnergy)
                {
                    teamInfo.curEnergy = maxEnergy;
                }
                else
                {
                    long remainedTick = deltaTick - (addingEnergy * rechargeRate);
                    remainedTick = System.Math.Max(0, remainedTick);
                    teamInfo.lastUseEnergyTime = curTick - remainedTick;
                }
            }
        }
    }

    /// <summary>
    /// Returns the ticks until the next energy point. It returns 0 when there is no team, balance
    /// data is not loaded or energy is full. Otherwise it returns the rate minus the partial
    /// progress. Example: a rate of 300 with 750 elapsed gives 300 - 150 = 150, while an exact
    /// multiple such as 600 gives a full 300.
    /// </summary>
    public long GetRemainedEnergyTime()
    {
        if (teamInfo == null) {
            return 0;
        }
        if (!Core.BalanceManager.isLoaded) {
            return 0;
        }

        long rechargeRate = Core.BalanceManager.getTeamParameter().rechargeEnergyTime;
        int maxEnergy = teamInfo.getMaxEnergy();
        if (teamInfo.curEnergy >= maxEnergy)
        {
            return 0;
        }

        var curTick = TimeUtil.GetCurrentServerTick();

        long lastTick = Session.Instance.teamInfo.lastUseEnergyTime;
        long deltaTick = curTick - lastTick;

        // If server time lags lastUseEnergyTime, C#'s negative remainder makes the result larger
        // than the rate. For example, a delta of -100 with a rate of 300 gives 400.
        long remainedTickDelta = rechargeRate - (deltaTick % rechargeRate);

        return remainedTickDelta;
    }

    /// <summary>
    /// Same interval arithmetic as UpdateEnergy, applied to curTicket, lastUseTicketTime and the
    /// ticket recharge rate, with the same cap behaviour.
    /// </summary>
    public void UpdateTicket()
    {
        if (!Core.BalanceManager.isLoaded) {
            return;
        }
        if (teamInfo == null)
        {
            return;
        }

        long rechargeRate = Core.BalanceManager.getTeamParameter().rechargeTicketTime;
        int maxTicket = teamInfo.getMaxTicket();

        if (teamInfo.curTicket < maxTicket)
        {
            var curTick = TimeUtil.GetCurrentServerTick();

            // server message (e.g. consume ticket) received latency => error fixed
            long lastTick = Session.Instance.teamInfo.lastUseTicketTime;
            long deltaTick = curTick - lastTick;

            long addingTicket = deltaTick / rechargeRate;
            if (addingTicket > 0)
            {
                teamInfo.curTicket += (int)addingTicket;
                if (teamInfo.curTicket >= maxTicket)
                {
                    teamInfo.curTicket = maxTicket;
                }
                else
                {
                    long remainedTick = deltaTick - (addingTicket * rechargeRate);
                    remainedTick = System.Math.Max(0, remainedTick);
                    teamInfo.lastUseTicketTime = curTick - remainedTick;
                }
            }
        }
    }

    /// <summary>
    /// Same interval arithmetic as UpdateEnergy, applied to curRemodelPoint,
    /// lastUseRemodelPointTime and the remodel recharge rate.
    /// </summary>
    public void UpdateRemodelPoint()
    {
        if (!Core.BalanceManager.isLoaded) {
            return;
        }
        if (teamInfo == null)
        {
            return;
        }

        long rechargeRate = Core.BalanceManager.getTeamParameter().rechargeRemodelPointTime;
        int maxRemodelPoint = teamInfo.getMaxRemodelPoint();

        if (teamInfo.curRemodelPoint < maxRemodelPoint)
        {
            var curTick = TimeUtil.GetCurrentServerTick();

            // server message (e.g. consume remodel point) received latency => error fixed
            long lastTick = Session.Instance.teamInfo.lastUseRemodelPointTime;
            long deltaTick = curTick - lastTick;

            long addingRemodelPoint = deltaTick / rechargeRate;
            if (addingRemodelPoint > 0)
            {
                teamInfo.curRemodelPoint += (int)addingRemodelPoint;
                if (teamInfo.curRemodelPoint >= maxRemodelPoint)
                {
                    teamInfo.curRemodelPoint = maxRemodelPoint;
                }
                else
                {
                    long remainedTick = deltaTick - (addingRemodelPoint * rechargeRate);
                    remainedTick = System.Math.Max(0, remainedTick);
                    teamInfo.lastUseRemodelPointTime = curTick - remainedTick;
                }
            }
        }
    }

    /// <summary>
    /// Mirrors GetRemainedEnergyTime for tickets, including 0 when full and a full rate when the
    /// elapsed ticks are an exact multiple.
    /// </summary>
    public long GetRemainedTicketTime()
    {
        if (teamInfo == null) {
            return 0;
        }
        if (!Core.BalanceManager.isLoaded) {
            return 0;
        }

        long rechargeRate = Core.BalanceManager.getTeamParameter().rechargeTicketTime;
        int maxTicket = teamInfo.getMaxTicket();
        if (teamInfo.curTicket >= maxTicket)
        {
            return 0;
        }

        var curTick = TimeUtil.GetCurrentServerTick();

        long lastTick = Session.Instance.teamInfo.lastUseTicketTime;
        long deltaTick = curTick - lastTick;

        long remainedTickDelta = rechargeRate - (deltaTick % rechargeRate);

        return remainedTickDelta;
    }

    /// <summary>
    /// Mirrors GetRemainedEnergyTime for remodel points, using the remodel recharge rate and
    /// timestamp.
    /// </summary>
    public long GetRemainedRemodelPointTime()
    {
        if (teamInfo == null) {
            return 0;
        }
        if (!Core.BalanceManager.isLoaded) {
            return 0;
        }

        long rechargeRate = Core.BalanceManager.getTeamParameter().rechargeRemodelPointTime;
        int maxRemodelPoint = teamInfo.getMaxRemodelPoint();
        if (teamInfo.curRemodelPoint >= maxRemodelPoint)
        {
            return 0;
        }

        var curTick = TimeUtil.GetCurrentServerTick();

        long lastTick = Session.Instance.teamInfo.lastUseRemodelPointTime;
        long deltaTick = curTick - lastTick;

        long remainedTickDelta = rechargeRate - (deltaTick % rechargeRate);

        return remainedTickDelta;
    }

    /// <summary>
    /// Merges by achievementId. A matching local entry takes the incoming result; otherwise a new
    /// entry with just the id and result is appended. The flag stays true only when no local entry
    /// matched. The list argument and teamInfo must be non-null.
    /// </summary>
    public void ApplyUpdatedAchievements(List<AchievementSchema> updatedAchievements)
    {
        foreach (var achievement in updatedAchievements)
        {
            bool found = true;
            foreach (var localAchievement in teamInfo.achievement)
            {
                if (localAchievement.achievementId == achievement.achievementId)
                {
                    found = false;
                    localAchievement.result = achievement.result;
                    break;
                }
            }
            if (found)
            {
                var addedAchievement = new AchievementSchema();
                addedAchievement.achievementId = achievement.achievementId;
                addedAchievement.result = achievement.result;
                teamInfo.achievement.Add(addedAchievement);
            }
        }
    }

    /// <summary>
    /// Same merge as ApplyUpdatedAchievements, run against the dailyQuest list.
    /// </summary>
    public void ApplyUpdatedDailyQuests(List<AchievementSchema> updatedDailyQuests)
    {
        foreach (var dailyQuest in updatedDailyQuests)
        {
            bool found = true;
            foreach (var localDailyQuest in teamInfo.dailyQuest)
            {
                if (localDailyQuest.achievementId == dailyQuest.achievementId)
                {
                    found = false;
                    localDailyQuest.result = dailyQuest.result;
                    break;
                }
            }
            if (found)
            {
                var addedDailyQuest = new AchievementSchema();
                addedDailyQuest.achievementId = dailyQuest.achievementId;
                addedDailyQuest.result = dailyQuest.result;
                teamInfo.dailyQuest.Add(addedDailyQuest);
            }
        }
    }

    /// <summary>
    /// A null list leaves the current recommenders untouched. Any other list, even an empty one,
    /// replaces them entirely.
    /// </summary>
    public void UpdateRecommenderList(List<Core.RecommenderDBSchema> recommenders)
    {
        if (recommenders == null) return;
        teamInfo.recommenderList.Clear();
        foreach (var recommenderList in recommenders)
        {
            teamInfo.recommenderList.Add(recommenderList);
        }
    }

    /// <summary>
    /// Writes one battle reward into the team, then refreshes the team and the info bar once every
    /// field is updated.
    /// </summary>
    public void applyBattleReward(Core.Reward.RewardInfo info)
    {
        if (info == null)
        {
            return;
        }

        // Level and exp change only when the reward carries a positive newLevel, while gold and
        // crystal are always added as deltas.
        if (info.teamExp.newLevel > 0)
        {
            teamInfo.level = info.teamExp.newLevel;
            teamInfo.exp = info.teamExp.newExp;
        }

        teamInfo.gold += info.gold;
        teamInfo.crystal += info.crystal;

        // A team level-up tops energy up to the maximum but never lowers energy already above it.
        // getMaxEnergy is read after the new level has been written.
        if (info.teamExp.isLevelUp)
        {
            int maxEnergy = Instance.teamInfo.getMaxEnergy();
            if (maxEnergy > teamInfo.curEnergy)
            {
                teamInfo.curEnergy = maxEnergy;
            }
        }

        // Monsters not found by uid are logged and skipped, so the remaining experience entries
        // still apply.
        foreach (var expInfo in info.monsterExps)
        {
            var monster = teamInfo.findMonster(expInfo.monsterUid);
            if (monster == null)
            {
                Logger.Log(string.Format("No proxy Found. uid:{0}", expInfo.monsterUid));
                continue;
            }
            else
            {
                monster.level = expInfo.newLevel;
                monster.exp = expInfo.newExp;
            }
        }

        ApplyUpdatedAchievements(info.updatedAchievements);

        ApplyUpdatedDailyQuests(info.updatedDailyQuests);

        teamInfo.refresh();

        InfoBar.Refresh();
    }

    /// <summary>
    /// Treats each incoming numItems as the new total. A new uid is added to the inventory as the
    /// same object. An existing stack gets its count overwritten, and the returned entry carries
    /// only the gain. Example: 10 held with 15 incoming returns a count of 5 and leaves 15 in the
    /// inventory. Null input returns null.
    /// </summary>
    public List<ItemSchema> applyItemRewards(IEnumerable<ItemSchema> addedItems)
    {
        if ( addedItems == null ) {
            return null;
        }

        var resultItems = new List<ItemSchema>();
        foreach (var item in addedItems)
        {
            var invenItem = teamInfo.findItem(item.itemUid);
            if (invenItem == null)
            {
                teamInfo.inventory.Add(item);
                resultItems.Add(item);
            }
            else
            {
                resultItems.Add(new ItemSchema {
                    itemUid = item.itemUid,
                    itemType = item.itemType,
                    randSeed = item.randSeed,
                    numItems = item.numItems - invenItem.numItems });
                invenItem.numItems = item.numItems;
            }
        }
        return resultItems;
    }

    /// <summary>
    /// Every reward is generated from the same seed with its own race, then given the server uid
    /// and marked new. Each uid is appended to the caller's monsterIds list, which must be
    /// non-null.
    /// </summary>
    public void applyMonsterRewards(int seed, IEnumerable<MonsterReward> monsterRewards, List<string> monsterIds)
    {
        foreach (var monReward in monsterRewards)
        {
            var monInfo = Sandbox.generateMonster(seed, monReward.raceType);
            monInfo._id = monReward.uid;
            monInfo.isNew = true;

            teamInfo.addMonster(monInfo, true);
            monsterIds.Add (monInfo._id);
        }
    }

    /// <summary>
    /// Only the first invite with a matching socialId is checked. It returns false while fewer than
    /// inviteFriendIntervalTime ticks have passed since reqDate, for example an interval of 1000
    /// with 500 elapsed. It returns true otherwise, or when no invite matches.
    /// </summary>
    public bool canInviteFacebookFriend(string facebookId)
    {
        foreach (var invite in teamInfo.inviteList)
        {
            if (invite.socialId != facebookId)
            {
                continue;
            }

            var curTick = TimeUtil.GetCurrentServerTick();
            var lastTick = invite.reqDate;
            var deltaTick = curTick - lastTick;

            var requestIntervalTime = Core.BalanceManager.getTeamParameter().inviteFriendIntervalTime;
            if (deltaTick < requestIntervalTime)
            {
                return false;
            }

            break;
        }
        return true;
    }

    /// <summary>
    /// Without reAdd, an existing invite with the same socialId only gets its reqDate updated, and
    /// a new socialId is appended. With reAdd the socialId gets an _RE suffix and is always
    /// appended, so it no longer matches the plain id in canInviteFacebookFriend.
    /// </summary>
    public void UpdateInviteFacebookFriendReqDate(LitJson.JsonData jsonData)
    {
        var inviteData = Serialize.deserializeFromJson<Core.InviteSchema>(jsonData);
        bool reAdd = jsonData.OptBool("reAdd", false);

        if ( ! reAdd) {
            foreach (var invite in teamInfo.inviteList)
            {
                if (invite.socialId != inviteData.socialId)
                {
                    continue;
                }

                invite.reqDate = inviteData.reqDate;
                return;
            }
        }
        else {
            inviteData.socialId += "_RE";
        }

        teamInfo.inviteList.Add(inviteData);
    }

    /// <summary>
    /// Returns whether a daily reward is due and which day of the cycle to show, based on whole
    /// days between now and the last reward converted to local ticks.
    /// </summary>
    public bool ShouldGetDailyReward(out int outCurrentDay)
    {
        if ( OfflineMode ) {
            outCurrentDay = 1;
            return false;
        }
        int max = Core.BalanceManager.getDailyRewardTable().getMaxDailyReward();
        // A counter of 0 means no reward was ever claimed, so day 1 is due whatever the timestamps
        // say.
        if (teamInfo.dailyRewardCounter == 0)
        {
            outCurrentDay = 1;
            return true;
        }
        var curTick = TimeUtil.GetCurrentTick();
        var lastTick = TimeUtil.ConvertServerTickToLocalTick(teamInfo.lastDailyRewardDate);
        var deltaTick = curTick - lastTick;

        // Integer division counts only whole days and truncates toward zero. So 47 hours counts as
        // 1 day, and a last tick less than a day in the future also counts as 0.
        long addingDay = deltaTick / TimeUtil.DayToMilliSeconds;

        // 서버에서 UTC로 체크중
        if (lastTick == 0)
        {
            // A converted last tick of 0 gives -1 and no reward, and this is checked before any
            // day comparison.
            outCurrentDay = -1;
            return false;
        }
        else if (addingDay > 1)
        {
            outCurrentDay = 1;
            return true;
        }
        else if (addingDay == 1)
        {
            // Example: a counter of 7 with a table max of 7 gives 8, which wraps to day 1.
            outCurrentDay = (int)(teamInfo.dailyRewardCounter + 1);
            if (outCurrentDay > max)
            {
                outCurrentDay = 1;
            }
            return true;
        }
        else if (addingDay == 0)
        {
            outCurrentDay = (int)teamInfo.dailyRewardCounter;
            return false;
        }

        // Reached only when addingDay is negative, that is, when the last reward tick is at least
        // a full day ahead of local time.
        outCurrentDay = -1;
        return false;
    }

    /// <summary>
    /// Overwrites the daily reward date and counter with server values. Both keys are read
    /// directly, so the reply must contain them.
    /// </summary>
    public void UpdateDailyRewardInfoFromJson(LitJson.JsonData json)
    {
        long newLastDailyRewardDate = (long)json["newLastDailyRewardDate"];
        int newDailyRewardCounter = (int)json["newDailyRewardCounter"];

        teamInfo.lastDailyRewardDate = newLastDailyRewardDate;
        teamInfo.dailyRewardCounter = newDailyRewardCounter;
    }

    /// <summary>
    /// Applies each optional section of a gift reply. For counters, the out delta is computed from
    /// the old local value before the server value overwrites it; for example, curEnergy 3 with
    /// newEnergy 8 gives 5. For buffs, the expire time, rate and type are replaced, and the out
    /// delta is the server's inc field, defaulting to 0. An absent section leaves state unchanged
    /// and reports 0.
    /// </summary>
    public void ApplyGiftRewardFromJson(LitJson.JsonData json, out int outDeltaEnergy, out int outDeltaTicket
        , out int outDeltaFastPlay
        , out int outDeltaFastGold, out int outDeltaFastMExp, out int outDeltaFastMDrop
        , out int outDeltaGold, out int outDeltaCrystal, out int outDeltaHonorPoint, out int outDeltaClearCard
        , out MailSchema outMailInfo)
    {
        // 체력충전키트
        if (json.Contains("newEnergy"))
        {
            int newEnergy = (int)json["newEnergy"];
            // When newEnergy is present, newLastUseEnergyTime must be too. It replaces the local
            // timestamp, so UpdateEnergy measures regeneration from the server's point.
            long newLastUseEnergyTime = (long)json["newLastUseEnergyTime"];

            outDeltaEnergy = newEnergy - teamInfo.curEnergy;

            teamInfo.curEnergy = newEnergy;
            teamInfo.lastUseEnergyTime = newLastUseEnergyTime;
        }
        else
        {
            outDeltaEnergy = 0;
        }

        // 티켓충전키트
        if (json.Contains("newTicket"))
        {
            int newTicket = (int)json["newTicket"];
            long newLastUseTicketTime = (long)json["newLastUseTicketTime"];

            outDeltaTicket = newTicket - teamInfo.curTicket;

            teamInfo.curTicket = newTicket;
            teamInfo.lastUseTicketTime = newLastUseTicketTime;
        }
        else
        {
            outDeltaTicket = 0;
        }

        // 명예포인트
        if (json.Contains("newHonorPoint"))
        {
            int newPoint = (int)json["newHonorPoint"];

            outDeltaHonorPoint = newPoint - teamInfo.honorPoint;

            teamInfo.honorPoint = newPoint;
        }
        else
        {
            outDeltaHonorPoint = 0;
        }

        // 골드
        if (json.Contains("newGold"))
        {
            int newGold = (int)json["newGold"];
            outDeltaGold = newGold - teamInfo.gold;
            teamInfo.gold = newGold;
        }
        else
        {
            outDeltaGold = 0;
        }

        // 크리스탈
        if (json.Contains("newCrystal"))
        {
            int newCrystal = (int)json["newCrystal"];
            outDeltaCrystal = newCrystal - teamInfo.crystal;
            teamInfo.crystal = newCrystal;
        }
        else
        {
            outDeltaCrystal = 0;
        }

        // 클리어카드
        if (json.Contains("newClearCard"))
        {
            int newClearCard = (int)json["newClearCard"];
            outDeltaClearCard = newClearCard - teamInfo.clearCard;
            teamInfo.clearCard = newClearCard;
        }
        else
        {
            outDeltaClearCard = 0;
        }

        // 고속플레이버프
        // ==============================================================
        // 만료시간이 담겨있다. 현재시간+n일 이거나 기존의 만료시간+n일으로 해서 내려온다.
        // 클라이언트는 받은값으로 업데이트만 해주자. 
        // 단, 말풍선 메세지에서 남은 일수를 표시하기 위해 n일 값인 incFastPlayDay 필드를 사용한다.
        if (json.Contains("newFastPlayExpireTime"))
        {
            long newFastPlayExpireTime = (long)json["newFastPlayExpireTime"];
            outDeltaFastPlay = json.OptInt("incFastPlayDay", 0);
            teamInfo.fastPlayExpireTime = newFastPlayExpireTime;
        }
        else
        {
            outDeltaFastPlay = 0;
        }

        // 골드,경치,강화경치,확률 버프
        if (json.Contains("newFastGoldExpireTime"))
        {
            long newFastGoldExpireTime = (long)json["newFastGoldExpireTime"];
            // Each buff section needs its rate and type keys alongside the expire time; only the
            // inc field is optional.
            int newFastGoldRate = (int)json["newFastGoldRate"];
            int newFastGoldType = (int)json["newFastGoldType"];
            outDeltaFastGold = json.OptInt("incFastGoldHours", 0);

            teamInfo.fastGoldExpireTime = newFastGoldExpireTime;
            teamInfo.fastGoldRate = newFastGoldRate;
            teamInfo.fastGoldType = newFastGoldType;
        }
        else
        {
            outDeltaFastGold = 0;
        }

        // 경치,강화경치,확률 버프
        if (json.Contains("newFastMExpExpireTime"))
        {
            long newFastMExpExpireTime = (long)json["newFastMExpExpireTime"];
            int newFastMExpRate = (int)json["newFastMExpRate"];
            int newFastMExpType = (int)json["newFastMExpType"];
            outDeltaFastMExp = json.OptInt("incFastMExpHours", 0);

            teamInfo.fastMExpExpireTime = newFastMExpExpireTime;
            teamInfo.fastMExpRate = newFastMExpRate;
            teamInfo.fastMExpType = newFastMExpType;
        }
        else
        {
            outDeltaFastMExp = 0;
        }

        // 강화경치,확률 버프 
        if (json.Contains("newFastMDropExpireTime"))
        {
            long newFastMDropExpireTime = (long)json["newFastMDropExpireTime"];
            int newFastMDropRate = (int)json["newFastMDropRate"];
            int newFastMDropType = (int)json["newFastMDropType"];
            outDeltaFastMDrop = json.OptInt("incFastMDropHours", 0);

            teamInfo.fastMDropExpireTime = newFastMDropExpireTime;
            teamInfo.fastMDropRate = newFastMDropRate;
            teamInfo.fastMDropType = newFastMDropType;
        }
        else
        {
            outDeltaFastMDrop = 0;
        }

        // A new mail is appended and the list is re-sorted by time. outMailInfo is null when the
        // reply has no mail or the mail deserializes to null.
        LitJson.JsonData newMail = json.Contains("newMail") ? json["newMail"] : null;
        MailSchema newMailInfo = null;
        if (newMail != null)
        {
            newMailInfo = Serialize.deserializeFromJson<MailSchema>(newMail);
            if (newMailInfo != null)
            {
                teamInfo.mailList.Add(newMailInfo);
                teamInfo.sortMailByTime();
            }
        }

        outMailInfo = newMailInfo;
    }

    public bool CanUseFastPlay
    {
        get
        {
            return true;
        }
    }
    
    /// <summary>
    /// Clears the list first, so the merge appends every quest. If the input repeats an id, the
    /// later entry only overwrites the earlier one's result.
    /// </summary>
    public void SetDailyQuest(List<AchievementSchema> quests)
    {
        teamInfo.dailyQuest.Clear();
        ApplyUpdatedDailyQuests(quests);
    }
}
