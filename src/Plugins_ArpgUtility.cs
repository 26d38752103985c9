using Core;


/// <summary>
/// 잠금강제화 상태 체크 
/// </summary>
public static class UnlockHelper
{
    /// <summary>
    /// 해당 잠금 타입이 잠겨있는지 여부
    /// </summary>
    /// <returns></returns>
    public static bool IsLocked(UnlockType type)
    {
        MonsterTeamScheme teamInfo = Session.Instance.teamInfo;
        // A type counts as unlocked only when its id is in teamInfo.unlock. A null list reports
        // every type as locked.
        bool retVal = (teamInfo.unlock != null && teamInfo.unlock.Exists(x => x == (int)type));
        return !retVal;
    }
}

public static class Util
{
    /// <summary>
    /// 곱적계산 값 스트링 구하기
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string GetMultiplierString(int value)
    {
        // The value is in hundredths. For example, 250 gives 2 and 5 (tenths) in the first format,
        // and 300 gives 3 in the whole-number format.
        int multi = value / 100;
        int rest = value % 100;
        return (rest > 0) ? string.Format(Localizer.LT("code.util.cs.1"), multi, (rest / 10)) : string.Format(Localizer.LT("code.util.cs.2"), multi);
    }
}
