using UnityEngine;

/// <summary>
/// Slot for the adventure tactics, which is the team's main tactics.
/// </summary>
public class AdventureTacticsSlotWidget : MonoBehaviour 
{
    public UICheckbox checkBox;
    public GameObject adventureEditEffect;

	// Use this for initialization
	void Start () 
    {
        // In main tactics edit mode the slot is fixed, so only its effect is shown.
        if (SceneParam.Instance<TacticsSceneParam>().EditMode == TacticsEditModeType.Main)
        {
            adventureEditEffect.SetActive(true);
        }
	}
	
    /// <summary>
    /// In main tactics edit mode, whether the slot can change depends on the scene.
    /// </summary>
    public void Set(GameObject radioButtonRoot, Core.TeamTacticsInfo teamTactics)
    {
        if (SceneParam.Instance<TacticsSceneParam>().EditMode == TacticsEditModeType.Main)
        {
            // Edit mode 일 때 slot change 비활성화
            checkBox.canStateChange = TacticsScene.Instance.CanChangeTacticsSlot;
        }
    }

	/// <summary>
	/// Does nothing if the main tactics are already loaded, which avoids an extra prompt.
	/// </summary>
	void OnClick()
    {
        if(TacticsScene.Instance.CurrentTacticsUid == Session.Instance.teamInfo.mainTacticsUid)
        {
            return;
        }

        TacticsScene.Instance.LoadTacticsWithPrompt(Session.Instance.teamInfo.mainTacticsUid);
    }
}
