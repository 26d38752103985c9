/*
 * Keeps a list of scene prefabs and switches between them behind a curtain. Start loads the base
 * scene and closes the rest. MoveTo blocks input and closes dialogs; once the curtain's close
 * callback fires, Switch loads the target, closes every other active scene, removes the curtain,
 * unblocks input and tells SceneLoader about the change. The _switching flag turns away further
 * moves until Switch finishes.
 */
using UnityEngine;
using System.Collections;
using System;

public class UnifiedSceneManager : MonoBehaviour {
	public SceneType BaseScene;
    [Serializable]
    public class Scene
    {
        public SceneType Type;
        public UnifiedSceneBase Prefab;
        
        public UnifiedSceneBase Instance;

        /// <summary>
        /// Instantiates the prefab on first use, parents it under the manager and reuses it
        /// afterwards; the instance's Load runs on every call.
        /// </summary>
        public void Load()
        {
            if(Instance==null)
            {
                Instance=Instantiate(Prefab) as UnifiedSceneBase;
                if(Instance!=null)
                {
                    Instance.transform.parent = UnifiedSceneManager.Instance.transform;
                }
            }
            if(Instance!=null)
            {
                Instance.Load();
            }
        }

        public void Close()
        {
            if(Instance==null)
            {
                return;
            }
            Instance.Close();
        }
        
        public bool IsActive()
        {
            if(Instance!=null)
            {
                return Instance.gameObject.activeSelf;
            }
            return false;
        }
    }
    public Scene[] Scenes;

    public static UnifiedSceneManager Instance
    {
        get
        {
            // Not cached: every access searches the scene again.
            UnifiedSceneManager instance=FindObjectOfType(typeof(UnifiedSceneManager)) as UnifiedSceneManager;
            return instance;
        }
    }



    
    void Start()
    {
        foreach(var scene in Scenes)
        {
            if(scene.Type==BaseScene)
            {
                scene.Load();
            }
            else
            {
                // Close does nothing for a scene that was never instantiated.
                scene.Close();
            }
        }
    }
    
    private bool _switching=false;
    public bool Switching
    {
        get
        {
            return _switching;
        }
    }
    
    public bool MoveTo(SceneType type)
    {
        // A request made during a switch is dropped but still returns true; false means only that
        // the type is not in Scenes.
        if(_switching)
        {
            return true;
        }
        
        foreach(var scene in Scenes)
        {
            if(scene.Type==type)
            {
                _switching=true;

                UIBlocker.Block();
                DialogWidget.Close();

                Curtain curtain=Curtain.Create();
                // Switch starts only from the curtain's Close callback.
                curtain.Close(delegate {StartCoroutine(Switch(type,curtain));});

                return true;
            }
        }
        
        return false;
    }
    
    IEnumerator Switch(SceneType type,Curtain curtain)
    {
        //目的のSceneをロード
        Scene currentScene=null;
        foreach(var scene in Scenes)
        {
            if(scene.Type==type)
            {
                currentScene=scene;
                break;
            }
        }
        // The target is loaded before the other scenes are closed, and _switching is cleared only
        // after the curtain is destroyed and input is unblocked.
        if(currentScene!=null)
        {
            currentScene.Load();
        }

        //不要になったSceneをcloseする
        foreach(var scene in Scenes)
        {
            if( scene.Type!=type && scene.IsActive() )
            {
                scene.Close();
            }
        }

        curtain.gameObject.SetActive(false);
        Destroy(curtain.gameObject);

        UIBlocker.Unblock();

        _switching=false;

        SceneLoader.Instance.RequestChangeScene(type);

        yield return null;
    }
}
