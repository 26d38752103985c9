/*
 * Describes how a monster stat is derived from up to three referenced abilities and three integer
 * params. calcResult reads the abilities from a MonsterInfo, while calcResultWithAbilities takes
 * the values directly. Both average the used abilities, scale the average per calcType and divide
 * by 1000. The static helpers derive ratio-based values through Global.
 */
using System;
using Core;

namespace Core
{
	// used for stat point calculation of monster. mainly.
	public class ParamCalcInfo : ICloneable
	{
		public int calcType;
		public int refAbility1;
		public int refAbility2;
		public int refAbility3;
		public int param1;
		public int param2;
		public int param3;
		
		public ParamCalcInfo()
		{
			
		}
		
		/// <summary>
		/// Copies all seven fields into a new instance.
		/// </summary>
		public object Clone()
		{
			return new ParamCalcInfo()
			{
				calcType = this.calcType,
				
				refAbility1 = this.refAbility1,
				refAbility2 = this.refAbility2,
				refAbility3 = this.refAbility3,
				
				param1 = this.param1,
				param2 = this.param2,
				param3 = this.param3
			};
		}
		
		public void setRefAbilities(int a1, int a2 = -1, int a3 = -1)
		{
			refAbility1 = a1;
			refAbility2 = a2;
			refAbility3 = a3;
		}
		
		public void setParams(int param1, int param2 = 0, int param3 = 0)
		{
			this.param1 = param1;
			this.param2 = param2;
			this.param3 = param3;
		}

		/// <summary>
		/// increment is how far maxVal grows when treated as baseRatio percent; e.g. maxVal 200 and
		/// baseRatio 80 give 250 - 200 = 50, so curVal 100 yields Global.CalcRatio(100, 150).
		/// baseRatio 0 throws on the integer division.
		/// </summary>
		public static int calcGradualValue(int curVal, int maxVal, int baseRatio)
		{
			int increment = maxVal * 100 / baseRatio - maxVal;
			int tarVal = curVal + increment;

			int result = Global.CalcRatio(curVal, tarVal);
			return result;
		}

		public static int calcLinearValue(int curVal, int maxVal, int baseVal)
		{
			// Non-positive ratios return 0 instead of scaling baseVal.
			int curRatio = Global.CalcRatio(curVal, maxVal);

			if(curRatio > 0)
			{
				int result = Global.MultRatio(baseVal, curRatio);
				return result;
			}

			return 0;
		}
		
		public int calcResult(MonsterInfo monsterInfo)
		{
			int[] refValues = new int[3];
			
			refValues[0] = refAbility1;
			refValues[1] = refAbility2;
			refValues[2] = refAbility3;
			
			switch(calcType)
			{
			case (int)ParameterCalcType.AverageMulParam:
				{
					int sum = 0;
					int numCondValues = 0;
					for (int i = 0; i < 3; ++i) 
					{
						// Slots equal to MonsterBaseAbilityType.None are skipped and not counted
						// in the average.
						if (refValues[i] == (int)MonsterBaseAbilityType.None )
						{
							continue;
						}
						
						sum += monsterInfo.getAbility((MonsterAbilityType)refValues[i]);
						
						numCondValues += 1;
					}
					
					if (numCondValues > 0)
					{
						sum /= numCondValues;
					}
					
					// Example: abilities 30 and 50 with the third None average to 40; param1 1500
					// gives 60000 / 1000 = 60.
					int mult = sum * param1;
					int weight = mult/1000;
					
					return weight;
				}
			case (int)ParameterCalcType.AverageExpParam:
				{
					int sum = 0;
					int numCondValues = 0;
					
					for (int i = 0; i < 3; ++i) 
					{
						if (refValues[i] == (int)MonsterBaseAbilityType.None )
						{
							continue;
						}
						
						sum += monsterInfo.getAbility( (MonsterAbilityType)refValues[i] );
						
						numCondValues += 1;
					}
					
					if (numCondValues > 0)
					{
						sum /= numCondValues;
					}
					
					// Integer math throughout: average 40, param1 1000, param2 20, param3 100 give
					// 40 / 20 * 100 = 200, then 40 * 1200 / 1000 = 48. param2 must be non-zero
					// here.
					int mult = sum * (param1 + (sum / param2 * param3));
					int weight = mult/1000;
					
					return weight;
				}
			}
			
			// Unrecognised calcType values yield 0.
			return 0;
		}
		
		/// <summary>
		/// Same formulas as calcResult, but the three values are averaged as given, with
		/// None-valued entries skipped.
		/// </summary>
		public int calcResultWithAbilities(int v1, int v2 = -1, int v3 = -1)
		{
			int[] refValues = new int[]{v1, v2, v3};
			
			switch(calcType)
			{
			case (int)ParameterCalcType.AverageMulParam:
				{
					int sum = 0;
					int numCondValues = 0;
					for (int i = 0; i < 3; ++i) 
					{
						if (refValues[i] == (int)MonsterBaseAbilityType.None )
						{
							continue;
						}
						
						sum += refValues[i];
						
						numCondValues += 1;
					}
					
					if (numCondValues > 0)
					{
						sum /= numCondValues;
					}
					
					int mult = sum * param1;
					int weight = mult/1000;
					
					return weight;
				}
			case (int)ParameterCalcType.AverageExpParam:
				{
					int sum = 0;
					int numCondValues = 0;
					
					for (int i = 0; i < 3; ++i) 
					{
						if (refValues[i] == (int)MonsterBaseAbilityType.None )
						{
							continue;
						}
						
						sum += refValues[i];
						
						numCondValues += 1;
					}
					
					if (numCondValues > 0)
					{
						sum /= numCondValues;
					}
					
					int mult = sum * (param1 + (sum / param2 * param3));
					int weight = mult/1000;
					
					return weight;
				}
			}
			
			return 0;
		}
	}
}
