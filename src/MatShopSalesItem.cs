/// <summary>
/// An item the material shop sells: how many it has in stock (itemNum), and the price of one in
/// currency, "gold" or "crystal".
/// </summary>
public class MatShopSalesItem
{
	public int itemType;
	public int itemNum;
	public string currency = string.Empty;
	public int price;
}
