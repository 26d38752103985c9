/*
 * Unlockable features; None is -1 and features count up from PersonalTactics at 1, so 0 matches no
 * member.
 */
namespace Core
{
	public enum UnlockType
	{
		None = -1,
		PersonalTactics = 1,
		RemodelMonster,
		StrengthenMonster,
		EvolveMonster,
		UpgradeEquip,
		SellItem,
		DailyQuest,
		SellMonster,
		UpgradeSkill,
		Dungeon,
		Colosseum,
		Survival,
		HonorPoint,
		TipForWin
	}
}
