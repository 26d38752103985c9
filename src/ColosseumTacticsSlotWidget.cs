using UnityEngine;

/// <summary>
/// Slot for the colosseum tactics, which use the fixed uid 99.
/// </summary>
public class ColosseumTacticsSlotWidget : MonoBehaviour 
{
    public UICheckbox checkBox;
    public GameObject colosseumEditEffect;

	// Use this for initialization
	void Start () 
    {
        // Edit mode 일 때 ColosseumTacticsSlotWidget는 고정이므로 effect만 실행합니다.
        if (SceneParam.Instance<TacticsSceneParam>().EditMode == TacticsEditModeType.Colosseum)
        {
            colosseumEditEffect.SetActive(true);
        }
	}

    /// <summary>
    /// Slot changes are gated only while editing colosseum tactics.
    /// </summary>
    public void Set(GameObject radioButtonRoot, Core.TeamTacticsInfo teamTactics)
    {
        if (SceneParam.Instance<TacticsSceneParam>().EditMode == TacticsEditModeType.Colosseum)
        {
            // Edit mode 일 때 slot change 비활성화
            checkBox.canStateChange = TacticsScene.Instance.CanChangeTacticsSlot;
        }
    }
	
	/// <summary>
	/// Clicking again on the loaded uid 99 does nothing.
	/// </summary>
	void OnClick()
    {
        if(TacticsScene.Instance.CurrentTacticsUid == 99)
        {
            return;
        }

        TacticsScene.Instance.LoadTacticsWithPrompt(99);
    }
}
