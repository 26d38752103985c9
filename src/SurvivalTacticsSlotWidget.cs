using UnityEngine;

/// <summary>
/// Slot for the survival tactics, which use the fixed uid 50.
/// </summary>
public class SurvivalTacticsSlotWidget : MonoBehaviour 
{
    public UICheckbox checkBox;
    public GameObject modeEffect;

    // Use this for initialization
    void Start()
    {
        // Edit mode 일 때 SurvivalTacticsSlotWidget는 고정이므로 effect만 실행합니다.
        if (SceneParam.Instance<TacticsSceneParam>().EditMode == TacticsEditModeType.Survival)
        {
            modeEffect.SetActive(true);
        }
    }

    /// <summary>
    /// Slot changes are gated only while editing survival tactics.
    /// </summary>
    public void Set(GameObject radioButtonRoot, Core.TeamTacticsInfo teamTactics)
    {
        if (SceneParam.Instance<TacticsSceneParam>().EditMode == TacticsEditModeType.Survival)
        {
            // Edit mode 일 때 slot change 비활성화
            checkBox.canStateChange = TacticsScene.Instance.CanChangeTacticsSlot;
        }
    }
	
	/// <summary>
	/// Clicking again on the loaded uid 50 does nothing.
	/// </summary>
	void OnClick()
    {
        if (TacticsScene.Instance.CurrentTacticsUid == 50)
        {
            return;
        }

        TacticsScene.Instance.LoadTacticsWithPrompt(50);
    }
}
