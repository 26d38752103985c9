/*
 * Int codes choosing one of two parameter calculation kinds, 0 or 1.
 */
namespace Core
{
	public static class ParameterCalcType
	{
		public const int AverageMulParam = 0;
		public const int AverageExpParam = 1;
	}
}
