// Stands in for the Unity engine: adding and finding components on game objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Components
    {
        static readonly Dictionary<string, Type> TypesByName_ = new Dictionary<string, Type>();

        // activate: run the life cycle now (false while Instantiate builds a copy).
        internal static Component Add(GameObject go, Type type, bool activate)
        {
            if (go.Destroyed_)
            {
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent asking for invalid type " + (type == null ? "null" : type.FullName));
                return null;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.GameObject_ = go;
            go.Components_.Add(c);
            if (go.Placeholder_)
            {
                c.Placeholder_ = true;
                Placeholders.FillFields(c);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (activate && mb != null)
            {
                LifeCycle.Added(mb);
            }
            return c;
        }

        // GetComponent on a placeholder adds what is asked for, when it can be made.
        internal static Component AddForPlaceholder(GameObject go, Type type)
        {
            // The general kinds a placeholder is asked for get a plain concrete one.
            if (type == typeof(Collider))
            {
                type = typeof(BoxCollider);
            }
            else if (type == typeof(Renderer))
            {
                type = typeof(MeshRenderer);
            }
            if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)
                || type.IsInterface || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            return Add(go, type, true);
        }

        internal static Component Find(GameObject go, Type type)
        {
            foreach (Component c in go.Components_)
            {
                if (!c.Destroyed_ && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        internal static void Collect<T>(GameObject go, Type type, List<T> into)
        {
            foreach (Component c in go.Components_)
            {
                if (!c.Destroyed_ && type.IsInstanceOfType(c))
                {
                    into.Add((T)(object)c);
                }
            }
        }

        internal static Component FindInChildren(GameObject go, Type type, bool includeInactive)
        {
            foreach (GameObject g in Scene.Walk(go))
            {
                if (!includeInactive && !g.activeInHierarchy && !go.IsAsset_)
                {
                    continue;
                }
                Component c = Find(g, type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        internal static void CollectInChildren<T>(GameObject go, Type type, bool includeInactive, List<T> into)
        {
            foreach (GameObject g in Scene.Walk(go))
            {
                if (includeInactive || g.activeInHierarchy || go.IsAsset_)
                {
                    Collect(g, type, into);
                }
            }
        }

        // GetComponent("Name"): a component type by its name, from any loaded assembly.
        internal static Type TypeByName(string name)
        {
            Type found;
            if (TypesByName_.TryGetValue(name, out found))
            {
                return found;
            }
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in types)
                {
                    if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
                    {
                        found = t;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            TypesByName_[name] = found;
            return found;
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }
}
