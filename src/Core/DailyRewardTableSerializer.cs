namespace Core
{
	/// <summary>
	/// Reads DailyRewardTable.json.
	/// </summary>
	public class DailyRewardTableSerializer : BalanceDataSerializer<DailyRewardTable>
	{
		/// <summary>
		/// The name carries no .json extension.
		/// </summary>
		public override string fileName {
			get { return "DailyRewardTable"; }
		}
	}
}
