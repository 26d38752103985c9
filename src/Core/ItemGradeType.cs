namespace Core
{
	/// <summary>
	/// Item grades that are drawn in their own colour; the value is the item's grade.
	/// </summary>
	public enum ItemGradeType
	{
		G2 = 2,
		G3 = 3,
		G4 = 4
	}
}
