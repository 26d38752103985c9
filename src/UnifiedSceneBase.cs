/*
 * Gives each scene a shared open and close sequence. Load activates the object and runs OnPreLoad
 * at once; a coroutine then waits for the end of the frame, enables the delayed objects and
 * particles, plays the open effect, calls OnPostLoad and blocks input for half a second. After
 * that it sets _curtainOpened, calls OnCurtainOpenAfter and reports the scene entry. Close hides
 * what Load turned on, stops the particles and calls OnClose.
 */
using UnityEngine;
using System.Collections;

public abstract class UnifiedSceneBase : MonoBehaviour {
    public SceneOpenEffect SceneOpenEffect;     //シーンの開始演出
    public GameObject[] PostLoadActiveObjects;  //シーン開始時に遅延してActiveにするゲームオブジェクト
    public GameObject[] PostLoadParticles;      //シーン開始時に遅延して再生するパーティクル
	protected bool _curtainOpened=false;		//ダイアログ表示制限用
	/// <summary>
	/// True only during the 0.5 s input block in PostLoad; Close uses it to release that block.
	/// </summary>
	private bool _inputBlocked=false;

	//抽象メソッド
	public abstract SceneType SceneType { get; }
    protected abstract void OnPreLoad();
	protected abstract void OnPostLoad();
	protected abstract void OnClose();
	
	//上書き用メソッド
	protected virtual void OnCurtainOpenAfter(){}
	
	public void Load()
	{
		_curtainOpened=false;
		PreLoad();
		StartCoroutine(PostLoad());
	}

    public void Close()
    {
        // Deactivating the object stops its running coroutines, so without this a Close during the
        // block would leave UIBlocker blocked.
        if(_inputBlocked)
        {
            _inputBlocked=false;
            UIBlocker.Unblock();
        }
        gameObject.SetActive(false);
        if(PostLoadActiveObjects!=null)
        {
            for(int i=0;i<PostLoadActiveObjects.Length;++i)
            {
                PostLoadActiveObjects[i].SetActive(false);
            }
        }
        if(PostLoadParticles!=null)
        {
            foreach(var particle in PostLoadParticles)
            {
                if( particle.activeSelf )
                {
                    particle.SetActive(false);
                    var ps=particle.GetComponent<ParticleSystem>();
                    if(ps!=null)
                    {
                        ps.Stop();
                        ps.Clear();
                    }
                }
            }
        }
        OnClose();
    }
	
	private void PreLoad()
	{
        gameObject.SetActive(true);
        if(SceneOpenEffect!=null)
        {
            SceneOpenEffect.Play(SceneOpenEffect.StateType.Stay);
        }

        OnPreLoad();
	}
	
	private IEnumerator PostLoad()
	{
        //次のフレーム以降に開始
		yield return new WaitForEndOfFrame();

        //一部のオブジェクトは開始を遅らせる
        if(PostLoadActiveObjects!=null)
        {
            for(int i=0;i<PostLoadActiveObjects.Length;++i)
            {
                PostLoadActiveObjects[i].SetActive(true);
            }
        }
        if(PostLoadParticles!=null)
        {
            foreach(var particle in PostLoadParticles)
            {
                particle.SetActive(true);
                //親が表示されているときだけ再生
                if( particle.transform.parent.gameObject.activeInHierarchy==true )
                {
                    var ps=particle.GetComponent<ParticleSystem>();
                    if(ps!=null)
                    {
                        ps.Play();
                    }
                }
            }
        }

        //シーン開始演出
        if(SceneOpenEffect!=null)
        {
            yield return new WaitForSeconds(0.1f);
            SceneOpenEffect.Play(SceneOpenEffect.StateType.Open);
        }

        OnPostLoad();

		UIBlocker.Block();
		_inputBlocked=true;
		// With an open effect, OnCurtainOpenAfter runs at least 0.6 s after the end-of-frame wait:
		// 0.1 s before the Open effect plus this 0.5 s.
		yield return new WaitForSeconds(0.5f);	// カーテン開き終わりに1度だけコールバックからOnCurtainOpenAfterを呼びたい処理を許可する

		_inputBlocked=false;
		UIBlocker.Unblock();
		_curtainOpened = true;
        OnCurtainOpenAfter();

        //状態遷移通知
        GameEventManager.Instance.OnEnterScene(SceneType);
	}
}
