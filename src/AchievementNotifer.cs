/*
 * Announces daily quests and achievements of the session's team whose result is -98, once per id,
 * with a voice line and a dialog that can open the achievement scene. Instance lazily builds a
 * persistent object. Check starts a coroutine that waits until no scene is loading and no dialog
 * is shown, then stops if a game event is running or the scene is not Camp or WorldMap. Daily
 * quests are handled first, and if any are new, achievements wait for a later Check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;

public class AchievementNotifer : MonoBehaviour
{
    static AchievementNotifer _instance;

    /// <summary>
    /// Already announced entries. Because these lists are static they survive Destroy, and nothing
    /// here clears them, so an id prompts at most once per run.
    /// </summary>
    static List<AchievementSchema> _waitForCompleteAchievementAll = new List<AchievementSchema>();
    static List<AchievementSchema> _waitForCompleteDailyQuestAll = new List<AchievementSchema>();

    public static AchievementNotifer Instance
    {
        get
        {
            if (_instance != null)
                return _instance;

            // Creates a new object rather than searching the scene; Awake then keeps it across
            // scene loads.
            _instance = new GameObject("AchievementNotifer").AddComponent<AchievementNotifer>();

            return _instance;
        }
    }

	void Awake()
	{
		DontDestroyOnLoad (gameObject);
	}

    public void Check()
    {
        StartCoroutine(Check_Internal());
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

    IEnumerator Check_Internal()
    {
        while (SceneLoader.Instance.Loading || DialogWidget.IsVisible)
            yield return null;

        // A running game event ends this check at once instead of waiting for it to finish.
        if (GameEventManager.Instance.IsRunning == true)
            yield break;

        if (SceneLoader.Instance.Loading == true)
            yield break;

        var currentScene = SceneLoader.Instance.CurrentSceneType;
        if (currentScene != SceneType.Camp && currentScene != SceneType.WorldMap)
            yield break;

        // Example: three quests at -98, one already in the list, gives two new entries and a count
        // of 2 in the message.
        List<AchievementSchema> newdailyQuest = Session.Instance.teamInfo.dailyQuest.FindAll(dailyQuest => dailyQuest.result == -98 && _waitForCompleteDailyQuestAll.Exists(pre => pre.achievementId == dailyQuest.achievementId) == false);

        if (newdailyQuest.Count > 0)
        {
            // Recorded before the dialog, so answering No still stops them from prompting again.
            _waitForCompleteDailyQuestAll.AddRange(newdailyQuest);

            RoanSoundPack.Instance.PlayVoice(RoanSoundPack.VoiceType.GetNewAchievement);

            var dialog = DialogWidget.Show();
            dialog.Begin(string.Format(StringResourceManager.localize("Msg_NotifyWaitForCompleteDailyQuest", false), newdailyQuest.Count), 
                (result) => {
                    if(result == DialogResult.Yes)
                    {
                        var param = SceneParam.Instance<AchievementSceneParam>();
                        param.category = AchievementCategoryType.DailyQuest;
                        SceneLoader.Instance.Load(SceneType.Achievement, null);
                    }
                }, null
            );

            // Only one dialog per check, so pending achievements are left for a later call.
            yield break;
        }

        List<AchievementSchema> newAchievements = Session.Instance.teamInfo.achievement.FindAll(achievement => {
            // 완료 보상 미수취
            if (achievement.result != -98)
                return false;

            // 이전에 체크된것들은 확인메시지 출력 안함.
            if (_waitForCompleteAchievementAll.Exists(pre => pre.achievementId == achievement.achievementId) == true)
                return false;

            // 감춰진 업적 제외
            AchievementInfo info = BalanceManager.getAchievementTable().find(achievement.achievementId);
            // An achievement missing from the table is still announced. Hidden ones are never
            // added to the list, so they are filtered again on every call.
            if (info != null && info.hiddenInAll == true)
                return false;

            return true;
        });

        if( newAchievements.Count > 0 )
        {
            _waitForCompleteAchievementAll.AddRange(newAchievements);

            RoanSoundPack.Instance.PlayVoice(RoanSoundPack.VoiceType.GetNewAchievement);

            var dialog = DialogWidget.Show();
            dialog.Begin(string.Format(StringResourceManager.localize("Msg_NotifyWaitForCompleteAchievement", false), newAchievements.Count), 
                (result) => {
                    if(result == DialogResult.Yes)
                    {
                        var param = SceneParam.Instance<AchievementSceneParam>();
                        param.category = AchievementCategoryType.WaitForComplete;
                        SceneLoader.Instance.Load(SceneType.Achievement, null);
                    }
                }, null
            );
        }
    }
}
