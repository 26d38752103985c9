/*
 * Drives one barrel slot of the single-pick recruit scene. Select either sends a paid gotcha
 * request or, when GotchaScene has an achievement id set, completes that achievement; once opened,
 * it loads the info scene of its monster instead. Both paths store the new monster and start
 * ProcessGotcha. ProcessGotcha shakes the barrel, spawns the model through SpawnMonster and then
 * calls OnOpen, so GotchaScene can show the retry button. Invalidate picks the barrel matching the
 * gotcha type and resets the slot, and Close restores the unopened look after a reveal.
 */
using UnityEngine;
using Core;
using static Core.Reward;
using System.Collections;
using System;
using System.Collections.Generic;

public class GotchaSlotWidget : MonoBehaviour
{
	//Components-----------------------------------------
	public GameObject[] Barrels;
	public GameObject BarrelDestroyEffect;
	public MonsterInfoWidget InfoWidget;
	public GameObject ButtonOpenText;
	public GameObject ButtonDetailText;
	public GameObject CrystalIcon;
	public GameObject HonorPointIcon;
	public UILabel LabelCost;
					
	//Attributes-----------------------------------------
	public bool Opened { get; private set; }

	public bool IsProcessing { get { return _processing; } }

	//Variables-----------------------------------------
	GameObject _barrel;
	MonsterInfo _monsterInfo;
	Appearance _appearance;
	bool _processing;

	//Delegate handler/Events-----------------------------------------
	public delegate void SelectCallbackType();
	public delegate void OpenCallbackType();
	public SelectCallbackType OnSelect;
	public OpenCallbackType OnOpen;

	//Methods-----------------------------------------
    
	public void Invalidate()
    {
        int gotchaType = (int)SceneParam.Instance<GotchaSceneParams>().GotchaType;
        for (int i = 0; i < Barrels.Length; i++)
        {
            GameObject each = Barrels[i];
            // A barrel stays active only when its index equals the gotcha type; type 1, for
            // example, keeps Barrels[1] and hides the rest.
            if (i == gotchaType)
            {
                each.SetActive(true);
                _barrel = each;                
            }
            else
                each.SetActive(false);
        }

        InfoWidget.gameObject.SetActive(false);
                 
        _barrel.SetActive(true);

        TweenScale ts = _barrel.GetComponent<TweenScale>();
        if (ts != null)
            ts.enabled = false;

        ButtonOpenText.SetActive(true);
        ButtonDetailText.SetActive(false);

        Opened = false;
		_processing = false;

		if (_appearance != null)
		{
			Destroy(_appearance.gameObject);
			_appearance = null;
		}
    }

	void Select()
	{
		//Is it during achievement gotcha
		if (GotchaScene.Instance.AchivementGotchaId != -1 && GotchaScene.Instance.AnyProcessingSlot() == true)
			return;

        //Loading opened
		if (_processing == true)
			return;

		// Set before either branch, so repeated clicks are ignored until the reply or the scene
		// load resets it.
		_processing = true;

		//Go to info scene
		if (this.Opened == true)
		{
			//Set param
			MonsterInfoSceneParams param = SceneParam.Instance<MonsterInfoSceneParams>();
			param.MonsterUid = _monsterInfo._id;			

			//Load
			SceneLoader.Instance.Load(SceneType.MonsterInfo);

			_processing = false;
		} 
		else//Open barrel
		{
			//Callback
			if (this.OnSelect != null)
				this.OnSelect();

			if (GotchaScene.Instance.AchivementGotchaId == -1)
			{
				//Get gotcha type
				int gotchaType = SceneParam.Instance<GotchaSceneParams>().GotchaType;

				//Request
				GameClient.Instance.GotchaMonster(gotchaType, delegate(ResponseType responseType, LitJson.JsonData response)
				{
					// Cleared before the result is checked, so a failed request lets the slot be
					// clicked again.
					_processing = false;

					if (responseType == ResponseType.OK)//Opened
					{
						this.Opened = true;
						
						//Update info
						int newCrystal = (int)response["newCrystal"];
						int newHonorPoint = (int)response["newHonorPoint"];
						// Crystal, honor point and last free gotcha time all come from the reply,
						// since what was spent depends on the gotcha type.
						long newLastFreeGotchaTime = (long)response["newLastFreeGotchaTime"];
						Session.Instance.teamInfo.crystal = newCrystal;
						Session.Instance.teamInfo.honorPoint = newHonorPoint;
						Session.Instance.teamInfo.lastFreeGotchaTime = newLastFreeGotchaTime;
						InfoBar.Refresh();
						
						//Update monster
						string monsterJsonStr = response["monster"].ToJson(false, true);
						
						MonsterInfo monsterInfo = Serialize.deserializeFromJson<MonsterInfo>(monsterJsonStr);
						monsterInfo.applyAndCalcAll(Core.MonsterInfoApplyAndCalcType.All);
						_monsterInfo = monsterInfo;
						_monsterInfo.isNew = true;
						
						// The monster joins the session team before the reveal starts.
						Session.Instance.teamInfo.addMonster(monsterInfo, true);

						StartCoroutine(ProcessGotcha());

						//Receive reward
						RewardInfo rewardInfo = response.Contains("rewardInfo") ? Serialize.deserializeFromJson<RewardInfo>(response["rewardInfo"].ToJson(false, true)) : null;
						if (rewardInfo != null)
							Session.Instance.applyBattleReward(rewardInfo);

						return true;
					}            
					
					return false;
				});
			}
			else
			{
				//Get achievement info
				int achievementId = GotchaScene.Instance.AchivementGotchaId;
				// Looked up before completion so that the callback changes this same record.
				AchievementSchema info = Session.Instance.teamInfo.findAchievement(achievementId);

				AchievementListWidget.DoCompleteAchievement(this, achievementId, false, delegate
				{
					//Update monster
					MonsterInfo monsterInfo = Session.Instance.teamInfo.monsters[Session.Instance.teamInfo.monsters.Count - 1];

					_monsterInfo = monsterInfo;
					_monsterInfo.isNew = true;

					//Invalidation
					info.result = -99;

					//Process gotcha
					StartCoroutine(ProcessGotcha());
				});
			}
		}
	}

	IEnumerator ProcessGotcha()
	{
		GotchaScene.Instance.SceneInfoWidget.Hide();
		
		// Input is blocked from the shake until the monster and its grade sound are shown; the
		// brag and OnOpen run after unblocking.
		UIBlocker.Block();
		
		//Sound
		SoundPlayer.Instance.FadeMusic(0.2f, 1.0f);
		UISoundPack.Instance.PlaySound(UISoundType.RecruitStart);
		
		//Earthquake
		StartCoroutine(ShakeBarrel(1.5f));
		yield return new WaitForSeconds(1.5f);
		
		//Spawn monster
		SpawnMonster();
		
		//To Info button
		ButtonOpenText.SetActive(false);
		ButtonDetailText.SetActive(true);
		
		//Play grade sound
		GotchaScene.PlayGotchaSound(_monsterInfo.grade);
		// Music faded to 0.2 for the shake is brought back over two seconds.
		SoundPlayer.Instance.FadeMusic(SoundPlayer.Instance.MusicVolume, 2.0f);
		
		UIBlocker.Unblock();

		//Notice
		if (_monsterInfo.grade >= 3)
			ChatClient.Instance.Brag(string.Format(Core.Localizer.LT("code.gotchaslotwidget.cs.1"), Session.Instance.teamInfo._id, _monsterInfo.grade + 1, MonsterDescTool.getName(_monsterInfo)));
		
		//Callback
		if (this.OnOpen != null)
			this.OnOpen();
	}

	IEnumerator ShakeBarrel(float duration) 
	{
		Vector3 orgScale = _barrel.transform.localScale;
		
		// A 0.05 s ping-pong tween between the current scale and 0.9 makes the barrel tremble;
		// Invalidate and Close disable it.
		TweenScale shake = TweenScale.Begin(this._barrel, 0.05f, new Vector3(0.9f, 0.9f, 0.9f));
		shake.enabled = true;
		shake.style = UITweener.Style.PingPong;
		shake.method = UITweener.Method.EaseInOut;
		shake.duration = 0.05f;
		shake.from = _barrel.transform.localScale;
		
		yield return new WaitForSeconds(duration);
		
		_barrel.transform.localScale = orgScale;
	}

	void SpawnMonster()
	{
		// The barrel is hidden, and the break effect is restarted by toggling it off and on.
		_barrel.SetActive(false);
		BarrelDestroyEffect.SetActive(false);
		BarrelDestroyEffect.SetActive(true);

		InfoWidget.gameObject.SetActive(true);
		InfoWidget.Set(_monsterInfo, false);

		//Destroy last one
		if (_appearance != null)
		{
			Destroy(_appearance.gameObject);
			_appearance = null;
		}
	
		//Spawn
		_appearance = Appearance.Create(_monsterInfo);
		_appearance.transform.parent = null;
		_appearance.transform.position = _barrel.transform.position;
		_appearance.transform.rotation = Quaternion.Euler(0, 170, 0);
		_appearance.transform.localScale *= 1.5f;
		_appearance.ChangeAnimationState(AnimationStateType.Win, true);
		
		// The victory sound plays while playCount is not negative. Starting from 2, the first
		// three Win starts play it and later ones return early.
		int playCount = 2;
        _appearance.StartAnimationCallback = delegate(string param)
        {
            if (playCount < 0)
                return;

            if (param ==  "Win")
            {
                playCount--;
                MonsterSoundPack.Instance.PlayVictorySound(_appearance.CachedAnimator, 1);
            }
        };
		
		//Play monster voice
		UISoundPack.Instance.PlaySound(UISoundType.BarrelBreak, true, 1);
		MonsterSoundPack.Instance.PlayVoice(_appearance.RaceType, 1.5f);
	}

    public void Close()
    {
        // Keeps _monsterInfo but clears Opened, so the next Select sends a new request instead of
        // opening the info scene.
        BarrelDestroyEffect.SetActive(false);
        BarrelDestroyEffect.SetActive(true);
		UISoundPack.Instance.PlaySound(UISoundType.BarrelBreak, true, 1);

        //Destroy appearance
        if (_appearance != null)
        {
            Destroy(_appearance.gameObject);
            _appearance = null;
        }

        InfoWidget.gameObject.SetActive(false);

        _barrel.SetActive(true);
        _barrel.GetComponent<TweenScale>().enabled = false;

        ButtonOpenText.SetActive(true);
        ButtonDetailText.SetActive(false);

        Opened = false;
		_processing = false;
    }
}
