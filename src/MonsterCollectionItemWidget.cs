/*
 * Shows one monster race in the collection grid. Set records the race type and toggles the
 * portrait, grade stars, not-collected cover and max-level badge from session and balance data.
 * MonsterInfo builds a display monster for that race at its grade's maximum level.
 */
using Core;
using UnityEngine;

public class MonsterCollectionItemWidget : MonoBehaviour
{
    public MonsterPortraitWidget Portrait;
    public GameObject GradeStars;
    public GameObject NotCollected;
    public GameObject AchieveMaxLevel;

    private int _raceType;
    private MonsterInfo _monsterInfo;

    public MonsterInfo MonsterInfo
    {
        get
        {
            // Built on first read and then cached; Set does not reset this cache.
            if (_monsterInfo == null)
            {
                MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(_raceType);
                int grade = BalanceManager.getMonsterParameter().getMaxMonsterLevel(raceInfo.grade);
                _monsterInfo = Core.Sandbox.generatorMonsterEx(-1, _raceType, grade, 0, -1);
                _monsterInfo.maxLevel = grade;
            }
            return _monsterInfo;
        }
    }

    public void Set(MonsterRaceInfo raceInfo)
    {
        _raceType = raceInfo.type;
        Portrait.Set(raceInfo.type, raceInfo.roleType);
        MonsterDescTool.SetGrade(raceInfo.grade, GradeStars);

        NotCollected.SetActive(!Session.Instance.teamInfo.isCollectedMonster(raceInfo.type));

        AchievementInfo achieveInfo = BalanceManager.getAchievementTable().findMaxLevel(raceInfo.type);
        if (achieveInfo == null)
        {
            AchieveMaxLevel.SetActive(false);
            return;
        }

        // A completed max-level achievement hides the not-collected cover as well, even when the
        // race is not in the collection.
        if (Session.Instance.teamInfo.isCompletedAchievement(achieveInfo.id))
        {
            AchieveMaxLevel.SetActive(true);
            NotCollected.SetActive(false);
        }
        else
        {
            AchieveMaxLevel.SetActive(false);
        }
    }
}
