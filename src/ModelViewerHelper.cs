/*
 * Gives each model viewer its own world position, so the models and cameras of several viewers sit
 * 10 units apart along x. Instance returns the cached helper, otherwise one found in the scene,
 * otherwise a new GameObject with a helper added. Viewers also parent their models under this
 * helper.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;

public class ModelViewerHelper : MonoBehaviour
{
    private static ModelViewerHelper _instance;
    private readonly Vector3 _baseModelPosition = new Vector3(100f, 100f, 100f);
    private readonly Vector3 _baseCameraPosition = new Vector3(100f, 100f, 100f);
    private float _offsetX;
    private readonly Dictionary<int, float> _dictOffset = new Dictionary<int, float>();

    public static ModelViewerHelper Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            _instance = FindObjectOfType(typeof(ModelViewerHelper)) as ModelViewerHelper;
            if (_instance != null)
            {
                return _instance;                
            }

            GameObject go = new GameObject("ModelViewerHelper");             
            _instance = go.AddComponent<ModelViewerHelper>();

            return _instance;
            
        }
    }

    public void GetModelAndCameraPosition(GameObject obj, ref Vector3 modelPos, ref Vector3 cameraPos)
    {
        // Offsets are keyed by the object's instance ID and never removed. A new object takes the
        // current _offsetX, which then grows by 10, so the first three objects get 0, 10 and 20,
        // and a returning object keeps its own offset.
        float offset = _offsetX;

        if (_dictOffset.ContainsKey(obj.GetInstanceID()))
        {
            offset = _dictOffset[obj.GetInstanceID()];
        }
        else
        {
            _dictOffset.Add(obj.GetInstanceID(), offset);

            _offsetX += 10.0f;
        }

        // Both positions get the same base (100,100,100) plus the offset, so the camera and model
        // keep their relative placement.
        modelPos = modelPos + _baseModelPosition + new Vector3(offset, 0f, 0f);
        cameraPos = cameraPos + _baseCameraPosition + new Vector3(offset, 0f, 0f);
    }
}
