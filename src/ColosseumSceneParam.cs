using System.Collections.Generic;

/// <summary>
/// The colosseum's state across its screens: the opponents found, the one picked for the battle,
/// and AutoJoin, set when the player comes back from editing the colosseum tactics so that the
/// colosseum is joined at once.
/// </summary>
public class ColosseumSceneParam : SceneParam
{
	public bool AutoJoin = false;
	public List<ColosseumOpponentInfo> Opponent = new List<ColosseumOpponentInfo>();
	public ColosseumOpponentInfo SelectedOpponent;
}
