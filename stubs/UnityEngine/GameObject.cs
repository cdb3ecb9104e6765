// Stands in for the Unity engine: GameObject (components, activity, lookup by name and tag, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components_ = new List<Component>();
        internal bool IsAsset_;
        bool activeSelf_ = true;
        Transform transform_;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform_ = new Transform();
            transform_.GameObject_ = this;
            Components_.Add(transform_);
            Scene.AddRoot(this);
        }

        // A lenient object (Find/GetComponent create what is asked for); see Placeholders.
        internal GameObject(string name, bool placeholder, bool asset)
        {
            this.name = name;
            Placeholder_ = placeholder;
            IsAsset_ = asset;
            transform_ = new Transform();
            transform_.GameObject_ = this;
            Components_.Add(transform_);
            if (!asset)
            {
                Scene.AddRoot(this);
            }
        }

        public Transform transform
        {
            get { return transform_; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        string tag_ = "Untagged";

        public string tag
        {
            get { return tag_; }
            set { tag_ = value ?? "Untagged"; }
        }

        public bool activeSelf
        {
            get { return activeSelf_; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelf_ || Destroyed_)
                {
                    return false;
                }
                Transform p = transform_.Parent_;
                return p == null ? !IsAsset_ : p.GameObject_.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value || Destroyed_)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelf_ = value;
            bool now = activeInHierarchy;
            if (was != now)
            {
                LifeCycle.ActiveChanged(this, now);
            }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public Light light
        {
            get { return GetComponent<Light>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Components.Add(this, componentType, true);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component c = Components.Find(this, type);
            if (c == null && Placeholder_)
            {
                c = Components.AddForPlaceholder(this, type);
            }
            return c;
        }

        public Component GetComponent(string type)
        {
            Type t = Components.TypeByName(type);
            return t == null ? null : GetComponent(t);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            Components.Collect(this, typeof(T), list);
            if (list.Count == 0 && Placeholder_ && Placeholders.HeldKinds.ContainsKey(typeof(T).Name))
            {
                foreach (string kind in Placeholders.HeldKinds[typeof(T).Name])
                {
                    list.Add((T)(object)Components.Add(this, Components.TypeByName(kind), true));
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T));
        }

        public Component GetComponentInChildren(Type type)
        {
            Component c = Components.FindInChildren(this, type, false);
            if (c == null && Placeholder_)
            {
                c = Components.AddForPlaceholder(this, type);
            }
            return c;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Components.CollectInChildren(this, typeof(T), includeInactive, list);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform_; t != null; t = t.Parent_)
            {
                Component c = Components.Find(t.GameObject_, typeof(T));
                if (c != null)
                {
                    return (T)(object)c;
                }
            }
            if (Placeholder_)
            {
                return (T)(object)Components.AddForPlaceholder(this, typeof(T));
            }
            return default(T);
        }

        // ---- lookup ----

        // By name or by path ("a/b/c"; a leading '/' anchors at a root) over active objects.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool anchored = name.StartsWith("/");
            string path = anchored ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject root in Scene.RootsSnapshot())
            {
                GameObject found = FindFrom(root, first, rest, !anchored);
                if (found != null)
                {
                    return found;
                }
            }
            // A script of a placeholder prefab looks for an object of that prefab: it is created there as a placeholder;
            // in a blank placeholder scene, an object of the scene is created at its root.
            MonoBehaviour running = Messages.Running;
            if (running != null && running.gameObject.Placeholder_)
            {
                return Placeholders.CreatePath(running.transform.root, path).gameObject;
            }
            if (Scene.BlankScene)
            {
                GameObject root = new GameObject(first, true, false);
                return rest == null ? root : Placeholders.CreatePath(root.transform, rest).gameObject;
            }
            return null;
        }

        static GameObject FindFrom(GameObject go, string first, string rest, bool deep)
        {
            if (!go.activeInHierarchy)
            {
                return null;
            }
            if (go.name == first)
            {
                if (rest == null)
                {
                    return go;
                }
                Transform t = go.transform_.FindStrict(rest);
                if (t != null && t.GameObject_.activeInHierarchy)
                {
                    return t.GameObject_;
                }
            }
            if (deep)
            {
                foreach (Transform child in go.transform_.Children_.ToArray())
                {
                    GameObject found = FindFrom(child.GameObject_, first, rest, true);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in Scene.RootsSnapshot())
            {
                foreach (GameObject go in Scene.Walk(root))
                {
                    if (go.activeInHierarchy && go.tag == tag)
                    {
                        list.Add(go);
                    }
                }
            }
            // A blank placeholder scene answers a tag with one placeholder object of that tag.
            if (list.Count == 0 && Scene.BlankScene)
            {
                GameObject go = new GameObject(tag, true, false);
                go.tag = tag;
                list.Add(go);
            }
            return list.ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Messages.SendTo(this, methodName, value);
            Messages.CheckReceiver(this, methodName, received, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (Transform t = transform_; t != null; t = t.Parent_)
            {
                received |= Messages.SendTo(t.GameObject_, methodName, value);
            }
            Messages.CheckReceiver(this, methodName, received, options);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (GameObject go in Scene.Walk(this))
            {
                received |= Messages.SendTo(go, methodName, value);
            }
            Messages.CheckReceiver(this, methodName, received, options);
        }
    }
}
