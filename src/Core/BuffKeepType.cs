namespace Core
{
	/// <summary>
	/// How long a timed buff or debuff lasts. DurationTime counts its keepTime in milliseconds,
	/// ticked away by time; an effect of any other keep type counts down once for each event of
	/// that type.
	/// </summary>
	public enum BuffKeepType
	{
		DurationTime = 0
	}
}
