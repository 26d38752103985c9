using Core;

/// <summary>
/// What a stage id says. A service event may name a whole area as AreaIdBase plus the area's id
/// where it names stages.
/// </summary>
public static class StageID
{
	private const int AreaIdBase = 100000;

	public static bool IsForAreaID(int stageId)
	{
		return stageId >= AreaIdBase;
	}

	public static int ToAreaID(int stageId)
	{
		return stageId - AreaIdBase;
	}

	/// <summary>
	/// Whether the stage is one of the special dungeons, by its map in the stage table.
	/// </summary>
	public static bool IsDungeon(int stageId)
	{
		StageInfo info = BalanceManager.getStageTable().findStage(stageId);
		if (info == null)
			return false;
		return (MapType)info.mapType == MapType.SpecialDungeon || (MapType)info.mapType == MapType.SpecialDungeon2;
	}
}
