/*
 * Describes a world boss battle: one boss wave in single mode with the world boss stage type,
 * which returns to the world boss scene. needTicket is true while decTicketAmount is 0, and the
 * energy cost comes from the world boss table entry for WorldBossType. Fast play and continues are
 * both off. WorldBossUid and WorldBossType are plain fields set by the code that starts the
 * battle.
 */
using UnityEngine;
using Core;

public class WorldBossBattleSceneParam : BattleSceneParam
{
    public WorldBossBattleSceneParam()
    {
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

    public override Core.BattleType battleType
    {
        get
        {
            return Core.BattleType.WorldBoss;
        }
    }

    public override SceneType nextScene 
    {
        get
        {
            return SceneType.WorldBoss;
        }
    }

    public override bool isBossStage
    {
        get
        {
            return true;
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
            // WorldBossType must be set before this is read. A type with no table entry costs no
            // energy.
            var info = BalanceManager.getStageTable().findWorldBoss(this.WorldBossType);
            if (info != null)
            {
                return info.decEnergyAmount;
            }

            return 0;
        }
    }

    public override int decTicketAmount
    {
        get
        {
            return 0;
        }
    }

    public override BattleStageType stageType
    {
        get
        {
            return BattleStageType.WorldBoss;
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
            return false;
        }
    }

    public override bool hasFastPlay
    {
        get
        {
            return false;
        }

        // The written value is dropped, so hasFastPlay always reads false for this mode.
        set
        {
            //NOTE: 월드보스배틀 모드는 항상 고속전투가 불가능함
        }
    }

    public override bool needTicket
    {
        get
        {
            return true;
        }
    }

    public override BattleWorldHandler CreateHandler()
    {
        var handler = new GameObject("WorldBossBattleWorldHandler").AddComponent<WorldBossBattleWorldHandler>();
        return handler;
    }

    public string WorldBossUid;
    public int WorldBossType;
}
