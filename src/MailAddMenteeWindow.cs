/*
 * Shows a popup for a mentor-request mail from mail.sender. Show places the prefab under the UI
 * camera and calls Set, which looks up the sender through FindFriendInfo and fills the widget.
 * Accept and Reject forward the choice to MailScene.ConfirmMail and then destroy the popup,
 * clearing the static instance.
 */
using UnityEngine;
using LitJson;

public class MailAddMenteeWindow : MonoBehaviour {
	
	private static MailAddMenteeWindow instance;
	
	public FriendItemWidget friendItemWidget;	
	
	private MailSchema mMail;

    public static MailAddMenteeWindow Instance
    {
        get { return instance; }
    }

	public static void Show( MailSchema mail ) {
		GameObject prefab = ResourceManager.LoadByPath("Ui/_Prefab/Mail/Mail_MenteeAdd_Prefab");
		UIUtil.AttachToCamera(prefab);
		MailAddMenteeWindow window = prefab.GetComponent<MailAddMenteeWindow>();
		window.Set(mail);
	}
	
	void Set( MailSchema mail ) {
		mMail = mail;
		
		GameClient.Instance.FindFriendInfo( mail.sender, delegate(ResponseType responseType, JsonData data) {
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
					Localizer.LT("code.mailaddmenteewindow.cs.1"),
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
