using System;

namespace Core
{
	/// <summary>
	/// One monster's place on the tactics grid and its two tactics steps. posx/posy -1 means not
	/// placed.
	/// </summary>
	public class MonsterTacticsInfo : ICloneable
	{
		public string monsterUid;
		public int posx;
		public int posy;
		public int aggressionStep;		// MonsterTacticsAggressionStepType
		public int attackPriorityStep;	// MonsterTacticsAtkPriorityStepType
		public bool isLeader;

		public MonsterTacticsInfo()
		{
			monsterUid = string.Empty;
			posx = -1;
			posy = -1;
			aggressionStep = (int)MonsterTacticsAggressionStepType.Normal;
			attackPriorityStep = (int)MonsterTacticsAtkPriorityStepType.Normal;
			isLeader = false;
		}

		public object Clone()
		{
			return new MonsterTacticsInfo {
				monsterUid = monsterUid,
				posx = posx,
				posy = posy,
				aggressionStep = aggressionStep,
				attackPriorityStep = attackPriorityStep,
				isLeader = isLeader
			};
		}

		/// <summary>
		/// The aggression step as a slider position: the lowest step is 0 and the highest 1.
		/// </summary>
		public float getAggressionStepRatio()
		{
			return stepToRatio(aggressionStep, (int)MonsterTacticsAggressionStepType.MaxCount);
		}

		public void setAggressionStepByRatio(float ratio)
		{
			aggressionStep = ratioToStep(ratio, (int)MonsterTacticsAggressionStepType.MaxCount);
		}

		/// <summary>
		/// The attack priority step as a slider position (the personal tactics slider takes it):
		/// the lowest step is 0 and the highest 1.
		/// </summary>
		public float getAttackPriorityStep()
		{
			return stepToRatio(attackPriorityStep, (int)MonsterTacticsAtkPriorityStepType.MaxCount);
		}

		/// <summary>
		/// The nearest step to a slider position, with 0 the first step and 1 the last.
		/// </summary>
		public void setAttackPriorityStepByRatio(float ratio)
		{
			attackPriorityStep = ratioToStep(ratio, (int)MonsterTacticsAtkPriorityStepType.MaxCount);
		}

		private static float stepToRatio(int step, int numSteps)
		{
			return (float)step / (numSteps - 1);
		}

		private static int ratioToStep(float ratio, int numSteps)
		{
			int step = (int)Math.Round(ratio * (numSteps - 1));
			return Math.Max(0, Math.Min(numSteps - 1, step));
		}
	}
}
