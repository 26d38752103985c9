namespace Core
{
	/// <summary>
	/// Text for the keys the code shows. The game ships no string table, so a key is shown as
	/// itself.
	/// </summary>
	public static class Localizer
	{
		public static string LT(string key)
		{
			return key;
		}
	}
}
