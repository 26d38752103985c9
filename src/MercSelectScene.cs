/*
 * Scene for picking material monsters. After loading it runs the list widget's Init, and Instance
 * finds the scene object by type.
 */
using UnityEngine;


public class MercSelectScene : UnifiedSceneBase
{
	public MercSelectListWidget listWidget;

	public override SceneType SceneType
	{
		get { return SceneType.MercSelect; }
	}
		
	public static MercSelectScene Instance
	{
		get {
            MercSelectScene obj = (MercSelectScene)GameObject.FindObjectOfType( typeof(MercSelectScene));
			return obj;
		}
	}
	
	protected override void OnPreLoad()
	{
	}
	
	protected override void OnPostLoad()
	{
		listWidget.Init();
	}
	
	protected override void OnClose()
	{
	}
}
