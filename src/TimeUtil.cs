/*
 * Converts between DateTime values and millisecond ticks, formats remaining times and dates as
 * localized strings, and forwards server/local tick conversion to TimeManager. The split helpers
 * break a millisecond count into day and hour, hour and minute, or minute and second, rounding the
 * smallest unit up when anything is left over. GetRemainTimeString uses them to pick the largest
 * non-zero unit.
 */
using System;
using System.Security.Cryptography;

public class TimeUtil
{
    /// <summary>
    /// Subtracted from DateTime ticks, which count 100-nanosecond units, before dividing by 10000
    /// to get milliseconds.
    /// </summary>
    const long BaseTick = 621355968000000000L;

    public const long DayToMilliSeconds = 24L * 60 * 60 * 1000;

    /// <summary>
    /// 남은 시간을 문자열로 변환해준다.
    /// </summary>
    /// <param name="remain"></param>
    /// <returns></returns>
    public static string GetRemainTimeString(long remain, bool shorten = false)
    {
        int day, hour;

        // Hours round up: 25h30m (91,800,000 ms) becomes 1530 minutes, then 26 hours, giving day 1
        // and hour 2.
        TickToDayAndHour(remain, out day, out hour);
        if (day == 0)
        {
            int min, sec;

            // Hour is re-read here with minute rounding, so 59m30s gives hour 1 and min 0 and
            // returns the hours-only string.
            TickToHourAndMin(remain, out hour, out min);
            if (hour == 0)
            {
                TickToMinAndSec(remain, out min, out sec);
                if (min == 0)
                {
                    return string.Format(Localizer.LT("code.timemanager.cs.1"), sec); // {0}초
                }
                else if (sec > 0 && shorten == false)
                {
                    return string.Format(Localizer.LT("code.timemanager.cs.2"), min, sec); // {0}분 {1}초
                }
                else
                {
                    return string.Format(Localizer.LT("code.timemanager.cs.3"), min); // {0}분
                }
            }
            else if (min > 0 && shorten == false)
            {
                return string.Format(Localizer.LT("code.timemanager.cs.4"), hour, min); // {0}시간 {1}분
            }
            else
            {
                return string.Format(Localizer.LT("code.timemanager.cs.5"), hour); // {0}시간
            }
        }
        else if (hour > 0 && shorten == false)
        {
            return string.Format(Localizer.LT("code.timemanager.cs.6"), day, hour); // {0}일 {1}시간
        }
        else
        {
            return string.Format(Localizer.LT("code.timemanager.cs.7"), day); // {0}일
        }
    }
    public static string TickToHourAndMin(long tick)
    {
        int hour, min;
        // The arguments are passed as (out min, out hour), so here min holds hours and hour holds
        // minutes, and the output below prints hours first.
        TickToHourAndMin(tick, out min, out hour);

        // Both are zero only for ticks under 1000 ms, which then show as one rounded-up second,
        // for example 500 ms gives "01".
        if (hour == 0 && min == 0)
        {
            int sec;
            TickToMinAndSec(tick, out min, out sec);
            return sec.ToString("00") + Localizer.LT("code.timemanager.cs.8"); // 초
        }
        else
        {
            return min.ToString("00") + Localizer.LT("code.timemanager.cs.9") + hour.ToString("00") + Localizer.LT("code.timemanager.cs.10"); // {0}시간{1}분
        }
    }
    public static void TickToDayAndHour(long tick, out int day, out int hour)
    {
        tick = tick / 1000;
        tick = tick / 60;
        // Only the hour count rounds up, and leftover seconds were already dropped: 59 seconds
        // gives 0 minutes and so 0 hours.
        tick = tick / 60 + ((tick % 60) > 0 ? 1 : 0);

        hour = (int)(tick % 24);
        day = (int)(tick / 24);
    }
    public static string TickToDayAndHour(long tick)
    {
        int day, hour;
        TickToDayAndHour(tick, out day, out hour);

        // When both are zero, the last branch runs and shows 0 hours.
        if (day != 0 && hour == 0)
        {
            return string.Format(Localizer.LT("code.timemanager.cs.7"), day); // {0}일
        }
        else if (day != 0 && hour != 0)
        {
            return string.Format(Localizer.LT("code.timemanager.cs.6"), day, hour); // {0}일 {1}시간
        }
        else
        {
            return string.Format(Localizer.LT("code.timemanager.cs.5"), hour); // {0}시간
        }
    }
    public static void TickToHourAndMin(long tick, out int hour, out int min)
    {
        tick = tick / 1000;
        // Minutes round up on any leftover second: 61,000 ms gives 2 minutes, while leftover
        // milliseconds are dropped first.
        tick = tick / 60 + ((tick % 60) > 0 ? 1 : 0);

        min = (int)(tick % 60);
        hour = (int)(tick / 60);
    }
    public static void TickToMinAndSec(long tick, out int min, out int sec)
    {
        // Seconds round up on any leftover millisecond: 1001 ms gives 2 s, and 60,500 ms gives 1
        // min 1 s.
        tick = tick / 1000 + ((tick % 1000) > 0 ? 1 : 0);

        sec = (int)(tick % 60);
        min = (int)(tick / 60);
    }
    public static string TickToMinAndSec(long tick)
    {
        int min, sec;
        TickToMinAndSec(tick, out min, out sec);
        if (min == 0 && sec == 0)
        {
            return "00:00";
        }
        return min.ToString("00") + ":" + sec.ToString("00");
    }

    /// <summary>
    /// 남은 시간을 계산한다.
    /// </summary>
    public static long CalcRemainTime(long lastTick, long maxTick)
    {
        long currentTick = GetCurrentTick();
        // lastTick has to be in the same local milliseconds. The result never goes negative: last
        // 1000, now 4000 and max 5000 leave 2000.
        long diff = currentTick - lastTick;
        long remain = 0;

        if (diff < maxTick)
        {
            remain = maxTick - diff;
        }
        else
        {
            remain = 0;
        }

        return remain;
    }

    // 서버 tick을 로컬 tick 변환한다.
    public static long ConvertServerTickToLocalTick(long tick)
    {
        return TimeManager.Instance.ConvertServerTickToLocalTick(tick);
    }

    // 로컬 tick을 서버 tick 변환한다.
    public static long ConvertLocalTickToServerTick(long tick)
    {
        return TimeManager.Instance.ConvertLocalTickToServerTick(tick);
    }

    /// <summary>
    /// 현재 로컬 미리초 단위를 가져온다.
    /// </summary>
    public static long GetCurrentTick()
    {
        // The value is taken in UTC, so it does not depend on the device's time zone.
        long time = (DateTime.Now.ToUniversalTime().Ticks - BaseTick) / 10000;
        return time;
    }

    /// <summary>
    /// DateTime API를 통해 가져온 DateTime 값을 변환한다.
    /// </summary>
    public static long ConvertDateTimeToTick(DateTime dateTime)
    {
        // ToUniversalTime treats a DateTime of Unspecified kind as local time.
        long time = (dateTime.ToUniversalTime().Ticks - BaseTick) / 10000;
        return time;
    }

    /// <summary>
    /// 현재 서버 미리초 단위를 가져온다.
    /// </summary>
    public static long GetCurrentServerTick()
    {
        return ConvertLocalTickToServerTick(GetCurrentTick());
    }

    /// <summary>
    /// 시간 틱을 계산하여 시간 문자열을 반환해준다.
    /// 클라이언트 시간 사용할 때 (ex. 아이템 획득 시간 가변적으로 설정)
    /// </summary>
    public static string ConvertToTimeString(long tick)
    {
        // This DateTime is not converted to local time, unlike in ConvertToDateTime, so the string
        // shows the UTC-based clock.
        long ticks = (tick * 10000 + BaseTick);
        DateTime time = new DateTime(ticks);
        return string.Format("{0}-{1}-{2} {3}:{4}",
            time.Year.ToString("00"),
            time.Month.ToString("00"),
            time.Day.ToString("00"),
            time.Hour.ToString("00"),
            time.Minute.ToString("00"));
    }
    public static string ConvertToTimeString(DateTime dateTime)
    {
        return string.Format("{0}-{1}-{2} {3}:{4}",
            dateTime.Year.ToString("00"),
            dateTime.Month.ToString("00"),
            dateTime.Day.ToString("00"),
            dateTime.Hour.ToString("00"),
            dateTime.Minute.ToString("00"));
    }

    /// <summary>
    /// 시간 틱을 계산하여 로컬 시간으로 DateTime 객체를 반환해준다.
    /// 클라이언트 시간 사용할 때 (ex. 아이템 획득 시간 가변적으로 설정)
    /// </summary>
    public static DateTime ConvertToDateTime(long tick)
    {
        long ticks = (tick * 10000 + BaseTick);
        // Marking the value as UTC lets ToLocalTime shift it into the device's time zone.
        var time = new DateTime(ticks, DateTimeKind.Utc);
        return time.ToLocalTime();
    }
}
