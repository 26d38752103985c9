/*
 * Runs the single-pick recruit scene with three barrel slots. OnPreLoad points each slot's
 * OnSelect and OnOpen at this scene, shows the crystal or honor point cost for the gotcha type in
 * the scene parameters, and resets the slot. The retry button appears only after every slot has
 * opened, and Retry closes the slots again. OnAchivementGotcha switches the slots into an
 * achievement mode, which the slots read back through AchivementGotchaId and AnyProcessingSlot.
 */
using UnityEngine;
using Core;

public class GotchaScene : UnifiedSceneBase
{
	//Classes-----------------------------------------
	enum SlotType
	{
		Left,
		Center,
		Right,
		Max
	}

	//Components-----------------------------------------
	public GotchaSceneInfoWidget SceneInfoWidget;
	/// <summary>
	/// One slot per SlotType entry before Max, so three.
	/// </summary>
	public GotchaSlotWidget[] SlotList = new GotchaSlotWidget[(int)SlotType.Max];
	public GameObject ButtonRetry;
	public GameObject AchivementGotchaBlocker;

	//Variables-----------------------------------------
	[System.NonSerialized]
	int _achivementGotchaId = -1;

	//Attributes-----------------------------------------
	static GotchaScene _instance;
	public static GotchaScene Instance
	{
		get
		{
			if (_instance != null)
				return _instance;
			
			// Found on first use and cached; while none exists the search is repeated on each call
			// and null is returned.
			_instance = (GotchaScene)GameObject.FindObjectOfType(typeof(GotchaScene));
			return _instance;
		}
	}
	public override SceneType SceneType { get { return SceneType.Gotcha; } }

	public int AchivementGotchaId { get { return _achivementGotchaId; } }

	//Methods-----------------------------------------
	protected override void OnPreLoad()
	{
		int gotchaType = SceneParam.Instance<GotchaSceneParams>().GotchaType;
		
		StartCoroutine(UIUtil.Hide(ButtonRetry, 1200, 0.1f));

		foreach (var each in SlotList)
		{
			each.OnSelect = OnSelect;
			each.OnOpen = OnOpen;

			// Any other gotcha type leaves the icons and the cost label as they are.
			switch ((GotchaType)gotchaType)
			{
				case GotchaType.GotchaByCrystal:	
					each.CrystalIcon.SetActive(true);
					each.HonorPointIcon.SetActive(false);
					each.LabelCost.text = string.Format("-{0}", Core.BalanceManager.getMonsterParameter().crystalRangeRouletteInfo.price);
					break;
				case GotchaType.GotchaByHonorPoint:
					each.CrystalIcon.SetActive(false);
					each.HonorPointIcon.SetActive(true);
					each.LabelCost.text = string.Format("-{0}", Core.BalanceManager.getMonsterParameter().honorPointRangeRouletteInfo.price);
					break;
			}
	
			each.Invalidate();
		}

		_achivementGotchaId = -1;
		AchivementGotchaBlocker.SetActive(false);
	}

	protected override void OnPostLoad()
	{
		SceneInfoWidget.Show();
	}

	protected override void OnClose()
	{
		foreach (var each in SlotList)
			each.Invalidate();
	}

	void Retry()
	{
		SceneInfoWidget.Show();

		// Slots are checked in order. Each opened slot is closed, and the first unopened one ends
		// Retry before the retry button is hidden.
		foreach (var each in SlotList)
		{
			if (each.Opened == false)
				return;
			each.Close();
		}

		StartCoroutine(UIUtil.Hide(ButtonRetry, 1200, 1.0f));
	}

	void OnSelect()
	{
		//Destroy upgrade guide
		foreach (GotchaSlotWidget each in this.SlotList)
		{
			// Removes any guide on the slots, such as those attached by OnAchivementGotcha, once a
			// barrel is picked.
			UIGuide guide = each.GetComponentInChildren<UIGuide>();
			if (guide != null)
				guide.Destroy();
		}
	}

	void OnOpen()
	{
		// The game event fires for every opened slot, before checking whether all slots are open.
		GameEventManager.Instance.OnGotcha();

		foreach (var each in SlotList)
		{
			if (each.Opened == false)
				return;
		}

		StartCoroutine(UIUtil.Show(ButtonRetry, 1200, 0.0f, 1.0f));
	}

	public static void PlayGotchaSound(int grade)
    {
        UISoundType soundType = UISoundType.None;
        // Grades 0 to 4 map to the one- to five-star sounds; any other grade plays nothing.
        switch (grade)
        {
            case 0:
                soundType = UISoundType.Recruit1Star;
                break;
            case 1:
                soundType = UISoundType.Recruit2Star;
                break;
            case 2:
                soundType = UISoundType.Recruit3Star;
                break;
            case 3:
                soundType = UISoundType.Recruit4Star;
                break;
            case 4:
                soundType = UISoundType.Recruit5Star;
                break;
        }
        
        if (soundType == UISoundType.None)
            return;

		UISoundPack.Instance.PlaySound(soundType);
        float len = UISoundPack.Instance.GetLength(soundType);
        // Music is lowered for as long as the grade sound lasts.
        SoundPlayer.Instance.SetMusicVolumeRate(0.1f, len);
    }

	public void OnAchivementGotcha(int achievementId)
	{
		_achivementGotchaId = achievementId;

		foreach (var each in SlotList)
		{
			// Every slot's cost label is replaced and its button gets a guide; the blocker is
			// shown after the loop.
			each.LabelCost.text = Core.Localizer.LT("code.gotchascene.cs.1");

			UIButtonMessage button = each.GetComponentInChildren<UIButtonMessage>();
			UIGuide.Attach(button.gameObject, true);
		}

		AchivementGotchaBlocker.SetActive(true);
	}

	public bool AnyProcessingSlot()
	{
		foreach (GotchaSlotWidget each in SlotList)
		{
			// Slots use this in achievement mode so that only one opening runs at a time.
			if (each.IsProcessing == true)
				return true;
		}

		return false;
	}
}
