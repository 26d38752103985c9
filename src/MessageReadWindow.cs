using UnityEngine;

/// <summary>
/// A message mail: its sender and text. Confirm takes it off the mailbox (MailScene.ConfirmMail)
/// and closes; Close closes.
/// </summary>
public class MessageReadWindow : MonoBehaviour
{
	public UILabel labelSender;
	public UILabel labelMessage;

	private MailSchema _mail;

	public static void Show(MailSchema mail)
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Mail/MessageReadWindow");
		UIUtil.AttachToCamera(go);
		MessageReadWindow window = go.GetComponent<MessageReadWindow>();
		window._mail = mail;
		window.labelSender.text = MailDescTool.BuildSender(mail);
		window.labelMessage.text = MailDescTool.BuildMessage(mail);
	}

	void Confirm()
	{
		MailScene.Instance.ConfirmMail(_mail, true);
		Close();
	}

	void Close()
	{
		Destroy(gameObject);
	}
}
