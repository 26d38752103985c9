/// <summary>
/// The battles the team has fought in an event area during the event eventId, the last on
/// lastEventDate (a server tick).
/// </summary>
public class EventAreaSchema
{
	public int areaId;
	public string eventId = string.Empty;
	public int battleCount;
	public long lastEventDate;
}
