namespace Core
{
	/// <summary>
	/// Reads TeamParameter.json.
	/// </summary>
	public class TeamParameterSerializer : BalanceDataSerializer<TeamParameter>
	{
		/// <summary>
		/// The name carries no .json extension.
		/// </summary>
		public override string fileName {
			get { return "TeamParameter"; }
		}
	}
}
