/// <summary>
/// A scheduled service event's eventType; the numbers are those of ServiceEventType.
/// </summary>
public enum ScheduleEventType
{
	ImageEvent = ServiceEventType.EventImage,
	IapEvent = ServiceEventType.IapEvent
}

/// <summary>
/// How an image event is shown: as a popup when the game opens, or as a banner.
/// </summary>
public enum ScheduleImageEventType
{
	Popup = 0,
	Banner = 1
}
