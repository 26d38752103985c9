namespace Core
{
	/// <summary>
	/// A formula's unused ability reference.
	/// </summary>
	public enum MonsterBaseAbilityType
	{
		None = -1
	}
}
