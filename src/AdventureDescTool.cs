public static class AdventureDescTool
{
	/// <summary>
	/// The key is "StageName_" plus the id, so stage 3 is looked up as StageName_3.
	/// </summary>
	public static string buildStageName(int stageId)
	{
		return StringResourceManager.localize("StageName_" + stageId, false);
	}
}
