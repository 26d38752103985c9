namespace Core
{
	/// <summary>
	/// Scheduled service events that change stages, by the numbers the server gives a schedule's
	/// eventType (the client's ServiceEventType): bonuses on stages, and opened event areas.
	/// </summary>
	public static class EventType
	{
		public const int STAGE = 3;
		public const int STAGE_AREA = 9;
	}
}
