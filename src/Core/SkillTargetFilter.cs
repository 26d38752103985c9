namespace Core
{
	/// <summary>
	/// How a target search treats the caster itself.
	/// </summary>
	public enum GET_TARGET_OPTION
	{
		Normal = 0,			// the caster is never in the list
		CanSelfTarget = 1,	// a friendly search may return the caster too
	}

	/// <summary>
	/// One targeting policy of the brain. findSkillTarget walks the candidates and keeps the last one
	/// that selectTarget accepts; the two running values start at the initial values below.
	/// </summary>
	public abstract class SkillTargetFilter
	{
		protected Monster _body;

		/// <summary>
		/// The default start suits a "smallest wins" comparison: any real value is lower.
		/// </summary>
		public virtual int getCompareParamIntialVal()
		{
			return 999999999;
		}

		public virtual int getCompareParamSubIntialVal()
		{
			return 0;
		}

		public abstract bool selectTarget(Skill skill, Monster target, ref int param, ref int subParam);

		public abstract bool isInvalidTarget(Skill skill, Monster target);

		/// <summary>
		/// True when an active Anger invoker overrides the search.
		/// </summary>
		public virtual bool isPriorAggro()
		{
			return false;
		}
	}

	/// <summary>
	/// The brain's veto while SkillManager rolls its skills: a skill is taken only if the brain finds a
	/// target for it and its buff or debuff would be of use.
	/// </summary>
	public class BrainSkillChecker : SkillManager.SkillSelectChecker
	{
		public Brain brain;

		public bool canSelectSkill(Skill skill)
		{
			if (brain.updateSkillTarget(skill) == null)
			{
				return false;
			}
			return brain.checkSelectSkill(skill);
		}
	}
}
