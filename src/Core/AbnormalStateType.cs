namespace Core
{
	/// <summary>
	/// States that curses and blesses put on, by their MonsterStateType bit. Sleep is the bit 64
	/// that MonsterStateType leaves unset.
	/// </summary>
	public enum AbnormalStateType
	{
		Sleep = 64
	}
}
