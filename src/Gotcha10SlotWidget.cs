/*
 * Drives a single barrel that opens into a batch of monsters from one server request. Before
 * opening, Select sends the request with the last roulette info from the scene parameters; once
 * opened, it loads the info scene for the monster currently shown. On an OK reply the crystal
 * count, the team's monster list and any reward are updated. ProcessGotcha then reveals the
 * monsters one after another and moves _selectedIdx along. ChangeMonster lets a caller show any
 * received monster afterwards, and Invalidate or Close restore the unopened barrel.
 */
using UnityEngine;
using System.Collections;
using Core;
using static Core.Reward;
using System.Collections.Generic;

public class Gotcha10SlotWidget : MonoBehaviour
{
	//Components-----------------------------------------
	public GameObject Barrel;
	public GameObject BarrelDestroyEffect;
	public MonsterInfoWidget InfoWidget;
	public GameObject ButtonOpenText;
	public GameObject ButtonDetailText;
	public GameObject CrystalIcon;
	public GameObject HonorPointIcon;
	public UILabel LabelCost;
					
	//Attributes-----------------------------------------
	public bool Opened { get; private set; }

	//Variables-----------------------------------------
	List<Core.MonsterInfo> _monsterInfos = new List<Core.MonsterInfo>();
	/// <summary>
	/// The one spawned model on screen; every path that shows another monster destroys this one
	/// first.
	/// </summary>
	Appearance _appearance;
	/// <summary>
	/// Index in _monsterInfos of the monster on display, -1 while none has been shown.
	/// </summary>
	int _selectedIdx;
	/// <summary>
	/// Guards Select against a second click while a request or scene load is under way.
	/// </summary>
	bool _processing;

	//Delegate handler/Events-----------------------------------------
	public delegate void SpawnCallbackType(int idx, Core.MonsterInfo monsterInfo);
	public delegate void OpenCallbackType();
	/// <summary>
	/// Fired as each monster appears, with its index in the batch.
	/// </summary>
	public SpawnCallbackType OnSpawn;
	public OpenCallbackType OnBeforeOpen;
	public OpenCallbackType OnOpen;

	//Methods-----------------------------------------
    
	public void Invalidate()
    {
        // Resets to the unopened state without the break effect or sound, unlike Close, and also
        // forgets the received monsters.
        Barrel.SetActive(true);        
        InfoWidget.gameObject.SetActive(false);

        // The shake tween may still be enabled from the previous opening; disabling it stops the
        // barrel from pulsing.
        TweenScale ts = Barrel.GetComponent<TweenScale>();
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

		_monsterInfos.Clear();
		_selectedIdx = -1;
    }

	void Select()
	{
		//Loading opened
		if (_processing == true)
			return;

		// Set before either branch, so further clicks are ignored until the reply or the load
		// clears it.
		_processing = true;

		//Go to info scene
		if (this.Opened == true)
		{
			//Set param
			MonsterInfoSceneParams param = SceneParam.Instance<MonsterInfoSceneParams>();
			param.MonsterUid = _monsterInfos[_selectedIdx]._id;			

			//Load
			SceneLoader.Instance.Load(SceneType.MonsterInfo);

			_processing = false;
		} 
		else//Open barrel
		{
			// Input stays blocked until the server replies, whether or not the reply is OK.
			UIBlocker.Block();

			//Callback
			if (this.OnBeforeOpen != null)
				this.OnBeforeOpen();

			//Get param
			Gotcha10SceneParams param = SceneParam.Instance<Gotcha10SceneParams>();

			//Request
			GameClient.Instance.Gotcha10(Serialize.serializeToJson(param.lastRouletteInfo), delegate(ResponseType responseType, LitJson.JsonData response)
			{
				// Cleared and unblocked before the result is checked, so a failed request leaves
				// the barrel clickable again.
				_processing = false;
				UIBlocker.Unblock();

				if (responseType == ResponseType.OK)//Opened
				{
					this.Opened = true;
					// Stays -1 until ProcessGotcha shows the first monster.
					_selectedIdx = -1;
					
					//Update info
					int newCrystal = (int)response["newCrystal"];
					Session.Instance.teamInfo.crystal = newCrystal;
					InfoBar.Refresh();
					
					//Update monster
					_monsterInfos.Clear();
					LitJson.JsonData monstersJson = response["monsters"];
					
					for (int i = 0; i < monstersJson.Count; i++)
					{
						string monsterJsonStr = monstersJson[i].ToJson(false, true);
						
						Core.MonsterInfo monsterInfo = Serialize.deserializeFromJson<Core.MonsterInfo>(monsterJsonStr);
						monsterInfo.applyAndCalcAll(Core.MonsterInfoApplyAndCalcType.All);
						monsterInfo.isNew = true;
						
						_monsterInfos.Add(monsterInfo);
						// Each monster is added to the session team as soon as it is parsed.
						Session.Instance.teamInfo.addMonster(monsterInfo, true);
					}

					// The coroutine runs synchronously only up to its first 1.5 s wait, so the
					// reward below is applied before any monster appears.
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
	}

	IEnumerator ProcessGotcha()
	{
		// Blocks input for the whole reveal. The block taken in Select was already released in the
		// response handler. The reveal lasts 1.5 s of shaking plus 1 s per monster, so ten
		// monsters keep input blocked for about 11.5 s.
		UIBlocker.Block();

		for (int i = 0; i < _monsterInfos.Count; i++)
		{
			Core.MonsterInfo monsterInfo = _monsterInfos[i];
			
			// Only the first monster gets the shake and the barrel break; later ones replace the
			// previous model with the break effect.
			if (i == 0)
			{
				//Sound
				SoundPlayer.Instance.FadeMusic(0.2f, 1.0f);
				UISoundPack.Instance.PlaySound(UISoundType.RecruitStart);

				//Earthquake
				StartCoroutine(ShakeBarrel(1.5f));
				yield return new WaitForSeconds(1.5f);
				
				//Destroy barrel
				Barrel.SetActive(false);
				// Turning the effect off and on again restarts it even if it is still active from
				// before.
				BarrelDestroyEffect.SetActive(false);
				BarrelDestroyEffect.SetActive(true);
				UISoundPack.Instance.PlaySound(UISoundType.BarrelBreak, true, 1);
			}
			else
			{
				//Destroy barrel
				if (_appearance != null)
				{
					BarrelDestroyEffect.SetActive(false);
					BarrelDestroyEffect.SetActive(true);
					UISoundPack.Instance.PlaySound(UISoundType.BarrelBreak);

					Destroy(_appearance.gameObject);
					_appearance = null;
				}

				//Invalidate info
				InfoWidget.gameObject.SetActive(false);
			}
			
			//Spawn monster
			SpawnMonster(i, monsterInfo);
			
			//To Info button
			ButtonOpenText.SetActive(false);
			ButtonDetailText.SetActive(true);
			
			//Play grade sound
			GotchaScene.PlayGotchaSound(monsterInfo.grade);
			// Music was faded to 0.2 for the reveal and is restored over two seconds after each
			// grade sound.
			SoundPlayer.Instance.FadeMusic(SoundPlayer.Instance.MusicVolume, 2.0f);

			//Notice
			if (monsterInfo.grade >= 3)
				ChatClient.Instance.Brag(string.Format(Core.Localizer.LT("code.gotchaslotwidget.cs.1"), Session.Instance.teamInfo._id, monsterInfo.grade + 1, MonsterDescTool.getName(monsterInfo)));

			//Set select idx
			_selectedIdx = i;

			//Wait to show
			yield return new WaitForSeconds(1.0f);
		}

		BarrelDestroyEffect.SetActive(false);

		UIBlocker.Unblock();
		
		//Callback
		if (this.OnOpen != null)
			this.OnOpen();
	}

	IEnumerator ShakeBarrel(float duration) 
	{
		Vector3 orgScale = Barrel.transform.localScale;
		
		// A 0.05 s ping-pong scale tween between the current scale and 0.9 makes the barrel
		// tremble. It keeps running after the wait until Invalidate or Close disables it.
		TweenScale shake = TweenScale.Begin(this.Barrel, 0.05f, new Vector3(0.9f, 0.9f, 0.9f));
		shake.enabled = true;
		shake.style = UITweener.Style.PingPong;
		shake.method = UITweener.Method.EaseInOut;
		shake.duration = 0.05f;
		shake.from = Barrel.transform.localScale;
		
		yield return new WaitForSeconds(duration);
		
		// Restores the scale the tween may have left mid-way.
		Barrel.transform.localScale = orgScale;
	}

	void SpawnMonster(int idx, Core.MonsterInfo monsterInfo)
	{
		InfoWidget.gameObject.SetActive(true);
		InfoWidget.Set(monsterInfo, false);

		//Destroy last one
		if (_appearance != null)
		{
			Destroy(_appearance.gameObject);
			_appearance = null;
		}
	
		//Spawn
		_appearance = Appearance.Create(monsterInfo);
		_appearance.transform.parent = null;
		_appearance.transform.position = Barrel.transform.position;
		// The model is unparented, placed at the barrel, turned to 170 degrees, scaled up by half
		// and looped in the Win animation.
		_appearance.transform.rotation = Quaternion.Euler(0, 170, 0);
		_appearance.transform.localScale *= 1.5f;
		_appearance.ChangeAnimationState(AnimationStateType.Win, true);
		
		//Play voice of the last one
		if (idx == 9)
			MonsterSoundPack.Instance.PlayVoice(_appearance.RaceType);
		
		//Callback
		if (this.OnSpawn != null)
			this.OnSpawn(idx, monsterInfo);
	}

    public void Close()
    {
        // Replays the break effect and sound while hiding the model, but keeps _monsterInfos, so
        // ChangeMonster still works afterwards.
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

        Barrel.SetActive(true);
        Barrel.GetComponent<TweenScale>().enabled = false;

        ButtonOpenText.SetActive(true);
        ButtonDetailText.SetActive(false);

        Opened = false;
		_processing = false;
    }

	public void ChangeMonster(int idx)
	{
		// Out-of-range indices are ignored, including any call made while the list is empty.
		if (idx < 0 || idx >= _monsterInfos.Count)
			return;

		_selectedIdx = idx;
		// PlayVoice is started by name, so this string form stops a voice still waiting from the
		// previous selection.
		this.StopCoroutine("PlayVoice");

		//Get info
		MonsterInfo monsterInfo = _monsterInfos[idx];
		
		InfoWidget.gameObject.SetActive(true);
		InfoWidget.Set(monsterInfo, false);
		
		//Destroy last one
		if (_appearance != null)
		{
			Destroy(_appearance.gameObject);
			_appearance = null;
		}
		
		//Spawn
		_appearance = Appearance.Create(monsterInfo);
		_appearance.transform.parent = null;
		_appearance.transform.position = Barrel.transform.position;
		_appearance.transform.rotation = Quaternion.Euler(0, 170, 0);
		_appearance.transform.localScale *= 1.5f;
		_appearance.ChangeAnimationState(AnimationStateType.Win, true);
		
		// The victory sound plays while playCount is not negative. Starting from 1, the first two
		// Win starts play it and later ones return early.
		int playCount = 1;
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

		//Play sound
		this.StartCoroutine("PlayVoice", _appearance.RaceType);
	}

	IEnumerator PlayVoice(int raceType)
	{
		// After 1.5 s, the voice of the model shown at that moment plays; nothing plays if no
		// model remains.
		yield return new WaitForSeconds(1.5f);

		if (_appearance != null)
			MonsterSoundPack.Instance.PlayVoice(_appearance.RaceType);
	}
}
