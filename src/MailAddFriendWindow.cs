/*
 * Shows a popup for a friend-request mail. Show places the prefab under the UI camera and passes
 * the mail to Set, which fetches the sender's profile into the widget. Accept and Reject both
 * report to MailScene.ConfirmMail and then destroy the popup. The static instance is set in Set
 * and cleared in Close.
 */
using UnityEngine;
using LitJson;

public class MailAddFriendWindow : MonoBehaviour {
	
	private static MailAddFriendWindow instance;
	
	public FriendItemWidget friendItemWidget;	
	
	private MailSchema mMail;

    public static MailAddFriendWindow Instance
    {
        get { return instance; }
    }

	public static void Show( MailSchema mail ) {
		GameObject prefab = ResourceManager.LoadByPath("Ui/_Prefab/Mail/Mail_FriendAdd_Prefab");
		UIUtil.AttachToCamera(prefab);
		MailAddFriendWindow window = prefab.GetComponent<MailAddFriendWindow>();
		window.Set(mail);
	}
	
	void Set( MailSchema mail ) {
		mMail = mail;
		
		GameClient.Instance.FindFriendInfo( mail.sender, delegate(ResponseType responseType, JsonData data) {
			// The reply may arrive after the popup was destroyed. Unity makes a destroyed
			// component compare equal to null, so in that case the widgets are not touched.
			if( this == null ) {
				return true;
			}
			if( responseType == ResponseType.OK ) {
				FriendSchema info = Serialize.deserializeFromJson<FriendSchema>(data["friendInfo"]);
				friendItemWidget.Set(info);
				return true;
			} else if( responseType == ResponseType.BadRequest ) {
				MailScene.Instance.ConfirmMail(mMail,false);
				Close();
				NoticeWindow.Show(
					Localizer.LT("code.mailaddfriendwindow.cs.1"),
					NoticeWindow.NoticeType.Error
				);										
				return true;	
			}
			return false;
		});
			
		instance = this;
	}
	
	void Accept() {
		MailScene.Instance.ConfirmMail(mMail,true);
		Close();		
	}
	
	public void Reject() {
		MailScene.Instance.ConfirmMail(mMail,false);
		Close();
	}
	
	private void Close() {
		instance = null;
		Destroy(gameObject);
	}
		
}
