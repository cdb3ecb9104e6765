// Stands in for the Unity engine: blank placeholders for missing art, prefabs and scene objects, and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // A placeholder stands for a prefab or scene object that does not exist here. Find/FindChild on it create the
    // missing path, GetComponent adds what is asked for, and a component added to it gets its serialized fields of
    // GameObject/Component types filled with placeholder children named after the fields (the "inspector fields").
    // A field of one of the component's own assembly's scripts (a game script's field of another game script) stays
    // empty: the game adds those scripts itself (in Awake, or its creator right after AddComponent), and a filled
    // one would be a second, live copy with its own life cycle.
    internal static class Placeholders
    {
        const int MaxFillDepth = 4;
        static int FillDepth_;

        // What a missing prefab object held of a general kind that the game takes by position from GetComponents:
        // a ticker of the battle HUD's action bar (UITicker) holds its move tween, then its reach tween.
        internal static readonly Dictionary<string, string[]> HeldKinds = new Dictionary<string, string[]>
        {
            { "UITweener", new[] { "TweenPosition", "TweenScale" } },
        };

        internal static GameObject Asset(string name)
        {
            return new GameObject(name, true, true);
        }

        internal static Transform CreatePath(Transform from, string path)
        {
            Transform t = from;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = t.FindStrict(part);
                if (next == null)
                {
                    GameObject go = new GameObject(part, true, t.GameObject_.IsAsset_);
                    go.layer = t.GameObject_.layer;
                    go.transform.SetParent(t, false);
                    next = go.transform;
                }
                t = next;
            }
            return t;
        }

        // Serialized fields as Unity would keep them: public or [SerializeField], not static, readonly or [NonSerialized].
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized)
                    {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static void FillFields(Component c)
        {
            if (FillDepth_ >= MaxFillDepth)
            {
                return;
            }
            FillDepth_++;
            try
            {
                foreach (FieldInfo f in SerializedFields(c.GetType()))
                {
                    object value = f.GetValue(c);
                    Type ft = f.FieldType;
                    if (value != null && !(value is Object && !(Object)value))
                    {
                        continue;
                    }
                    if (ft == typeof(string))
                    {
                        f.SetValue(c, "");
                    }
                    else if (ft.IsArray)
                    {
                        f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(c, Activator.CreateInstance(ft));
                    }
                    else if (ft == typeof(GameObject))
                    {
                        f.SetValue(c, CreatePath(c.transform, f.Name).GameObject_);
                    }
                    else if (ft == typeof(Transform))
                    {
                        f.SetValue(c, CreatePath(c.transform, f.Name));
                    }
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(Component)
                        && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour) && ft.Assembly != c.GetType().Assembly)
                    {
                        GameObject child = CreatePath(c.transform, f.Name).GameObject_;
                        f.SetValue(c, child.GetComponent(ft));
                    }
                }
            }
            finally
            {
                FillDepth_--;
            }
        }
    }

    // Object.Instantiate: copies a tree with its components and their serialized fields; references inside the
    // copied tree point to the copies, as in Unity.
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = go ?? comp.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefComparer());
            GameObject clone = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> p in map)
            {
                Component src = p.Key as Component;
                if (src != null && !(src is Transform))
                {
                    CopyFields(src, (Component)p.Value, map);
                }
            }
            clone.name = source.name + "(Clone)";
            if (position.HasValue)
            {
                clone.transform.localPosition = position.Value;
                clone.transform.localRotation = rotation.Value;
            }
            else
            {
                clone.transform.localPosition = source.transform.position;
                clone.transform.localRotation = source.transform.rotation;
                clone.transform.localScale = source.transform.lossyScale;
            }
            Scene.SetAsset(clone, false);
            Scene.AddRoot(clone);
            LifeCycle.ActivateTree(clone);
            return go != null ? (Object)clone : map[comp];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name, src.Placeholder_, true);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.layer = src.layer;
            dst.tag = src.tag;
            if (!src.activeSelf)
            {
                dst.SetActive(false);
            }
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.Components_)
            {
                if (c is Transform || c.Destroyed_)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.GameObject_ = dst;
                copy.Placeholder_ = c.Placeholder_;
                dst.Components_.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.Children_)
            {
                GameObject childCopy = CopyTree(child.GameObject_, map);
                childCopy.transform.Parent_ = dst.transform;
                dst.transform.Children_.Add(childCopy.transform);
            }
            return dst;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            Behaviour b = src as Behaviour;
            if (b != null)
            {
                ((Behaviour)dst).enabled = b.enabled;
            }
            IEnumerable<FieldInfo> fields = src.GetType().Assembly == typeof(Object).Assembly
                ? EngineFields(src.GetType())
                : Placeholders.SerializedFields(src.GetType());
            foreach (FieldInfo f in fields)
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        // The engine's own components (Camera, AudioSource, ...) keep all their state in a copy.
        static IEnumerable<FieldInfo> EngineFields(Type type)
        {
            for (Type t = type; t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly)
                    {
                        yield return f;
                    }
                }
            }
        }

        // Objects inside the copied tree map to their copies; arrays, lists and [Serializable] data are copied by value.
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || depth > 8)
            {
                return v;
            }
            Object o = v as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : v;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType)
            {
                return v;
            }
            Array arr = v as Array;
            if (arr != null)
            {
                Array copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            if (t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null && !(v is Delegate))
            {
                object copy = Activator.CreateInstance(t);
                foreach (FieldInfo f in Placeholders.SerializedFields(t))
                {
                    f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                }
                return copy;
            }
            return v;
        }

        internal static void ResetIdentity(Object copy)
        {
            copy.Id_ = Object.NewId();
            copy.Destroyed_ = false;
            copy.DontDestroy_ = false;
        }

        sealed class RefComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object o)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
            }
        }
    }
}
