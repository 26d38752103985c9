/*
 * Holds the shared setup and runtime state passed to a battle: red and blue team schemes, a random
 * seed, helper teams and helper monsters, the running battle's world proxy, replay entries, a
 * stopwatch of battle time and saved combatant positions. Each mode subclass supplies the abstract
 * answers for battle type, waves, costs, fast play, next scene and handler creation. The helper
 * queries answer only for team flag 0. shiftMembers calls worldProxy directly, isDead returns
 * false while it is null, and destroyHandle clears it together with the started flag and reward
 * results when the param is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Core;

/// <summary>
/// Pairs a helper monster with its placement tactics. PrevTactics is the copy that
/// restoreHelperTactics writes back into Tactics.
/// </summary>
[Serializable]
public class MonsterHelperInfo
{
    public Core.MonsterInfo MonsterInfo;

    public Core.MonsterTacticsInfo Tactics;

    //파일에 저장되지 않는 정보. 저장된 설정값을 취소할 때 backupHelperTactics()에 의해 Temp 데이터를 채운다.
    public Core.MonsterTacticsInfo PrevTactics;
}

public abstract class BattleSceneParam : SceneParam
{
    /// <summary>
    /// One replay segment. maxTick stays -1 until it is assigned, and getCurrentReplayLength
    /// returns it for the entry at replayIdx.
    /// </summary>
    [Serializable]
    public class ReplayData
    {
        public int maxTick = -1;
        
        public int accumTick = -1;    //누적 값.
        
        public int replayId = -1;

        public ReplayData(int replayId, int accumTick)
        {
            this.replayId = replayId;
            this.accumTick = accumTick;
        }
    }
    
    [Serializable]
    public class Stopwatch
    {
        private ObscuredFloat _value;
        
        public Stopwatch()
        {
            _value = 0f;
        }
        
        /// <summary>
        /// Converts simulation ticks to seconds. For example, 30 ticks add 0.99 s, or 0.495 s when
        /// the session reports CanUseFastPlay.
        /// </summary>
        public void addTick(int tick)
        {
            var second = 0.033f * tick;  //1틱의 시간: 0.033
            
            // The session is checked on every call, so ticks added before and after a fast-play
            // change are counted at different rates.
            if (Session.Instance.CanUseFastPlay)
            {
                second /= 2;
            }
            _value = _value + second;
        }
        
        /// <summary>
        /// Adds seconds as given, without the fast-play halving; waitForSeconds credits its waits
        /// through this method.
        /// </summary>
        public void addTime(float time)
        {
            _value = _value + time;
        }
        
        public float getValue()
        {
            return _value;
        }
    }

    public MonsterTeamScheme redScheme;

    public MonsterTeamScheme blueScheme;

    /// <summary>
    /// The initializer runs as each param is created, so every new param gets its own seed from 0
    /// to 9999, because the int overload of Random.Range excludes the upper bound.
    /// </summary>
    public int seed = UnityEngine.Random.Range(0, 10000);

    public HelperInfo helperInfo;

    /// <summary>
    /// The helper queries read only index 0 of teamHelperList, while the monster helper methods
    /// walk the whole of monsterHelperList.
    /// </summary>
    public List<MonsterTeamScheme> teamHelperList = new List<MonsterTeamScheme>();

    public List<MonsterHelperInfo> monsterHelperList = new List<MonsterHelperInfo>();

    public bool skipGuideEnemy;

    public bool skipAddMoreMonsterOnTacticsWarning;

    public bool skipChangeTacticsWarning;

    public Core.Sandbox.WorldProxy worldProxy;

    /// <summary>
    /// The reference is readonly, so the list is filled and emptied in place. isShiftedMonster
    /// searches it linearly.
    /// </summary>
    public readonly List<string> shiftedMonsterUids = new List<string>();

    /// <summary>
    /// When replayMode is set, replayIdx must be a valid index into replayDatas, or
    /// getCurrentReplayLength throws.
    /// </summary>
    public bool replayMode;
    public int replayIdx;
    
    /// <summary>
    /// saveCombatantPositions sets this to true, and nothing in this class sets it back to false.
    /// </summary>
    public bool restoreCombatantPosition = false;
    
    public readonly List<ReplayData> replayDatas = new List<ReplayData>();
    
    public readonly Stopwatch stopWatch = new Stopwatch();
    public List<CombantPosition> _combatantPositions = new List<CombantPosition>();
    
    /// <summary>
    /// Works only if the subclass counts curWave and maxWave from the same base. Single-wave modes
    /// return 1 for both, so they are always on their last wave.
    /// </summary>
    public bool isLastWave
    {
        get
        {
            return curWave == maxWave;
        }
    }
    
    public bool isStarted { get; set; }

    
    /// <summary>
    /// Returns 0 outside replay mode. In replay mode it returns the current entry's maxTick, which
    /// is -1 if it was never set.
    /// </summary>
    public int getCurrentReplayLength()
    {
        if (replayMode)
        {
            return replayDatas[replayIdx].maxTick;
        }

        return 0;
    }

    /// <summary>
    /// Auto shifting is allowed only during a started live battle and never during a replay.
    /// </summary>
    public bool canAutoShift
    {
        get
        {
            return isStarted && false == replayMode;
        }
    }

    /// <summary>
    /// Runs the base teardown first, then clears the battle handle state.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();

        destroyHandle();
    }

    public AcquiredRewardType acquiredItem { get; set; }

    public AcquiredRewardType acquiredMonster
    {
        get; set;
    }

    /// <summary>
    /// Resets only the per-battle state, leaving teams, helpers, seed, replay data and the
    /// stopwatch untouched.
    /// </summary>
    public void destroyHandle()
    {
        isStarted = false;

        worldProxy = null;

        acquiredItem = AcquiredRewardType.None;
        acquiredMonster = AcquiredRewardType.None;
    }

    /// <summary>
    /// Only team flag 0 can have a helper. Any other flag, or a null helperInfo, gives an empty
    /// string.
    /// </summary>
    public string getHelperTeamName(int teamFlag)
    {
        switch (teamFlag)
        {
            case 0:
                if (helperInfo != null)
                {
                    return helperInfo.teamName;
                }
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// A team helper takes precedence and is measured with its main tactics. Otherwise the first
    /// helper monster's own power is used. The result is cast to int, and 0 is returned when there
    /// is no helper or the flag is not 0.
    /// </summary>
    public int getHelperBattlePower(int teamFlag)
    {
        switch (teamFlag)
        {
            case 0:
                {
                    if (teamHelperList.Count > 0)
                    {
                        return (int)teamHelperList[0].getBattlePower(teamHelperList[0].getMainTactics());
                    }
                    else if (monsterHelperList.Count > 0)
                    {
                        return (int)monsterHelperList[0].MonsterInfo.getBattlePower();
                    }
                }
                break;
        }

        return 0;
    }

    /// <summary>
    /// For flag 0 this returns a new list, which is empty when there are no helper monsters. For
    /// any other flag it returns null, so callers must handle both cases.
    /// </summary>
    public List<Core.MonsterInfo> getMonsterHelper(int teamFlag)
    {
        switch (teamFlag)
        {
            case 0:
                {
                    List<Core.MonsterInfo> ret = new List<Core.MonsterInfo>();

                    monsterHelperList.ForEach( (MonsterHelperInfo val) =>
                    {
                        ret.Add(val.MonsterInfo);
                    });

                    return ret;
                }
        }

        return null;
    }

    public MonsterTeamScheme getTeamHelper(int teamFlag)
    {
        switch (teamFlag)
        {
            case 0:
                {
                    if (teamHelperList.Count > 0)
                        return teamHelperList[0];
                }
                break;
        }

        return null;
    }

    /// <summary>
    /// Stores a Clone of each helper's Tactics in PrevTactics. restoreHelperTactics reads
    /// PrevTactics, so this must run first for every helper.
    /// </summary>
    public void backupHelperTactics()
    {
        foreach (var val in monsterHelperList)
        {
            val.PrevTactics = (Core.MonsterTacticsInfo)val.Tactics.Clone();
        }
    }

    public void restoreHelperTactics()
    {
        foreach (var val in monsterHelperList)
        {
            val.Tactics = (Core.MonsterTacticsInfo)val.PrevTactics.Clone();
        }
    }

    /// <summary>
    /// Updates every helper whose uid matches, not just the first one, and does nothing when none
    /// matches.
    /// </summary>
    public void setHelperPosition(string monsterUid, int posX, int posY)
    {
        foreach (var val in monsterHelperList)
        {
            if (val.MonsterInfo._id != monsterUid)
            {
                continue;
            }

            val.Tactics.posx = posX;
            val.Tactics.posy = posY;
        }
    }

    public bool isHelper(string monsterUId)
    {
        foreach (var val in monsterHelperList)
        { 
            if (val.MonsterInfo._id == monsterUId)
            {
                return true;
            }
        }

        return false;
    }

    public MonsterHelperInfo getMonsterHelperInfo(string monsterUid)
    {
        foreach (var val in monsterHelperList)
        {
            if (val.MonsterInfo._id == monsterUid)
            {
                return val;
            }
        }

        return null;
    }

    public void clearHelperInfo()
    {
        helperInfo = null;

        teamHelperList.Clear();
        monsterHelperList.Clear();
    }

    /// <summary>
    /// Adds each helper's tactics to tacticsInfo, then sends the combined tactics to the world
    /// proxy as JSON along with the team's maximum and minimum monster counts. It then removes each
    /// helper from tacticsInfo by uid and returns the proxy's result. Removal must stay after
    /// serialization, or the proxy would not receive the helpers.
    /// </summary>
    public int shiftMembers(string teamInfoId, Core.TeamTacticsInfo tacticsInfo)
    {
        monsterHelperList.ForEach( (helperMonster)=> 
        {
            tacticsInfo.change(helperMonster.Tactics);
        });

        var ret = worldProxy.shiftMembers(teamInfoId, Serialize.serializeToJson(tacticsInfo), tacticsInfo.getMaxNumMonstersInTactics(), tacticsInfo.getMinNumMonstersInTactics());

        monsterHelperList.ForEach((helperMonster) =>
        {
            tacticsInfo.remove(helperMonster.MonsterInfo._id);
        });

        return ret;
    }

    /// <summary>
    /// Static, so any code can call it: it looks up the active BattleSceneParam through
    /// SceneParam.Find. It returns false when there is no param, no world proxy or no monster with
    /// that uid, so false means either alive or not found.
    /// </summary>
    public static bool isDead(string uid)
    {
        var param = SceneParam.Find<BattleSceneParam>();
        if (param == null)
            return false;

        if (param.worldProxy == null)
            return false;

        var proxy = param.worldProxy.findMonster(uid);
        if (proxy == null)
            return false;

        return proxy.isDead();
    }

    public bool isShiftedMonster(string monsterUid)
    {
        for (int i = 0; i < shiftedMonsterUids.Count; ++i)
        {
            if (shiftedMonsterUids[i] == monsterUid)
            {
                return true;
            }
        }

        return false;
    }

    public abstract Core.BattleType battleType { get; }
    public abstract SceneType nextScene { get; }
    public abstract bool isBossStage { get; }

    public abstract int curWave { get; }
    public abstract int maxWave { get; }
    public abstract BattleWorldHandler CreateHandler();


    public abstract CoopModeType coopMode { get; }
    public abstract int decEnergyAmount { get; }
    public abstract int decTicketAmount { get; }
    
    public abstract BattleStageType stageType { get; }
    public abstract int continueReqCrystal { get; }
    public abstract bool isContinuable { get; }
    public abstract bool canUseFastMode { get; }
    public abstract bool hasFastPlay { get; set; }
    public abstract bool needTicket { get; }

    /// <summary>
    /// A coroutine that credits the full duration to the stopwatch before waiting, so the time is
    /// counted even if the coroutine is stopped partway through.
    /// </summary>
    public IEnumerator waitForSeconds(float duration)
    {    
        stopWatch.addTime(duration);
        yield return new WaitForSeconds(duration);
    }

    #region 컴뱃턴트 위치 정보 
    /// <summary>
    /// Sets restoreCombatantPosition and replaces the saved list with each combatant's uid and
    /// current world position. If the battle world is null, the list is left empty but the flag is
    /// still set.
    /// </summary>
    public void saveCombatantPositions()
    {
        restoreCombatantPosition = true;
        _combatantPositions.Clear();

        if (BattleScene.Instance.world != null)
            foreach (var cbtt in BattleScene.Instance.world.combatants.Values)
            {
                _combatantPositions.Add(new CombantPosition() {
                    uid = cbtt.proxy.uid,
                    pos = cbtt.cachedTransform.position
                });
            }
    }

    /// <summary>
    /// Returns the first saved position for the uid, or null when none was saved, so callers can
    /// fall back to their own placement.
    /// </summary>
    public Vector3? getPrevCombatantPosition(string uid)
    {
        foreach (var pos in _combatantPositions)
        {
            if (pos.uid == uid)
                return pos.pos;
        }

        return null;
    }

    public class CombantPosition
    {
        public string uid;
        public Vector3 pos;
    }
    #endregion
}
