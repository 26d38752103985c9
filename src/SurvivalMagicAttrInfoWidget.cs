/*
 * Shows a magic-attribute icon with a colored description. The description fades out two seconds
 * after Show, over one second, and is then hidden. Disabling the object turns off both the
 * particles and the description.
 */
using UnityEngine;
using System.Collections;
using Core;

public class SurvivalMagicAttrInfoWidget : MonoBehaviour
{
	public MagicAttrIconWidget MagicAttrIcon;
	public UILabel LabelDesc;
	public GameObject Particle;
	
	int _attrType;
	
	public void Show(int attrType)
	{
		_attrType = attrType;

		gameObject.SetActive(true);
		Particle.SetActive(true);
		MagicAttrIcon.Set(attrType);
        LabelDesc.gameObject.SetActive(true);
        LabelDesc.alpha = 1;
        LabelDesc.text = string.Format(Localizer.LT("code.survivalmagicattrinfowidget.cs.1"), ColorPack.Instance.GetMagicAttrColor(attrType), MonsterDescTool.BuildMagicAttrName(attrType));

		StartCoroutine(HideDesc());
	}

    void OnClick()
    {
        // While the description is still visible, clicks are ignored. This keeps clicks from
        // starting an overlapping HideDesc.
        if (LabelDesc.gameObject.activeSelf)
            return;
        
        LabelDesc.gameObject.SetActive(true);
        LabelDesc.alpha = 1;
        StartCoroutine(HideDesc());
    }

    void OnDisable()
    {
        Particle.SetActive(false);
        LabelDesc.gameObject.SetActive(false);
    }

    IEnumerator HideDesc()
    {
        yield return new WaitForSeconds(2);

        TweenAlpha.Begin(LabelDesc.gameObject, 1, 0);

        yield return new WaitForSeconds(1);
        
        LabelDesc.gameObject.SetActive(false);
    }
}
