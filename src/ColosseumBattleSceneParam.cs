/*
 * Describes a colosseum battle: a single non-boss wave in single mode with no energy cost and no
 * continue, which spends a ticket whose amount comes from the colosseum section of the stage table
 * and then returns to the colosseum scene. ColosseumUid, TargetTeamName and Rechallenge are plain
 * fields set by the code that starts the battle.
 */
using UnityEngine;
using Core;

public class ColosseumBattleSceneParam : BattleSceneParam
{
    public ColosseumBattleSceneParam()
    { }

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

    public override BattleType battleType
    {
        get
        {
            return BattleType.Colosseum;
        }
    }

    public override SceneType nextScene 
    {
        get
        {
            return SceneType.Colosseum;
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

    public override int decEnergyAmount
    {
        get
        {
            return 0;
        }
    }

    public override int decTicketAmount
    {
        get
        {
            // The table is read on every access, so this value follows the current stage table
            // rather than one captured when the param was created.
            return BalanceManager.getStageTable().colosseumCommonInfo.decTicketAmount;
        }
    }

    public override BattleStageType stageType
    {
        get
        {
            return BattleStageType.Colosseum;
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
        get { return false; }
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

        set
        {
            //NOTE: 콜로세움 배틀 모드는 항상 고속전투가 가능해야 함. 
        }
    }

    public override bool needTicket
    {
        get { return true; }
    }

    /// <summary>
    /// Each call creates a new GameObject carrying a ColosseumBattleWorldHandler, and the caller
    /// keeps the returned reference.
    /// </summary>
    public override BattleWorldHandler CreateHandler()
    {
        var handler = new GameObject("ColosseumBattleWorldHandler").AddComponent<ColosseumBattleWorldHandler>();
        return handler;
    }

    public string ColosseumUid;
    public string TargetTeamName;
    public bool Rechallenge;
}
