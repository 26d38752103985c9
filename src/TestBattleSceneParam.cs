/*
 * Describes a standalone test battle: one non-boss wave in single mode with the colosseum stage
 * type, which returns to the test group scene. It charges 1 energy and no ticket, allows fast
 * play, and does not offer a continue. CreateHandler attaches a TestBattleWorldHandler to a new
 * GameObject.
 */
using UnityEngine;
using Core;

public class TestBattleSceneParam : BattleSceneParam
{    
    public TestBattleSceneParam()
    {}

    public override Core.BattleType battleType
    {
        get 
        {
            return Core.BattleType.Test;
        }
    }

    public override SceneType nextScene 
    {
        get
        {
            return SceneType.TestGroupBegin;
        }
    }

    public override BattleWorldHandler CreateHandler()
    {
        var handler = new GameObject("TestBattleWorldHandler").AddComponent<TestBattleWorldHandler>();
        return handler;
    }

    public override int curWave
    {
        get
        {
            return 1;
        }
    }

    public override int maxWave
    {
        get
        {
            return 1;
        }
    }

    public override bool isBossStage
    {
        get
        {
            return false;
        }
    }

    public override CoopModeType coopMode
    {
        get
        {
            return CoopModeType.Single;
        }
    }

    /// <summary>
    /// Reports the colosseum stage type, so any code keyed on stageType treats test battles the
    /// same as colosseum ones.
    /// </summary>
    public override BattleStageType stageType
    {
        get
        {
            return BattleStageType.Colosseum;
        }
    }

    /// <summary>
    /// Energy cost is 1 while the ticket cost is 0, so wherever these amounts are applied, a test
    /// battle spends one energy.
    /// </summary>
    public override int decEnergyAmount
    {
        get
        {
            return 1;
        }
    }

    public override int decTicketAmount
    {
        get
        {
            return 0;
        }
    }

    public override int continueReqCrystal
    {
        get
        {
            throw new System.NotImplementedException();
        }
    }

    public override bool isContinuable
    {
        get
        {
            return false;
        }
    }

    public override bool canUseFastMode
    {
        get
        {
            return true;
        }
    }

    public override bool hasFastPlay
    {
        get
        {
            return true;
        }

        // Assignments are ignored, so hasFastPlay always reads true.
        set
        {
        }
    }

    public override bool needTicket
    {
        get
        {
            return false;
        }
    }
}
