/// <summary>
/// World map point kinds; Max equals the two real kinds.
/// </summary>
public enum WorldMapPointType
{
	Adventure, SpecialDungeon, Max
}
