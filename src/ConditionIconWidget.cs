using UnityEngine;

public class ConditionIconWidget : MonoBehaviour
{
    public UISprite icon;

    /// <summary>
    /// 상태 값에 따라 알맞은 이미지로 표시합니다
    /// </summary>
    /// <param name='condition'>
    /// 상태 값
    /// </param>
    public void Set(int condition)
    {
        // Ranges are 0-20, 21-40, 41-60, 61-99 and 100 or more; negative values fall into the
        // first.
        if (condition <= 20)
            icon.spriteName = "Icon_Condition1";
        else if (condition <= 40)
            icon.spriteName = "Icon_Condition2";
        else if (condition <= 60)
            icon.spriteName = "Icon_Condition3";
        else if (condition <= 99)
            icon.spriteName = "Icon_Condition4";
        else if (condition >= 100)
            icon.spriteName = "Icon_Condition5";
    }

}
