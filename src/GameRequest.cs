/*
 * Describes one game server request: type, user, server name and JSON payload, plus optional
 * callback, timeout and progress text.
 */
using UnityEngine;
using LitJson;
using System;

public delegate void GameErrorCallback(int errorCode, string errorMessage);

[Serializable]
public class GameRequest
{
	public RequestType type;
	public string userId = string.Empty;
	public string serverName;
	public JsonData data = new JsonData();

	// optional
	public GameRequestCallback callback;
	public int timeout;
	public string progressMsg;
}
