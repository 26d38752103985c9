/*
 * Cooperative battle modes; Max follows the four real modes.
 */
using UnityEngine;

namespace Core
{
	public enum CoopModeType
	{
		Single,
		WithMonsterHelper,
		WithTeamHelper,
		WithRaidHelper,
		Max
	}
}
