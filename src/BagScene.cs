/*
 * Bag scene with empty load and close hooks; ShowBuyBag only shows a localized error notice.
 */
using UnityEngine;

public class BagScene : UnifiedSceneBase
{
	public override SceneType	SceneType	{ get { return SceneType.Bag; } }
	
	public static void ShowBuyBag ()
	{
		NoticeWindow.Show(Localizer.LT("code.bagscene.cs.1"), NoticeWindow.NoticeType.Error);
	}
	
	protected override void OnPreLoad() { }
	
	protected override void OnPostLoad() { }
	
	protected override void OnClose() { }
}
