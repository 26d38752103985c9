namespace Core
{
	/// <summary>
	/// Grades are zero-based (grade 0 shows one star). Grades below UnsealGrade stay sealed at
	/// level 1.
	/// </summary>
	public enum MonsterGradeType
	{
		UnsealGrade = 1
	}
}
