namespace Core
{
	/// <summary>
	/// Colosseum ids are those of the stage table's colosseum rotation; None is before the first.
	/// </summary>
	public enum EnumColosseumType
	{
		None = 0
	}
}
