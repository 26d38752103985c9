using System.Collections.Generic;
using com.mansion.util;

namespace Core
{
	public static class RandomSelector
	{
		public const int MaxChance = 10000; // 전체 확률 : 100% = 한자리 자연수에서 표현가능한 정밀도 = 소숫점 아래 두자리까지

		public static int select( MersenneTwister random, List<int> chanceList )
		{
			// 랜덤 노드 생성
			int sumChance = 0;
			chanceList.ForEach(delegate (int chance) {
				sumChance += chance;
			});

			// An empty list or one whose chances are all zero returns -1.
			if(sumChance == 0)
			{
				return -1;
			}
			
			List<Tuple2> ranNodes = new List<Tuple2>();
			Tuple2 accNode = new Tuple2 (0, 0);
			for(int i = 0; i < chanceList.Count; ++i)
			{
				Tuple2 ranNode = new Tuple2 ();
				
				ranNode.x = accNode.y;
				
				if( chanceList[i] == 0 )
				{
					// A zero chance gets an empty range, so it can never be chosen.
					ranNode.y = ranNode.x; // 최초 확률이 0일 경우 범위(차)도 0가 되기 때문에 교차점(합)도 0이 돼야 한다.
				}
				else
				{
					// Chances are scaled to add up to about MaxChance; e.g. 1 and 3 give ranges
					// 0-2500 and 2500-10000. Integer rounding can leave the total a little under
					// MaxChance, so the draw uses the last upper bound instead.
					ranNode.y = ranNode.x + (chanceList[i] * MaxChance) / sumChance;
				}

				ranNodes.Add(ranNode);
				
				accNode = ranNode;
			}
			
			int maximum = ranNodes[chanceList.Count - 1].y;
			int randomValue = (int)(random.NextFloat(true) * maximum);
			
			for(int i = 0; i < ranNodes.Count; ++i)
			{
				int min = ranNodes[i].x;
				int max = ranNodes[i].y;

				// 최종 확률이 0인 경우는 해당사항이 없으므로 처리하지 않는다.
				if( min == max )
				{
					continue;
				}

				if(randomValue >= min && randomValue < max)
				{
					return i;
				}
			}
						
			return -1;
		}
	}
}
