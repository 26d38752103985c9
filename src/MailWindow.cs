/*
 * Popup for a gift or message mail showing its title, body text and one row per reward. Show
 * places the prefab under the UI camera and calls Set, which fills the labels and then runs
 * ShowReward. Accept confirms the mail through MailScene.ConfirmMail and closes the popup.
 */
using UnityEngine;

public class MailWindow : MonoBehaviour {
	
	private static MailWindow instance;
	public static MailWindow Instance {
		get {
			return instance;
		}
	}
	
	/// <summary>
	/// The enum order must match rewardPrefab. ShowReward casts each array index to this enum to
	/// pick both the field and the prefab, so reordering either one breaks the pairing.
	/// </summary>
	public enum RewardType {
		Gold,
		Crystal,
		HonorPoint,
		Energy,
		Ticket,
		Item,
		ItemRare,
		Monster,
        MonsterRare,
		FastPlay,
		FastGold,
		FastMExp,
		FastMDrop,
		ClearCard,
	}
	
	public GameObject[] rewardPrefab;
	
	public UILabel labelTitle;
	public UILabel labelMessage;
	public UIGrid listReward;
			
	private MailSchema mMail;
		
	public static void Show( MailSchema mail ) {
		GameObject prefab = ResourceManager.LoadByPath("Ui/_Prefab/Mail/MailWindow");
		UIUtil.AttachToCamera(prefab);
		MailWindow window = prefab.GetComponent<MailWindow>();
		window.Set(mail);
	}
	
	void Set( MailSchema mail ) {
		mMail = mail;
				
		labelTitle.text = MailDescTool.BuildTitle(mMail);
		labelMessage.text = string.Empty;
		// Only these types get a body, prefixed with a newline; other types leave it empty.
		if( mMail.mailType == (int)MailType.Message
			|| mMail.mailType == (int)MailType.Gift
			|| mMail.mailType == (int)MailType.MentorSystemEvent
	        || mMail.mailType == (int)MailType.InviteToGuild 
	        ) {
			labelMessage.text = "\n"+MailDescTool.BuildMessage(mMail);
		}
		
		ShowReward();
		
		instance = this;
	}
	
	void ShowReward() {
		// repositionNow asks the grid to lay out its children on a later update, so setting it
		// before the rows are added still covers them.
		listReward.repositionNow = true;
		// Iterates over prefab slots, not reward types. A shorter array skips the later types, and
		// extra slots match no case.
		for( int i = 0 ; i < rewardPrefab.Length ; ++i ) {
			switch( (RewardType)i ) {
			case RewardType.Gold:
				if( mMail.gold > 0 ) {
					GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
					// Plain counts get a leading plus, so gold 50 shows "+50".
					data.GetComponentInChildren<UILabel>().text = "+"+mMail.gold.ToString();
				}
				break;
			case RewardType.Crystal:
				if( mMail.crystal > 0 ) {
					GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
					data.GetComponentInChildren<UILabel>().text = "+"+mMail.crystal.ToString();
				}
				break;	
			case RewardType.HonorPoint:
				if( mMail.honorPoint > 0 ) {
					GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
					data.GetComponentInChildren<UILabel>().text = "+"+mMail.honorPoint.ToString();
				}
				break;						
			case RewardType.Energy:
				if( mMail.energy > 0 ) {
					GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
					data.GetComponentInChildren<UILabel>().text = "+"+mMail.energy.ToString();
				}
				break;
			case RewardType.Ticket:
				if( mMail.ticket > 0 ) {
					GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
					data.GetComponentInChildren<UILabel>().text = "+"+mMail.ticket.ToString();
				}
				break;
			case RewardType.FastPlay:
				if( mMail.fastPlay > 0 ) {
					GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
					// FastPlay uses a localized format instead of the time string used for the
					// other fast rewards.
					data.GetComponentInChildren<UILabel>().text = string.Format(Localizer.LT("code.mailwindow.cs.1"),mMail.fastPlay);
				}
				break;
			case RewardType.FastGold:
				if( mMail.fastGold > 0 ) {
					GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
					// The count is multiplied by 60*60*1000 before being formatted as a remaining
					// time, so 2 becomes 7,200,000.
					data.GetComponentInChildren<UILabel>().text = string.Format("+{0}", TimeUtil.GetRemainTimeString(mMail.fastGold*60*60*1000, true));
				}
				break;	
			case RewardType.FastMExp:
				if( mMail.fastMExp > 0 ) {
					GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
					data.GetComponentInChildren<UILabel>().text = string.Format("+{0}", TimeUtil.GetRemainTimeString(mMail.fastMExp*60*60*1000, true));
				}
				break;	
			case RewardType.FastMDrop:
				if( mMail.fastMDrop > 0 ) {
					GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
					data.GetComponentInChildren<UILabel>().text = string.Format("+{0}", TimeUtil.GetRemainTimeString(mMail.fastMDrop*60*60*1000, true));
				}
				break;
			case RewardType.Item:
				// An itemType of -1 is skipped. Treasure items use the ItemRare slot and all other
				// items use the Item slot.
				if( mMail.itemType != -1 && !Core.ItemTypeUtil.isTreasure( mMail.itemType ) ) {
					GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
					data.GetComponentInChildren<UILabel>().text = MailDescTool.BuildItemGiftName(mMail);
				}
				break;
			case RewardType.ItemRare:
				if( mMail.itemType != -1 && Core.ItemTypeUtil.isTreasure( mMail.itemType ) ) {
					GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
					data.GetComponentInChildren<UILabel>().text = MailDescTool.BuildItemGiftName(mMail);
				}
				break;
			case RewardType.Monster:
				// The grade comes from the mail, or from the race table when the mail's grade is
				// -1 and a race is set. Grade 1 or lower shows here; higher grades show in
				// MonsterRare.
				int one_grade = mMail.monsterGrade;
				if( mMail.monsterRaceType != -1 && one_grade == -1 ) {
					Core.MonsterRaceInfo raceInfo = Core.BalanceManager.getMonsterParameter().findRaceInfo(mMail.monsterRaceType);
					if( raceInfo != null ) {
						one_grade = raceInfo.grade;
					}
				}
				// A grade still at -1 after the lookup adds no row.
				if( one_grade != -1 && one_grade <= 1 ) {		
					GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
					data.GetComponentInChildren<UILabel>().text = MailDescTool.BuildMonsterGiftName(mMail,true);
				}
				break;
            case RewardType.MonsterRare:
				int two_grade = mMail.monsterGrade;
				if( mMail.monsterRaceType != -1 && two_grade == -1 ) {
					Core.MonsterRaceInfo raceInfo = Core.BalanceManager.getMonsterParameter().findRaceInfo(mMail.monsterRaceType);
					if( raceInfo != null ) {
						two_grade = raceInfo.grade;
					}
				}
				if( two_grade != -1 && two_grade > 1 ) {		
					GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
					data.GetComponentInChildren<UILabel>().text = MailDescTool.BuildMonsterGiftName(mMail,true);
				}
                // A monsterGotchaGradeMin/Max range with both values at 0 or above adds its own
                // row in the MonsterRare slot, shown one-based: min 0 and max 2 print as 1 and 3.
                if (mMail.monsterGotchaGradeMin >= 0 && mMail.monsterGotchaGradeMax >= 0)
                {
                    GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
                    data.GetComponentInChildren<UILabel>().text = string.Format(Localizer.LT("code.mailwindow.cs.2"),
                                                                                (mMail.monsterGotchaGradeMin+1), (mMail.monsterGotchaGradeMax+1));
                }
				break;
			case RewardType.ClearCard:
				if( mMail.clearCard > 0 ) {
					GameObject data = NGUITools.AddChild(listReward.gameObject, rewardPrefab[i]);
					data.GetComponentInChildren<UILabel>().text = "+"+mMail.clearCard.ToString();
				}
				break;					
			}
		}
	}
	
	void Accept() {
		// Rewards and list removal happen in MailScene's callback after the server replies.
		MailScene.Instance.ConfirmMail(mMail,true);
		Close();		
	}
	
	public void Close() {
		// Clears the static instance before destroying the popup.
		instance = null;
		Destroy(gameObject);
	}
	
}
