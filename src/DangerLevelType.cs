/*
 * Danger levels, from Safe through Leaving, in increasing order.
 */
using UnityEngine;
public enum DangerLevelType
{
	Safe,
	Warning,
	Danger,
	Leaving
}
