namespace Core
{
	/// <summary>
	/// Reads BattleParameter.json.
	/// </summary>
	public class BattleParameterSerializer : BalanceDataSerializer<BattleParameter>
	{
		/// <summary>
		/// The name carries no .json extension.
		/// </summary>
		public override string fileName {
			get { return "BattleParameter"; }
		}
	}
}
