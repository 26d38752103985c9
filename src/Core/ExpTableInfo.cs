/*
 * Computes a level's maximum experience from initialVal, scaling it once per level above 1 with
 * Global.MultRatio by the weight of the current inflection point.
 */
using System;
using System.Collections.Generic;

namespace Core
{
	public class ExpTableInfo
	{
		public int initialVal;
		public List<Tuple2> inflectPts = new List<Tuple2>();

		public ExpTableInfo()
		{
			this.initialVal = 0;
		}

		public void addInflectPt(int level, int weight)
		{
			inflectPts.Add( new Tuple2() { x=level, y=weight } );
		}

		public int calcMaxExp(int level)
		{
			int maxExp = initialVal;

			if( level > 1 )
			{
				int infPtIndex = 0;
				int weight = inflectPts[infPtIndex].y;

				for(int i = 2; i <= level; ++i)
				{
					int infLv = inflectPts[infPtIndex].x;

					// Moves at most one point ahead per level and keeps the last point's weight
					// afterwards; with points (3,a) and (5,b), levels 2-3 use a and level 4 and up
					// use b.
					if(i > infLv && infPtIndex + 1 < inflectPts.Count)
					{
						infPtIndex += 1;
						weight = inflectPts[infPtIndex].y;
					}

					maxExp = Global.MultRatio(maxExp, weight);
				}
			}

			return maxExp;
		}
	}
}
