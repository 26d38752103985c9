using UnityEngine;

/// <summary>
/// Asks what to do with unsaved tactics when leaving them: Save, DontSave, or Cancel to stay. The
/// window closes before the answer is passed on.
/// </summary>
public class EditTacticsConfirmWindow : MonoBehaviour
{
	public enum CallbackResult
	{
		Save,
		DontSave,
		Cancel,
	}

	private System.Action<CallbackResult> _callback;

	public static void Show(System.Action<CallbackResult> callback)
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Tactics/EditTacticsConfirmWindow");
		UIUtil.AttachToCamera(go);
		go.GetComponent<EditTacticsConfirmWindow>()._callback = callback;
	}

	void Save()
	{
		Answer(CallbackResult.Save);
	}

	void DontSave()
	{
		Answer(CallbackResult.DontSave);
	}

	void Cancel()
	{
		Answer(CallbackResult.Cancel);
	}

	private void Answer(CallbackResult result)
	{
		Destroy(gameObject);
		System.Action<CallbackResult> callback = _callback;
		_callback = null;
		if (callback != null)
		{
			callback(result);
		}
	}
}
