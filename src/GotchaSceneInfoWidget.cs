/*
 * Shows the recruit scene's description panel and plays its show or hide tweens. Each time the
 * object is enabled, the label is refilled with two numbers chosen by the gotcha type in the scene
 * parameters.
 */
using UnityEngine;
using Core;

public class GotchaSceneInfoWidget : MonoBehaviour
{
	//Components-----------------------------------------
	public UILabel LabelDesc;

    //Variables-----------------------------------------
    bool _hide;

    //Methods-----------------------------------------
    void OnEnable()
	{	
		//Label
		int leastRare = 0, hotTimeRateMax = 0;		
		// Crystal gotcha gives 2 and 6, and honor point gotcha gives 1 and 3; any other type
		// leaves both at 0.
		switch ((GotchaType)SceneParam.Instance<GotchaSceneParams>().GotchaType)
		{
			case GotchaType.GotchaByCrystal:
				leastRare = 2;
                hotTimeRateMax = 6;
				break;
			case GotchaType.GotchaByHonorPoint:
				leastRare = 1;
                hotTimeRateMax = 3;
				break;
		}		

		LabelDesc.text = string.Format(Core.Localizer.LT("code.gotchasceneinfowidget.cs.1"), leastRare, hotTimeRateMax);
	}

    public void Show()
    {
        // Activating first triggers OnEnable when the panel was inactive, so the label is
        // refreshed before the tweens replay.
        this.gameObject.SetActive(true);
        _hide = false;

        UITweener[] tweeners = this.GetComponentsInChildren<UITweener>();
        foreach (var each in tweeners)
        {
            if (each.tag == "Show")
            {
                each.Reset();
                each.enabled = true;
            }
        }
    }

    public void Hide()
    {
        // Repeated Hide calls are ignored until Show clears the flag, so the hide tweens are not
        // restarted.
        if (_hide == true)
            return;
        _hide = true;

        UITweener[] tweeners = this.GetComponentsInChildren<UITweener>();
        foreach (var each in tweeners)
        {
            if (each.tag == "Hide")
            {
                each.Reset();
                each.enabled = true;
            }
        }
    }
}
