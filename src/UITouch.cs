using UnityEngine;

/// <summary>
/// Whether a touch may act on the world and the UI. Touches are off while UIBlocker blocks; no
/// object holds the touch for itself here, as nothing is ever being dragged.
/// </summary>
public static class UITouch
{
	public static bool IsEnabled()
	{
		return !UIBlocker.IsBlocking;
	}

	public static bool IsEnabled(GameObject go)
	{
		return IsEnabled() && (!HasAnyExclusive() || IsExclusive(go));
	}

	public static bool IsExclusive(GameObject go)
	{
		return false;
	}

	public static bool HasAnyExclusive()
	{
		return false;
	}
}
