/// <summary>
/// The ids of the game events (guided sequences) that the battle screens start.
/// </summary>
public static class GameEventType
{
	public const int BattleHeroDead = 30;
	public const int BattleShortOfStars = 31;
}
