namespace Core
{
	/// <summary>
	/// One ability's final value, and the timed buffs and debuffs on it when there are any.
	/// </summary>
	public class MonsterFinalAbility
	{
		public int value;
		public MutableBuffDebuff mutableBuffDebuff;
	}
}
