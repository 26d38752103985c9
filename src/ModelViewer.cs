/*
 * Renders a 3D monster model off-screen and shows it inside the UI. Init builds a camera that
 * draws into a RenderTexture, and a UITexture child of this object displays that texture. Each
 * Load runs Cleanup and Init, creates the model, then OnPostProcessLoadMonster places it at a
 * per-viewer offset from ModelViewerHelper, parents it under the helper and moves it onto the
 * viewer's layer. Update spins the model, either automatically or by smoothed dragging over this
 * object's collider. Live viewers are kept in a static list so CleanupAll can release their
 * cameras, models and textures at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;

public class ModelViewer : MonoBehaviour
{
    #region internal static
    /// <summary>
    /// Added to in Start and removed from in OnDestroy. Cleanup does not change membership, so a
    /// cleaned viewer can still be loaded again.
    /// </summary>
    static List<ModelViewer> _instances = new List<ModelViewer>();

    public static void CleanupAll()
    {
	    for (int i = 0; i < _instances.Count; ++i)
	    {
	        _instances[i].Cleanup();
	    }
	}
    #endregion

    #region internal property
    /// <summary>
    /// Looked up once and cached; Update uses it to test whether a drag is over this viewer.
    /// </summary>
    Collider CachedCollider
    {
        get
        {
            if (null == _cachedCollider)
            {
                _cachedCollider = collider;
            }
            return _cachedCollider;
        }
    }
    #endregion

    #region member variables
    /// <summary>
    /// Camera and model positions are relative; Init adds the base position and the per-viewer
    /// offset from ModelViewerHelper.
    /// </summary>
    public Vector3 cameraPosition = new Vector3(-0.1955386f, -9.434576f, -0.94f);
    public Vector3 CameraRotation = Vector3.forward;
    public Vector2 gizmoSize;
    public int depth = 2;
    public int fieldOfView = 35;
    public float OrthographicSize;
    public LayerMask Layer;
    public Vector3 modelPosition = new Vector3(-0.16f, -10f, 1.7f);
    /// <summary>
    /// Also serves as the target angle: drag and auto-rotate write to its y, and the next load
    /// starts from whatever angle it holds.
    /// </summary>
    public Vector3 modelRotation = new Vector3(0, 160f, 0);
    public bool showPlate = true;
    public bool autoRotate = false;
    public bool showSample = false;
    public Vector2 textureSize = new Vector2(400f, 400f);
    public float rotateSpeed = 10f;
    public float rotateFriction = 1f;
    public float rotateLerpSpeed = 100f;
    public float ModelRotateSpeed = 250f;
    public float ModelRotateSmoothTime = 0.2f;
    
    public Shader shader = null;
    
    private bool _init;
    private GameObject _uiTextureHolder;
    private Quaternion _fromRotation;            
    private Quaternion _toRotation;
    private Vector3 _modelPos;
    private Vector3 _cameraPos;
    private Appearance _model;
    private Camera _viewerCamera;    
    private float _modelRotate;
    private float _modelRotateSmooth;
    private float _modelRotateVelocity;
    private SfxHandle _voiceHandle;
    private Collider _cachedCollider;
    #endregion


    void Start()
    {
        _instances.Add(this);
    }

    void OnDestroy()
    {
        _voiceHandle = null;

        Cleanup();
        _instances.Remove(this);
    }

    void Init()
    {
        // Guard so that repeated Init calls between Cleanups create only one camera and one
        // texture.
        if (_init)
        {
            return;
        }

        _init = true;
        _modelPos = new Vector3(modelPosition.x, modelPosition.y, modelPosition.z);
        _cameraPos = new Vector3(cameraPosition.x, cameraPosition.y, cameraPosition.z);

        // The helper keys the offset by this GameObject, so the viewer gets the same spot on every
        // Init. For example, the first viewer's model lands at (-0.16,-10,1.7)+(100,100,100) =
        // (99.84,90,101.7), and the next viewer's lands 10 units further along x.
        ModelViewerHelper.Instance.GetModelAndCameraPosition(this.gameObject, ref _modelPos, ref _cameraPos);

        GameObject go = new GameObject(name + " [Camera]");
        go.transform.position = _cameraPos;
        go.transform.rotation = Quaternion.Euler(CameraRotation);
        _viewerCamera = go.AddComponent<Camera>();
        // This is a perspective camera, so the orthographicSize set below has no effect unless
        // orthographic is switched on.
        _viewerCamera.orthographic = false;
        _viewerCamera.fieldOfView = fieldOfView;
        _viewerCamera.orthographicSize = OrthographicSize;
        _viewerCamera.cullingMask = Layer;
        _viewerCamera.rect = new Rect(0f, 0f, 1f, 1f);
        _viewerCamera.depth = depth;
        _viewerCamera.clearFlags = CameraClearFlags.SolidColor;        

        // texture
        float screenAspect = (float)Screen.width / (float)Screen.height;
        float w = textureSize.x;
        float h = textureSize.y;        
        // Size comes from textureSize, with a 24-bit depth buffer; the camera renders into this
        // texture instead of the screen.
        RenderTexture renderTexture = new RenderTexture((int)w, (int)h, 24);
        _viewerCamera.targetTexture = renderTexture;

        // holder
        _uiTextureHolder = new GameObject();
        _uiTextureHolder.name = "TextureHolder";
        _uiTextureHolder.transform.parent = transform;        
        _uiTextureHolder.transform.localPosition = Vector3.zero;        
        // Width is stretched by the screen aspect; a 400x400 texture on a 16:9 screen gives a
        // holder of about 711 x 400.
        _uiTextureHolder.transform.localScale = new Vector3(w * screenAspect, h, 1);
        _uiTextureHolder.transform.localRotation = Quaternion.identity;
        _uiTextureHolder.layer = gameObject.layer;

        UITexture uiTexture = _uiTextureHolder.AddComponent<UITexture>();
        uiTexture.mainTexture = renderTexture;

        if (shader == null)
        {
            // With no shader assigned, a copy of the DefaultTransparent shader is loaded from
            // Resources.
            uiTexture.shader = Instantiate(Resources.Load("Shader/DefaultTransparent")) as Shader; 
        }
        else
        {
            uiTexture.shader = shader;    
        }
        
    }

    public void Cleanup()
    {
        _init = false;
        if (_viewerCamera != null)
        {
            Destroy(_viewerCamera.gameObject);
            _viewerCamera = null;
        }
        // Models that carry PooledModel go back to ModelPool for reuse instead of being destroyed.
        if (_model != null)
        {
            PooledModel pm = _model.GetComponent<PooledModel>();
            if (pm != null)
            {
                ModelPool.Instance.Pool(_model.gameObject);
            }
            else
            {
                Destroy(_model.gameObject);
            }

            _model = null;
        }
        if (_uiTextureHolder != null)
        {
            UITexture uiTexture = _uiTextureHolder.GetComponent<UITexture>();
            // The RenderTexture is an asset, not a child of the holder, so it is destroyed
            // separately to free it.
            Destroy(uiTexture.mainTexture);
            Destroy(_uiTextureHolder);

            _uiTextureHolder = null;
        }
    }

    public void PlayAnimation(AnimationStateType type, bool playSound = true)
    {
        if (!_model)
        {
            return;
        }

        Appearance appear = _model.GetComponent<Appearance>();
        if (appear != null)
        {
            // The second argument is true for every state except Move.
            appear.ChangeAnimationState(type, !(type == AnimationStateType.Move));
        }

        if (playSound)
        {
            // Attack plays the attack sound and a random battle voice, stops any voice left from
            // an earlier attack, then starts a new voice on this object's audio source.
            if (type == AnimationStateType.Attack)
            {
                MonsterSoundPack.Instance.PlayAttackSound(appear.CachedAnimator, 1);

                BattleSoundTable.Instance.PlayRandomVoice(appear.RaceType, null);

                if (_voiceHandle != null)
                {
                    _voiceHandle.Stop();
                    _voiceHandle = null;
                }
                _voiceHandle = MonsterSoundPack.Instance.PlayVoice(appear.RaceType, audio, 1.0f, false);
            }
            else if (type == AnimationStateType.Win)
            {
                // The callback captures this counter and plays the victory sound on each "Win"
                // start while the counter is at least 0. The values 2, 1 and 0 give three plays,
                // after which it stops.
                int playCount = 2;
                appear.StartAnimationCallback = (param) =>
                                                {
                                                    if (playCount < 0)
                                                    {
                                                        return;
                                                    }

                                                    if (param == "Win")
                                                    {
                                                        --playCount;
                                                        MonsterSoundPack.Instance.PlayVictorySound(appear.CachedAnimator, 1);
                                                    }
                                                };
            }
        }
        
    }

    public void PauseAnimation()
    {
        // Like PlayAnimation, this does nothing when the model is missing.
        if (!_model)
        {
            return;
        }

        Appearance appear = _model.GetComponent<Appearance>();
        if (appear != null)
        {
            // Speed 0 freezes the animator on its current frame.
            appear.CachedAnimator.speed = 0.0f;
        }
    }

    public void CreateEmpty()
    {
        Cleanup();

        Init();
    }

    public void Load(MonsterInfo info)
    {
        Cleanup();

        Init();

        // If creation fails, the camera and texture from Init stay in place with no model.
        Appearance v = Appearance.Create(info);
        if (v == null)
        {
            return;
        }

        _model = v;

        // for tutorial
        if (info.raceType == 100200 ||
            info.raceType == 100201 ||
            info.raceType == 100202 ||
            info.raceType == 100203)
        {
            Appearance.SetScale(_model, 2.7f);
        }

        OnPostProcessLoadMonster();
    }

    public void LoadByRaceType(int raceType, int grade = -1)
    {
        Cleanup();

        Init();

        // Grade -1 means the race's grade is looked up; a race missing from the table falls back
        // to grade 0.
        if (grade == -1)
        {
            MonsterRaceInfo be = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
            if (be != null)
            {
                grade = be.grade;
            }
        }

        if (grade == -1)
        {
            grade = 0;
        }

        Appearance v = Appearance.Create(raceType, grade);
        if (v == null)
        {
            return;
        }

        _model = v;

        // for tutorial
        if (raceType == 100200 || raceType == 100201 || raceType == 100202 || raceType == 100203)
        {
            Appearance.SetScale(_model, 2.7f);
        }

        OnPostProcessLoadMonster();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // The model is parented under ModelViewerHelper, not under this object, so it has to be
        // shown and hidden explicitly.
        if (_model != null)
        {
            _model.gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        if (_model != null)
        {
            _model.gameObject.SetActive(false);
        }
    }

    public void Load(AvatarSchema avatar)
    {
        LoadByRaceType(avatar.raceType, avatar.grade);
    }

    private void OnPostProcessLoadMonster()
    {
        if (_model == null)
        {
            return;
        }

        _model.name = name + " [Model]";
        _model.transform.position = _modelPos;
        _model.transform.rotation = Quaternion.Euler(modelRotation);
        // Changing the parent keeps the world position set above.
        _model.transform.parent = ModelViewerHelper.Instance.transform;
        // The target and smoothed angles both start at the set rotation, so the model does not
        // swing when Update takes over.
        _modelRotate = modelRotation.y;
        _modelRotateSmooth = modelRotation.y;

        if (showPlate)
        {
            ModelViewerPlate p = _model.GetComponent<ModelViewerPlate>();
            if (p == null)
            {
                p = _model.gameObject.AddComponent<ModelViewerPlate>();
            }
            p.Create();

            // While the plate is shown, the model's Shadow is hidden.
            _model.GetComponent<Shadow>().Hide();
        }

        int layerIndex = 0;
        // Finds the lowest layer set in Layer. For example, a mask of 32 (bit 5) gives layer 5,
        // and an empty mask leaves layer 0.
        for (int i = 0; i < 32; i++)
        {
            int value = 1 << i;
            if ((Layer & value) == 0)
            {
                continue;
            }
            layerIndex = i;
            break;
        }

        // Includes inactive children, so every part of the model lands on the viewer camera's
        // layer.
        Transform[] transforms = _model.GetComponentsInChildren<Transform>(true);
        foreach (Transform tr in transforms)
        {
            tr.gameObject.layer = layerIndex;
        }
    }

    void Update()
    {
        if (_model == null)
        {
            return;
        }

        if (autoRotate)
        {
            // The target angle drops by rotateSpeed*rotateFriction per second, which is 10 degrees
            // per second with the defaults; the model lerps toward it each frame.
            modelRotation.y -= (rotateSpeed * rotateFriction * Time.deltaTime);

            _fromRotation = _model.transform.rotation;
            _toRotation = Quaternion.Euler(0f, modelRotation.y, 0f);
            _model.transform.rotation = Quaternion.Lerp(_fromRotation, _toRotation, Time.deltaTime * rotateLerpSpeed);
        }
        else
        {
            // With no collider there is no drag input, and the model's rotation is not updated at
            // all.
            if (!CachedCollider)
            {
                return;
            }
            
            RaycastHit hit;
            // A drag counts only while the left button is held and the UI camera's ray through the
            // pointer hits this viewer's collider.
            if (Input.GetMouseButton(0) && CachedCollider.Raycast(UICamera.mainCamera.ScreenPointToRay(AspectUtility.mousePosition), out hit, float.PositiveInfinity))
            {
                float f = Input.GetAxis("Mouse X");
                float v = ModelRotateSpeed;
				// Touch uses the first finger's pixel delta, while the mouse axis gets double
				// speed. For example, a 5 px touch move gives 5*250*0.02 = 25 degrees, and a mouse
				// axis of 1 gives 1*500*0.02 = 10 degrees.
				if (Input.touchCount > 0)
				{
					f = Input.touches[0].deltaPosition.x;
				}
				else
				{
					v *= 2f;
				}                
                
                float real = f * v * 0.02f;
                modelRotation.y -= real;
            }            
            // The shown angle eases toward the target over about ModelRotateSmoothTime seconds, so
            // the model still settles after the drag ends.
            _modelRotateSmooth = Mathf.SmoothDamp(_modelRotateSmooth, modelRotation.y, ref _modelRotateVelocity, ModelRotateSmoothTime);
            Vector3 smooth = modelRotation;            
            smooth.y = _modelRotateSmooth;
            _toRotation = Quaternion.Euler(smooth);
            _model.CachedTransform.rotation = _toRotation;
        }
    }

    void OnDrawGizmos()
    {
        // Draws a red wire rectangle of gizmoSize at this object in the editor, then restores the
        // previous gizmo colour.
        Color orginal = Gizmos.color;
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(gameObject.transform.position, new Vector3(gizmoSize.x, gizmoSize.y, 0.001f));
        Gizmos.color = orginal;
    }
}
