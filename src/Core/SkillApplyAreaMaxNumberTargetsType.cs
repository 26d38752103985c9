namespace Core
{
	/// <summary>
	/// A skill's maxNumTargets when it is not a count.
	/// </summary>
	public enum SkillApplyAreaMaxNumberTargetsType
	{
		/// <summary>
		/// Every target found, however many.
		/// </summary>
		All = -1
	}
}
