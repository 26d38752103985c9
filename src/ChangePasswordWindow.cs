/*
 * Shows a change-password popup and sends the change to the server. Show loads the prefab and
 * registers the instance. Ok checks both fields, hides the popup while the account confirmation
 * window is open, then sends the request. On success the new password is saved locally and the
 * popup closes. On failure an error notice is shown and the popup stays open.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using LitJson;

public class ChangePasswordWindow : MonoBehaviour
{
    /// <summary>
    /// Set in ShowWindow and cleared in Close, so Instance is null whenever no popup is open.
    /// </summary>
    private static ChangePasswordWindow instance;

    public UILabel labelOldPw;
    public UILabel labelNewPw;

    public static ChangePasswordWindow Instance
    {
        get {
            return ChangePasswordWindow.instance;
        }
    }

    public static void Show()
    {
        GameObject windowObject = ResourceManager.LoadByPath("Ui/_Prefab/Login/Login_ChangePW_Prefab");
        ChangePasswordWindow window = windowObject.GetComponent("ChangePasswordWindow") as ChangePasswordWindow;
        UIUtil.AttachToCamera(windowObject);
        windowObject.transform.localPosition = Vector3.zero;
        windowObject.transform.localScale = Vector3.one;
        window.ShowWindow();
    }

    private void ShowWindow()
    {
        ChangePasswordWindow.instance = this;
    }

    public void Ok()
    {
        // Both passwords must be 6 to 12 ASCII letters or digits. For example, "abc12" fails with
        // five characters, while "abc123" passes.
        Regex regex = new Regex ("^[a-zA-Z0-9]{6,12}$");
        if (regex.IsMatch (labelOldPw.text) == false || regex.IsMatch(labelNewPw.text) == false)
        {
            NoticeWindow.Show(Localizer.LT("code.changepasswordwindow.cs.1"), NoticeWindow.NoticeType.Error);
            return ;
        }

        // The popup is hidden while the confirmation window is up, and it reappears whichever
        // answer is given.
        gameObject.SetActive (false);
        AccountConfirmWindow.Show(Session.Instance.UserId, labelNewPw.text, delegate(bool yes) {
            gameObject.SetActive (true);
            if (yes) {
                GameRequestCallback callback = delegate(ResponseType responseType, JsonData data) {
                    if (responseType == ResponseType.OK)
                    {
                        // The new password is stored locally only after the server accepts the
                        // change.
                        LocalSaveData.UserPassword = labelNewPw.text;
                        NoticeWindow.Show(Localizer.LT("code.changepasswordwindow.cs.2"), NoticeWindow.NoticeType.Info);
                        Close();
                        return true;
                    }
                    string errCode = GameClient.GetSpecifiedErrorMsg(responseType, data);
                    // The "WrongPw" error code gets its own message; every other failure shows a
                    // general error.
                    if (errCode == "WrongPw")
                    {
                        NoticeWindow.Show(Localizer.LT("code.changepasswordwindow.cs.3"), NoticeWindow.NoticeType.Error);
                    }
                    else
                    {
                        NoticeWindow.Show(Localizer.LT("code.changepasswordwindow.cs.4"), NoticeWindow.NoticeType.Error);
                    }
                    return true;
                };
                GameClient.Instance.ChangeAccountPassword(labelOldPw.text, labelNewPw.text, callback);
            }
        });
    }

    public void Close()
    {
        ChangePasswordWindow.instance = null;
        Object.DestroyObject(gameObject);
    }

}
