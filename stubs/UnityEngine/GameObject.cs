// Part of the Unity engine stand-in (stubs/UnityEngine): GameObject, a named node of the scene that
// carries components, with Unity's active state (activeSelf, activeInHierarchy through the tree).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // The GameObject whose component is being constructed, so that Component's constructor can
        // take its owner before the script's own constructor runs.
        internal static GameObject s_ConstructingFor;

        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        // A root made as an asset (a prefab from Resources or Scenes.json) is not in the scene: its
        // scripts get no messages and the searches of live objects skip it.
        internal bool m_IsAsset;
        internal bool m_KeepOnLoad;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            Init(name, true, false);
        }

        internal GameObject(string name, bool active, bool asset)
        {
            Init(name, active, asset);
        }

        void Init(string name, bool active, bool asset)
        {
            this.name = name;
            m_ActiveSelf = active;
            m_IsAsset = asset;
            m_Transform = (Transform)Lifecycle.CreateComponent(this, typeof(Transform));
            Lifecycle.Register(this);
        }

        // Stand-in only: true for a blank placeholder (made by Application.LoadLevel, by Resources.Load
        // of a path with no file, for an empty serialized field, or by Instantiate of a blank).
        // GetComponent on a blank adds a blank component of the asked type when there is none.
        public bool isBlank { get; internal set; }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return m_ActiveSelf; } }

        // Active itself and under active parents, and in the scene (not an asset).
        public bool activeInHierarchy
        {
            get
            {
                GameObject go = this;
                while (true)
                {
                    if (!go.m_ActiveSelf) return false;
                    Transform p = go.m_Transform.m_Parent;
                    if (p is null) return !go.m_IsAsset;
                    go = p.m_GameObject;
                }
            }
        }

        // Active itself and under active parents, whether in the scene or in an asset.
        internal bool ActiveInChain
        {
            get
            {
                for (GameObject go = this; ; go = go.m_Transform.m_Parent.m_GameObject)
                {
                    if (!go.m_ActiveSelf) return false;
                    if (go.m_Transform.m_Parent is null) return true;
                }
            }
        }


        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) Lifecycle.ActivationChanged(this, now);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Lifecycle.AddComponent(this, componentType, null);
        }

        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            return c is null ? default(T) : (T)(object)c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            if (isBlank && !m_Destroyed) return Blanks.AddBlankComponent(this, type);
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (c.GetType().Name == type || c.GetType().FullName == type) return c;
            if (isBlank && !m_Destroyed)
            {
                Type t = TypeFinder.Find(type);
                if (t != null) return Blanks.AddBlankComponent(this, t);
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            Component c = GetComponentInChildren(typeof(T));
            return c is null ? default(T) : (T)(object)c;
        }

        // The first component of the type on this or an active descendant, depth first.
        public Component GetComponentInChildren(Type type)
        {
            List<Component> found = new List<Component>();
            Lifecycle.CollectComponents(this, type, false, found, true);
            return found.Count > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> found = new List<Component>();
            Lifecycle.CollectComponents(this, typeof(T), includeInactive, found, false);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++) result[i] = (T)(object)found[i];
            return result;
        }

        // ---- messages ----

        public void SendMessage(string methodName) { Messages.Send(this, methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, options); }

        // ---- the old shortcuts to a component of this object ----

        public Collider collider { get { return GetComponent<Collider>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        // ---- searches ----

        // An active GameObject by name; a name with '/' is a path from a root ("/Root/Child" or "Root/Child").
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? null : path.Substring(slash + 1);
                foreach (GameObject root in Lifecycle.LiveGameObjects())
                {
                    if (!(root.m_Transform.m_Parent is null) || root.name != rootName) continue;
                    Transform t = rest == null ? root.m_Transform : root.m_Transform.Find(rest);
                    if (!(t is null) && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
                }
                return null;
            }
            foreach (GameObject go in Lifecycle.LiveGameObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
