/// <summary>
/// The map of a stage (StageInfo.mapType), in the order of the world map's islands; the battle
/// scenery is chosen from it.
/// </summary>
public enum MapType
{
	DesertIsland = 0,
	JungleForest,
	VolcanoIsland,
	IceIsland,
	AncientIsland,
	SpecialDungeon,
	SpecialDungeon2,
	Prison,
}
