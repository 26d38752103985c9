namespace Core
{
	/// <summary>
	/// One balance table, loaded from its own file by a BalanceDataSerializer and registered with
	/// BalanceManager.
	/// </summary>
	public abstract class BalanceData
	{
	}
}
