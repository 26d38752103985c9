namespace Core
{
	/// <summary>
	/// World boss ids are those of the stage table's boss rotation; None is before the first.
	/// </summary>
	public enum EnumWorldBossType
	{
		None = 0
	}
}
