namespace Core
{
	/// <summary>
	/// Reads VersionInfo.json.
	/// </summary>
	public class VersionInfoSerializer : BalanceDataSerializer<VersionInfo>
	{
		/// <summary>
		/// The name carries no .json extension.
		/// </summary>
		public override string fileName {
			get { return "VersionInfo"; }
		}
	}
}
