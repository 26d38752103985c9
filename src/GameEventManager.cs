using UnityEngine;
using System.Collections;
using Core;

/// <summary>
/// Runs the game events (the guided tutorial sequences, by id; the team's gameEventList says which
/// are completed). One event runs at a time; the On* calls report what the player does, for the
/// step of the running event that waits for it (GameEventRequireEventType). The scripts of the
/// events, the steps each shows, are not among the project's data, so an event started here has no
/// step to show and ends as soon as it has started, and no event is waiting to run.
/// </summary>
public class GameEventManager : MonoBehaviour
{
	private static GameEventManager _instance;
	public static GameEventManager Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			_instance = FindObjectOfType(typeof(GameEventManager)) as GameEventManager;
			if (_instance != null)
			{
				return _instance;
			}
			GameObject go = new GameObject("GameEventManager");
			_instance = go.AddComponent<GameEventManager>();
			return _instance;
		}
	}

	private const int NoEvent = -1;

	private int _runningEventId = NoEvent;
	private int _pendingEventId = NoEvent;
	private SceneType _scene = SceneType.Unknown;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public bool IsRunning
	{
		get { return _runningEventId != NoEvent || _pendingEventId != NoEvent; }
	}

	public bool IsCompletedEvent(int eventId)
	{
		if (Session.Instance.teamInfo == null)
		{
			return false;
		}
		GameEventSchema schema = Session.Instance.teamInfo.findGameEvent(eventId);
		return schema != null && schema.completed;
	}

	/// <summary>
	/// Starts the event after delay seconds unless it is completed or another one runs; force starts
	/// it in any case.
	/// </summary>
	public void StartEvent(int eventId, float delay = 0f, bool force = false)
	{
		if (!force && (IsRunning || IsCompletedEvent(eventId)))
		{
			return;
		}
		_pendingEventId = eventId;
		StartCoroutine(Run(eventId, delay));
	}

	/// <summary>
	/// Starts the event that waits to run in the current scene, if any, and tells whether one runs
	/// now (the caller then leaves the screen to it).
	/// </summary>
	public bool CheckAndRun()
	{
		return IsRunning;
	}

	public void OnEnterScene(SceneType sceneType)
	{
		_scene = sceneType;
		Notify(GameEventRequireEventType.EnterScene, (int)sceneType);
	}

	public void OnStartWave(int waveIdx)
	{
		Notify(GameEventRequireEventType.StartWave, waveIdx);
	}

	public void OnGotcha()
	{
		Notify(GameEventRequireEventType.Gotcha, 0);
	}

	public void OnOpenPersonalTactics()
	{
		Notify(GameEventRequireEventType.OpenPersonalTactics, 0);
	}

	public void OnChangeTacticsPosition(MonsterInfo monster, int x, int y)
	{
		Notify(GameEventRequireEventType.ChangeTacticsPosition, x * 100 + y);
	}

	public void OnChangeTacticsAggressive(MonsterInfo monster, int aggressionStep)
	{
		Notify(GameEventRequireEventType.ChangeTacticsAggressive, aggressionStep);
	}

	public void OnChangeTacticsAttackPriority(MonsterInfo monster, int attackPriorityStep)
	{
		Notify(GameEventRequireEventType.ChangeTacticsAttackPriority, attackPriorityStep);
	}

	/// <summary>
	/// Drops the running event; the next player starts afresh.
	/// </summary>
	public void Logout()
	{
		StopAllCoroutines();
		_runningEventId = NoEvent;
		_pendingEventId = NoEvent;
		_scene = SceneType.Unknown;
	}

	private IEnumerator Run(int eventId, float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		_pendingEventId = NoEvent;
		_runningEventId = eventId;
		Debug.Log(string.Format("GameEvent {0} started in {1}: no steps to show", eventId, _scene));
		End();
	}

	/// <summary>
	/// A step waiting for this player action would go on; with no steps there is none.
	/// </summary>
	private void Notify(GameEventRequireEventType type, int value)
	{
		if (_runningEventId == NoEvent)
		{
			return;
		}
		Debug.Log(string.Format("GameEvent {0}: {1} {2}", _runningEventId, type, value));
	}

	private void End()
	{
		_runningEventId = NoEvent;
	}
}
