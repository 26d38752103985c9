using UnityEngine;
using System;

/// <summary>
/// Settings and small state kept on the device through PlayerPrefs. A "today" flag holds only on
/// the local day it was set.
/// </summary>
public static class LocalSaveData
{
	/// <summary>
	/// The stage and level last picked on the world map; -1 for none.
	/// </summary>
	public class WorldMapCursorData
	{
		public int StageId = -1;
		public int LevelIdx = -1;
	}

	/// <summary>
	/// The cursor is read from PlayerPrefs once. Later changes to its fields stay in memory until
	/// SaveWorldMapCursor runs.
	/// </summary>
	private static WorldMapCursorData _worldMapCursor;

	public static WorldMapCursorData WorldMapCursor
	{
		get
		{
			if (_worldMapCursor == null)
			{
				_worldMapCursor = new WorldMapCursorData();
				_worldMapCursor.StageId = PlayerPrefs.GetInt("WorldMapCursor.StageId", -1);
				_worldMapCursor.LevelIdx = PlayerPrefs.GetInt("WorldMapCursor.LevelIdx", -1);
			}
			return _worldMapCursor;
		}
	}

	public static void SaveWorldMapCursor()
	{
		PlayerPrefs.SetInt("WorldMapCursor.StageId", WorldMapCursor.StageId);
		PlayerPrefs.SetInt("WorldMapCursor.LevelIdx", WorldMapCursor.LevelIdx);
		// PlayerPrefs.Save writes to disk at once, so the values survive the app being killed.
		PlayerPrefs.Save();
	}

	public static void ClearWorldMapCursor()
	{
		WorldMapCursor.StageId = -1;
		WorldMapCursor.LevelIdx = -1;
		SaveWorldMapCursor();
	}

	public static string LastServerName
	{
		get { return PlayerPrefs.GetString("LastServerName", string.Empty); }
		set { SetString("LastServerName", value); }
	}

	public static string UserID
	{
		get { return PlayerPrefs.GetString("UserID", string.Empty); }
		set { SetString("UserID", value); }
	}

	public static string UserPassword
	{
		get { return PlayerPrefs.GetString("UserPassword", string.Empty); }
		set { SetString("UserPassword", value); }
	}

	/// <summary>
	/// How many server status checks have succeeded on this device.
	/// </summary>
	public static int GetServerStatusTryCount
	{
		get { return PlayerPrefs.GetInt("GetServerStatusTryCount", 0); }
		set { SetInt("GetServerStatusTryCount", value); }
	}

	public static int CostumeType
	{
		get { return PlayerPrefs.GetInt("CostumeType", 0); }
		set { SetInt("CostumeType", value); }
	}

	public static long LastMailCheckTimeTick
	{
		get
		{
			long tick;
			// The tick is stored as a string because PlayerPrefs has no long type. An unreadable
			// value reads as 0.
			return long.TryParse(PlayerPrefs.GetString("LastMailCheckTimeTick", "0"), out tick) ? tick : 0;
		}
		set { SetString("LastMailCheckTimeTick", value.ToString()); }
	}

	public static bool ShowFirstTargetingLine
	{
		// Bools are kept as 0 or 1, and any nonzero value reads as true.
		get { return PlayerPrefs.GetInt("ShowFirstTargetingLine", 0) != 0; }
		set { SetInt("ShowFirstTargetingLine", value ? 1 : 0); }
	}

	public static bool TurnedOnFastPlay
	{
		get { return PlayerPrefs.GetInt("TurnedOnFastPlay", 0) != 0; }
		set { SetInt("TurnedOnFastPlay", value ? 1 : 0); }
	}

	public static bool DontShowEventImagesToday
	{
		get { return IsToday("DontShowEventImagesDate"); }
		set { SetToday("DontShowEventImagesDate", value); }
	}

	public static bool DontShowGuideToTheVictoryToday
	{
		get { return IsToday("DontShowGuideToTheVictoryDate"); }
		set { SetToday("DontShowGuideToTheVictoryDate", value); }
	}

	public static string GetString(string key)
	{
		return PlayerPrefs.GetString(key, string.Empty);
	}

	public static void SetString(string key, string value)
	{
		// Null is stored as an empty string, which is also what GetString returns for a missing
		// key.
		PlayerPrefs.SetString(key, value ?? string.Empty);
		PlayerPrefs.Save();
	}

	private static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}

	private static bool IsToday(string key)
	{
		// A flag set before local midnight reads false after it, because the stored date no longer
		// matches.
		return PlayerPrefs.GetString(key, string.Empty) == DateTime.Now.ToString("yyyy-MM-dd");
	}

	private static void SetToday(string key, bool value)
	{
		// Clearing stores an empty string, which never equals a formatted date.
		SetString(key, value ? DateTime.Now.ToString("yyyy-MM-dd") : string.Empty);
	}
}
