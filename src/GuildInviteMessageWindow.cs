using UnityEngine;

/// <summary>
/// A guild's invitation mail: the guild and its message. Accept joins (MailScene.ConfirmMail),
/// Reject refuses; both close.
/// </summary>
public class GuildInviteMessageWindow : MonoBehaviour
{
	public UILabel labelTitle;
	public UILabel labelMessage;

	private MailSchema _mail;

	public static void Show(MailSchema mail)
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Mail/GuildInviteMessageWindow");
		UIUtil.AttachToCamera(go);
		GuildInviteMessageWindow window = go.GetComponent<GuildInviteMessageWindow>();
		window._mail = mail;
		window.labelTitle.text = MailDescTool.BuildTitle(mail);
		window.labelMessage.text = MailDescTool.BuildMessage(mail);
	}

	void Accept()
	{
		MailScene.Instance.ConfirmMail(_mail, true);
		Close();
	}

	void Reject()
	{
		MailScene.Instance.ConfirmMail(_mail, false);
		Close();
	}

	void Close()
	{
		Destroy(gameObject);
	}
}
