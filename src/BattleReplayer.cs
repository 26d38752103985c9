/*
 * Drives the replay controls of a battle. Reset hides the live-battle widgets, shows the replay
 * menu with a 1-based "index/count" label, and starts UpdateSlider, which maps the world's
 * accumTick onto the slider on each unpaused frame. Dragging the slider pauses playback, and
 * MoveReplayTick jumps the scene to the chosen tick. Prev and next wrap around the replay list and
 * rebuild the scene behind a curtain, which brings control back to Reset.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using Core;

public class BattleReplayer : MonoBehaviour
{
	private static BattleReplayer _instance = null;
	/// <summary>
	/// Only looks the component up in the scene, so it stays null when none exists.
	/// </summary>
	public static BattleReplayer Instance {
		get {
			if (_instance != null)
				return _instance;
			
			_instance = (BattleReplayer) FindObjectOfType(typeof(BattleReplayer));
			return _instance;
		}
	}

	public void Reset()
	{
		BattlePlayer.Instance.PlayMusic();
		for(int i=0; i<HideWidgets.Length; i++){
			HideWidgets[i].SetActive(false);
		}
		sprReplay.SetActive(true);
		buttonExit.SetActive(true);
		replayMoveMode.SetActive(false);
		buttonShowFirstTargeting.SetActive(false);
		labelReplayCount.text = string.Format("{0}/{1}", BattleScene.Instance.param.replayIdx+1, BattleScene.Instance.param.replayDatas.Count);
		tweenControl.replayMenu.SetActiveTargets(true);
		tweenControl.replayMenu.Forward(true);
		
		InvalidateReplyPosition();
		
		StartCoroutine(UpdateSlider());
		BattleScene.Instance.world.Run(false);
		BattleScene.Instance.ChangeToNormalMode();
	}

	public BattleTweenController tweenControl;
	public GameObject sprReplay;
	public UILabel labelReplayCount;

	public GameObject buttonExit;
	public GameObject buttonShowFirstTargeting;
	public UICheckbox buttonPause;
	public UICheckbox buttonPlay;
	public UICheckbox buttonFastPlay;
	public UISlider replaySlider;
	public UILabel labelPosition;
	public GameObject[] HideWidgets;
	public GameObject replayMoveMode;

	/// <summary>
	/// Progress is accumTick over the replay length: tick 250 of 1000 gives 0.25 and the label
	/// "250/1000", with one slider step per tick. Passing false leaves the slider where the user
	/// dragged it.
	/// </summary>
	private void InvalidateReplyPosition(bool updateSlider = true)
	{
		var ratio = (float)BattleScene.Instance.world.accumTick / BattleScene.Instance.param.getCurrentReplayLength();
		this.replaySlider.numberOfSteps = BattleScene.Instance.param.getCurrentReplayLength();
		if(updateSlider){
			this.replaySlider.sliderValue = ratio;
		}
		this.labelPosition.text = string.Format("{0}/{1}", BattleScene.Instance.world.accumTick, BattleScene.Instance.param.getCurrentReplayLength());
	}

	IEnumerator UpdateSlider ()
	{
		while(true) {
			// While paused, the slider is left alone so a dragged position survives, and the
			// move-mode widget is shown.
			if(!BattleScene.Instance.paused){
				InvalidateReplyPosition();
				var ratio = (float)BattleScene.Instance.world.accumTick / BattleScene.Instance.param.getCurrentReplayLength();
				this.replaySlider.sliderValue = ratio;
				this.labelPosition.text = string.Format("{0}/{1}", BattleScene.Instance.world.accumTick, BattleScene.Instance.param.getCurrentReplayLength());
				if(replayMoveMode.activeSelf){
					replayMoveMode.SetActive(false);
				}
			}
			else{
				if(!replayMoveMode.activeSelf){
					replayMoveMode.SetActive(true);
				}
			}
			
			yield return null;
		}
	}
	
	void OnSliderChange_Replay(float value)
	{
		// Pausing first stops UpdateSlider from pulling the slider back to the playing tick.
		BattleScene.Instance.Pause();
		this.buttonPause.isChecked = true;
		InvalidateReplyPosition(false);
	}

	void MoveReplayTick ()
	{
		// Truncates the slider fraction to a tick, e.g. 1000 * 0.4378 gives 437; if that is the
		// current tick there is nothing to do.
		var tick = (int)(BattleScene.Instance.param.getCurrentReplayLength() * replaySlider.sliderValue);
		if(tick == BattleScene.Instance.accumTick)
			return;

		this.buttonPause.isChecked = true;
		BattleScene.Instance.Unselect();
		BattleScene.Instance.Jump(tick);
		InvalidateReplyPosition(true);
		BattleScene.Instance.world.Run(false);
	}

	public void ExitReplay ()
	{
		var results = SceneParam.Instance<BattleReportSceneParams>();
		results.nextScene = BattleScene.Instance.param.nextScene;
		SceneLoader.Instance.Load(SceneType.BattleReport);
		BattleScene.Instance.world.Destroy();
	}
	
	void MovePrevReplay ()
	{
		MoveReplayIndex(BattleScene.Instance.param.replayIdx - 1);
	}

	void MoveNextReplay ()
	{
		MoveReplayIndex(BattleScene.Instance.param.replayIdx + 1);
	}

	void MoveReplayIndex (int index)
	{
		// Out-of-range indices wrap: -1 goes to the last replay and Count goes to 0.
		// BattleScene.Reset inside the curtain rebuilds the world for the new index.
		if(index == BattleScene.Instance.param.replayIdx)
			return;
		
		if(index >= BattleScene.Instance.param.replayDatas.Count)
			BattleScene.Instance.param.replayIdx = 0;

		else if(index < 0)
			BattleScene.Instance.param.replayIdx = BattleScene.Instance.param.replayDatas.Count - 1;

		else
			BattleScene.Instance.param.replayIdx = index;
		
		Curtain.Create().CloseAndOpen(()=>{BattleScene.Instance.Reset();});
	}
}
