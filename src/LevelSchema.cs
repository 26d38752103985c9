/// <summary>
/// The best rank (stars, 0 to 3) the team won in a level.
/// </summary>
public class LevelSchema
{
	public int levelIdx;
	public int rank;
}
