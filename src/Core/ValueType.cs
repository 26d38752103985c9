namespace Core
{
	/// <summary>
	/// How an ability change is counted: the same codes as AmountType. Static bonuses call a flat
	/// amount a Point and timed buffs call it an Integer.
	/// </summary>
	public enum ValueType
	{
		Point = AmountType.POINT,
		Integer = AmountType.POINT,
		Percent = AmountType.PERCENT
	}
}
