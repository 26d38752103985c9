/*
 * Stores one server-time sync point: a server tick and the local tick taken at the moment SyncTick
 * was called. It shifts ticks between server and local time by the difference between them. The
 * lazily created singleton starts with both values at zero, which means no shift until SyncTick
 * runs.
 */
using UnityEngine;

// 시간을 동기화 하기 위한 매니저
public class TimeManager
{
    private static TimeManager _mInstance;
	
    public static TimeManager Instance { 
        get {
            if(_mInstance != null)
                return _mInstance;
            
            _mInstance = new TimeManager();
				
            return _mInstance;
        } 
    }

    // 서버 기준 동기화된 틱
    private long _syncTick;
    private long _serverTick;

    // 동기화된 tick을 설정한다.
    public void SyncTick(long tick)
    {
        // Both values are captured together, so their difference is the server-minus-local offset
        // at sync time.
        _serverTick = tick;
        _syncTick = TimeUtil.GetCurrentTick();
    }

    // 서버 tick을 로컬 tick 변환한다.
    public long ConvertServerTickToLocalTick(long tick)
    {
        long diff = 0;
        // Server ahead of local: with server 1000 and local 400, diff is 600, so server tick 1500
        // maps to local 900. Ticks at or below 600 clamp to 0.
        if (_serverTick > _syncTick)
        {
            diff = (_serverTick - _syncTick);
            if (tick > diff)
                return tick - diff; // 차이만큼 뺀다
            else
                return 0;
        }
        else if (_serverTick < _syncTick)
        {
            diff = (_syncTick - _serverTick);
            return tick + diff; // 차이만큼 더한다.
        }

        // Equal values, including the unsynced zero state, return the tick unchanged.
        return tick;
    }

    // 로컬 tick을 서버 tick 변환한다.
    public long ConvertLocalTickToServerTick(long tick)
    {
        long diff = 0;
        if (_serverTick > _syncTick)
        {
            diff = (_serverTick - _syncTick);
            return tick + diff; // 차이만큼 더한다.
        }
        else if (_serverTick < _syncTick)
        {
            // Mirror of the server-to-local case. Local ticks at or below the offset clamp to 0
            // instead of going negative.
            diff = (_syncTick - _serverTick);
            if (tick > diff)
                return tick - diff;
            else
                return 0;
        }

        return tick;
    }
}
