/*
 * Shared battle tuning values: timing delays, an explosion-effect offset, cell and grid dimensions
 * and formation limits, all constants apart from the readonly offset vector.
 */
using UnityEngine;
public class BattleConstant
{
    public const float GameOverDelay = 2f;
    public const float DeadDelay = 3f;
    public static readonly Vector3 ExplosionEffectOffset = new Vector3(0f, 0.7f, 0f);
    public const int CellResoultion = 1000;
    public const int CellSize = 40;
    public const int GridWidth = 16;
    public const int GridHeight = 7;
    public const int MaxFormationWidth = 7;
    public const int MaxFormationHeight = 7;
    public const float AdvanceDelay = 0.033f;
    public const float FinishCountDuration = 2f;
}
