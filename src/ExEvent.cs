/*
 * Keeps a cache of the server's event schedules that survives scene loads, and answers which
 * events are active now. Refresh decides from the last request time whether to call
 * GameClient.GetStageEventList. The response callback rebuilds the stage event, event area and
 * dungeon schedule lists together, syncs the server tick and bumps a revision counter. The lookups
 * scan those lists and treat an event as active only while ServiceEventUtil.GetTimeRemained
 * returns a value above zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServiceEventUtil {
	/// <summary>
	/// Returns the ticks left until endDate when the current server tick lies inside the schedule,
	/// else 0. With startDate 100 and endDate 500: tick 300 gives 200, tick 50 or 600 gives 0, and
	/// tick 500 also gives 0. Callers that test for a value above zero therefore treat the end tick
	/// itself as closed.
	/// </summary>
	public static long GetTimeRemained(ServiceEventScheduleSchema schema) {
		long curTick = TimeUtil.GetCurrentServerTick();
		long startTick = schema.startDate;
		long endTick = schema.endDate;

		if (curTick < startTick || curTick > endTick) {
			return 0;
		}

		return endTick - curTick;
	}
}

public class StageEventManager : MonoBehaviour {
	private static StageEventManager mInstance = null;
	public static StageEventManager Instance {
		get {
			if (mInstance == null) {
				mInstance = FindObjectOfType(typeof(StageEventManager)) as StageEventManager;
				if (mInstance == null) {
					GameObject obj = new GameObject("StageEventManager");
					mInstance = obj.AddComponent<StageEventManager>();
				}
			}
			return mInstance;
		}
	}

	/// <summary>
	/// Destroys the manager's GameObject. Once destruction completes, Unity's overloaded null
	/// comparison reports mInstance as null, so the next Instance access builds a fresh manager
	/// with empty lists.
	/// </summary>
	public static void Destroy() {
		if (mInstance != null) {
			Destroy(mInstance.gameObject);
		}
	}

	// 스테이지 이벤트 리스트
	private List<ServiceEventScheduleSchema> stageEventList = new List<ServiceEventScheduleSchema>();
	public List<ServiceEventScheduleSchema> StageEventList {
		get { return stageEventList;  }
	}

	// 스테이지이벤트 열림 리스트
	private List<ServiceEventScheduleSchema> eventAreaList = new List<ServiceEventScheduleSchema>();
	public List<ServiceEventScheduleSchema> EventAreaList {
		get { return eventAreaList; }
	}

	// 던전스케쥴러스트
	private List<DungeonScheduleSchema> dungeonScheduleList = new List<DungeonScheduleSchema>();

	// 최근 업데이트 시각
	private System.DateTime lastRefreshTime = new System.DateTime(0);

	/// <summary>
	/// Incremented once per successful server response, so a value that differs from one read
	/// earlier means all three lists were rebuilt.
	/// </summary>
	private int refreshRevisionId = 0;
	public int RefreshRevisionId {
		get { return refreshRevisionId; }
	}

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	public delegate void RefreshDoneCallback();
	/// <summary>
	/// Sends a request only when forced, when the hour, day, month or year differs from the last
	/// request, or when at least 10 minutes have passed; otherwise the callback runs at once on the
	/// cached lists. Example: last request 10:58, now 11:01 refreshes because the hour changed,
	/// while 11:02 to 11:08 does not. lastRefreshTime starts at tick 0 (year 1), so the first call
	/// always requests.
	/// </summary>
	public void Refresh(bool force = false, RefreshDoneCallback doneCallback = null) {
		System.DateTime time = System.DateTime.Now;
		long tickDiff = time.Ticks - lastRefreshTime.Ticks;
		long minDiff = (tickDiff / System.TimeSpan.TicksPerMinute);

		if (force || lastRefreshTime.Year != time.Year || lastRefreshTime.Month != time.Month || 
			lastRefreshTime.Day != time.Day || lastRefreshTime.Hour != time.Hour || minDiff >= 10) {
			RequestStageEventList(doneCallback);
		} else {
			if (doneCallback != null) {
				doneCallback();
			}
		}
	}
	/// <summary>
	/// A failed response leaves the previous lists untouched but still runs doneCallback, so the
	/// callback signals completion rather than success.
	/// </summary>
	private void RequestStageEventList(RefreshDoneCallback doneCallback) {
		GameRequestCallback requestCallBack = delegate(ResponseType responseType, LitJson.JsonData data)
		{
			if (responseType == ResponseType.OK) {
				stageEventList.Clear();
				eventAreaList.Clear();
				dungeonScheduleList.Clear();

				long curTick = (long)data["curTick"];
				TimeManager.Instance.SyncTick(curTick);

				LitJson.JsonData events = data["events"];
				if (events.IsArray) {
					for (int i = 0; i < events.Count; i++) {
						LitJson.JsonData item = events[i];
						ServiceEventScheduleSchema schema = Serialize.deserializeFromJson<ServiceEventScheduleSchema>(item.ToJson());

						if(schema.eventType == (int)Core.EventType.STAGE) {
							stageEventList.Add(schema);
						}
						else if(schema.eventType == (int)Core.EventType.STAGE_AREA) {
							eventAreaList.Add(schema);
						}
					}
				}

				LitJson.JsonData dungeonSchedules = data["dungeonSchedules"];
				if (dungeonSchedules.IsArray) {
					for (int i = 0; i < dungeonSchedules.Count; i++) {
						LitJson.JsonData item = dungeonSchedules[i];
						DungeonScheduleSchema schema = Serialize.deserializeFromJson<DungeonScheduleSchema>(item.ToJson());

						dungeonScheduleList.Add(schema);
					}
				}

                refreshRevisionId++;

				if (doneCallback != null) {
					doneCallback();
				}

				return true;
			} else {
				if (doneCallback != null) {
					doneCallback();
				}
				return false;
			}
		};

		
		GameClient.Instance.GetStageEventList(requestCallBack);
		// The timestamp is taken when the request is issued, not when the response arrives, so the
		// throttle in Refresh counts from the send time whatever the outcome.
		lastRefreshTime = System.DateTime.Now;
	}

	// id로 스테이지 이벤트에 대한 정보 반환
	public ServiceEventScheduleSchema GetStageEventInfoById(string _id) {
		if (string.IsNullOrEmpty(_id)) {
			return null;
		}
		
		foreach (ServiceEventScheduleSchema info in stageEventList) {
			if (info._id == _id) {
				long remainedTime = ServiceEventUtil.GetTimeRemained(info);
				if (remainedTime > 0) {
					return info;
				}
			}
		}
		
		return null;
	}

	// stageId에 따른 스테이지이벤트 리턴
	// outRemainedTime는 리턴된 이벤트의 남은 시간
	public ServiceEventScheduleSchema GetStageEventInfoByStageId(int stageId, out long outRemainedTime, int areaId = -1) {
		// Returns the first event in list order whose data matches the stage (areaId is passed
		// through as given) and is still active; outRemainedTime stays 0 when none qualifies.
		outRemainedTime = 0;

		foreach (ServiceEventScheduleSchema info in stageEventList) {
			if (info.data.matchStageId(stageId, areaId)) {
				long remainedTime = ServiceEventUtil.GetTimeRemained(info);
				if (remainedTime > 0) {
					outRemainedTime = remainedTime;
					return info;
				}
			}
		}
		
		return null;
	}

	public class EventAreaReturnParam {
		public bool isOpened = false;
		public string eventId = string.Empty;
		public long remainedTime = 0;
		public int maxBattleCount = 0;
	}

	/// <summary>
	/// Always returns a new object. With no active matching area event its defaults stay: isOpened
	/// false, eventId empty and counts zero. Otherwise the first active match in list order fills
	/// it.
	/// </summary>
	public EventAreaReturnParam IsEventAreaOpened(int areaId) {
		EventAreaReturnParam returnParam = new EventAreaReturnParam();

		foreach (ServiceEventScheduleSchema info in eventAreaList) {
			if (info.data.matchEventAreaId(areaId)) {
				long remainedTime = ServiceEventUtil.GetTimeRemained(info);
				if (remainedTime > 0) {
					returnParam.isOpened = true;
					returnParam.eventId = info._id;
					returnParam.remainedTime = remainedTime;
					returnParam.maxBattleCount = info.data.eventAreaMaxBattleCount;
					return returnParam;
				}
			}
		}

		returnParam.isOpened = false;
		return returnParam;
	}
	/// <summary>
	/// Matches on areaId only and returns the first hit; unlike the event lookups it checks no time
	/// window.
	/// </summary>
	public DungeonScheduleSchema FindDungeonSchedule(int areaId) {
		foreach (DungeonScheduleSchema schema in dungeonScheduleList) {
			if (schema.areaId == areaId) {
				return schema;
			}
		}
		
		return null;
	}
}
