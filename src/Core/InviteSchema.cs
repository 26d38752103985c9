namespace Core
{
	/// <summary>
	/// A friend the team invited through a social network, and when (server tick).
	/// </summary>
	public class InviteSchema
	{
		public string socialId;
		public long reqDate;
	}
}
