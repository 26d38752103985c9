public enum GameEventActionCheckType
{
	None,
	ReviewPageOpened,
}

public enum GameEventRequireEventType
{
	None					,
	EnterScene				,   
	StartWave				,
	VictoryBattle			,
	DefeatBattle			,
	ChangeTacticsPosition   ,
	ChangeTacticsAggressive ,
	ChangeTacticsAttackPriority ,
	Touch					,
	OpenPersonalTactics		,
	CompleteAchievement		,
	CompleteDailyQuest		,
	ApplictionPause			,
	ShowMessageWindow		,
	Gotcha					,
}

/// <summary>
/// The trailing comment on each action names the data type that the action uses.
/// </summary>
public enum GameEventActionType
{
	None				,		// IGameEventData										
	GuideTouch			,		// GameEventGuideTouchData								
	GuideFormationIcon	,		// GameEventGuideFormationIcon							
	MoveFormationIcon	,		// GameEventMoveFormationIcon							
	HighlightFormationPos,		// GameEventHighlightFormationPos						
	StartEventBattle	,		// GameEventStartEventBattle   							
	MoveScene			,		// value : form string to string						
	ClosePersonalTactics,		// GameEventGuideTouchData value : IGameEventData		
	LockTacticsPositionMove,	// IGameEventData										
	UnlockTacticsPositionMove,	// IGameEventData										
	CloseLevelSelect	,		// GameEventFormationData								
	Quit				,		// IGameEventData										
	AskPhoneNumber		,		// IGameEventData										
	Cancel				,		// IGameEventData										
	OpenReviewPage		,		// GameEventGuideTouchData								
	/// <summary>
	/// The data for GoToStep is a plain int step index, not a data object.
	/// </summary>
	GoToStep			,		// int													
	CompleteAchievement	,		// GameEventGuideTouchData value : IGameEventData		
	SetUpgradeTarget	,		// GameEventFormationData								
	AchivementGotcha	,		// GameEventGuideTouchData value : IGameEventData		
}

/// <summary>
/// Max counts the real info types. None comes after Max so that it is not counted.
/// </summary>
public enum FormationInfoType
{
	Level = 0,
	BattlePower,
	Tactics,
	Hp,
	Max,
	None
}

public enum NpcPortraitType
{
	Roan = 0,
	Etc
}

/// <summary>
/// Whether the team has completed a game event (a guided sequence, by id).
/// </summary>
public class GameEventSchema
{
	public int gameEventId;
	public bool completed;
}
