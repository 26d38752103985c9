using System.Collections.Generic;

/// <summary>
/// When a dungeon area opens: on the days of weekDay (bit n is day n, 0 Sunday; see
/// ServiceEventWeekDayUtil), for the hours in hourlyPlans, given as pairs of start and end hour.
/// </summary>
public class DungeonScheduleSchema
{
	public int areaId;
	public int weekDay;
	public List<int> hourlyPlans = new List<int>();
}
