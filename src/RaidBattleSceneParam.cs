/*
 * Describes a raid battle: one boss wave fought with a raid helper on the cave background, which
 * returns to the raid scene. Its energy cost comes from the raid table entry for
 * StartInfo.raidType, looked up again on each read of RaidInfo. decTicketAmount is always 1 while
 * needTicket is false. Fast play is always on and continuing is off.
 */
using UnityEngine;
using System;
using Core;

public class RaidBattleSceneParam : BattleSceneParam
{
    public RaidBattleSceneParam()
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

    public override BattleType battleType
    {
        get { return BattleType.Raid; }
    }

    public override SceneType nextScene
    {
        get
        {
            return SceneType.Raid;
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
            return CoopModeType.WithRaidHelper;
        }
    }

    /// <summary>
    /// StartInfo is created along with the param, so raidType must be set before this is read.
    /// Otherwise the lookup uses whatever raidType the new RaidStartInfo holds.
    /// </summary>
    public Core.RaidInfo RaidInfo
    {
        get 
        {
            Core.RaidInfo Info = Core.BalanceManager.getStageTable().findRaid(StartInfo.raidType);
            return Info;
        }
    }

    public override int decEnergyAmount
    {
        get
        {
            // RaidInfo is evaluated twice here, so the table is searched twice. A raid type with
            // no table entry costs 0 energy.
            if( RaidInfo != null )
                return RaidInfo.decEnergyAmount;
            return 0;
        }
    }

    public override int decTicketAmount
    {
        get
        {
            return 1; // 항상 소비. 개당 격파보상 증가 불가
        }
    }

    public override BattleStageType stageType
    {
        get
        {
            return BattleStageType.Cave;
        }
    }

    public override int continueReqCrystal
    {
        get
        {
            throw new NotImplementedException();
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

    public override BattleWorldHandler CreateHandler()
    {
        var handler = new GameObject("RaidBattleWorldHandler").AddComponent<RaidBattleWorldHandler>();
        return handler;
    }

    public string RaidUid;
    public RaidStartInfo StartInfo = new RaidStartInfo();
}
