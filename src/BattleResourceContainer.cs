/*
 * Holds a stack of idle, inactive instances for one KeyType, parented under a container transform.
 * Reserve records the key, path and parent and tops the stack up. GetAvailableInstance pops one,
 * first adding two more when the stack is empty or its top is active, and PoolResource deactivates
 * an instance and pushes it back.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleResourceContainer
{
    private string _path;
    private BattleResource.KeyType _key;
    private Transform _container;
    private Stack<GameObject> _datas = new Stack<GameObject>();


    //================================================================================================
    public void Reserve(Transform container, BattleResource.KeyType key, int size)
    {
        _key = key;
        _path = BattleResource.Path[(int)_key];
        _container = container;
        // Counts only idle instances: a size of 6 with 4 idle creates 2, and a size at or below
        // the idle count creates none.
        int val = size - _datas.Count;

		if (val > 0)
		{
			CreateResource(val);
		}
    }


    private void CreateResource(int size)
    {
        for (int i = 0; i < size; ++i)
        {
            GameObject prefab = ResourceManager.LoadByPath(_path);
            // A failed load stops the loop, so fewer than size objects may be added.
            if (prefab == null)
                break;
            BattleResource BR = prefab.AddComponent<BattleResource>();
            BR.Key = _key;
            BR.SaveInitialState();
            prefab.name = _path;

            prefab.SetActive(false);
            prefab.transform.parent = _container;
            _datas.Push(prefab);
        }
    }
    public GameObject GetAvailableInstance()
    {
        if (_datas.Count > 0)
        {
            GameObject data = _datas.Peek();
            if (data != null && data.activeSelf == true)
            {
                CreateResource(2);
            }
        }
        else
        {
            CreateResource(2);
        }

        if (_datas.Count == 0)
        {
            return null;
        }

        GameObject res = _datas.Pop();
        if (res == null)
        {
            return null;
        }

        res.transform.parent = null;
        BattleResource BR = res.GetComponent<BattleResource>();
        if (BR != null)
            BR.RestoreInitialState();
        res.SetActive(true);
        return res;
    }
    public void PoolResource(GameObject res)
    {
        res.SetActive(false);
        res.transform.parent = _container;
        _datas.Push(res);
    }
}
