/*
 * Loads a list of graded part-name entries for each monster role type from a JSON text resource
 * and keeps it in a persistent singleton. Find returns the entry with the exact grade or, if none
 * matches, the highest grade in that role's list. Data is loaded only for an instance created by
 * the Instance getter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using Core;

public class ItemModelInfoDB : MonoBehaviour
{
    private static ItemModelInfoDB _instance;
    public static ItemModelInfoDB Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            // A scene instance is returned unloaded. Load is private, so nothing else fills its
            // table.
            _instance = GameObject.FindObjectOfType(typeof(ItemModelInfoDB)) as ItemModelInfoDB;
            if (_instance != null)
            {
                return _instance;
            }

            _instance = (new GameObject("ItemModelInfoDB")).AddComponent(typeof(ItemModelInfoDB)) as ItemModelInfoDB;
            _instance.Load();
            return _instance;
        }
    }

    private Dictionary<MonsterRoleType, List<ItemModelInfo>> ModelInfos = new Dictionary<MonsterRoleType, List<ItemModelInfo>>();

    void Awake()
    {
        GameObject.DontDestroyOnLoad(gameObject);
    }

    void Load()
    {
        ModelInfos.Clear();

        TextAsset txt = Resources.Load("Text/ItemModelInfoDB", typeof(TextAsset)) as TextAsset;

        try
        {
            JsonData rootNode = JsonMapper.ToObject(txt.text);

            for (int i = 0; i < rootNode.Count; i++)
            {
                JsonData jsonItem = rootNode[i];
                // Role names match regardless of case. An unknown name throws, and the catch stops
                // loading at that entry while keeping the roles already added.
                MonsterRoleType roleType = (MonsterRoleType)Enum.Parse(typeof(MonsterRoleType), (string)jsonItem["RoleType"], true);

                List<ItemModelInfo> modelInfos = new List<ItemModelInfo>();
                JsonData itemList = jsonItem["Items"];
                for (int j = 0; j < itemList.Count; j++)
                {
                    JsonData itemData = itemList[j];
                    ItemModelInfo modelInfo = new ItemModelInfo()
                    {
                        Grade = (int)itemData["Grade"],
                        PartA = itemData.Contains("PartA") ? (string)itemData["PartA"] : string.Empty,
                        PartB = itemData.Contains("PartB") ? (string)itemData["PartB"] : string.Empty,
                    };
                    modelInfos.Add(modelInfo);
                }
                // A repeated role type throws on Add, which ends loading the same way as any other
                // error.
                ModelInfos.Add(roleType, modelInfos);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    public ItemModelInfo Find(MonsterRoleType roleType, int grade)
    {
        List<ItemModelInfo> modelInfos;
        // Unknown role types return null.
        if (!ModelInfos.TryGetValue(roleType, out modelInfos))
        {
            return null;
        }

        ItemModelInfo lastInfo = null;
        // Returns the first entry whose grade matches exactly. Otherwise lastInfo tracks the
        // highest grade seen, and on a tie the earlier entry is kept. With grades 1, 3 and 5, a
        // request for 4 or for 0 both return the grade 5 entry.
        foreach (ItemModelInfo modelInfo in modelInfos)
        {
            if (modelInfo.Grade == grade)
            {
                return modelInfo;
            }

            if (lastInfo == null || modelInfo.Grade > lastInfo.Grade)
            {
                lastInfo = modelInfo;
            }
        }
        // Only an empty list for the role reaches the null return below.
        if (lastInfo != null)
        {
            return lastInfo;
        }

        return null; // 찾지 못함.
    }
}
