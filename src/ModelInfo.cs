/*
 * Describes one model from a JSON object: its race, resource path, surface material, shadow scale,
 * offset and the role type used for its animation. Create requires Race, Path and Material. It
 * reads ShadowScale, Offset and Animation only when present, and otherwise keeps the constructor's
 * values.
 */
using UnityEngine;
using System;
using LitJson;
using Core;

[System.Serializable]
public class ModelInfo
{
    public enum MaterialType
    {
        Flesh,      // 살
        HeavyFlesh, // 두꺼운 살
        Bone,       // 뼈
        Metal,      // 철
        Wood,       // 나무
        Cloth,      // 천
        Stone       // 돌
    }

    /// <summary>
    /// Offset and Animation get explicit defaults. ShadowScale is left at Vector3's default, zero,
    /// when the JSON omits it.
    /// </summary>
    public ModelInfo()
    {
        Animation = MonsterRoleType.None;
        Offset = Vector3.zero;
    }

    public string Type { get; private set; }
    public string Path { get; set; }
    public MaterialType Material { get; private set; }
    public Vector3 ShadowScale { get; private set; }
    public Vector3 Offset { get; private set; }
    public MonsterRoleType Animation { get; private set; }

    public static ModelInfo Create(JsonData json)
    {
        string type = (string)json["Race"];
        string path = (string)json["Path"];
        string materialType = (string)json["Material"];

        var info = new ModelInfo()
        {
            Type = type,
            Path = path,
            Material = (ModelInfo.MaterialType)Enum.Parse(typeof(ModelInfo.MaterialType), materialType.ToString()),
        };

        // 그림자 스케일 지정
        if (json.Contains("ShadowScale"))
        {
            // The value is written as "x,y,z". Fewer than 3 parts throws, and extra parts are
            // ignored. Numbers are parsed with the invariant culture, so a dot is the decimal
            // separator.
            string shadowScale = (string)json["ShadowScale"];
            string[] scales = shadowScale.Split(',');
            info.ShadowScale = new Vector3()
            {
                x = System.Convert.ToSingle(scales[0], System.Globalization.CultureInfo.InvariantCulture),
                y = System.Convert.ToSingle(scales[1], System.Globalization.CultureInfo.InvariantCulture),
                z = System.Convert.ToSingle(scales[2], System.Globalization.CultureInfo.InvariantCulture)
            };
        }

        // 오프셋 지정
        if (json.Contains("Offset"))
        {
            string offset = (string)json["Offset"];
            // Offset uses the same "x,y,z" format and rules as ShadowScale, so "0,1.5,0" gives (0,
            // 1.5, 0).
            string[] scales = offset.Split(',');
            info.Offset = new Vector3()
            {
                x = System.Convert.ToSingle(scales[0], System.Globalization.CultureInfo.InvariantCulture),
                y = System.Convert.ToSingle(scales[1], System.Globalization.CultureInfo.InvariantCulture),
                z = System.Convert.ToSingle(scales[2], System.Globalization.CultureInfo.InvariantCulture)
            };
        }

        // 애니메이션 타입
        if (json.Contains("Animation"))
        {
            // This parse is case-sensitive, unlike the RoleType parse in ItemModelInfoDB.
            info.Animation = (MonsterRoleType)Enum.Parse(typeof(MonsterRoleType), (string)json["Animation"]);
        }

        return info;
    }
}
