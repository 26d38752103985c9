public static class AchievementDescTool
{
	/// <summary>
	/// The key is "AchievementName_" plus the id, so id 12 is looked up as AchievementName_12.
	/// </summary>
	public static string BuildName(int achievementId)
	{
		return StringResourceManager.localize("AchievementName_" + achievementId, false);
	}
}
