/*
 * Shows the player's energy, ticket, remodel point, gold, crystal and honor point counts on UI
 * labels, and tells registered InfoBarValueHandler components when a count differs from what was
 * last drawn. Each InfoBar adds itself to a static list in Start and leaves it in OnDestroy, so
 * the static Refresh can redraw every active bar from Session.Instance.teamInfo. A coroutine flips
 * a flag on a delay, and redraws made while the flag is set show refill countdowns in place of the
 * energy and ticket counts. Labels change only inside Invalidate, so a caller must call Refresh
 * after session values change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Core;

public class InfoBar : MonoBehaviour {
	public enum ValueType {
		Gold,
		Energy,
		Crystal,
		Ticket,		
		HonorPoint,
		RemodelPoint,	
		/// <summary>
		/// Any is only passed to handlers, to mean that every handler should re-read its own value
		/// whatever its Type.
		/// </summary>
		Any,
	}

	/// <summary>
	/// Bars join this list in Start, not on creation, so Refresh cannot reach a bar until its first
	/// Start has run.
	/// </summary>
	private static List<InfoBar> _infobars = new List<InfoBar>();
	private static List<InfoBarValueHandler> _valueHandlers = new List<InfoBarValueHandler>();

	public UILabel labelEnergy;
	public UILabel labelTicket;
	public UILabel labelGold;
	public UILabel labelCrystal;
	public UILabel labelHonorPoint;
	public UILabel labelRemodelPointOfTrainingScene;
	public UILabel labelRemodelTimeOfTrainingScene;

	public bool shortenHonorPoint;

	public GameObject holderUseEnergyWidget;
	public GameObject prefabUseEnergyWidget;

	/// <summary>
	/// The cached values start at -1 so the first Invalidate sees a change and draws the label,
	/// unless the session value is itself -1.
	/// </summary>
	private int _energy = -1;
	private int _ticket = -1;
	private int _gold = -1;
	private int _crystal = -1;
	private int _honorPoint = -1;
	private int _remodelPoint = -1;

	private bool _showTimer;
	public float timerSwitchDelay = 3f;
	
	/// <summary>
	/// When no bar is active, no Invalidate runs to raise change events, so handlers get an Any
	/// broadcast and refresh themselves directly.
	/// </summary>
	public static void Refresh() {
		int count = 0;
		foreach (InfoBar infobar in _infobars) {
			if (infobar.gameObject.activeSelf) {
				infobar.Invalidate();
				count++;
			}
		}

		if (count == 0) {
			OnValueChanged(ValueType.Any);
		}
	}

	public static void Hide() {
		foreach (var infobar in _infobars) {
			if (infobar.gameObject.activeSelf)
				infobar.gameObject.SetActive(false);
		}
	}

	public static void AddValueHandler(InfoBarValueHandler handler) {
		if (_valueHandlers.Contains(handler))
			return;

		_valueHandlers.Add(handler);
	}

	public static void RemoveValueHandler(InfoBarValueHandler handler) {
		_valueHandlers.Remove(handler);
	}

	private void Start () {
		_showTimer = false;
		// Asks the session to bring energy, ticket and remodel point up to date before the first
		// draw.
		Session.Instance.UpdateEnergy();
		Session.Instance.UpdateTicket();
		Session.Instance.UpdateRemodelPoint();
		Invalidate();
        _infobars.Add(this);
	}

	void OnDestroy() {
		_infobars.Remove(this);
	}

    void OnEnable() {
		// Unity stops a component's coroutines when its object is deactivated, so each enable
		// starts a fresh switcher; a delay of zero or less keeps the counts always shown.
		if (timerSwitchDelay > 0f) {
			StartCoroutine(RunTimerSwitcher());
		}
	}

	private void Invalidate() {
		if (Session.Instance.teamInfo == null)
			return;

		// energy
		if (labelEnergy != null) {
			if (_energy != Session.Instance.teamInfo.curEnergy) {
				OnValueChanged(ValueType.Energy);
			}

			// The countdown appears only when the cached count already matches the current one, so
			// a changed count is always drawn and cached first, and the timer shows from the next
			// redraw on. Example: energy goes from 4 to 5 while the flag is set; this call shows
			// 5/max, and a later call shows the remaining time.
			if (_showTimer && _energy == Session.Instance.teamInfo.curEnergy && !Session.Instance.teamInfo.isFullEnergy()) {
				long remainedSec = Session.Instance.GetRemainedEnergyTime();
				labelEnergy.text = string.Format("[d5d5d5]{0}[-]", TimeUtil.TickToMinAndSec(remainedSec));
			}
			else {
                labelEnergy.text = string.Format("{0}/{1}", Session.Instance.teamInfo.curEnergy, Session.Instance.teamInfo.getMaxEnergy());

				_energy = Session.Instance.teamInfo.curEnergy;
			}
		}

		// ticket
		if (labelTicket != null) {
			if (_ticket != Session.Instance.teamInfo.curTicket) {
				OnValueChanged(ValueType.Ticket);
			}

			if (_showTimer && _ticket == Session.Instance.teamInfo.curTicket && !Session.Instance.teamInfo.isFullTicket()) {
				long remainedSec = Session.Instance.GetRemainedTicketTime();
				labelTicket.text = string.Format("[d5d5d5]{0}[-]", TimeUtil.TickToMinAndSec(remainedSec));
			}
			else {
                labelTicket.text = string.Format("{0}/{1}", Session.Instance.teamInfo.curTicket, Session.Instance.teamInfo.getMaxTicket());
				_ticket = Session.Instance.teamInfo.curTicket;
			}
		}

		// Remodel point
		if (labelRemodelPointOfTrainingScene != null) {
			if (_remodelPoint != Session.Instance.teamInfo.curRemodelPoint) {
				OnValueChanged(ValueType.RemodelPoint);
			}

			// Below maximum, the count and its countdown both show; at maximum the count is drawn
			// as max/max with a fixed 00:00.
			if (!Session.Instance.teamInfo.isFullRemodelPoint()) {
				labelRemodelPointOfTrainingScene.text = string.Format("{0}/{1}", Session.Instance.teamInfo.curRemodelPoint, Session.Instance.teamInfo.getMaxRemodelPoint());
				long remainedSec = Session.Instance.GetRemainedRemodelPointTime();
				labelRemodelTimeOfTrainingScene.text = string.Format("{0}", TimeUtil.TickToMinAndSec(remainedSec));
			}
			else {
                labelRemodelPointOfTrainingScene.text = string.Format("{0}/{1}", Session.Instance.teamInfo.getMaxRemodelPoint(), Session.Instance.teamInfo.getMaxRemodelPoint());
				labelRemodelTimeOfTrainingScene.text = string.Format("{0}", "00:00");
			}
		}
		
		// gold
		if (_gold != Session.Instance.teamInfo.gold) {
            if (labelGold != null) {
				labelGold.text =  Session.Instance.teamInfo.gold.ToString();
			}
			
			_gold = Session.Instance.teamInfo.gold;
			
			OnValueChanged(ValueType.Gold);
		}
		
		// crystal
		if (_crystal != Session.Instance.teamInfo.crystal) {
            if (labelCrystal != null) {
				labelCrystal.text =  Session.Instance.teamInfo.crystal.ToString();
			}
			
			_crystal = Session.Instance.teamInfo.crystal;
			
			OnValueChanged(ValueType.Crystal);
		}
		
		// honor point
		if (_honorPoint != Session.Instance.teamInfo.honorPoint) {
            if (labelHonorPoint != null) {
				// shortenHonorPoint picks a bare count over the count/max form.
				if (shortenHonorPoint)
					labelHonorPoint.text = Session.Instance.teamInfo.honorPoint.ToString();
				else
					labelHonorPoint.text = string.Format("{0}/{1}", Session.Instance.teamInfo.honorPoint.ToString(), Session.Instance.teamInfo.getMaxHonorPoint());
			}
			
			_honorPoint = Session.Instance.teamInfo.honorPoint;
			
			OnValueChanged(ValueType.HonorPoint);
		}
	}

	private static void OnValueChanged(ValueType valueType) {
		for (int i = 0; i < _valueHandlers.Count; ++i) {
			_valueHandlers[i].OnValueChanged(valueType);
		}
	}

	/// <summary>
	/// Only flips the flag; the labels change at the next Invalidate, so the swap between count and
	/// countdown shows on the first Refresh after each flip.
	/// </summary>
	private System.Collections.IEnumerator RunTimerSwitcher() {
		while (true)
		{
			yield return new WaitForSeconds(timerSwitchDelay);
		
			_showTimer = !_showTimer;
		}
	}
}
