/*
 * Fills one row of the mail list with the sender (or a localized fallback when it is empty), the
 * title, the remaining keep time and a new-mail mark. Read opens the window that matches the mail
 * type.
 */
using UnityEngine;

public class MailItemWidget : MonoBehaviour {
		
	public UILabel labelSender;
	public UILabel labelTitle;
	public UILabel labelRemainTime;
	public GameObject newMark;
	
	private MailSchema _mail;
		
	public void Set( MailSchema mail ) {
		_mail = mail;
			
		if ( string.IsNullOrEmpty(mail.sender) ) {
			labelSender.text = Localizer.LT("code.mailitemwidget.cs.1");
		} else {
			labelSender.text = mail.sender;
		}
        labelTitle.text = MailDescTool.BuildTitle(mail);

        // The send time is the first eight characters of mailUid parsed as hex, times 1000:
        // "0000000a" gives 10, then 10000. A shorter or non-hex uid throws.
        string hex = mail.mailUid.Substring(0, 8);
        long sendTimeSeq = long.Parse(hex, System.Globalization.NumberStyles.HexNumber) * 1000L;
        long curTimeSeq = TimeUtil.GetCurrentServerTick();
		int aliveTime = Core.BalanceManager.getTeamParameter().mailKeepTime;
        labelRemainTime.text = string.Format(Localizer.LT("code.mailitemwidget.cs.2"),
		                                     TimeUtil.GetRemainTimeString(aliveTime - (curTimeSeq - sendTimeSeq), false));
	
		// Mail sent at or before the tick saved on the previous MailScene visit counts as seen.
		if (sendTimeSeq <= MailScene.Instance.LastMailCheckTimeTick) {
			newMark.SetActive(false);
		} else {
			newMark.SetActive(true);
		}
	}
		
	void Read() {
		// Message and MentorSystemEvent share the read window; types not listed open nothing.
		switch( (MailType)_mail.mailType ) {
		case MailType.Gift:
			MailWindow.Show(_mail);
			break;
		case MailType.Message:
			case MailType.MentorSystemEvent:
			MessageReadWindow.Show(_mail);
			break;	
		case MailType.RequestFriend:
			MailAddFriendWindow.Show(_mail);
			break;
		case MailType.InviteToGuild:
			GuildInviteMessageWindow.Show(_mail);
			break;
		case MailType.RequestMentor:
			MailAddMenteeWindow.Show(_mail);
			break;	
		}
	}
}
