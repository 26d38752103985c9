/// <summary>
/// Parameterless callbacks signalling that a window, curtain or notice has finished or changed.
/// GuildSearchWindowCallback passes the chosen guild name, and SelectMentorWindowCallback passes
/// whether a mentor was selected.
/// </summary>
public delegate void CashStoreEventInfoWindowCallback();

public delegate void CashStoreWindowCallback();

public delegate void CloseCurtainCallback();

public delegate void OpenCurtainCallback();

public delegate void CouponWindowCallback();

public delegate void DailyRewardWindowCallback();

public delegate void EventImageWindowCallback();

public delegate void GuildSearchWindowCallback(string guildName);

public delegate void HelperAddWindowCallback();

public delegate void IapEventImageWindowCallback();

public delegate void LimitedStoreWindowCallback();

public delegate void MonsterTableChangeDelegate();

public delegate void NoticeWindowCloseCallback();

public delegate void SelectMentorWindowCallback(bool select);
