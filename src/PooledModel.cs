using UnityEngine;

/// <summary>
/// Marks a monster model made by ModelPool, which takes it back with Pool instead of destroying it.
/// </summary>
public class PooledModel : MonoBehaviour
{
	public int RaceType;
	public int RoleType;
}
