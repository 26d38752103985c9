using System.Collections.Generic;

/// <summary>
/// The team's progress in a stage: the last level cleared (-1: none) and the rank won in each
/// level.
/// </summary>
public class StageSchema
{
	public int stageId;
	public int lastClearedLevelIdx = -1;
	public List<LevelSchema> levels = new List<LevelSchema>();

	/// <summary>
	/// The mean rank of the levels played; 0 when none was.
	/// </summary>
	public float getAverageRank()
	{
		if (levels.Count == 0)
			return 0f;

		int sum = 0;
		foreach (LevelSchema level in levels)
			sum += level.rank;
		return (float)sum / levels.Count;
	}
}
