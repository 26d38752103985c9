using UnityEngine;

public class VipInfoItem : MonoBehaviour
{
    public UILabel labelLv;
    public UILabel labelDesc;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// The description key is "VipDesc" followed by the level, for example "VipDesc3".
    /// </summary>
    public void Init(int lv)
    {
        labelLv.text = string.Format(Localizer.LT("code.vipinfoitem.cs.1"), lv);
        labelDesc.text = StringResourceManager.localize("VipDesc" + lv);
    }
}
