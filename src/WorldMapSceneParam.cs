using System.Collections.Generic;

/// <summary>
/// What the world map shows when it opens next: the stages marked for the player's attention
/// (focused first), the stages and levels whose unlock effect has yet to play, and the windows to
/// open first (the guide to victory after a lost adventure, the clear card window after using one,
/// the stage reward info).
/// </summary>
public class WorldMapSceneParam : SceneParam
{
	public class LevelUnlock
	{
		public int stageId;
		public int levelIdx;
	}

	public bool ShowGuideToTheVictory = false;
	public bool ShowClearCardUIFirst = false;
	public bool ReserveOpenStageRewardInfoWIndow = false;

	public List<int> MarkedStageIds = new List<int>();
	public List<int> StageUnlockEvents = new List<int>();
	public List<LevelUnlock> LevelUnlockEvents = new List<LevelUnlock>();

	/// <summary>
	/// The first marked stage, or -1 when none is marked.
	/// </summary>
	public int GetMarkedStageIdToFocus()
	{
		return MarkedStageIds.Count > 0 ? MarkedStageIds[0] : -1;
	}

	public void ClearMarkedStages()
	{
		MarkedStageIds.Clear();
	}

	public bool HasStageUnlockEvents()
	{
		return StageUnlockEvents.Count > 0;
	}

	/// <summary>
	/// Whether the level's unlock effect has yet to play; consume takes it off the list.
	/// </summary>
	public bool CheckLevelUnlockEvent(int stageId, int levelIdx, bool consume)
	{
		for (int i = 0; i < LevelUnlockEvents.Count; i++)
		{
			LevelUnlock unlock = LevelUnlockEvents[i];
			if (unlock.stageId == stageId && unlock.levelIdx == levelIdx)
			{
				if (consume)
				{
					LevelUnlockEvents.RemoveAt(i);
				}
				return true;
			}
		}
		return false;
	}
}
