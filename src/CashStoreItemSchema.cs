/// <summary>
/// A product of the cash store as the server lists it. productType names a
/// CashStoreItemWidget.ProductType ("crystal", "gold", ...). amount and bonus are what is bought:
/// a count, or hours for the boosts, whose rate and mode flags (FastItemTypeFlag) are rate and
/// type. A product has one price: priceCash (real money, with eRatio for the platform store),
/// priceCrystal, priceGold or priceHonorPoint. rouletteType is a blueprint's kind and duration a
/// month card's days.
/// </summary>
public class CashStoreItemSchema
{
	public string productId = string.Empty;
	public string productType = string.Empty;
	public int amount;
	public int bonus;
	public int duration;
	public float priceCash;
	public int eRatio;
	public int priceCrystal;
	public int priceGold;
	public int priceHonorPoint;
	public int rate;
	public int type;
	public int rouletteType;
}
