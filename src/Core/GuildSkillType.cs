namespace Core
{
	/// <summary>
	/// Guild skill ids are the keys of the team parameter's guild skill table; the code names
	/// none of them.
	/// </summary>
	public enum GuildSkillType
	{
	}
}
