using UnityEngine;

public class AppPages
{
    /// <summary>
    /// 구글 스토어로 자동 업데이트
    /// </summary>
    public static void OpenUpdatePage()
    {
        // The update and review pages both open the same store details page through the market
        // scheme.
        Application.OpenURL(string.Format("market://details?id={0}", PlatformUtil.GetPackageName()));
    }

    /// <summary>
    /// 구글 스토어로 리뷰 평가하기
    /// </summary>
    public static void OpenReviewPage()
    {
        Application.OpenURL(string.Format("market://details?id={0}", PlatformUtil.GetPackageName()));
    }
}
