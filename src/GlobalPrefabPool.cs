/*
 * Reuses instances of configured prefabs instead of creating and destroying them. Each
 * GlobalPrefabPoolItem keeps a stack of inactive clones of one prefab. Every clone carries a
 * GlobalPrefab component that records its prefab name, and returning an object looks up its item
 * by that name. Get pops a clone and makes more when the stack is empty. Pool restores the
 * object's saved state, deactivates it and pushes it back. The singleton is taken from the scene
 * or from a resource loaded by path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Added to every clone in IncCapacity, so Pool can route the object back to the item whose prefab
/// has this name.
/// </summary>
public class GlobalPrefab : ReusableResource
{
    public string PrefabName { get; set; }
}

public class GlobalPrefabPool : MonoBehaviour
{
    private static GlobalPrefabPool _instance;
    public static GlobalPrefabPool Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            var controller = GameObject.FindObjectOfType<GlobalPrefabPool>();
            if (controller != null)
            {
                controller.name = "GlobalPrefabPool";
                _instance = controller;
            }
            else
            {
                // When the scene has no pool, the object comes from ResourceManager.LoadByPath and
                // its component becomes the instance.
                var prefab = ResourceManager.LoadByPath("GlobalPrefabPool");
                prefab.name = "GlobalPrefabPool";
                _instance = prefab.GetComponent<GlobalPrefabPool>();
            }
            return _instance;
        }
    }

    public GlobalPrefabPoolItem[] items;

    private bool _init = false;
    /// <summary>
    /// Prefills every item once, and later calls return early. Items also initialise themselves on
    /// their first Get, so this only moves the prefill earlier.
    /// </summary>
    public void Init()
    {
        if (_init)
        {
            return;
        }
        _init = true;

        foreach (GlobalPrefabPoolItem item in items)
        {
            item.Init();
        }
    }
    public GameObject Get(string prefabName)
    {
        // GetItem returns null for an unknown name, and the Get call then throws
        // NullReferenceException.
        GlobalPrefabPoolItem item = GetItem(prefabName);
        return item.Get();
    }

    public void PoolAllChildrens(GameObject parent)
    {
        // Pool reparents each child under the item's parent, so children are visited from the
        // last index down. An object without GlobalPrefab is not removed and stays in place.
        for (int i = parent.transform.childCount - 1; i >= 0; --i)
        {
            Pool(parent.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// 풀에 다시 넣어주기.
    /// </summary>
    /// <param name="obj"></param>
    public void Pool(GameObject obj)
    {
        GlobalPrefab obj2 = obj.GetComponent<GlobalPrefab>();
        if (obj2 == null)
        {
            Debug.Log(string.Format("{0} isn't global prefab", obj.name));
            return;
        }

        // Any UIGuide on the object is removed before it goes back into the pool.
        UIGuide uiGuide = obj.GetComponent<UIGuide>();
        if (uiGuide != null)
        {
            GameObject.Destroy(uiGuide);
        }

        // As in Get, a name that matches no item leaves item null here.
        GlobalPrefabPoolItem item = GetItem(obj2.PrefabName);
        item.Pool(obj);
    }

    /// <summary>
    /// Linear search over items by prefab name. If two items use prefabs with the same name, the
    /// first one wins.
    /// </summary>
    private GlobalPrefabPoolItem GetItem(string prefabName)
    {
        foreach (var item in items)
        {
            if (item.Name == prefabName)
            {
                return item;
            }
        }

        return null;
    }
}

[System.Serializable]
public class GlobalPrefabPoolItem
{
    public GameObject prefab;
    /// <summary>
    /// Number of clones made on first Init. Each later refill of an empty stack adds size / 2, at
    /// least one.
    /// </summary>
    public int size;
    public Transform parent;
    public bool autoActivate = true;
    private Stack<GameObject> _pool = new Stack<GameObject>();

    private bool _init = false;
    /// <summary>
    /// The prefab asset's name is the lookup key, so it has to differ between items.
    /// </summary>
    public string Name { get { return prefab.name; } }

    public void Init()
    {
        if (_init)
        {
            return;
        }
        _init = true;

        IncCapacity(size);
    }
    public GameObject Get()
    {
        Init();

        if (_pool.Count > 0)
        {
            var item = _pool.Pop();
            if (autoActivate)
            {
                item.SetActive(true);
            }
            return item;
        }

        // An empty stack grows by half the configured size: size 10 adds 5, and size 1 gives 0,
        // which is raised to 1.
        int incSize = size / 2;
        if (incSize == 0)
        {
            incSize = 1;
        }
        IncCapacity(incSize);

        // If IncCapacity could not instantiate anything, the stack is still empty and Pop throws
        // InvalidOperationException.
        var item2 = _pool.Pop();
        if (autoActivate)
        {
            item2.SetActive(true);
        }
        return item2;
    }

    public void Pool(GameObject obj)
    {
        obj.transform.parent = null;

        GlobalPrefab item = obj.GetComponent<GlobalPrefab>();
        if (item != null)
        {
            // Restores the state recorded by SaveInitialState when the clone was made.
            item.RestoreInitialState();
        }
        obj.SetActive(false);
        // The object is reparented under the item's parent, which is why PoolAllChildrens walks
        // children from the last index.
        obj.transform.parent = parent;
        _pool.Push(obj);
    }

    private void IncCapacity(int incSize)
    {
        for (int i = 0; i < incSize; ++i)
        {
            var newObj = GameObject.Instantiate(prefab) as GameObject;
            if (newObj == null)
            {
                Debug.Log("GlobalPrefab IncCapacity() failed");
                break;
            }

            // Tagging the clone with this item's name is what lets GlobalPrefabPool.Pool find the
            // item again later.
            var addedComponent = newObj.AddComponent<GlobalPrefab>();
            addedComponent.PrefabName = Name;
            addedComponent.SaveInitialState();

            newObj.transform.parent = parent;
            // Clones wait inactive, and Get activates them only when autoActivate is true.
            newObj.SetActive(false);

            _pool.Push(newObj);
        }
    }
}
