/*
 * Keeps the UILabel on its own GameObject showing one session value chosen by Type, and redraws it
 * when InfoBar broadcasts a change for that type or for Any.
 */
using UnityEngine;
using Core;

public class InfoBarValueHandler : MonoBehaviour {
	public InfoBar.ValueType Type;
	
	private UILabel _label;
	private int _curValue = -1;
	private int _maxValue = -1;	
	
	private void Start() {
		InfoBar.AddValueHandler(this);
	}
	
	private void OnDestroy() {
		InfoBar.RemoveValueHandler(this);
	}
	
	public void OnValueChanged(InfoBar.ValueType type) {
		if (_label == null) {
			_label = this.GetComponent<UILabel>();
		}
		
		// Calls for another type are ignored, but the label is still looked up first.
		if (type != InfoBar.ValueType.Any && type != Type)
			return;
		
		int curValue = -1;
		int maxValue = -1;
				
		// Gold and Crystal have no maximum, so maxValue stays -1 and the single-number form is
		// used; Any matches no case and leaves both values at -1.
		switch (Type) {
			case InfoBar.ValueType.Energy: {
				curValue = Session.Instance.teamInfo.curEnergy;
				maxValue = Session.Instance.teamInfo.getMaxEnergy();
			} break;
				
			case InfoBar.ValueType.Ticket: {
				curValue = Session.Instance.teamInfo.curTicket;
				maxValue = Session.Instance.teamInfo.getMaxTicket();
			} break;
				
			case InfoBar.ValueType.Gold: {
				curValue = Session.Instance.teamInfo.gold;
			} break;
				
			case InfoBar.ValueType.Crystal: {
				curValue = Session.Instance.teamInfo.crystal;
			} break;
				
			case InfoBar.ValueType.HonorPoint: {
				curValue = Session.Instance.teamInfo.honorPoint;
				maxValue = Session.Instance.teamInfo.getMaxHonorPoint();
			} break;
				
			case InfoBar.ValueType.RemodelPoint: {
				curValue = Session.Instance.teamInfo.curRemodelPoint;
				maxValue = Session.Instance.teamInfo.getMaxRemodelPoint();
			} break;
		}
		
		// The label is rewritten only when the current or maximum value differs from what it last
		// showed.
		if (curValue != _curValue || maxValue != _maxValue) {
			if (maxValue == -1)
				SetValue(curValue);
			else
				SetValue(curValue, maxValue);
		}
	}
	
	private void SetValue(int val) {
		_label.text = val.ToString();
		_curValue = val;
	}
	
	private void SetValue(int cur, int max) {
		_label.text = string.Format("{0}/{1}", cur, max);
		_curValue = cur;
		_maxValue = max;
	}
}
