/*
 * Supplies social providers behind SocialProvider and a singleton manager that owns them.
 * SocialFacebookForPC answers every request locally after a short delay, keeping a token string
 * and users it builds itself. SocialJavaModule forwards requests to a static Android Java class
 * and parks each callback in a field. It completes that callback when the matching public ...Done
 * method receives a JSON result. Both deliver results through coroutines on
 * SocialManager.instance; SocialManager.Init initialises its providers in order, and Default
 * returns the first.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class SocialFacebookForPC : SocialProvider
{
	public override string ProviderName { get { return "facebook"; } }
	public override string AccessToken { get { return accessToken; } }
	public override SocialUser LocalUser { get { return localUser; } }
	public override List<SocialUser> Friends { get { return friends; } }
	/// <summary>
	/// Logged-in state is only a non-empty token: OnRegister sets one, while OnLogout and
	/// OnUnregister empty it.
	/// </summary>
	public override bool IsLoggedIn { get { return !string.IsNullOrEmpty(AccessToken); } }

	private SocialUser localUser;
	private List<SocialUser> friends;
	private string accessToken = string.Empty;

	private delegate void ProcessCallback();
	/// <summary>
	/// Runs callback after waitTime seconds. Every operation of this provider completes this way,
	/// after 0.1 s for init and 1 s for the rest, never synchronously.
	/// </summary>
	private IEnumerator WaitAndProcess(float waitTime, ProcessCallback callback)
	{
		yield return new WaitForSeconds(waitTime);
		callback();
	}

	protected override void OnInit(ResultCallback callback)
	{
		SocialManager.instance.StartCoroutine (WaitAndProcess(0.1f, () => {
			callback(SocialErrorType.Success);
		}));
	}

	protected override void OnRegister(ResultCallback callback)
	{
		SocialManager.instance.StartCoroutine(WaitAndProcess(1, () => {
			accessToken = "abcdefghijklmnopqrstuvwxyz";
			callback(SocialErrorType.Success);
		}
		));
	}

	protected override void OnLogout(ResultCallback callback)
	{
		SocialManager.instance.StartCoroutine(WaitAndProcess(1, () => {
			accessToken = string.Empty;
			if(callback != null)
				callback(SocialErrorType.Success);
		}));
	}

	protected override void OnUnregister(ResultCallback callback)
	{
		SocialManager.instance.StartCoroutine(WaitAndProcess(1, () => {
			accessToken = string.Empty;
			callback(SocialErrorType.Success);
		}));
	}

	protected override void OnLoadLocalUser(ResultCallback callback)
	{
		SocialManager.instance.StartCoroutine(WaitAndProcess(1, () => {
			SocialUser record = new SocialUser("3456", "Test", string.Empty, true);
			
			localUser = record;

			callback(SocialErrorType.Success);
		}));
	}

	protected override void OnLoadFriends(ResultCallback callback)
	{
		SocialManager.instance.StartCoroutine(WaitAndProcess(1, () => {
			List<SocialUser> records = new List<SocialUser>();
			// Builds 199 users with ids 1 to 199. Random.Range(0, 100) returns 0 to 99, so each
			// user has a 10 in 100 chance of being marked installed, and only installed users get
			// a team name.
			for (int i = 1; i < 200; ++i) {
				SocialUser record = new SocialUser(i.ToString(), "Test" + i.ToString(), string.Empty, (UnityEngine.Random.Range(0, 100) < 10) ? true : false);
				if (record.Installed)
				{
					record.TeamNames.Add("Team" + i.ToString());
				}
				records.Add(record);
			}
			
			friends = records;

			callback(SocialErrorType.Success);
		}));
	}

	protected override void OnSendMessage(string receiverId, string message, ResultCallback callback)
	{
		SocialManager.instance.StartCoroutine(WaitAndProcess(1, () => {
			callback(SocialErrorType.Success);
		}));
	}
}

public class SocialJavaModule : SocialProvider
{
	private AndroidJavaClass jc = null;
	/// <summary>
	/// Creates the Java class handle on first use and reuses it afterwards. ProviderName,
	/// AccessToken and IsLoggedIn query Java on every read instead of caching.
	/// </summary>
	private AndroidJavaClass Jc {
		get {
			if(jc == null) {
				jc = new AndroidJavaClass("net.galrario.gundo.plugins.Social");
			}
			return jc;
		}
	}

	public override string ProviderName { get { return Jc.CallStatic<string>("jniGetProviderName"); } }
	public override string AccessToken { get { return Jc.CallStatic<string>("jniGetAccessToken"); } }
	public override SocialUser LocalUser { get { return localUser; } }
	public override List<SocialUser> Friends { get { return friends; } }
	public override bool IsLoggedIn { get { return Jc.CallStatic<bool>("jniIsLoggedIn"); } }

	private SocialUser localUser;
	private List<SocialUser> friends;

	private bool isInit = false;
	/// <summary>
	/// One pending callback per operation: a second request before the Done call replaces the first
	/// callback. Each Done method clears its field after dispatching.
	/// </summary>
	private ResultCallback registerCallback = null;
	private ResultCallback loadLocalUserCallback = null;
	private ResultCallback loadFriendsCallback = null;
	private ResultCallback sendMessageCallback = null;

	/// <summary>
	/// Every result, immediate ones included, reaches the caller 0.1 s later through a coroutine,
	/// so callers never get a synchronous answer.
	/// </summary>
	private void DelayedCallback(ResultCallback callback, int errorCode)
	{
		SocialManager.instance.StartCoroutine(DelayedCallbackCoroutine(callback, errorCode));
	}

	private IEnumerator DelayedCallbackCoroutine(ResultCallback callback, int errorCode)
	{
		yield return new WaitForSeconds(0.1f);
		callback(errorCode);
	}

	protected override void OnInit(ResultCallback callback)
	{
		if (isInit)
		{
			DelayedCallback(callback, SocialErrorType.Success);
			return;
		}
		
		bool supported = Jc.CallStatic<bool>("jniIsSupported");
		if (!supported)
		{
			DelayedCallback(callback, SocialErrorType.Failed);
			return;
		}
		
		// isInit becomes true only when this delayed callback runs, so other operations called
		// within the following 0.1 s still get NotInitialized.
		DelayedCallback(delegate(int errCode) {
			isInit = true;
			return callback(errCode);
		}, SocialErrorType.Success);
	}

	protected override void OnRegister(ResultCallback callback)
	{
		if (!isInit) {
			DelayedCallback(callback, SocialErrorType.NotInitialized);
			return;
		}
		
		// Being logged in already counts as success without any Java call.
		if (IsLoggedIn) {
			DelayedCallback(callback, SocialErrorType.Success);
			return;
		}
		
		registerCallback = callback;
		Jc.CallStatic("jniRegister");
	}

	/// <summary>
	/// A missing resultCode reads as -1 and fails. A zero code while Java still reports no login is
	/// treated as a cancellation, and only a zero code with a login gives Success.
	/// </summary>
	public void OnRegisterDone(string arg)
	{
		JsonData json = JsonMapper.ToObject (arg);
		int resultCode = json.OptInt("resultCode", -1);

		if(resultCode != 0) {
			DelayedCallback(registerCallback, SocialErrorType.Failed);
		}
		else if (!IsLoggedIn) {
			DelayedCallback(registerCallback, SocialErrorType.UserCancelledAction);
		}
		else {
			DelayedCallback(registerCallback, SocialErrorType.Success);
		}
		
		registerCallback = null;
	}

	protected override void OnLogout(ResultCallback callback)
	{
		if (!isInit) {
			DelayedCallback(callback, SocialErrorType.NotInitialized);
			return;
		}
		
		if (!IsLoggedIn) {
			DelayedCallback(callback, SocialErrorType.Success);
			return;
		}
		
		// Success is reported after jniLogout without waiting for any Java result, and only when a
		// callback was supplied.
		Jc.CallStatic("jniLogout");
		if(callback!= null)
			DelayedCallback(callback, SocialErrorType.Success);
	}

	/// <summary>
	/// Missing fields default to empty strings or false; a missing or empty id yields null.
	/// </summary>
	private SocialUser CreateSocialUserFromJsonObject(JsonData jsonData)
	{
		string id = jsonData.Contains("id")? jsonData.GetString("id"): string.Empty;
		string name = jsonData.Contains("name")? jsonData.GetString("name"): string.Empty;
		string pictureUrl = jsonData.Contains("pictureUrl")? jsonData.GetString("pictureUrl"): string.Empty;
		bool installed = jsonData.Contains("installed")? jsonData.GetBool("installed"): false;
		
		if (string.IsNullOrEmpty(id))
			return null;
		
		return new SocialUser(id, name, pictureUrl, installed);
	}

	protected override void OnLoadLocalUser(ResultCallback callback)
	{
		if (!isInit)
		{
			DelayedCallback(callback, SocialErrorType.NotInitialized);
			return;
		}
		
		loadLocalUserCallback = callback;
		Jc.CallStatic("jniLoadLocalUser");
	}

	/// <summary>
	/// Fails on a non-zero code, a missing localUser object or one without an id; in each failure
	/// case the previously loaded local user is kept.
	/// </summary>
	public void OnLoadLocalUserDone(string arg)
	{
		JsonData json = JsonMapper.ToObject (arg);
		int resultCode = json.OptInt("resultCode", -1);
		if (resultCode != 0) {
			DelayedCallback(loadLocalUserCallback, SocialErrorType.Failed);
		} else {
			JsonData jsonLocalUser = json.OptObject("localUser", null);
			if(jsonLocalUser != null) {
				SocialUser localUser = CreateSocialUserFromJsonObject(jsonLocalUser);
				if(localUser != null) {
					this.localUser = localUser;
					
					DelayedCallback(loadLocalUserCallback, SocialErrorType.Success);
				}
				else {
					DelayedCallback(loadLocalUserCallback, SocialErrorType.Failed);
				}
			}
			else {
				DelayedCallback(loadLocalUserCallback, SocialErrorType.Failed);
			}
		}
		
		loadLocalUserCallback = null;
	}

	protected override void OnLoadFriends(ResultCallback callback)
	{
		if (!isInit)
		{
			DelayedCallback(callback, SocialErrorType.NotInitialized);
			return;
		}
		
		loadFriendsCallback = callback;
		Jc.CallStatic("jniLoadFriends");
	}

	/// <summary>
	/// On success the friend list is replaced as a whole with the parsed entries. A non-zero code
	/// or a missing friends array fails and leaves the old list in place.
	/// </summary>
	public void OnLoadFriendsDone(string arg)
	{
		JsonData json = JsonMapper.ToObject (arg);
		int resultCode = json.OptInt("resultCode", -1);
		if (resultCode != 0) {
			DelayedCallback(loadFriendsCallback, SocialErrorType.Failed);
		} else {
			JsonData jsonFriendList = json.OptArray("friends", null);
			if(jsonFriendList != null) {
				var users = new List<SocialUser>();
				for(int i=0; i < jsonFriendList.Count; ++i) {
					JsonData jsonFriend = jsonFriendList[i];
					if(jsonFriend != null) {
						SocialUser user = CreateSocialUserFromJsonObject(jsonFriend);
						
						users.Add(user);
					}
				}
				
				friends = users;
				DelayedCallback(loadFriendsCallback, SocialErrorType.Success);
			}
			else {
				DelayedCallback(loadFriendsCallback, SocialErrorType.Failed);
			}
		}
		
		loadFriendsCallback = null;
	}

	protected override void OnSendMessage(string receiverId, string message, ResultCallback callback)
	{
		if (!isInit)
		{
			DelayedCallback(callback, SocialErrorType.NotInitialized);
			return;
		}
		
		sendMessageCallback = callback;
		// The receiver id and message go to Java as they are; the outcome arrives later through
		// OnSendMessageDone.
		Jc.CallStatic("jniSendMessage", receiverId, message);
	}

	public void OnSendMessageDone(string arg)
	{
		JsonData json = JsonMapper.ToObject (arg);
		int resultCode = json.OptInt("resultCode", -1);
		if (resultCode != 0) {
			DelayedCallback(sendMessageCallback, SocialErrorType.Failed);
		}
		else {
			DelayedCallback(sendMessageCallback, SocialErrorType.Success);
		}
		
		sendMessageCallback = null;
	}
}

public class SocialManager : MonoBehaviour
{
	private static SocialManager mInstance = null;
	private bool initialized;
	private SocialProvider[] providers;
	public static SocialManager instance {
		get {
			if (mInstance == null) {
				mInstance = FindObjectOfType(typeof(SocialManager)) as SocialManager;
				
				if (mInstance == null) {
					GameObject obj = new GameObject("SocialManager");
					mInstance = obj.AddComponent<SocialManager>();
				}
			}
			
			return mInstance;
		}
	}

	private void Awake()
	{
		// Create default provider
		GameObject goDefault = new GameObject("SocialDefault");
		// Awake registers a single provider, SocialFacebookForPC, on a child object. Because that
		// object is parented under the manager, it persists with the manager through
		// DontDestroyOnLoad.
		providers = new SocialProvider[1];
		
		var defaultProvider = goDefault.AddComponent<SocialFacebookForPC>();
		providers[0] = defaultProvider;
		
		// Set parent propery
		goDefault.transform.parent = gameObject.transform;
		
		DontDestroyOnLoad (gameObject);
	}

	// Initialize
	public delegate void InitCallback();
	
	/// <summary>
	/// Initialises providers strictly in index order and starts the next one only from the previous
	/// one's callback. That callback's errorCode is ignored, so a failing provider does not stop
	/// the chain, and null slots are skipped.
	/// </summary>
	private void RecurseInitProvider(int index, InitCallback callback)
	{
		if (index >= providers.Length) {
			callback();
			return;
		}

		if (providers[index] != null)
		{
			providers[index].Init((int errorCode)=>
			{
				RecurseInitProvider(index+1, callback);
				return true;
			});
		}
		else
		{
			RecurseInitProvider(index +1, callback);
		}
	}
	
	/// <summary>
	/// Once a chain has completed, later calls invoke the callback at once, synchronously;
	/// initialized is set only when the chain finishes.
	/// </summary>
	public void Init(InitCallback callback)
	{
		if (initialized) {
			callback();
			return;
		}
		
		RecurseInitProvider(0, delegate() {
			initialized = true;
			
			// Invoke the callback
			callback();
		});
	}

	private void Start() {
		
	}

	private void Update() {
		
	}

	/// <summary>
	/// Goes through instance, so reading it may create the manager and, through Awake, its default
	/// provider.
	/// </summary>
	public static SocialProvider Default { get { return instance.providers[0]; } }
}

public class SocialErrorType
{
	/// <summary>
	/// Zero means success and negative values are failures. The Java results carry their own
	/// resultCode, where only 0 counts as success.
	/// </summary>
	public const int Success = 0;
	public const int NotInitialized = -1;
	public const int Failed = -2;
	public const int UserCancelledAction = -3;
}
