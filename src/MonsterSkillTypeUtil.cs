using Core;

public static class MonsterSkillTypeUtil
{
	/// <summary>
	/// A skill that blows the caster up together with those around it.
	/// </summary>
	public static bool isSuicideSkill(int skillType)
	{
		return skillType == (int)MonsterSkillType.Suicide_AroundHandDam_At_HpIsLow;
	}
}
