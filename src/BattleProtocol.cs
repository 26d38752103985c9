/*
 * Buffers Core.Event batches pushed by a WorldProxy callback and forwards them on demand. setup
 * registers onReceiveEvent, which appends each batch to the list made in Awake. dispatch raises
 * dispatchEvent for every buffered event in arrival order, then empties the list.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using static Core.Sandbox;

public class BattleProtocol : MonoBehaviour
{
	public delegate void DispatchEventType(Core.Event e);

	public event DispatchEventType dispatchEvent;
	
	private static BattleProtocol _instance = null;
	/// <summary>
	/// Uses the cached instance, else one found in the scene, else a new GameObject with a fresh
	/// component.
	/// </summary>
	public static BattleProtocol Instance {
		get {
			if (_instance != null)
				return _instance;
			
			_instance = FindObjectOfType(typeof(BattleProtocol)) as BattleProtocol;
			if (_instance != null)
				return _instance;
			
			var go = new GameObject("BattleProtocol");
			_instance = go.AddComponent<BattleProtocol>();
			return _instance;
		}
	}
	
	private List<Core.Event> _events;
	
	void Awake()
	{
		_events = new List<Core.Event>();
	}

	public bool dispatch(ref bool exceptionOccured)
	{
		foreach (var e in _events) {
			dispatchEvent(e);
		}
		_events.Clear();
		
		return true;
	}
	
	public void setup(WorldProxy proxy)
	{
		proxy.setEventCallback(onReceiveEvent);
	}
	
	void onReceiveEvent(List<Core.Event> events)
	{
		events.ForEach((val) => { _events.Add(val); });
	}
}
