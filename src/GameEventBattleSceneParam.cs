/*
 * Describes a game event battle: one non-boss wave in single mode that returns to the world map.
 * It turns off fast play and continues, reports -1 for energy, ticket and crystal costs, and
 * creates no world handler. PresetName is its only mode-specific data.
 */
using UnityEngine;
using Core;

public class GameEventBattleSceneParam : BattleSceneParam
{
    public GameEventBattleSceneParam()
    {
    }

    public override Core.BattleType battleType
    {
        get
        {
            return Core.BattleType.GameEvent;
        }
    }

    public override SceneType nextScene
    {
        get
        {
            return SceneType.WorldMap;
        }
    }

    public override bool isBossStage
    {
        get
        {
            return false;
        }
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

    /// <summary>
    /// Returns null instead of a handler, so callers of CreateHandler must handle a null result for
    /// this mode.
    /// </summary>
    public override BattleWorldHandler CreateHandler()
    {
        return null;
    }

    public override CoopModeType coopMode
    {
        get
        {
            return CoopModeType.Single;
        }
    }

    /// <summary>
    /// Reports -1 here and in decTicketAmount and continueReqCrystal, where other modes use 0 when
    /// nothing is spent.
    /// </summary>
    public override int decEnergyAmount
    {
        get
        {
            return -1;
        }
    }

    public override int decTicketAmount
    {
        get
        {
            return -1;
        }
    }

    public override BattleStageType stageType
    {
        get
        {
            return BattleStageType.Forest;
        }
    }

    public override int continueReqCrystal
    {
        get
        {
            return -1;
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

        // The setter ignores its value, so hasFastPlay always reads false.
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

    public string PresetName;
}
