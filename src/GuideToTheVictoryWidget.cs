/*
 * Shows a victory guide whose "don't show today" checkbox is cleared each time it opens. Close
 * saves that choice, clears the world map scene's request flag and opens level select.
 */
using UnityEngine;

public class GuideToTheVictoryWidget : MonoBehaviour
{
    public UICheckbox chkDontShowToday;

    void OnEnable()
    {
        chkDontShowToday.isChecked = false;

        // Disables TweenReset components on every child, inactive ones included.
        TweenReset[] components = GetComponentsInChildren<TweenReset>(true);
        foreach (var c in components)
        {
            c.enabled = false;
        }
    }

    void Close()
    {
        if (chkDontShowToday != null && chkDontShowToday.isChecked)
        {
            LocalSaveData.DontShowGuideToTheVictoryToday = true;
        }

        if (SceneParam.Find<WorldMapSceneParam>() && SceneParam.Find<WorldMapSceneParam>().ShowGuideToTheVictory)
        {
            SceneParam.Find<WorldMapSceneParam>().ShowGuideToTheVictory = false;
        }

        WorldMapScene.Instance.ShowLevelSelectWidget();
        gameObject.SetActive(false);
    }
}
