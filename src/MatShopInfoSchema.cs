/// <summary>
/// How many of an item the team has bought from the material shop since it was last restocked.
/// </summary>
public class MatShopInfoSchema
{
	public int itemType;
	public int itemBought;
}
