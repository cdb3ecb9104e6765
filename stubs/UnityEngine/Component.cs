// Stands in for the Unity engine: Component, Behaviour and the Transform tree (local and world placement).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject GameObject_;

        public GameObject gameObject
        {
            get { return GameObject_; }
        }

        public Transform transform
        {
            get { return GameObject_ == null ? null : GameObject_.transform; }
        }

        public override string name
        {
            get { return GameObject_ == null ? base.name : GameObject_.name; }
            set
            {
                if (GameObject_ == null)
                {
                    base.name = value;
                }
                else
                {
                    GameObject_.name = value;
                }
            }
        }

        public string tag
        {
            get { return GameObject_.tag; }
            set { GameObject_.tag = value; }
        }

        public Renderer renderer
        {
            get { return GameObject_.renderer; }
        }

        public Animation animation
        {
            get { return GameObject_.animation; }
        }

        public Light light
        {
            get { return GameObject_.light; }
        }

        public Camera camera
        {
            get { return GameObject_.camera; }
        }

        public Collider collider
        {
            get { return GameObject_.collider; }
        }

        public T GetComponent<T>()
        {
            return GameObject_.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return GameObject_.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return GameObject_.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return GameObject_.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return GameObject_.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GameObject_.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GameObject_.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return GameObject_.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            GameObject_.SendMessage(methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            GameObject_.SendMessage(methodName, null, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            GameObject_.SendMessageUpwards(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            GameObject_.BroadcastMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        bool enabled_ = true;

        public bool isActiveAndEnabled
        {
            get { return enabled_ && gameObject.activeInHierarchy; }
        }

        public bool enabled
        {
            get { return enabled_; }
            set
            {
                if (enabled_ == value)
                {
                    return;
                }
                enabled_ = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && !Destroyed_ && GameObject_ != null && GameObject_.activeInHierarchy)
                {
                    LifeCycle.EnabledChanged(mb, value);
                }
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform Parent_;
        internal readonly List<Transform> Children_ = new List<Transform>();
        Vector3 localPosition_ = Vector3.zero;
        Quaternion localRotation_ = Quaternion.identity;
        Vector3 localScale_ = Vector3.one;

        public Vector3 localPosition
        {
            get { return localPosition_; }
            set { localPosition_ = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotation_; }
            set { localRotation_ = value; }
        }

        public Vector3 localScale
        {
            get { return localScale_; }
            set { localScale_ = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation_.eulerAngles; }
            set { localRotation_ = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return Parent_ == null ? localPosition_ : Parent_.TransformPoint(localPosition_); }
            set { localPosition_ = Parent_ == null ? value : Parent_.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return Parent_ == null ? localRotation_ : Parent_.rotation * localRotation_; }
            set { localRotation_ = Parent_ == null ? value : Quaternion.Inverse(Parent_.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        internal Vector3 lossyScale
        {
            get { return Parent_ == null ? localScale_ : Vector3.Scale(Parent_.lossyScale, localScale_); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localRotation_ * Vector3.Scale(localScale_, p) + localPosition_;
            return Parent_ == null ? local : Parent_.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (Parent_ != null)
            {
                p = Parent_.InverseTransformPoint(p);
            }
            Vector3 v = Quaternion.Inverse(localRotation_) * (p - localPosition_);
            return new Vector3(Div(v.x, localScale_.x), Div(v.y, localScale_.y), Div(v.z, localScale_.z));
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-10f)
            {
                rotation = Quaternion.LookRotation(dir);
            }
        }

        // ---- tree ----

        public Transform parent
        {
            get { return Parent_; }
            set { SetParent(value, true); }
        }

        internal void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, Parent_))
            {
                return;
            }
            for (Transform a = p; a != null; a = a.Parent_)
            {
                if (a == this)
                {
                    Debug.LogError("Cannot make " + name + " a child of itself");
                    return;
                }
            }
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            bool was = GameObject_.activeInHierarchy;
            if (Parent_ != null)
            {
                Parent_.Children_.Remove(this);
            }
            else
            {
                Scene.RemoveRoot(GameObject_);
            }
            Parent_ = p;
            if (p != null)
            {
                p.Children_.Add(this);
                if (GameObject_.IsAsset_ != p.GameObject_.IsAsset_)
                {
                    Scene.SetAsset(GameObject_, p.GameObject_.IsAsset_);
                }
            }
            else if (!GameObject_.IsAsset_)
            {
                Scene.AddRoot(GameObject_);
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                // Under a parent scaled to zero (a popup tweened from 0) the child keeps its own scale.
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale_ = new Vector3(ps.x == 0f ? ws.x : ws.x / ps.x, ps.y == 0f ? ws.y : ws.y / ps.y, ps.z == 0f ? ws.z : ws.z / ps.z);
            }
            bool now = GameObject_.activeInHierarchy;
            if (was != now)
            {
                LifeCycle.ActiveChanged(GameObject_, now);
            }
        }

        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t.Parent_ != null)
                {
                    t = t.Parent_;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return Children_.Count; }
        }

        // On a placeholder the missing children are created (blank placeholders named by their index), as Find does.
        public Transform GetChild(int index)
        {
            while (GameObject_.Placeholder_ && index >= Children_.Count)
            {
                GameObject go = new GameObject(Children_.Count.ToString(), true, GameObject_.IsAsset_);
                go.layer = GameObject_.layer;
                go.transform.SetParent(this, false);
            }
            if (index < 0 || index >= Children_.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return Children_[index];
        }

        public void DetachChildren()
        {
            foreach (Transform child in Children_.ToArray())
            {
                child.SetParent(null, true);
            }
        }

        public IEnumerator GetEnumerator()
        {
            // A copy, so that code may reparent or destroy children while it walks them.
            return Children_.ToArray().GetEnumerator();
        }

        // Path lookup ("a/b/c") over inactive children too; on a placeholder the missing path is created.
        public Transform Find(string name)
        {
            Transform t = FindStrict(name);
            if (t == null && GameObject_.Placeholder_ && !string.IsNullOrEmpty(name))
            {
                t = Placeholders.CreatePath(this, name);
            }
            return t;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        internal Transform FindStrict(string path)
        {
            if (path == null)
            {
                return null;
            }
            if (path.Length == 0)
            {
                return this;
            }
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform c in t.Children_)
                {
                    if (c.GameObject_.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
