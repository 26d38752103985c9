using UnityEngine;

/// <summary>
/// Asks the player to confirm an account's id and new password before it is changed: Ok answers
/// yes, Cancel no. The window closes before the answer is passed on.
/// </summary>
public class AccountConfirmWindow : MonoBehaviour
{
	public delegate void Callback(bool yes);

	public UILabel labelUserId;
	public UILabel labelPassword;

	private Callback _callback;

	public static void Show(string userId, string password, Callback callback)
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Login/AccountConfirmWindow");
		UIUtil.AttachToCamera(go);
		AccountConfirmWindow window = go.GetComponent<AccountConfirmWindow>();
		window.labelUserId.text = userId;
		window.labelPassword.text = password;
		window._callback = callback;
	}

	void Ok()
	{
		Answer(true);
	}

	void Cancel()
	{
		Answer(false);
	}

	private void Answer(bool yes)
	{
		Destroy(gameObject);
		Callback callback = _callback;
		_callback = null;
		if (callback != null)
		{
			callback(yes);
		}
	}
}
