/// <summary>
/// A mentee of the team (the team is its mentor).
/// </summary>
public class MenteeSchema
{
	public string name = string.Empty;
}
