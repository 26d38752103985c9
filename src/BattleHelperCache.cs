/*
 * Keeps a copy of a helper list between battles and discards it after a timer. Instance creates
 * its own GameObject lazily on first access.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class BattleHelperCache : MonoBehaviour
{
    private static BattleHelperCache _instance = null;
    public static BattleHelperCache Instance
    {
        get
        {
            if (_instance != null)
                return _instance;

            GameObject go = new GameObject();
            go.name = "BattleHelperCache";
            _instance = go.AddComponent<BattleHelperCache>();

            return _instance;
        }
    }

    private List<HelperInfo> _helperInfos;
    public List<HelperInfo> HelperInfos
    {
        get { return _helperInfos; }
    }

    public void CacheHelperInfos(List<HelperInfo> helperInfos)
    {
        // Copies the list, so later adds or removes on the caller's list do not reach the cache; a
        // null argument throws.
        _helperInfos = new List<HelperInfo>(helperInfos);

        // Not called StopAllCoroutine. because cache heper for next battle.
        StartCoroutine("WaitForClearHelperCache");
    }

    public void ClearHelperInfosCache()
    {
        _helperInfos = null;
        // Stops the pending timer by name, so a manual clear also cancels the scheduled one.
        StopCoroutine("WaitForClearHelperCache");
    }

    IEnumerator WaitForClearHelperCache()
    {
        const float delay = 300.0f;     // 5분이면 캐시해제.    
        yield return new WaitForSeconds(delay);

        ClearHelperInfosCache();
    }
}
