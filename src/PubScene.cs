/*
 * Drives the pub screen, which switches between a recruit tab and a sell tab and passes gotcha
 * requests on to other scenes. OnPreLoad reads PubSceneParams, restores the stored tab, hooks the
 * sell table so selection and sort changes are copied into those params, and asks the server for
 * the gotcha-10 info that fills the fixed-grade display. The gotcha actions only fill a parameter
 * object and load the matching scene. Selling goes through OnSelect, which decides whether the
 * selected monster may be sold and shows its price or a reason, and Sell, which asks for
 * confirmation, calls the server and then updates local team state.
 */
using UnityEngine;
using LitJson;
using Core;

public class PubScene : UnifiedSceneBase 
{
    /// <summary>
    /// Cached by the Instance getter and filled on first access by a scene-wide search.
    /// </summary>
    private static PubScene _instance;       // 自身のインスタンス
	public UICheckbox[] Menu;
	public GameObject[] MenuContext;
    public MonsterTable SellTable;
    public UILabel LabelSellPrice;
	public AudioClip music;
	public GameObject ButtonAction;
	public GameObject ButtonNoAction;
	public UILabel LabelNoActionReason;

    public GameObject FixedGradeRoot;
    public GameObject FixedGradeStar;
    public UILabel LabelFixedGrade;

    private PubSceneParams _param;
	private bool _init;

    /// <summary>
    /// Set from the last successful gotcha-10 info response and reset to null after a failed one;
    /// DoGotcha10 does nothing while it is null.
    /// </summary>
    private MonsterRouletteInfo _lastRouletteInfo;

    #region プロパティ
    public static PubScene Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }
            // Reached only while the cache is empty, so the search runs once unless it finds
            // nothing and leaves the field null.
            _instance = (PubScene)FindObjectOfType(typeof(PubScene));
            return _instance;
        }
    }
    #endregion

    private void Init()
    {
        if( _init )
        {
            return;
        }
        _init = true;
    }
	
	#region UnifiedSceneBase実装
	public override SceneType SceneType
	{ 
		get { return global::SceneType.Pub; }
	}
	
	protected override void OnPreLoad()
	{
		Init();
		
		_param = SceneParam.Instance<PubSceneParams>();
		
		SoundPlayer.Instance.PlayMusic(music,true,0.0f);
		
		// Restores the tab held in the parameters; SelectMenu also writes the chosen tab back.
		SelectMenu(_param.menuType);

		SellTable.OnSelected = OnMonsterTableSelected;
		SellTable.OnSorted = OnMonsterTableSorted;
		SellTable.Load();

        // Hidden here and shown only by a successful RequestGotcha10Info response, so it stays
        // hidden if the request fails.
        this.FixedGradeRoot.SetActive(false);
        this.RequestGotcha10Info();
    }
	
	protected override void OnPostLoad(){}
	
	protected override void OnClose(){}
	
	#endregion

    #region テーブルコールバック
	private void OnMonsterTableSelected()
	{
		_param.selectedMonster = this.SellTable.GetSelectedMonsterInfo();
	}
	
	private void OnMonsterTableSorted()
	{
		_param.sortedProperty = this.SellTable.CurrentSortProperty;
		_param.sortedOrder = this.SellTable.CurrentSortOrder;
	}
    #endregion
	
    #region リクルート関連

    #region 10連ガチャ
    private void RequestGotcha10Info()
    {
        GameClient.Instance.GetGotcha10Info(new GameRequestCallback(
            (responseType, data) =>
            {
                if (responseType == ResponseType.OK)
                {
                    this._lastRouletteInfo = Serialize.deserializeFromJson<MonsterRouletteInfo>(data["lastRouletteInfo"].ToJson());

                    // Only the first unit is read, so the response must hold at least one. A grade
                    // of -1 falls back to the race's grade; if the race is not found, -1 is kept.
                    int grade = this._lastRouletteInfo.units[0].grade;
                    if (grade == -1)
                    {
                        MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(this._lastRouletteInfo.units[0].raceType);
                        if (raceInfo != null)
                        {
                            grade = raceInfo.grade;
                        }
                    }

                    this.FixedGradeRoot.SetActive(true);
                    MonsterDescTool.SetGrade(grade, this.FixedGradeStar);
                    // The label shows grade plus one: grade 2 is shown as 3, and an unresolved -1
                    // as 0.
                    this.LabelFixedGrade.text = string.Format(Localizer.LT("code.pubscene.cs.5"), grade + 1);

                    return true;
                }
                else
                {
                    this._lastRouletteInfo = null;
                    return false;
                }
            }
        ));
    }

    private void DoGotcha10()
    {
        if (this._lastRouletteInfo == null)
        {
            return;
        }
        // The stored roulette info is passed on through the Gotcha10 scene parameters before that
        // scene is loaded.
        Gotcha10SceneParams gotchaSceneParams = SceneParam.Instance<Gotcha10SceneParams>();
        gotchaSceneParams.lastRouletteInfo = this._lastRouletteInfo;
        SceneLoader.Instance.Load(SceneType.Gotcha10);
    }
    #endregion

    #region 通常ガチャ（クリスタル）
    // クリスタルガチャボタンを押した処理
    private void DoGotchaByCrystal()
    {
        // The three gotcha entries differ only in the GotchaType they store for the Gotcha scene.
        GotchaSceneParams gotchaSceneParams = SceneParam.Instance<GotchaSceneParams>();
        gotchaSceneParams.GotchaType = (int)GotchaType.GotchaByCrystal;
        SceneLoader.Instance.Load(SceneType.Gotcha);

    }
    #endregion
	
	#region 名誉ポイントガチャ
	// 名誉ポイントガチャボタンを押した処理
	private void DoGotchaByHonorPoint()
	{
        GotchaSceneParams gotchaSceneParams = SceneParam.Instance<GotchaSceneParams>();
        gotchaSceneParams.GotchaType = (int)GotchaType.GotchaByHonorPoint;
        SceneLoader.Instance.Load(SceneType.Gotcha);
	}
	#endregion


    private void DoGotchaByFree()
    {
        GotchaSceneParams gotchaSceneParams = SceneParam.Instance<GotchaSceneParams>();
        gotchaSceneParams.GotchaType = (int)GotchaType.GotchaByFree;
        SceneLoader.Instance.Load(SceneType.Gotcha);
    }
    #endregion
		
	#region スカウトメニュー
	private void SelectRecruit()
	{
		SelectMenu(PubMenuType.Recruit);
	}
	#endregion

	#region 売却メニュー
	private void SelectSell()
	{
		SelectMenu(PubMenuType.Sell);
	}
	#endregion
	
	private void SelectMenu(PubMenuType menuType)
	{
		// Menu is indexed with the same i, so it must be at least as long as MenuContext. Only the
		// entry whose index equals the enum value of menuType is checked and shown; all others are
		// unchecked and hidden, and a value past the end leaves every tab off.
		for(int i=0; i<MenuContext.Length; ++i)
		{
			if(i==(int)menuType)
			{
				Menu[i].isChecked=true;
				MenuContext[i].SetActive(true);
			}
			else
			{
				Menu[i].isChecked=false;
				MenuContext[i].SetActive(false);
			}
		}
		
		var currentParam=SceneParam.Instance<PubSceneParams>();
		currentParam.menuType = menuType;
	}


	void OnSelect()
	{
		if(SellTable.IsSelected())
        {
            // canChange set to true marks a monster that is kept from sale: it hides ButtonAction
            // and shows ButtonNoAction together with a reason.
            bool canChange=false;

            MonsterInfo monsterInfo=Session.Instance.teamInfo.findMonster(SellTable.GetSelectedMonsterUid());

            // Membership in tactics is checked before the avatar, and the price label is updated
            // only for a monster that passes both checks.
            if(Session.Instance.teamInfo.isInTactics(monsterInfo._id))
            {
                canChange = true;
                LabelNoActionReason.text = Localizer.LT("code.pubscene.cs.1");
            }
            else if(Session.Instance.teamInfo.avatar.monsterUid==monsterInfo._id)
            {
                canChange = true;
                LabelNoActionReason.text = Localizer.LT("code.pubscene.cs.2");
            }
            else
            {
                LabelSellPrice.text = monsterInfo.getPrice().ToString();
            }

            ButtonAction.SetActive(canChange==false);
            ButtonNoAction.SetActive(canChange==true);
        }
        else
        {
            ButtonAction.SetActive(false);
            ButtonNoAction.SetActive(true);
            LabelNoActionReason.text=Localizer.LT("code.pubscene.cs.3");
        }
    }


    void Sell()
    {
		if(SellTable.IsSelected()==false)
		{
			return;
		}

		var monsterInfo = Session.Instance.teamInfo.findMonster(SellTable.GetSelectedMonsterUid());
		if(monsterInfo==null)
		{
			return;
		}
		
		// Nothing is sent until the player confirms; any result other than OK drops the sale.
		string confirmMessage = string.Format(Localizer.LT("code.pubscene.cs.4"),MonsterDescTool.getName(monsterInfo));
		MessageWindow.Show(confirmMessage,delegate(MessageWindowResultType result)
			{
				if(result!=MessageWindowResultType.OK)
				{
					return;
				}
				
				GameClient.Instance.SellMonster(monsterInfo._id,delegate(ResponseType responseType, JsonData response) 
				{
					if(responseType==ResponseType.OK)
					{
						UISoundPack.Instance.PlaySound(UISoundType.Sell);

						// On success the table row, the team entry and the gold (taken from the
						// response's newGold) are updated locally, then OnSelect works out the
						// buttons again for whatever is now selected.
						SellTable.DestroyItem(SellTable.SelectedIndex);

						Session.Instance.teamInfo.removeMonster(monsterInfo._id);
						
						int newGold=(int)response["newGold"];
						Session.Instance.teamInfo.gold=newGold;
						InfoBar.Refresh();
						
						OnSelect();
						return true;
					}
					return false;
				});
			});
	}
}
