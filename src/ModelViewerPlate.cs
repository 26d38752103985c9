/*
 * Attaches a plate prefab under a model once, scaled so its size stays fixed whatever the model's
 * own scale is.
 */
using UnityEngine;
using Core;

public class ModelViewerPlate : MonoBehaviour
{
    private GameObject _plate;

    public void Create()
    {
        if (_plate != null)
        {
            return;
        }

        // The model's local scale is inverted and then doubled. A model scaled 2.7 gets a plate of
        // 2/2.7, about 0.74, locally, which comes out as 2 in the model's parent space.
        Vector3 localScale = transform.localScale;
        localScale.x = 1f/localScale.x;
        localScale.y = 1f/localScale.y;
        localScale.z = 1f/localScale.z;

        _plate = ResourceManager.LoadByPath("Ui/Plate/3dPlate_01_Prefab");        
        _plate.transform.parent = transform;
        _plate.transform.localPosition = Vector3.zero;
        _plate.transform.localScale = new Vector3(2f * localScale.x, 2f * localScale.y, 2f * localScale.z);
    }

    public void Destroy()
    {
        Destroy(_plate);

        _plate = null;
    }
}
