/*
 * Runs the player's own camp. On load it starts the soundtrack, loads the player's team into the
 * camp and connects chat. After the curtain opens, a coroutine chain runs the startup steps in
 * order: gold-limit warning, event image popups and banners, game events, then daily, login-gift
 * and colosseum rewards and the material shop. Each step holds the chain with a wait flag that its
 * callback clears. A mail-count poll then repeats for as long as the scene lives. Clicks on
 * monsters show a badge and select the monster for the training center; a second click opens its
 * info scene.
 */
using UnityEngine;
using System.Collections;
using Core;

public class MainScene : UnifiedSceneBase
{
	public GameObject monsterBadgeWidgetPrefab;
    public BattleModeSelectWindow battleModeSelectWindow;

	public BadgeWidget mailBadge;
    public BadgeWidget achievementBadge;

	public CampCamera campCamera;
	public EventImageBanners banners;

    public float mailCheckDelay = 600f;

	public float badgeOffset = 0;

	MonsterBadgeWidget _activeBadgeWidget;

	/// <summary>
	/// Returns the cached scene, or searches the loaded objects when none is cached. If no
	/// MainScene exists it returns null, and every call searches again.
	/// </summary>
	public static MainScene Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}

			_instance = (MainScene)FindObjectOfType(typeof(MainScene));
			return _instance;
		}
	}

	static MainScene _instance = null;

    public override SceneType SceneType { get { return SceneType.Camp; } }
	/// <summary>
	/// Static, so it survives scene reloads. When the warning shows, the counter is set to 10, and
	/// each later pass at the gold limit lowers it by one. Trace: the warning shows with the
	/// counter at 0, the next ten passes bring it from 10 down to 0, and the eleventh pass shows
	/// the warning again.
	/// </summary>
	static int GoldLimitWarningCounter = 0;

	void Start()
	{
		API.Instance.DoNothing();
		GlobalPrefabPool.Instance.Init();
	}

    protected override void OnPreLoad()
    {
		MonsterSoundPack.Instance.DoNothing();
		BattleSoundTable.Instance.DoNothing();

		// The soundtrack is created with true when no music is playing, and with false when music
		// already plays.
		if (!SoundPlayer.Instance.IsPlayingMusic)
		{
			Soundtrack.Create(true);
		}
		else
		{
			Soundtrack.Create(false);
		}

		UnselectMonster();
    }

    protected override void OnPostLoad()
    {
		CampManager.Instance.LoadMyTeam();

		ChatClient.Instance.StartConnect();
		ChatClient.Instance.ResetConnectionCheckDelay();
	}

	protected override void OnCurtainOpenAfter()
	{
		// The startup flow starts only after the curtain has opened.
		StartCoroutine(DoPreFlow());
	}

	protected override void OnClose()
	{
		battleModeSelectWindow.Close();
		
		CampManager.Instance.Hide();

		banners.SaveCachedBannerImages();
	}

	/// <summary>
	/// Runs the startup steps one after another. A step that needs the player or the server sets
	/// wait, and the coroutine then yields one frame at a time until that step's callback clears
	/// the flag.
	/// </summary>
	IEnumerator DoPreFlow()
	{
		bool wait = false;
		bool stop = false;

        // 1. 주문 체크 흐름 수행
		yield return StartCoroutine(DoOrderCheckFlow());

		// The notice appears only at 1,900,000,000 gold or more, and only when the counter has run
		// out. Closing it clears wait.
		if (Session.Instance.teamInfo.gold >= 1900000000)
		{
			if (GoldLimitWarningCounter <= 0)
			{
				wait = true;

				string msg = Localizer.LT("code.mainscene.cs.3"); // 초과된 게임머니의 80%를 넘게 되면 장비를 강화/제작 할수 없습니다. 각성이나 귀속의 파편 분해 등의 용도로 사용하여 보시기 바랍니다.
				NoticeWindow.ShowLarge(msg, delegate()
					{
						wait = false;
					}, NoticeWindow.NoticeType.Error);
				
				if (stop)
				{
					yield break;
				}
				
				while (wait)
				{
					yield return null;
				}

				GoldLimitWarningCounter = 10;
			}
			else
			{
				--GoldLimitWarningCounter;
			}
		}

		int checkEventImageCount;
        // The list is requested only when the client reports that a check is due.
        // checkEventImageCount is captured for the callback's decision about auto-closing the
        // popup.
        if (GameClient.Instance.ShouldCheckEventImage(out checkEventImageCount))
        {
            wait = true;
            
            GameRequestCallback callback = delegate(ResponseType responseType, LitJson.JsonData data)
            {
                if (responseType == ResponseType.OK)
                {
                    // Keeps only Image-type schedules with a non-empty URL. eventImageType 0 goes
                    // to the popups, 1 goes to the banners, and any other value is dropped.
                    if (data.IsArray && data.Count > 0)
                    {
 						var popupEvents = new System.Collections.Generic.List<ServiceEventScheduleSchema>();
						var bannerEvents = new System.Collections.Generic.List<ServiceEventScheduleSchema>();
                        
                        // 이벤트 목록을 파싱
						for (int i = 0; i < data.Count; ++i)
                        {
							var schema = Serialize.deserializeFromJson<ServiceEventScheduleSchema>(data[i]);

							// 이벤트 이미지 이벤트가 아니면
							if (schema.eventType != ServiceEventScheduleSchema.EventType.Image)
							{
								continue;
							}
							
							// 이벤트 유알엘이 비어있으면
							if (string.IsNullOrEmpty(schema.data.eventImageUrl))
							{
								continue;
							}

							// 0.팝업 이벤트이나
							if (schema.data.eventImageType == 0)
							{
								popupEvents.Add(schema);
							}
							// 1.배너 이벤트이면
							else if (schema.data.eventImageType == 1)
							{
								bannerEvents.Add(schema);
							}
						}

						// 팝업 이벤트 윈도우 노출 설정
						if (popupEvents.Count > 0)
						{
							// The popup's close callback clears wait, so the flow resumes after
							// the player closes it. A popup with no new images is closed at once
							// when this is not the first check or when the player has opted out
							// for today.
							var popup = EventImageWindow.Show(
								popupEvents.ToArray(),
								delegate {
									wait = false;
							});

							if (popup.NewImageCount == 0)
							{
								if (checkEventImageCount > 1 || LocalSaveData.DontShowEventImagesToday)
								{
									popup.CloseIndirect(false);
								}
							}
						}
						else
						{
							// With no popups there is nothing to wait for. Banners still load from
							// whatever list was built.
							wait = false;
						}

						// 배너 이벤트 노출 설정
						banners.Load(bannerEvents.ToArray());
                    }
                    else
                    {
                        wait = false;
                    }
                }
                else
                {
                    wait = false;
                }

				return true;
            };
            GameClient.Instance.GetEventImageUrlList(callback);
        }
        else
        {
			// 캐시된 배너 이미지 이벤트가 있다면
			if (EventImageBanners.cachedEvents != null)
			{
				banners.Load(EventImageBanners.cachedEvents);
			}
        }

        if (stop)
		{
			yield break;
		}

		while (wait)
		{
			yield return null;
		}

        // 2. 게임 이벤트 체크 및 실행
        if (GameEventManager.Instance.CheckAndRun())
        {
            yield break;
        }

        // 3. 보상 수령 흐름 수행
        yield return StartCoroutine(DoRewardsFlow());

        // 4. 메일 체크 시작
        StartCoroutine(CheckMail());

        // 5. 1초가 지난 이후 주요 뱃지 체크
        yield return new WaitForSeconds(1f);

        AchievementNotifer.Instance.Check();
	}

	/// <summary>
	/// Uses the same wait pattern. A non-OK response to the login gift or colosseum request sets
	/// stop, which ends the chain before the later steps. stop is checked both before and after
	/// waiting, so it also catches a callback that set it while the chain was waiting.
	/// </summary>
	IEnumerator DoRewardsFlow()
	{
		bool wait = false;
		bool stop = false;

		// 1. 데일리 보상 체크
		int currentDay;
		if (Session.Instance.ShouldGetDailyReward(out currentDay))
		{
            wait = true;
            
            DailyRewardWindow.Show(delegate() {
				// -1 makes the badge count the local mail list, which the daily reward may have
				// changed.
				InvalidateMailBadge(-1);

                wait = false;
            });
		}
        
        if (stop)
		{
			yield break;
        }

        while (wait)
		{
			yield return null;
        }

        // 2. 출첵 이벤트 보상 체크
        if (GameClient.Instance.ShouldParticipateLoginGiftEvent())
        {
            wait = true;

            GameRequestCallback callback = delegate (ResponseType responseType, LitJson.JsonData data)
            {
                if (responseType == ResponseType.OK)
                {
                    // A response with noEvent means there was no gift; wait is still cleared
                    // below.
                    if (data.Contains("noEvent") == false)
                    {
                        // The time manager is synced to the server tick. Mails sent by the gift
                        // are added to the local list and re-sorted by time, so the badge count
                        // includes them.
                        long curTick = (long)data["curTick"];
                        TimeManager.Instance.SyncTick(curTick);

                        var sentMails = Serialize.deserializeListFromJson<MailSchema>(data["sentMails"]);
                        if (sentMails != null)
                        {
                            for (int i = 0; i < sentMails.Count; ++i)
                            {
                                Session.Instance.teamInfo.mailList.Add(sentMails[i]);
                            }
                            Session.Instance.teamInfo.sortMailByTime();
                        }

                        InvalidateMailBadge(-1);
                    }

                    wait = false;
                    return true;
                }
                else
                {
                    stop = true;
                    wait = false;
                    return false;
                }
            };
            GameClient.Instance.ParticipateLoginGiftEvent(callback);
        }

        if (stop)
        {
            yield break;
        }

        while (wait)
        {
            yield return null;
        }

        if (stop)
        {
            yield break;
        }

        // 3. 콜로세움 랭킹 보상 체크
        if (GameClient.Instance.ShouldGetColosseumReward())
        {
            wait = true;

            GameRequestCallback callback = delegate (ResponseType responseType, LitJson.JsonData data)
            {
                if (responseType == ResponseType.OK)
                {
                    // Mails are merged only when the response carries sentMails. The badge is then
                    // recounted from the local list.
                    if (data.Contains("sentMails"))
                    {
                        var sentMails = Serialize.deserializeListFromJson<MailSchema>(data["sentMails"]);
                        if (sentMails != null)
                        {
                            for (int i = 0; i < sentMails.Count; ++i)
                            {
                                Session.Instance.teamInfo.mailList.Add(sentMails[i]);
                            }
                            Session.Instance.teamInfo.sortMailByTime();
                        }

                        InvalidateMailBadge(-1);
                    }

                    wait = false;
                    return true;
                }
                else
                {
                    stop = true;
                    wait = false;
                    return false;
                }
            };
            GameClient.Instance.GetColosseumReward(callback);
        }

        if (stop)
        {
            yield break;
        }

        while (wait)
        {
            yield return null;
        }

        if (stop)
        {
            yield break;
        }

		// 4. 재료상점 정보 조회
		if (MatShopManager.Instance.ShouldRequestGetMaterialShopInfos())
		{
			wait = true;

			MatShopManager.Instance.RequestGetMaterialShopInfos(delegate() {
				wait = false;
			});

	        if (stop)
	        {
	            yield break;
	        }
	        while (wait)
	        {
	            yield return null;
	        }
		}

        //5. 스테이지 이벤트 정보 조회
        StageEventManager.Instance.Refresh();
    }

	IEnumerator DoOrderCheckFlow()
	{
        yield break;
	}

	/// <summary>
	/// Requests the server mail count, then waits mailCheckDelay seconds (600 by default) before
	/// the next request. The wait counts from sending the request, not from the response. The loop
	/// ends only when the coroutine stops.
	/// </summary>
	IEnumerator CheckMail()
	{
		while (true)
		{
			GameRequestCallback callback = delegate(ResponseType responseType, LitJson.JsonData response)
			{
				if (responseType == ResponseType.OK)
				{
					int count = (int)response["mailCount"];

					InvalidateMailBadge(count);
				}

				return true;
			};

			GameClient.Instance.GetMailCount(callback);

			yield return new WaitForSeconds(mailCheckDelay);
		}
	}

	/// <summary>
	/// -1 means the badge count comes from the local mail list. Any other value is a server count:
	/// old mails are first pruned locally, and a voice plays when the server count differs from the
	/// local list size. Example: server 5, local 3 after pruning gives the voice and a badge of 5.
	/// </summary>
	public void InvalidateMailBadge(int mailCount = -1)
	{
		if (mailCount == -1)
		{
			mailCount = Session.Instance.teamInfo.mailList.Count;
		}
		else
		{
			Session.Instance.teamInfo.removeOldMails();

			if (Session.Instance.teamInfo.mailList.Count != mailCount)
			{
				RoanSoundPack.Instance.PlayVoice(RoanSoundPack.VoiceType.ReceiveMail);
			}
		}
		mailBadge.Set(mailCount);
	}

	void Update()
	{
		ProcessTouchMonster();
	}

	/// <summary>
	/// Same click filtering and badge handling as the friend camp. The difference is that each new
	/// selection also becomes the training center's main monster, and the badge follows the
	/// villager root lifted by badgeOffset.
	/// </summary>
	void ProcessTouchMonster()
	{
		// A. 마우스를 누르지 않은 경우
		if (!Input.GetMouseButtonDown(0))
		{
			return;
		}

		// B. 입력 불가능한 상태인 경우
		if (!UITouch.IsEnabled())
		{
			return;
		}

		// C. UI가 눌러진 경우
		if (UICamera.selectedObject != null ||
			UICamera.hoveredObject != null)
		{
			return;
		}

		Appearance appearance = GetTouchingTarget();
		// D. 마우스가 선택한 몬스터가 없는 경우
		if (appearance == null)
		{
			UnselectMonster();
			return;
		}
		
		// E. 선택된 몬스터가 있는 경우.
		Villager villager = appearance.transform.parent.GetComponent<Villager>();
		if (_activeBadgeWidget != null && villager.MonsterInfo._id == _activeBadgeWidget.monsterInfo._id)
		{
			var param = SceneParam.Instance<MonsterInfoSceneParams>();
			// Here only the monster uid is passed to the info scene.
			param.MonsterUid = villager.MonsterInfo._id;
			
			SceneLoader.Instance.Load(SceneType.MonsterInfo);
			
			Destroy(_activeBadgeWidget.gameObject);
			_activeBadgeWidget = null;
			
			return;
		}

		if (_activeBadgeWidget != null)
		{
			Destroy(_activeBadgeWidget.gameObject);
		}

		// E-1. 뱃지 생성
		_activeBadgeWidget = NGUITools.AddChild(HUDRoot.Instance, monsterBadgeWidgetPrefab).GetComponent<MonsterBadgeWidget>();
		_activeBadgeWidget.Set(villager.MonsterInfo);

		// E-2. 대상을 따라다니도록 설정
        UIFollowTarget follow = _activeBadgeWidget.GetComponent<UIFollowTarget>();
		follow.target = villager.transform;
		follow.heightOffset = badgeOffset;

		// E-3. 파라매터 세오
		var monsterInfoSceneParams = SceneParam.Instance<TrainingCenterSceneParams>();
		monsterInfoSceneParams.SelectMonster(SelectTrainingMonsterType.MainMonster, villager.MonsterInfo);

		// E-7. 몬스터 선택하면 HeroSelect 사운드 재생
		UISoundPack.Instance.PlaySound(UISoundType.HeroSelect);

        // E-8. 카메라에서 선택중인 몬스터를 바라보게 함.
        campCamera.Look(villager);
	}

	/// <summary>
	/// Picks the hit Appearance nearest the cursor on screen, or null when nothing with an
	/// Appearance is hit.
	/// </summary>
	Appearance GetTouchingTarget()
	{
		Vector3 inputMousePosition = AspectUtility.mousePosition;
		RaycastHit[] raycastInfo = Physics.RaycastAll(campCamera.camera.ScreenPointToRay(inputMousePosition), Mathf.Infinity);

		if (raycastInfo.Length == 0)
		{
			return null;
		}
		else
		{
			float closerD = 9999999f;
			Appearance closerApp = null;

			foreach (var i in raycastInfo)
			{
				// A. 충돌 콜라이더가 존재하지 않을 경우
                if (i.collider == null)
                {
                    continue;
                }

				// B. 충돌한 몬스터중 가장 마우스와 가까운 위치에 있는것을 찾아낸다
				Appearance app = i.collider.transform.GetComponent<Appearance>();
				if (app == null)
				{
					continue;
				}

				Vector3 appScreenPosition = campCamera.camera.WorldToScreenPoint(app.transform.position);
				float distance = (inputMousePosition - appScreenPosition).magnitude;

                if (distance < closerD)
				{
					closerD = distance;
					closerApp = app;
				}
			}
			
			// C. 마우스 위치와 가까운 몬스터 반환
			return closerApp;
		}
	}

	void UnselectMonster()
	{
		// #. BadgeWidget 제거
		if (_activeBadgeWidget != null)
		{
			Destroy(_activeBadgeWidget.gameObject);
			_activeBadgeWidget = null;
		}

        // #. 카메라를 원래대로(Set default pos, playing ani) 복귀
        campCamera.Look(null);
	}

	/// <summary>
	/// The app quits only when the player confirms with OK.
	/// </summary>
	void Logout()
	{
		MessageWindow.Show(Localizer.LT("code.backbuttonhandler.cs.1"), delegate(MessageWindowResultType result)
			{
				if (result == MessageWindowResultType.OK)
				{
                    AppHelper.Quit();
				}
			});
	}

	void ShowBattleModeSelectWindow()
	{
		// Shown by activating its object; OnClose closes it.
		battleModeSelectWindow.gameObject.SetActive(true);
	}

	void MoveToGuildMain()
	{
		// The entry point is set on a new guild param before loading, and decides which guild
		// screen opens.
		var param = SceneParam.NewInstance<GuildSceneParam>();
		param.entryPoint = GuildSceneParam.EntryPoint.GuildMain;

		SceneLoader.Instance.Load(SceneType.Guild);
	}

	void MoveToGuildList()
	{
		var param = SceneParam.NewInstance<GuildSceneParam>();
		param.entryPoint = GuildSceneParam.EntryPoint.GuildList;

		SceneLoader.Instance.Load(SceneType.Guild);
	}

	void MoveToBlackSmith()
	{
		// The menu type on the shared training center param chooses the screen that opens. Any
		// monster selected earlier stays selected.
		var param = SceneParam.Instance<TrainingCenterSceneParams>();
		param.MenuType = TrainingCenterMenuType.BlackSmith;

		SceneLoader.Instance.Load(SceneType.TrainingCenter);
	}

	void MoveToSkillLearn()
	{
		var param = SceneParam.Instance<TrainingCenterSceneParams>();
		param.MenuType = TrainingCenterMenuType.SkillLearn;

		SceneLoader.Instance.Load(SceneType.TrainingCenter);
	}

	void MoveToTrainingCenter()
	{
		var param = SceneParam.Instance<TrainingCenterSceneParams>();
		param.MenuType = TrainingCenterMenuType.Remodel;

		SceneLoader.Instance.Load(SceneType.TrainingCenter);
	}
}
