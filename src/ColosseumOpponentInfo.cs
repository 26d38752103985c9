/// <summary>
/// A team the colosseum found to fight. colosseumUid is set by the client.
/// </summary>
public class ColosseumOpponentInfo
{
	public string colosseumUid = string.Empty;
	public string teamName = string.Empty;
	public int teamLevel;
	public int rank;
	public int teamBattlePower;
	public AvatarSchema avatar = new AvatarSchema();
}
