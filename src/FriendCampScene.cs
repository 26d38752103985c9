/*
 * Shows another team's camp: on load it fetches that team from the server for the tactics type in
 * the shared FriendCampSceneParam, fills the name, level, battle-power and tactics labels, and has
 * CampManager build the villagers. Cycling the tactics type rewrites the param and fetches again,
 * emptying the camp of villagers instead of unloading it. Each frame, a click on a villager puts a
 * badge over it, a second click on the same villager opens its monster info scene, and a click on
 * nothing clears the badge and resets the camera. Tactics can be viewed only for the player's own
 * mentee.
 */
using UnityEngine;
using Core;

public class FriendCampScene : UnifiedSceneBase
{
	#region UI.
	public UILabel LabelTeamName;
	public UILabel LabelTeamLevel;
	public UILabel LabelTeamBattlePower;

	public UILabel LabelTacticsType;
	#endregion

	public GameObject MonsterBadgeWidgetPrefab;
	public CampCamera CampCamera;

	/// <summary>
	/// The single badge on screen, or null when nothing is selected. A click on the villager it
	/// belongs to opens the info scene.
	/// </summary>
	MonsterBadgeWidget _activeBadgeWidget;

	#region UnifiedSceneBase Implementation.
    public override SceneType SceneType { get { return SceneType.FriendCamp; } }

    protected override void OnPreLoad()
    {
		// Clears any badge left over and resets the camera before the scene is shown.
		UnselectMonster();
    }

    protected override void OnPostLoad()
    {
		// false asks for a full camp unload, because nothing from an earlier team should remain.
		Invalidate(false);
    }

	protected override void OnClose()
	{
		CampManager.Instance.Hide();
	}
	#endregion

	/// <summary>
	/// With tacticsChanged true the loaded camp is kept and only its villagers are destroyed. With
	/// false the camp is unloaded. In both cases the camp is shown and the team is requested.
	/// Labels and villagers are filled only inside the callback, so they change once the response
	/// arrives.
	/// </summary>
	void Invalidate(bool tacticsChanged)
	{
		var param = SceneParam.Instance<FriendCampSceneParam>();

		if (tacticsChanged)
		{
			CampManager.Instance.DestroyAllVillager();
		}
		else
		{
			CampManager.Instance.Unload();
		}
		CampManager.Instance.Show();

		GameClient.Instance.GetTeamInfoForBattle(param.TeamName, param.TacticsType, true, delegate(ResponseType responseType, LitJson.JsonData response)
			{
				// The tactics label is set before the response type is checked, so it changes even
				// when the request fails.
				switch (param.TacticsType)
				{
				case TeamInfoTacticsType.Main:
					LabelTacticsType.text = Localizer.LT("code.friendcampscene.cs.1"); // 선공

					break;

				case TeamInfoTacticsType.Colosseum:
					LabelTacticsType.text = Localizer.LT("code.friendcampscene.cs.2"); // 콜로세움

					break;

				case TeamInfoTacticsType.Survival:
					LabelTacticsType.text = Localizer.LT("code.friendcampscene.cs.3"); // 서바이벌

					break;

				case TeamInfoTacticsType.Raid:
					LabelTacticsType.text = Localizer.LT("code.friendcampscene.cs.7"); // 레이드

					break;
				}

				if (responseType == ResponseType.OK)
				{
					// The teamInfo node is written back to JSON text and parsed into a new scheme,
					// which replaces the one the param held. When tacticsList has entries, the
					// first one becomes the current tactics, and refresh then runs on the result.
					param.teamScheme = MonsterTeamScheme.create(response["teamInfo"].ToJson(false, true).ToString());
					if (param.teamScheme.tacticsList.Count > 0)
					{
						param.teamScheme.tactics = param.teamScheme.tacticsList[0];
					}

                    param.teamScheme.refresh();

					// Chooses the tactics set that battle power is computed from. Main uses the
					// team's own main tactics uid and the other types use fixed uids. A type that
					// matches no case leaves the uid at 0.
					int tacticsUid = 0;

					switch (param.TacticsType)
					{
					case TeamInfoTacticsType.Main:
						tacticsUid = param.teamScheme.mainTacticsUid;

						break;

					case TeamInfoTacticsType.Colosseum:
						tacticsUid = 99;

						break;

					case TeamInfoTacticsType.Survival:
						tacticsUid = 50;

						break;

					case TeamInfoTacticsType.Raid:
						tacticsUid = 60;

						break;
					}

					LabelTeamName.text = TeamDescTool.BuildTeamName(param.teamScheme._id);
					LabelTeamLevel.text = param.teamScheme.level.ToString();
                    TeamTacticsInfo tactics = param.teamScheme.getTactics(tacticsUid);
					LabelTeamBattlePower.text = param.teamScheme.getBattlePower(tactics).ToString();

					// tacticsChanged is passed on so CampManager knows whether the camp was
					// unloaded or only emptied of villagers.
					CampManager.Instance.LoadTeamInfo(param.teamScheme, tacticsChanged);
				}
				else if (responseType == ResponseType.ServerError)
				{
					// A null scheme makes GoToTactics refuse with an error. Any other non-OK
					// response leaves the previous scheme and labels as they were.
					param.teamScheme = null;
					LabelTeamBattlePower.text = "0";
				}

				return true;
			});
	}

	void Update()
	{
		ProcessTouchVillager();
	}

	/// <summary>
	/// Acts only on the frame the primary button goes down, only while touch is enabled, and only
	/// when no NGUI object is selected or hovered. Clicks on the UI therefore never select a
	/// villager.
	/// </summary>
	void ProcessTouchVillager()
	{
		if (!Input.GetMouseButtonDown(0))
		{
			return;
		}

		if (!UITouch.IsEnabled())
		{
			return;
		}

		if (UICamera.selectedObject != null ||
			UICamera.hoveredObject != null)
		{
			return;
		}

		var appearance = GetTouchingTarget();
		if (appearance == null)
		{
			UnselectMonster();
			return;
		}

		// Villager.Init parents the Appearance under the Villager object, so the Villager is read
		// from the hit model's parent.
		var villager = appearance.transform.parent.GetComponent<Villager>();
		// A second click on the villager whose badge is showing hands its MonsterInfo to the info
		// scene through the scene param, loads that scene and drops the badge.
		if (_activeBadgeWidget != null && villager.MonsterInfo._id == _activeBadgeWidget.monsterInfo._id)
		{
			var param = SceneParam.Instance<MonsterInfoSceneParams>();
			param.MonsterInfo = villager.MonsterInfo;
			
			SceneLoader.Instance.Load(SceneType.MonsterInfo);
			
			Destroy(_activeBadgeWidget.gameObject);
			_activeBadgeWidget = null;
			
			return;
		}

		if (_activeBadgeWidget != null)
		{
			Destroy(_activeBadgeWidget.gameObject);
		}

		// The old badge is destroyed first, so at most one badge exists at a time.
		_activeBadgeWidget = NGUITools.AddChild(HUDRoot.Instance, MonsterBadgeWidgetPrefab).GetComponent<MonsterBadgeWidget>();
        _activeBadgeWidget.Set(villager.MonsterInfo);

        UIFollowTarget follow = _activeBadgeWidget.GetComponent<UIFollowTarget>();
		// The badge follows the model's ArmorHat_Attach child when there is one, and the villager
		// root otherwise.
		GameObject armorHat_Attach = UnityHelper.FindChild(villager.gameObject, "ArmorHat_Attach");      follow.target = (armorHat_Attach != null) ? armorHat_Attach.transform : villager.transform;

		UISoundPack.Instance.PlaySound(UISoundType.HeroSelect);

        // NOTE: 카메라에서 선택중인 몬스터를 바라보게 함.
        CampCamera.Look(villager);
	}

	/// <summary>
	/// Casts a ray from the camp camera through the cursor. Among the hits whose collider carries
	/// an Appearance, it returns the one whose origin, projected to the screen, lies nearest the
	/// cursor. For example, models hit at 40 and 15 pixels away give the 15-pixel one. It returns
	/// null when nothing is hit or no hit has an Appearance.
	/// </summary>
	Appearance GetTouchingTarget()
	{
		Vector3 inputMousePosition = AspectUtility.mousePosition;
		RaycastHit[] raycastInfo = Physics.RaycastAll(CampCamera.camera.ScreenPointToRay(inputMousePosition), Mathf.Infinity);

		if (raycastInfo.Length == 0)
		{
			return null;
		}
		else
		{
			// The start value is larger than any expected screen distance, so the first Appearance
			// found always replaces it.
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

                Vector3 appScreenPosition = CampCamera.camera.WorldToScreenPoint(app.transform.position);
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

	/// <summary>
	/// Destroying the badge and calling Look with null returns the camera to its default. Runs on
	/// load and on clicks that hit no villager.
	/// </summary>
	void UnselectMonster()
	{
		// #. BadgeWidget 제거
		if (_activeBadgeWidget != null)
		{
			Destroy(_activeBadgeWidget.gameObject);
			_activeBadgeWidget = null;
		}

        // #. 카메라를 원래대로(Set default pos, playing ani) 복귀
        CampCamera.Look(null);
	}

    /// <summary>
    /// Steps the tactics type back by one and wraps across four values, for example 0 becomes -1
    /// and then 3. It then fetches again with tacticsChanged true.
    /// </summary>
    void MovePrevTactics()
    {
        var param = SceneParam.Instance<FriendCampSceneParam>();
        int tacticsType = (int)param.TacticsType;
        tacticsType--;
        if (tacticsType < 0)
        {
            tacticsType = 3;
        }

		param.TacticsType = (TeamInfoTacticsType)tacticsType;
		Invalidate(true);
    }

    /// <summary>
    /// Steps forward with wraparound, for example 3 becomes 4 and then 0, and then fetches again.
    /// </summary>
    void MoveNextTactics()
    {
        var param = SceneParam.Instance<FriendCampSceneParam>();
        int tacticsType = (int)param.TacticsType;
        tacticsType++;
        if (tacticsType >= 4)
        {
            tacticsType = 0;
        }

		param.TacticsType = (TeamInfoTacticsType)tacticsType;
        Invalidate(true);
    }

    /// <summary>
    /// Opens the tactics scene read-only only when a scheme is loaded, the team is the player's
    /// mentee and its tacticsOpenLevel is 1. Each failed condition shows its own error notice.
    /// </summary>
    void GoToTactics()
    {
        var param = SceneParam.Instance<FriendCampSceneParam>();

		if (param.teamScheme == null)
		{
			NoticeWindow.Show(Localizer.LT("code.friendcampscene.cs.4"), NoticeWindow.NoticeType.Error); // 전술을 펼 수 없다

			return;
		}

        if ((param.teamScheme != null) && (Session.Instance.teamInfo.isMyMentee(param.teamScheme._id)))
        {
			if (param.teamScheme.tacticsOpenLevel == 1)
			{
				// The scheme and the Readonly mode are set on the tactics param before the scene
				// load begins.
				var tacticsParam = SceneParam.NewInstance<TacticsSceneParam>();
				tacticsParam.teamScheme = param.teamScheme;
				tacticsParam.EditMode = TacticsEditModeType.Readonly;

				SceneLoader.Instance.Load(SceneType.Tactics);
			}
			else
			{
				NoticeWindow.Show(Localizer.LT("code.friendcampscene.cs.5"), NoticeWindow.NoticeType.Error); // 승급 "군사기밀" 단계가 되어야지 전술 보기가 가능 하다
			}
        }

		else
		{
			NoticeWindow.Show(Localizer.LT("code.friendcampscene.cs.6"), NoticeWindow.NoticeType.Error); // 본인 멘티인 경우만 보기가 가능
		}
    }
}
