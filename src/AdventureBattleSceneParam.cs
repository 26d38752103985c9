/*
 * Describes an adventure-mode battle: the stage, level and wave being fought, whether the area is
 * an event area, and a continue count, each kept in an anti-cheat ObscuredInt behind an int or
 * bool property. The overrides that need stage data look up BalanceManager's stage table by
 * StageId and LevelIdx, so both must be set before maxWave, isBossStage, coopMode, decEnergyAmount
 * or stageType are read. Fast play and continuing are always allowed, no ticket is charged, and
 * the battle returns to the world map.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Core;

public class AdventureBattleSceneParam : BattleSceneParam
{
    /// <summary>
    /// The flag is stored as 1 or 0 rather than a bool; IsEventArea treats any stored value above
    /// zero as true.
    /// </summary>
    private ObscuredInt _isEventArea = 0;

    private ObscuredInt _areaId = 0;

    private ObscuredInt _stageId = 0;
    
    private ObscuredInt _levelIdx = 0;
    
    private ObscuredInt _waveIdx = 0;
    
    private ObscuredInt _continuedNum = 0;
    
    public string StageEventId;

    public AdventureBattleSceneParam()
    { }

    public bool IsEventArea
    {
        get
        {
            return _isEventArea > 0;
        }

        set
        {
            _isEventArea = value ? 1 : 0;
        }
    }

    public int AreaId
    {
        get
        {
            return _areaId;
        }

        set
        {
            _areaId = value;
        }
    }

    public int StageId
    {
        get
        {
            return _stageId;
        }

        set
        {
            _stageId = value;
        }
    }
    
    public int LevelIdx
    {
        get
        {
            return _levelIdx;
        }

        set
        {
            _levelIdx = value;
        }
    }

    public int WaveIdx
    {
        get
        {
            return _waveIdx;
        }

        set
        {
            _waveIdx = value;
        }
    }
    
    public int ContinuedNum 
    { 
        get
        {
            return _continuedNum;
        }

        set
        {
            _continuedNum = value;
        }
    }
    
    /// <summary>
    /// WaveIdx is zero-based while curWave is one-based: WaveIdx 2 gives curWave 3, and the base
    /// class's isLastWave compares this value with maxWave.
    /// </summary>
    public override int curWave
    {
        get
        {
            return WaveIdx + 1;
        }
    }

    /// <summary>
    /// Counts the waves of the level found for StageId and LevelIdx, so a level with four waves
    /// gives 4. An unknown level gives 0, and isLastWave then stays false while WaveIdx is zero or
    /// more.
    /// </summary>
    public override int maxWave
    {
        get
        {
            var info = BalanceManager.getStageTable().findLevel(StageId, LevelIdx);
            if (info != null) {
                return info.waves.Count;
            }
            return 0;
        }
    }

    public override BattleType battleType
    {
        get
        {
            return BattleType.Adventure;
        }
    }

    public override SceneType nextScene 
    {
        get
        {
            return SceneType.WorldMap;
        }
    }

    /// <summary>
    /// The boss is the last level of the stage: with three levels, LevelIdx 2 is the boss stage and
    /// LevelIdx 0 or 1 are not.
    /// </summary>
    public override bool isBossStage
    {
        get
        {
            var info = BalanceManager.getStageTable().findStage(StageId);
            return info.levels.Count - 1 == LevelIdx;
        }
    }

    /// <summary>
    /// Casts the level's coOpMode number straight to CoopModeType, so the table values must follow
    /// the enum's numbering.
    /// </summary>
    public override CoopModeType coopMode
    {
        get
        {
            var info = BalanceManager.getStageTable().findLevel(StageId, LevelIdx);
            return (CoopModeType)info.coOpMode;
        }
    }

    /// <summary>
    /// Energy cost comes from the current level's own table entry, so levels of one stage can cost
    /// different amounts.
    /// </summary>
    public override int decEnergyAmount
    {
        get
        {
            var info = BalanceManager.getStageTable().findLevel(StageId, LevelIdx);
            return info.decEnergyAmount;
        }
    }

    public override int decTicketAmount
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Maps the stage's mapType to a battle stage type. A stage missing from the table gives Club,
    /// and a map type not listed in the switch gives Desert.
    /// </summary>
    public override BattleStageType stageType
    {
        get
        {
            var info = BalanceManager.getStageTable().findStage(StageId);
            if (info == null)
                return BattleStageType.Club;

            switch ((MapType)info.mapType)
            {
            case MapType.DesertIsland:
                return BattleStageType.Desert;
            case MapType.JungleForest:
                return BattleStageType.Forest;
            case MapType.VolcanoIsland:
                return BattleStageType.Volcano;
            case MapType.IceIsland:
                return BattleStageType.IceLand;
            case MapType.SpecialDungeon:
                return BattleStageType.SpecialDungeon;
            case MapType.SpecialDungeon2:
                return BattleStageType.SpecialDungeon2;
            case MapType.Prison:
                return BattleStageType.Prison;
            case MapType.AncientIsland:
                return BattleStageType.Ancient;
            }
            return BattleStageType.Desert;
        }
    }

    public override int continueReqCrystal
    {
        get
        {
            // A single crystal price read from the stage table, the same for every stage and level
            // rather than per level.
            return BalanceManager.getStageTable().contineReqCrystal;
        }
    }

    public override bool isContinuable
    {
        get { return true; }
    }

    public override bool canUseFastMode
    {
        get { return true; }
    }

    public override bool hasFastPlay
    {
        get
        {
            return true;
        }

        // The written value is dropped, so a caller that sets false still reads true afterwards.
        set
        {
            //NOTE: 모험 배틀 모드는 항상 고속전투가 가능해야 함. 
        }
    }

    public override bool needTicket
    {
        get { return false; }
    }

    /// <summary>
    /// Each call creates a new GameObject carrying an AdventureBattleWorldHandler. Nothing here
    /// keeps a reference to it, so the caller manages and destroys it.
    /// </summary>
    public override BattleWorldHandler CreateHandler()
    {
        var handler = new GameObject("AdventureBattleWorldHandler").AddComponent<AdventureBattleWorldHandler>();
        return handler;
    }
}
