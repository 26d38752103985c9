/*
 * Team skill kinds; None is 0 and the rest count up from 1.
 */
namespace Core
{
	public enum TeamSkillType
	{
		None = 0,
		Managing,
		Storage,
		CraftWeapon,
		CraftArmor,
		CraftAcc
	}
}
