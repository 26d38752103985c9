namespace Core
{
	/// <summary>
	/// Kinds of scheduled service event, by the numbers the server gives a schedule's eventType
	/// (the client's ServiceEventType).
	/// </summary>
	public static class ServiceEventScheduleType
	{
		public const int Notice = 1;
	}
}
