using UnityEngine;

/// <summary>
/// 몬스터 관리 씬.
/// </summary>
public class MonsterCollectionScene : UnifiedSceneBase
{
	public MonsterCollectionListWidget List;
	
	public override SceneType SceneType
	{
		get { return SceneType.MonsterCollection; }
	}

    public static MonsterCollectionScene Instance
    {
        get
        {
            MonsterCollectionScene obj = (MonsterCollectionScene)GameObject.FindObjectOfType(typeof(MonsterCollectionScene));
            return obj;
        }
    }

	protected override void OnPreLoad()
	{
		// The list is prepared while the scene loads and stays hidden until OnPostLoad.
		List.Show(); // 최초 표시될 몬스터에 대한 준비
		List.gameObject.SetActive( false );	// 준비가 완료될때까지 숨김
	}
	
	protected override void OnPostLoad()
	{
		List.gameObject.SetActive( true );
	}

	protected override void OnClose()
	{
		// 텍스쳐 생성된거 정리 해야함...
		List.MonsterDetailInfo.statGraph.Cleanup();
        List.MonsterInfo.modelViewer.Cleanup();
	}
}
