using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A social network the game signs in to (ExSocial.cs holds the providers and SocialManager).
/// Each call answers through its ResultCallback with a SocialErrorType code.
/// </summary>
public abstract class SocialProvider : MonoBehaviour
{
	public abstract string ProviderName { get; }
	public abstract string AccessToken { get; }
	public abstract SocialUser LocalUser { get; }
	public abstract List<SocialUser> Friends { get; }
	public abstract bool IsLoggedIn { get; }

	public void Init(ResultCallback callback)
	{
		OnInit(callback);
	}

	public void Logout(ResultCallback callback)
	{
		OnLogout(callback);
	}

	protected abstract void OnInit(ResultCallback callback);
	protected abstract void OnRegister(ResultCallback callback);
	protected abstract void OnLogout(ResultCallback callback);

	/// <summary>
	/// A provider that cannot take the game off the user's account only logs out.
	/// </summary>
	protected virtual void OnUnregister(ResultCallback callback)
	{
		OnLogout(callback);
	}

	protected abstract void OnLoadLocalUser(ResultCallback callback);
	protected abstract void OnLoadFriends(ResultCallback callback);
	protected abstract void OnSendMessage(string receiverId, string message, ResultCallback callback);
}
