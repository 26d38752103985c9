/// <summary>
/// Days of the week as bits: bit n is day n (0 Sunday, as System.DayOfWeek), so 127 is every day.
/// </summary>
public static class ServiceEventWeekDayUtil
{
	/// <summary>
	/// Whether weekDay has every day of days.
	/// </summary>
	public static bool hasWeekDay(int weekDay, int days)
	{
		return (weekDay & days) == days;
	}
}
