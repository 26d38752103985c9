using UnityEngine;

/// <summary>
/// The game's options: ChangePassword opens the password window, Close closes.
/// </summary>
public class OptionWindow : MonoBehaviour
{
	public static void Show()
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Option/OptionWindow");
		UIUtil.AttachToCamera(go);
	}

	void ChangePassword()
	{
		ChangePasswordWindow.Show();
	}

	void Close()
	{
		Destroy(gameObject);
	}
}
