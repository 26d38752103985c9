using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using Core;

/// <summary>
/// Holds the server's public key and loads the balance data into BalanceManager: the tables the
/// server sent with GetBalanceData when there are any, else the ones bundled in Resources.
/// </summary>
public class API : MonoBehaviour
{
	public delegate void LoadBalanceDataCallback(bool success);

	/// <summary>
	/// Resources folder of the bundled tables, one text asset per BalanceManager file name.
	/// </summary>
	private const string LocalBalanceDataPath = "BalanceData/";

	private static API _instance;
	public static API Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			_instance = FindObjectOfType(typeof(API)) as API;
			if (_instance != null)
			{
				return _instance;
			}
			GameObject go = new GameObject("API");
			_instance = go.AddComponent<API>();
			return _instance;
		}
	}

	private string _publicKey = string.Empty;
	private Dictionary<string, string> _serverBalanceData = null;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Only makes sure the instance exists.
	/// </summary>
	public void DoNothing()
	{
	}

	public void setPublicKey(StringBuilder key)
	{
		_publicKey = key != null ? key.ToString() : string.Empty;
	}

	public string getPublicKey()
	{
		return _publicKey;
	}

	/// <summary>
	/// Keeps the tables of a GetBalanceData answer: file name to file text.
	/// </summary>
	public void setServerBalanceData(JsonData balanceData)
	{
		if (balanceData == null || !balanceData.IsObject)
		{
			return;
		}
		_serverBalanceData = new Dictionary<string, string>();
		foreach (string fileName in balanceData.Keys)
		{
			JsonData content = balanceData[fileName];
			_serverBalanceData[fileName] = content.IsString ? (string)content : content.ToJson();
		}
	}

	/// <summary>
	/// Loads the tables the server sent, or the bundled ones when none were sent, and reports
	/// whether every table loaded.
	/// </summary>
	public IEnumerator loadServerBalanceData(LoadBalanceDataCallback callback)
	{
		yield return null;

		bool success;
		if (_serverBalanceData != null)
		{
			success = Load(_serverBalanceData);
		}
		else
		{
			success = loadLocalBalanceData();
		}

		if (callback != null)
		{
			callback(success);
		}
	}

	/// <summary>
	/// Loads the tables bundled in Resources.
	/// </summary>
	public bool loadLocalBalanceData()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		foreach (string fileName in BalanceManager.instance.getFileNames())
		{
			TextAsset asset = Resources.Load(LocalBalanceDataPath + fileName, typeof(TextAsset)) as TextAsset;
			if (asset == null || string.IsNullOrEmpty(asset.text))
			{
				Debug.Log("Balance data not found: " + fileName);
				return false;
			}
			dict[fileName] = asset.text;
		}
		return Load(dict);
	}

	private static bool Load(Dictionary<string, string> dict)
	{
		try
		{
			return BalanceManager.instance.load(dict);
		}
		catch (System.Exception e)
		{
			Debug.Log("Balance data load failed: " + e.Message);
			return false;
		}
	}
}
