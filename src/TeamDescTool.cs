/*
 * Builds localized team names and team skill names and descriptions from string resource keys.
 */
using Core;

public static class TeamDescTool
{
	/// <summary>
	/// A null or empty name gives an empty string, and the predefined wild mob team is localized by
	/// its own key. Any other name is placed into one of two formats chosen by split.
	/// </summary>
	public static string BuildTeamName(string teamName, bool split = false)
	{
		if (string.IsNullOrEmpty(teamName))
		{
			return string.Empty;
		}
		if (teamName == "Predefined_WildMobTeam")
		{
			return StringResourceManager.localize("Predefined_WildMobTeam");
		}
		if (split)
		{
			return string.Format(Localizer.LT("code.teamdesctool.cs.2"), teamName);
		}
		return string.Format(Localizer.LT("code.teamdesctool.cs.1"), teamName);
	}
	
	public static string BuildSkillName(TeamSkillType skillType)
	{
		return StringResourceManager.localize(string.Format("TeamSkillName_{0}", skillType.ToString()));
	}
	
	public static string BuildSkillDesc(TeamSkillType skillType, int value1, int value2)
	{
		string format = StringResourceManager.localize(string.Format("TeamSkillDesc_{0}", skillType.ToString()));
		// Both values get group separators and no decimals from N0, and are wrapped in green color
		// tags before being placed into the skill's format.
		string str2 = string.Format(format, new object[] { "[00ff8a]" + value1.ToString("N0") + "[-]", "[00ff8a]" + value2.ToString("N0") + "[-]" });
		return str2;
	}
}
