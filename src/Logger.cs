using UnityEngine;

/// <summary>
/// The client's log: messages go to the engine's console.
/// </summary>
public static class Logger
{
	/// <summary>
	/// context names the object the message is about; the console line is the message alone.
	/// </summary>
	public static void Log(string message, Object context = null)
	{
		Debug.Log(message);
	}
}
