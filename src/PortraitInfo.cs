/// <summary>
/// The portrait sprite of a monster race.
/// </summary>
public class PortraitInfo
{
	public int raceType;
	public string spriteName;
}
