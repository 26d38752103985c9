/*
 * Describes a survival battle: a run of waves whose count comes from the survival section of the
 * stage table. The wave index, round, magic attribute type and a base random seed are kept in
 * ObscuredInt values behind int properties. The mode needs and spends one ticket, allows fast
 * play, has no boss stage, does not allow continuing, and returns to the survival scene.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Core;

public class SurvivalBattleSceneParam : BattleSceneParam
{    
    public string SurvivalUid;

    /// <summary>
    /// Separate from the base class seed, which is rolled when the param is created; this value
    /// stays 0 until it is assigned.
    /// </summary>
    private ObscuredInt _baseRandSeed = 0;

    private ObscuredInt _round = 0;     //현재 라운드. 맵 이동하면 초기화 시켜줌.

    private ObscuredInt _magicAttrType = 0;

    private ObscuredInt _waveIdx = 0;

    public SurvivalBattleSceneParam()
    {
    }

    public int BaseRandSeed
    {
        get
        {
            return _baseRandSeed;
        }
        set
        {
            _baseRandSeed = value;
        }
    }

    public int Round
    {
        get
        {
            return _round;
        }
        set
        {
            _round = value;
        }
    }

    public int MagicAttrType
    {
        get
        {
            return _magicAttrType;
        }
        set
        {
            _magicAttrType = value;
        }
    }

    //현재 웨이브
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

    /// <summary>
    /// One-based wave number: WaveIdx 0 is wave 1. With a maxWave of 10, WaveIdx 9 is the last
    /// wave, and isLastWave becomes true there.
    /// </summary>
    public override int curWave
    {
        get
        {
            return WaveIdx + 1;
        }
    }

    public override int maxWave
    {
        get
        {
            // Read from the table on every access, so every survival run uses the same wave limit.
            return BalanceManager.getStageTable().survivalInfo.maxWave;
        }
    }

    public override Core.BattleType battleType
    {
        get
        {
            return BattleType.Survival;
        }
    }

    public override bool canUseFastMode
    {
        get
        {
            return true;
        }
    }

    public override int continueReqCrystal
    {
        get
        {
            throw new NotImplementedException();
        }
    }

    public override CoopModeType coopMode
    {
        get
        {
            return CoopModeType.Single;
        }
    }

    public override BattleWorldHandler CreateHandler()
    {
        return new GameObject("SurvivalBattleWorldHandler").AddComponent<SurvivalBattleWorldHandler>();
    }

    public override int decEnergyAmount
    {
        get
        {
            throw new NotImplementedException();
        }
    }

    public override int decTicketAmount
    {
        get
        {
            return 1;
        }
    }

    public override bool hasFastPlay
    {
        get
        {
            return true;
        }

        set
        {
        }
    }

    public override bool isBossStage
    {
        get
        {
            return false;
        }
    }

    public override bool isContinuable
    {
        get
        {
            return false;
        }
    }

    public override bool needTicket
    {
        get
        {
            return true;
        }
    }

    public override SceneType nextScene
    {
        get
        {
            return SceneType.Survival;
        }
    }

    public override BattleStageType stageType
    {
        get
        {
            return BattleStageType.Survival;
        }
    }
}
