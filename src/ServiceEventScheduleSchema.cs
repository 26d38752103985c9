using System.Collections.Generic;

/// <summary>
/// A service event the server schedules between startDate and endDate (server ticks). eventType
/// is a ServiceEventType number; data holds the fields of that kind of event.
/// </summary>
public class ServiceEventScheduleSchema
{
	/// <summary>
	/// The eventType numbers that are compared as plain ints.
	/// </summary>
	public static class EventType
	{
		public const int Image = (int)ServiceEventType.EventImage;
	}

	public string _id = string.Empty;
	public int eventType;
	public long startDate;
	public long endDate;
	public EventData data = new EventData();

	public class EventData
	{
		// Notice: the text and its place among the notices.
		public string eventMessage = string.Empty;
		public int eventOrder;

		// Image: the picture's URL and how it is shown (a ScheduleImageEventType).
		public string eventImageUrl = string.Empty;
		public int eventImageType;

		// In-app purchase: the product, the kind of offer ("double") and how often a team may
		// take it.
		public string iapEventProductId = string.Empty;
		public string iapEventType = string.Empty;
		public int iapEventParticipatedNum;
		public int iapEventLimitPerTeam;

		// Stage: the stages it is for (an id of StageID.IsForAreaID stands for a whole area), the
		// bonuses in hundredths (200 is double) and whether it opens the stages.
		public List<int> stageIds = new List<int>();
		public int stageBonusGold;
		public int stageBonusTeamExp;
		public int stageBonusMonsterExp;
		public int stageBonusItemDrop;
		public int stageBonusMonsterDrop;
		public bool doesOpenStage;

		// Event area: the areas it opens and how many battles a team may fight there (-1: no
		// limit).
		public List<int> eventAreaIds = new List<int>();
		public int eventAreaMaxBattleCount = -1;

		/// <summary>
		/// Whether the event is for the stage, by its id or by that of its area.
		/// </summary>
		public bool matchStageId(int stageId, int areaId)
		{
			foreach (int id in stageIds)
			{
				if (id == stageId)
					return true;
				if (areaId != -1 && StageID.IsForAreaID(id) && StageID.ToAreaID(id) == areaId)
					return true;
			}
			return false;
		}

		public bool matchEventAreaId(int areaId)
		{
			return eventAreaIds.Contains(areaId);
		}
	}
}
