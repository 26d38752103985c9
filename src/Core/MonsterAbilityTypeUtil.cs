namespace Core
{
	public static class MonsterAbilityTypeUtil
	{
		/// <summary>
		/// The abilities below the rates are plain amounts, shown without a percent sign.
		/// </summary>
		public static bool isNonPercentAbility(int abilityType)
		{
			return abilityType >= 0 && abilityType < (int)MonsterAbilityType.MoveSpdRate;
		}
	}
}
