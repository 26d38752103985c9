/*
 * Provides one scene-wide pool that maps each KeyType to its own BattleResourceContainer, with
 * every pooled object parented under the pool's own transform. reset pre-fills containers,
 * getAvailableInstance hands out an active object and starts its PoolingEffect if it has one, and
 * poolResource returns an object to the container chosen by its BattleResource.Key.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleResourcePool : MonoBehaviour
{
    private static BattleResourcePool _instance;
    public static BattleResourcePool Instance
    {
        get
        {
            // Looks for an existing pool in the scene first, and creates a new GameObject named
            // after the type only when none is found.
            if (_instance == null)
            {
                _instance = (BattleResourcePool)GameObject.FindObjectOfType(typeof(BattleResourcePool));
                if (_instance == null)
                {
                    GameObject container = new GameObject(typeof(BattleResourcePool).ToString());
                    _instance = container.AddComponent<BattleResourcePool>();
                }
            }
            return _instance;
        }
    }

    private Dictionary<BattleResource.KeyType, BattleResourceContainer> _resources = new Dictionary<BattleResource.KeyType, BattleResourceContainer>();


    //=============================================================
    public void reset()
    {
        reserve(BattleResource.KeyType.SpawnEffect,
            6);

        for (BattleResource.KeyType i = BattleResource.KeyType.CategoryBoltEffectBegin; i < BattleResource.KeyType.CategoryBoltEffectEnd; ++i)
        {
        }
        for (BattleResource.KeyType i = BattleResource.KeyType.CategoryExplosionEffectBegin; i < BattleResource.KeyType.CategoryExplosionEffectEnd; ++i)
        {
        }
        for (BattleResource.KeyType i = BattleResource.KeyType.CategoryZoneEffectBegin; i < BattleResource.KeyType.CategoryZoneEffectEnd; ++i)
        {
        }
        for (BattleResource.KeyType i = BattleResource.KeyType.CategoryAbnormalEffectBegin; i < BattleResource.KeyType.CategoryAbnormalEffectEnd; ++i)
        {
        }
    }
    private void reserve(BattleResource.KeyType key, int size)
    {
        string path = BattleResource.Path[(int)key];
        BattleResourceContainer container;
        // Both branches reserve with this pool's transform as parent; a new container is created
        // the first time a key is used.
        if (_resources.TryGetValue(key, out container))
        {
            container.Reserve(transform, key, size);
        }
        else
        {
            container = new BattleResourceContainer();
            container.Reserve(transform, key, size);
            _resources.Add(key, container);
        }
    }


    //=============================================================
    public GameObject getAvailableInstance(BattleResource.KeyType key)
    {
        GameObject res = GetAvailableInstance_internal(key);
        if (res != null)
            return res;

        // A null first try means there is no container for the key or the load produced nothing;
        // reserving 2 creates the container if needed, then the lookup is retried once and can
        // still return null.
        reserve(key, 2);
        return GetAvailableInstance_internal(key);
    }
    public void poolResource(GameObject res)
    {
        BattleResourceContainer container;
        // res must carry a BattleResource, since its Key picks the container; when no container
        // exists for that key, the object is only logged and stays active.
        if (_resources.TryGetValue(res.GetComponent<BattleResource>().Key, out container))
        {
            container.PoolResource(res);
        }
        else
        {
            Debug.Log("PoolResource failed");
        }
    }


    private GameObject GetAvailableInstance_internal(BattleResource.KeyType key)
    {
        BattleResourceContainer container;
        if (!_resources.TryGetValue(key, out container))
        {
            return null;
        }

        GameObject res = container.GetAvailableInstance();
        if (res == null)
            return null;

        PoolingEffect effect = res.GetComponent<PoolingEffect>();
        if (effect != null)
        {
            effect.StartEffect();
        }
        return res;
    }
}
