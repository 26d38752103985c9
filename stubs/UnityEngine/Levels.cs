// Part of the Unity engine stand-in (stubs/UnityEngine): level loading from Resources/Scenes.json,
// which stands in for the scenes. Application.LoadLevel(name) destroys every root object not kept by
// DontDestroyOnLoad and makes a blank root GameObject named after the level carrying the level's class,
// whose fields are set from the file and whose other empty fields are filled as a blank's (see Blanks).
// As in Unity the load is not immediate: it happens at the end of the current frame (asked for outside
// a frame, as the host does for the first level, at the end of the next PlayerLoop.Tick). The last
// level asked for in a frame wins; one asked for while a level loads is loaded a frame later.
//
// Scenes.json (in the Resources folder beside the running assembly) is one JSON object; each property
// is a level:
//
//   {
//     "Login": { "class": "LoginScene", "fields": { "mode": "Normal", "itemPrefab": "ItemWidget",
//                                                   "tabs": ["A", "B"], "count": 3 } },
//     "Empty": {},
//     "Login2": { "class": "LoginScene", "like": "Login", "fields": { "count": 4 } }
//   }
//
// "like" names another level whose fields are set first; the level's own fields then override them.
//
// "class" names the root's component class (short or full name, from any loaded assembly); a level
// without it has an empty root. "fields" gives values for fields of that class (any visibility):
//   - an enum field takes the member's name (or its number); strings, numbers and booleans as they are;
//   - a GameObject or Component field takes a class name: a blank prefab (an asset, not in the scene)
//     named after the class and carrying a blank component of that class (one per class per load);
//   - an array or List<> field takes a JSON array of such values;
//   - a [Serializable] class field takes a JSON object of its fields' values;
//   - a GameObject or Component field may also take a prefab described as an object: { "name": ..., "class": ...,
//     "fields": {...}, "children": { "ChildName": "ComponentClass", ... } }, a blank prefab of that
//     name carrying the class and a blank child of each name carrying a blank of its class (a child
//     given as an object is described the same way); in its "fields", a child's name (or a described
//     child's descendant's) stands for that child, its own name for itself and an enclosing description's name
//     for that object (as a prefab's references to its own objects);
//     "active": false saves it inactive; "components": { "ClassName": {fields}, ... } adds more components to
//     the same object, their fields given as its own.
// A level's own GameObject or Component field given such a description holds an object of the level
// instead, a child of the root named after the field unless the description names it.
// A Resources file <path>.json asked for as a GameObject is a prefab described the same way (see
// Resources.Load), for prefabs whose children the code finds by name or by type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Levels
    {
        static string s_Pending;
        static bool s_Loading;

        internal static bool IsLoading { get { return s_Loading || s_Pending != null; } }

        internal static void Request(string name) { s_Pending = name; }

        // End of frame: loads the level asked for, if any.
        internal static void LoadPending()
        {
            if (s_Pending == null || s_Loading) return;
            string name = s_Pending;
            s_Pending = null;
            Load(name);
        }

        internal static void Reset()
        {
            s_Pending = null;
        }

        static JsonDocument ReadScenes()
        {
            string file = Resources.FindFile("Scenes");
            if (file == null) return null;
            JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            return JsonDocument.Parse(File.ReadAllText(file), options);
        }

        static void Load(string name)
        {
            using (JsonDocument doc = ReadScenes())
            {
                JsonElement level = default(JsonElement);
                bool listed = false;
                if (doc != null)
                {
                    foreach (JsonProperty each in doc.RootElement.EnumerateObject())
                    {
                        if (each.Name == name)
                        {
                            level = each.Value;
                            listed = true;
                            break;
                        }
                    }
                }
                if (!listed)
                {
                    Debug.LogError("Level '" + name + "' couldn't be loaded because it is not listed in Resources/Scenes.json");
                    return;
                }

                s_Loading = true;
                try
                {
                    foreach (GameObject go in new List<GameObject>(Lifecycle.LiveGameObjects()))
                    {
                        if (!(go.m_Transform.m_Parent is null) || go.m_IsAsset || go.m_KeepOnLoad) continue;
                        Lifecycle.DestroyNow(go);
                    }
                    Lifecycle.Sweep();

                    GameObject root = new GameObject(name, false, false);
                    root.isBlank = true;
                    Type rootClass = null;
                    JsonElement className, fields;
                    if (level.ValueKind == JsonValueKind.Object && level.TryGetProperty("class", out className) && className.ValueKind == JsonValueKind.String)
                    {
                        rootClass = TypeFinder.Find(className.GetString());
                        if (rootClass == null) Debug.LogError("Scenes.json: level '" + name + "' names class '" + className.GetString() + "', which is not a component class here");
                    }
                    if (rootClass != null)
                    {
                        bool hasFields = level.TryGetProperty("fields", out fields) && fields.ValueKind == JsonValueKind.Object;
                        Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
                        Lifecycle.AddComponent(root, rootClass, c =>
                        {
                            JsonElement like, shared, sharedFields;
                            if (level.TryGetProperty("like", out like) && doc.RootElement.TryGetProperty(like.GetString(), out shared) && shared.TryGetProperty("fields", out sharedFields))
                                SetFields(c, c.GetType(), sharedFields, prefabs, root.transform);
                            if (hasFields) SetFields(c, c.GetType(), fields, prefabs, root.transform);
                            Blanks.Fill(c, new List<Component>());
                        });
                    }
                    root.SetActive(true);
                }
                finally
                {
                    s_Loading = false;
                }
            }
        }

        // inScene: the level's root, whose own fields given a described object hold that object in the level.
        static void SetFields(object target, Type type, JsonElement fields, Dictionary<string, GameObject> prefabs, Transform inScene = null)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                FieldInfo f = FindField(type, p.Name);
                if (f == null)
                {
                    Debug.LogWarning("Scenes.json: " + type.Name + " has no field '" + p.Name + "'");
                    continue;
                }
                try
                {
                    if (inScene != null && p.Value.ValueKind == JsonValueKind.Object && (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType)))
                    {
                        GameObject go = DescribedPrefab(p.Name, p.Value, inScene);
                        f.SetValue(target, f.FieldType == typeof(GameObject) ? (object)go : go.GetComponent(f.FieldType));
                        continue;
                    }
                    f.SetValue(target, Convert(p.Value, f.FieldType, prefabs));
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Scenes.json: cannot set " + type.Name + "." + p.Name + " from " + p.Value.GetRawText() + ": " + e.Message);
                }
            }
        }

        static FieldInfo FindField(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags);
                if (f != null) return f;
            }
            return null;
        }

        static object Convert(JsonElement v, Type type, Dictionary<string, GameObject> prefabs)
        {
            if (v.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsEnum)
            {
                if (v.ValueKind == JsonValueKind.Number) return Enum.ToObject(type, v.GetInt64());
                return Enum.Parse(type, v.GetString(), true);
            }
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type == typeof(bool)) return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.GetBoolean();
            if (type.IsPrimitive || type == typeof(decimal))
            {
                string text = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
                return System.Convert.ChangeType(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(GameObject) && v.ValueKind == JsonValueKind.Object) return DescribedPrefab("", v);
            if (type == typeof(GameObject)) return Prefab(v.GetString(), prefabs);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = v.ValueKind == JsonValueKind.Object ? DescribedPrefab("", v) : Prefab(v.GetString(), prefabs);
                foreach (Component c in prefab.m_Components)
                    if (type.IsInstanceOfType(c)) return c;
                throw new InvalidCastException("the prefab '" + v.GetString() + "' carries no " + type.Name);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array array = Array.CreateInstance(element, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray()) array.SetValue(Convert(item, element, prefabs), i++);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in v.EnumerateArray()) list.Add(Convert(item, element, prefabs));
                return list;
            }
            if (Blanks.IsSerializableClass(type) && v.ValueKind == JsonValueKind.Object)
            {
                object instance = Blanks.NewInstance(type);
                SetFields(instance, type, v, prefabs);
                return instance;
            }
            throw new NotSupportedException("no JSON form for " + type.Name);
        }

        // A prefab from its description (see the top of this file); name unless it gives its own. outer: the
        // names that the enclosing description's fields may use, which this one's may use too.
        internal static GameObject DescribedPrefab(string name, JsonElement entry, Transform parent = null, Dictionary<string, GameObject> outer = null)
        {
            JsonElement e;
            if (entry.TryGetProperty("name", out e)) name = e.GetString();
            GameObject prefab = Blanks.NewObject(name, parent, true);
            prefab.m_ActiveSelf = !entry.TryGetProperty("active", out e) || e.GetBoolean();
            Dictionary<string, GameObject> prefabs = outer == null ? new Dictionary<string, GameObject>() : new Dictionary<string, GameObject>(outer);
            prefabs[name] = prefab;
            Action addChildren = () =>
            {
                if (entry.TryGetProperty("children", out e))
                    foreach (JsonProperty child in e.EnumerateObject())
                    {
                        if (child.Value.ValueKind == JsonValueKind.Object) { prefabs[child.Name] = DescribedPrefab(child.Name, child.Value, prefab.transform, prefabs); AddDescendants(prefabs[child.Name].transform, prefabs); continue; }
                        GameObject go = Blanks.NewObject(child.Name, prefab.transform, true);
                        go.m_ActiveSelf = true;
                        prefabs[child.Name] = go;
                        Type childClass = TypeFinder.Find(child.Value.GetString());
                        if (childClass != null) Blanks.AddBlankComponent(go, childClass);
                    }
            };
            Type type = entry.TryGetProperty("class", out e) ? TypeFinder.Find(e.GetString()) : null;
            if (type == null)
            {
                addChildren();
                return prefab;
            }
            JsonElement fields;
            bool hasFields = entry.TryGetProperty("fields", out fields) && fields.ValueKind == JsonValueKind.Object;
            // The component is there before the children, so that their fields can point to it.
            Lifecycle.AddComponent(prefab, type, c =>
            {
                addChildren();
                if (hasFields) SetFields(c, c.GetType(), fields, prefabs);
                Blanks.Fill(c, new List<Component>());
            });
            if (entry.TryGetProperty("components", out e))
                foreach (JsonProperty extra in e.EnumerateObject())
                    Lifecycle.AddComponent(prefab, TypeFinder.Find(extra.Name), c =>
                    {
                        SetFields(c, c.GetType(), extra.Value, prefabs);
                        Blanks.Fill(c, new List<Component>());
                    });
            return prefab;
        }

        // A described child's own children stand for themselves too, where no nearer one has the name.
        static void AddDescendants(Transform parent, Dictionary<string, GameObject> prefabs)
        {
            foreach (Transform t in parent)
            {
                if (!prefabs.ContainsKey(t.gameObject.name)) prefabs[t.gameObject.name] = t.gameObject;
                AddDescendants(t, prefabs);
            }
        }

        // A blank prefab named after the class, carrying a blank component of it; one per class per load.
        static GameObject Prefab(string className, Dictionary<string, GameObject> prefabs)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(className, out prefab)) return prefab;
            prefab = Blanks.NewObject(className, null, true);
            prefab.m_ActiveSelf = true;
            Type type = TypeFinder.Find(className);
            if (type == null) Debug.LogWarning("Scenes.json: no component class named '" + className + "'; its prefab is an empty blank");
            else if (Blanks.CanMake(type)) Lifecycle.AddComponent(prefab, type, c => Blanks.Fill(c, new List<Component>()));
            prefabs[className] = prefab;
            return prefab;
        }
    }
}
