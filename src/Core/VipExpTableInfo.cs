/*
 * Maps accumulated VIP exp to a level using ascending cumulative thresholds, where the level is
 * the number of thresholds already reached.
 */
using System.Collections.Generic;

namespace Core
{
	public class VipExpTableInfo {
		public List<int> exps = new List<int>();

		public VipExpTableInfo() { }
		
		// 누적 경험치
		public void addValue (int accumExp) {
			exps.Add (accumExp);
		}

		public int getLevel(int accumExp)
		{
			for (int i = 0; i < exps.Count; ++i)
			{
				int expToLevel = exps[i];

				if (accumExp < expToLevel)
				{
					// For example, with exps [100, 300]: 50 gives 0, 100 gives 1, and 400 gives 2.
					return i;
				}
			}
			return exps.Count;
		}

		public int getMaxLevel() {
			return exps.Count;
		}

		public float getExpRate(int accumExp)
		{
			int prevAccumExp = 0;
			for (int i = 0; i < exps.Count; ++i)
			{
				int currAccumExp = exps[i];
				if (accumExp < currAccumExp)
				{
					// For example, 200 with [100, 300] gives 100/200 = 0.5. Exp at or past the
					// last threshold gives 0.
					return (float)(accumExp - prevAccumExp) / (float)(currAccumExp - prevAccumExp);
				}

				prevAccumExp = currAccumExp;
			}
			return 0f;
		}
	}
}
