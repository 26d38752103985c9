using System;

namespace Core
{
	/// <summary>
	/// A skill a monster has, at its level.
	/// </summary>
	public class SkillSlotInfo : ICloneable
	{
		public int skillType;
		public int level;

		public object Clone()
		{
			return new SkillSlotInfo { skillType = skillType, level = level };
		}
	}
}
