/*
 * Mail scene controller that loads the mailbox, chooses which category tab to show and applies the
 * server's answer when a mail is accepted or rejected. Init runs once per entry from OnPreLoad. It
 * shows General at once, records the previous visit time for the new-mail marks, then requests the
 * mail list and switches to the fullest category. ConfirmMail is called by the mail popups; its
 * callback updates the session and removes the mail locally before refreshing the list. BackToPrev
 * clears the init flag so the next entry loads again.
 */
using UnityEngine;

public class MailScene : UnifiedSceneBase {
	
	private static MailScene _instance;
	/// <summary>
	/// Found with FindObjectOfType on first use and cached. It is null while no MailScene exists.
	/// </summary>
	public static MailScene Instance {
		get {
			if( _instance != null ) {
				return _instance;	
			}
			_instance = Object.FindObjectOfType(typeof(MailScene)) as MailScene;
			return _instance;
		}
	}
	
	public UICheckbox[] menus;	
	public BadgeWidget[] badges;	
	public MailListWidget mailList;
		
	/// <summary>
	/// Set once the mail list request is sent, so later OnPreLoad calls skip Init until BackToPrev
	/// resets it.
	/// </summary>
	private bool _inited = false;
	
	/// <summary>
	/// Server tick of the previous mailbox visit. MailItemWidget compares send times against it.
	/// </summary>
	private long lastMailCheckTimeTick;
	public long LastMailCheckTimeTick { get { return lastMailCheckTimeTick; } }
	
	void Init() {
		if( _inited ) {
			return;	
		}
		
		// 최초진입시 일반메일목록을 보여준다.
		menus[0].startsChecked = true;
		menus[0].isChecked = true;
		SelectGeneral();
		
		// The old value must be read before the save is set to now; otherwise every mail would
		// look already seen.
		lastMailCheckTimeTick =  LocalSaveData.LastMailCheckTimeTick;
		LocalSaveData.LastMailCheckTimeTick = TimeUtil.GetCurrentServerTick();
		
		GameRequestCallback callback = delegate( ResponseType responseType, LitJson.JsonData response ) {
			if( responseType == ResponseType.OK ) {
				long tick = (long)response["curTick"];
				TimeManager.Instance.SyncTick(tick);				
				LitJson.JsonData mailListData = response["mailList"];
				// The server's list replaces the session list wholesale and is sorted before any
				// tab is loaded from it.
				Session.Instance.teamInfo.mailList = Serialize.deserializeListFromJson<MailSchema>(mailListData);
				Session.Instance.teamInfo.sortMailByTime();

				// 메일이 많이 왔던 카테고리를 보여준다.
				int max = -1;
				MailCategoryType maxCategory = MailCategoryType.General;
				for( int i = 0 ; i < 3 ; ++i ) {
					int count = Session.Instance.teamInfo.getMailCount( (MailCategoryType)i );
					if( max < count ) {
						max = count;
						maxCategory = (MailCategoryType)i;
					}
				}
				switch( maxCategory ) {
				case MailCategoryType.General:
					SelectGeneral();
					break;
				case MailCategoryType.Gift:
					SelectGift();
					break;
				case MailCategoryType.Etc:
					SelectEtc();
					break;
				}
				// Checks the tab for the chosen category; menus are indexed by the enum value.
				menus[(int)maxCategory].isChecked = true;
				
				return true;
			}
			return false;
		};
		GameClient.Instance.GetMailList(callback);
		
		_inited = true;
	}
		
	public override SceneType SceneType {
		get { return SceneType.Mail;	}
	}
	
	protected override void OnPreLoad() {
		Init();
	}
	
	protected override void OnPostLoad() {}	
	protected override void OnClose() {
	}
		
	void SelectGeneral() {		
		mailList.Load(MailCategoryType.General);
		UpdateBadge(MailCategoryType.General);
	}
	
	void SelectGift() {
		mailList.Load(MailCategoryType.Gift);
		UpdateBadge(MailCategoryType.Gift);
	}
	
	void SelectEtc() {
		mailList.Load(MailCategoryType.Etc);
		UpdateBadge(MailCategoryType.Etc);
	}
	
	void UpdateBadge( MailCategoryType current ) {
		// Badges are indexed by category value. The open category's badge is hidden, and every
		// other badge shows its mail count, or is hidden at zero.
		for( int i = 0; i < badges.Length ; ++i ) {
			if( i == (int)current ) {
				badges[i].gameObject.SetActive(false);
				continue;
			}
			int count = Session.Instance.teamInfo.getMailCount( (MailCategoryType)i );
			if( count > 0 ) {
				badges[i].gameObject.SetActive(true);
				badges[i].Set(count);
			} else {
				badges[i].gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Sends the accept or reject choice for a mail to the server; all local changes happen in the
	/// callback.
	/// </summary>
	public void ConfirmMail( MailSchema mail, bool accept )  {
		GameRequestCallback callback = delegate( ResponseType responseType, LitJson.JsonData response ) {			
			// 친추 및 멘토요청, 길드초대는 수락/거절 모두 동일하게 로컬에서 바로 지워준다.
			if( responseType == ResponseType.OK ) {				
				UISoundPack.Instance.PlaySound(UISoundType.MailBoxAccept);
				// Gift replies carry a server tick and reward data. ApplyGiftRewardFromJson
				// applies them to the session, and its out values are not used further here.
				if( mail.mailType == (int)MailType.Gift ) {

					long tick = (long)response["curTick"];
					TimeManager.Instance.SyncTick(tick);
					// 결과처리
					int clientFileTeamParameterChanged;
					int clientFileMonsterParameterChanged;
					int clientTableMapStageChanged;
					int clientTable_MapStageClien_ptChanged;	
					int clientTable_SkillChanged;
					int clientTable_ProductShopChanged;
					int clientTable_LocalizationChanged;
					
					int clientFile_GameModeParamChanged;
					int clientTable_GameEventPeroidChanged;
					int deltaClearCard;
					
					MailSchema changedRewardInfo;
					
					Session.Instance.ApplyGiftRewardFromJson(response,
					                                         out clientFileTeamParameterChanged,
					                                         out clientFileMonsterParameterChanged,
					                                         out clientTableMapStageChanged,
					                                         out clientTable_MapStageClien_ptChanged,
					                                         out clientTable_SkillChanged,
					                                         out clientTable_ProductShopChanged,
					                                         out clientTable_LocalizationChanged,
					                                         out clientFile_GameModeParamChanged,
					                                         out clientTable_GameEventPeroidChanged,
					                                         out deltaClearCard,
					                                         out changedRewardInfo);

					InfoBar.Refresh();
					
					// 기존 정책상 힐공통에서 한종류의 메일지급만 포함되어있으므로 하나만 체크하도록 한다.
					if( mail.gold > 0 ) {
						RewardWindow.Show_Gold(mail.gold, delegate() { return; });
					} else if( mail.crystal > 0 ) {
						RewardWindow.Show_Crystal(mail.crystal, delegate() { return; });						
					} else if( mail.honorPoint > 0 ) {
						RewardWindow.Show_HonorPoint(mail.honorPoint, delegate() { return; });						
					} else if( mail.clearCard > 0 ) {
						RewardWindow.Show_ClearCard(mail.clearCard, delegate() { return; });
					}else if( mail.energy > 0 ) {
						RewardWindow.Show_Energy(mail.energy, delegate() { return; });						
					} else if( mail.ticket > 0 ) {
						RewardWindow.Show_Ticket(mail.ticket, delegate() { return; });
					} else if( mail.fastPlay > 0 ) {
						RewardWindow.Show_FastPlay(mail.fastPlay, delegate() { return; });
					} else if( mail.fastGold > 0 ) {
						RewardWindow.Show_FastGold(mail.fastGold, mail.fastGoldRate, mail.fastGoldType, delegate() { return; });
					} else if( mail.fastMExp > 0 ) {
						RewardWindow.Show_FastMExp(mail.fastMExp, mail.fastMExpRate, mail.fastMExpType, delegate() { return; });
					} else if( mail.fastMDrop > 0 ) {
						RewardWindow.Show_FastMDrop(mail.fastMDrop, mail.fastMDropRate, mail.fastMDropType, delegate() { return; });
					}
					else if( response.Contains("addedItem") ) {
						// The added item goes through applyItemRewards as a one-element list, and
						// the window shows the first returned entry.
						Core.ItemSchema schema = Serialize.deserializeFromJson<Core.ItemSchema>(response["addedItem"].ToJson(false,true));
						System.Collections.Generic.List<Core.ItemSchema> _schema = new System.Collections.Generic.List<Core.ItemSchema>();
						_schema.Add( schema );
						System.Collections.Generic.List<Core.ItemSchema> receiveList = Session.Instance.applyItemRewards(_schema);
						RewardWindow.Show_Item(receiveList[0].itemType, receiveList[0].numItems, delegate() { return; });						
					} else if( response.Contains("addedMonster") ) {	
						// The new monster is flagged isNew, added to the team and refreshed before
						// its reward window opens.
						Core.MonsterInfo monster = Serialize.deserializeFromJson<Core.MonsterInfo>( response["addedMonster"].ToJson(false,true) );
						monster.isNew = true;
						Session.Instance.teamInfo.addMonster(monster, true);
						Session.Instance.teamInfo.refreshMonster(monster._id);
						RewardWindow.Show_Monster(monster, delegate() { return; });
					}
				} else if( mail.mailType == (int)MailType.RequestFriend ) {
					// The accept flag is not checked here; the friend is added only when the
					// response has newFriend.
					if( response.Contains("newFriend") ) {
						FriendSchema friend = Serialize.deserializeFromJson<FriendSchema>( response["newFriend"] );
						Session.Instance.teamInfo.addFriend(friend);
                        NoticeWindow.Show(
                            System.String.Format(Localizer.LT("code.mailscene.cs.1"), mail.sender),
						    NoticeWindow.NoticeType.Info
						);						
					}
				} else if( mail.mailType == (int)MailType.RequestMentor ) {
					if( accept ) {
						Session.Instance.teamInfo.addMentee(mail.sender);
						NoticeWindow.Show(
							string.Format(Localizer.LT("code.mailscene.cs.2"), mail.sender),
							NoticeWindow.NoticeType.Info
						);						
					}
				} else if( mail.mailType == (int)MailType.InviteToGuild ) {
					if( accept ) {
						// The guild name is stored at once; the guild scene opens only if the
						// message window reports Normal.
						Session.Instance.teamInfo.joinGuildName = mail.guildName;
						// 길드 가입했다고 알려주자
						MessageWindowCallback onResult = delegate(MessageWindowResultType result) {
							if( result == MessageWindowResultType.Normal ) {
								GuildSceneParam param = SceneParam.NewInstance<GuildSceneParam>();
								param.entryPoint = GuildSceneParam.EntryPoint.GuildMain;
								SceneLoader.Instance.Load(SceneType.Guild);							
							}
						};
						MessageWindow.Show(Localizer.LT("code.mailscene.cs.4"), onResult );
					}
				}
				
				// Every mail confirmed with OK, of any type, is removed from the session and the
				// list is redrawn.
				Session.Instance.teamInfo.removeMail(mail.mailUid);
				mailList.Refresh();			
				return true;
			} else {
				// On failure only request and invite mails are removed; gift and message mails
				// stay in the list.
				if( mail.mailType == (int)MailType.RequestFriend
				   || mail.mailType == (int)MailType.RequestMentor
				   || mail.mailType == (int)MailType.InviteToGuild
				) {
					Session.Instance.teamInfo.removeMail(mail.mailUid);
					mailList.Refresh();
				}
			}
			return false;
		};		
		GameClient.Instance.ConfirmMail(mail.mailUid, accept, callback);
	}
	
	public void BackToPrev() {
		// Resetting the flag makes Init run again on the next entry to the scene.
		SceneLoader.Instance.BackToPrev(SceneType.Unknown);
		_inited = false;
	}
	
	void WriteMessage() {
		MessageWriteWindow.Show();
	}
}
