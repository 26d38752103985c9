using UnityEngine;

/// <summary>
/// Facts about the device and the installed package, for the servers and the store pages.
/// </summary>
public static class PlatformUtil
{
	private const string DeviceIdKey = "PlatformUtil.DeviceId";

	public static string GetPlatform()
	{
		return Application.platform.ToString();
	}

	/// <summary>
	/// An id made once for this installation and kept in the preferences.
	/// </summary>
	public static string GetDeviceId()
	{
		string id = PlayerPrefs.GetString(DeviceIdKey, string.Empty);
		if (string.IsNullOrEmpty(id))
		{
			id = System.Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString(DeviceIdKey, id);
			PlayerPrefs.Save();
		}
		return id;
	}

	public static string GetUDID()
	{
		return GetDeviceId();
	}

	/// <summary>
	/// Empty: the address of a network card is not read here.
	/// </summary>
	public static string GetMacAddr()
	{
		return string.Empty;
	}

	public static string GetPackageName()
	{
		return Application.bundleIdentifier;
	}
}
