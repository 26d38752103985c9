/*
 * States of a monster team: none, marching or in battle.
 */
namespace Core
{
	public enum MonsterTeamState
	{
		None,
		March,
		Battle
	}
}
