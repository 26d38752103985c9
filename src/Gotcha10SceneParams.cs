/// <summary>
/// The roulette state the ten-monster gotcha was offered with, sent back with the pull.
/// </summary>
public class Gotcha10SceneParams : SceneParam
{
	public Core.MonsterRouletteInfo lastRouletteInfo;
}
