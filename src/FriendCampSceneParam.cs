/*
 * Shared friend-camp state: requested team name, tactics type and fetched scheme.
 */
using UnityEngine;

public class FriendCampSceneParam : SceneParam
{
    public string TeamName = "Galrario";
	public TeamInfoTacticsType TacticsType = TeamInfoTacticsType.Main;

	public MonsterTeamScheme teamScheme = null;
}
