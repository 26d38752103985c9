/*
 * Loads the server configuration bundled as a JSON text resource into a singleton that survives
 * scene loads. The configuration holds an optional login server endpoint, a list of game server
 * entries and a required timeout. LoginServerInfo and GameServerInfo each build themselves from
 * one JSON object, and ServerList calls them while it parses. Other code looks up a game server by
 * name or appends entries at runtime.
 */
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine;
using System.IO;

[Serializable]
public class LoginServerInfo
{
	public string IP;
	public int Port;
	
	/// <summary>
	/// Reads ip and port by direct indexing and casting, unlike the fallback lookups in
	/// GameServerInfo.Create, so both keys are expected in the object.
	/// </summary>
	public static LoginServerInfo Create(JsonData json)
	{
		LoginServerInfo loginServerInfo = new LoginServerInfo();
		loginServerInfo.IP = (string)json["ip"];
		loginServerInfo.Port = (int)json["port"];
		
		return loginServerInfo;
	}
}

[Serializable]
public class GameServerInfo
{
	public string channelCode;
	public string accountType;
	public int serverID;
	public string serverName;
	
	// game server
	public string serverIP;
	public int serverPort;
	
	// billing server
	public string billingIP;
	public int billingPort;

	// chatting server
	public string chattingIP;
	public int chattingPort;

	public int clientVersion;
	public string status;
	public string message;

	public int serverVersion;
	public int balanceDataVersion;

	public bool skipPacketEncodeDecode;

	/// <summary>
	/// Every field read here has a fallback, so a sparse entry still yields an object whose strings
	/// are empty, whose numbers are 0 and whose status is ok.
	/// </summary>
	public static GameServerInfo Create(JsonData json)
	{
		GameServerInfo gsInfo = new GameServerInfo();
		gsInfo.channelCode = (string)json.OptString("channelCode", string.Empty);
		gsInfo.accountType = (string)json.OptString("accountType", string.Empty);
		gsInfo.serverID = (int)json.OptInt("serverID", 0);
		gsInfo.serverName = (string)json.OptString("serverName", string.Empty);
		gsInfo.serverIP = (string)json.OptString("serverIP", string.Empty);
		gsInfo.serverPort = (int)json.OptInt("serverPort", 0);
		gsInfo.billingIP = (string)json.OptString("billingIP", string.Empty);
		gsInfo.billingPort = (int)json.OptInt("billingPort", 0);
		gsInfo.chattingIP = (string)json.OptString("chattingIP", string.Empty);
		gsInfo.chattingPort = (int)json.OptInt("chattingPort", 0);
		gsInfo.clientVersion = (int)json.OptInt("clientVersion", 0);
		gsInfo.status = (string)json.OptString("status", "ok");	// default ok
		gsInfo.message = (string)json.OptString("message", string.Empty);
		
		return gsInfo;
	}
}

[Serializable]
public class ServerList : MonoBehaviour
{
    private static ServerList _instance;
	/// <summary>
	/// Load runs only when this getter has to create the object. An instance already in the scene
	/// is returned without loading, and Load's result is not checked.
	/// </summary>
	public static ServerList Instance {
		get {
            if (_instance != null)
            {
                return _instance;
            }

            _instance = FindObjectOfType(typeof(ServerList)) as ServerList;

            if (_instance != null)
            {
                return _instance;
            }

			GameObject go = new GameObject ("ServerList");
            _instance = go.AddComponent <ServerList> ();
            _instance.Load();
	
			return _instance;
		}
	}

	private LoginServerInfo _loginServer;
	public LoginServerInfo LoginServer {
		get { return _loginServer; }
	}
	
	private List<GameServerInfo> _gameServerList = new List<GameServerInfo>();
	public List<GameServerInfo> List {
		get { return _gameServerList; }
	}

	public int Timeout{ get; private set; }
	public string PackageUrl { get; set; } // game package

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Fills the login server, the game server list and Timeout from the Text/ServerConfig_Live
	/// resource. Any exception, such as a missing resource, is logged and turned into false, and
	/// fields assigned before the throw keep their new values.
	/// </summary>
	bool Load()
	{
        List.Clear();

        try
        {
            string filePath = "Text/ServerConfig_Live";
            TextAsset serverConfigFile = (TextAsset)Resources.Load(filePath, typeof(TextAsset));
            string data = serverConfigFile.text;

            JsonData json = JsonMapper.ToObject(data);

			// login server
			if (json.Contains("loginServer")) {
				_loginServer = LoginServerInfo.Create(json["loginServer"]);
            }
            else {
                _loginServer = null;
            }

			// game server
			List.Clear();
			// A missing gameServerList leaves the list empty.
			JsonData gameServerListJson = json.OptArray("gameServerList", null);
			if (gameServerListJson != null)
			{
				for (int i = 0; i < gameServerListJson.Count; i++)
				{
					GameServerInfo gsInfo = GameServerInfo.Create(gameServerListJson[i]);
					List.Add(gsInfo);
				}
			}

            Timeout = (int)json["timeout"];

			return true;
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);
			return false;
		}
    }

    /// <summary>
    /// Linear search that returns the first entry whose name matches exactly, or null. When
    /// duplicate names have been added, the later entries are never returned.
    /// </summary>
    public GameServerInfo GetServerInfo(string serverName)
    {
        foreach (var info in List)
        {
            if (info.serverName == serverName)
            {
                return info;
            }
        }

        return null;
    }

	/// <summary>
	/// Null is ignored, and duplicates are not checked.
	/// </summary>
	public void AddGameServerInfo(GameServerInfo info)
	{
		if(info == null){
			return;	
		}
		_gameServerList.Add(info);
	}
}
