namespace Core
{
	
	/// <summary>
	/// Core library version
	/// </summary>
	public static class CoreVersion
	{
		/// <summary>
		/// Fixed library build number, separate from the data version in BalanceManager.version.
		/// </summary>
		public static int version {
			get {
				return 147;
			}
		}
	}
}
