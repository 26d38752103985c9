/*
 * Shows a notice that must be agreed to before account creation continues. ShowWindow starts with
 * the checkbox unchecked and only the disabled button visible. OnCheck swaps the two buttons to
 * follow the checkbox. OnOK clears the instance, runs the stored callback and destroys the window.
 */
using UnityEngine;
using LitJson;

public class CreateAccountLimitNoticeWindow : MonoBehaviour
{
    private static CreateAccountLimitNoticeWindow instance;
    
	public UICheckbox chkAgree;
	
	/// <summary>
	/// Only one of ok and notOk is active at a time; the other is set to the opposite state.
	/// </summary>
	public GameObject ok;
	public GameObject notOk;
	
	private CreateAccountLimitNoticeWindowCallback resultCallback;
	
	public static CreateAccountLimitNoticeWindow Instance
	{
		get {
			return CreateAccountLimitNoticeWindow.instance;
		}
	}

	public static void Show(CreateAccountLimitNoticeWindowCallback callback)
	{
		GameObject windowObject = ResourceManager.LoadByPath("Ui/_Prefab/Login/CreateAccountLimitNotice_Prefab");
		CreateAccountLimitNoticeWindow window = windowObject.GetComponent("CreateAccountLimitNoticeWindow") as CreateAccountLimitNoticeWindow;
		UIUtil.AttachToCamera(windowObject);
		windowObject.transform.localPosition = Vector3.zero;
		windowObject.transform.localScale = Vector3.one;
		window.ShowWindow(callback);
	}

	private void ShowWindow(CreateAccountLimitNoticeWindowCallback cb)
	{
		resultCallback = cb;
		
		// 체크 박스 초기화 
		chkAgree.startsChecked = false;
		// Both the start state and the current state are reset, so the box always opens unchecked.
		chkAgree.isChecked = false;
		
		// 확인 버튼 초기화
		ok.SetActive(false);
		notOk.SetActive(true);
		
		instance = this;
	}
	
	private void OnCheck()
	{
		// 체크 박스를 체크한 상태
		if(chkAgree.isChecked)
		{
			// Checking the box reveals the working button; unchecking brings the disabled one
			// back.
			ok.SetActive(true);
			notOk.SetActive(false);
		}
		// 체크 박스가 체크 해제된 상태
		else
		{
			ok.SetActive(false);
			notOk.SetActive(true);
		}		
	}
	
	private void OnOK()
	{
		instance = null;
		
		// The callback runs before the window is destroyed.
		resultCallback();
		
		Destroy(this.gameObject);
	}
}
