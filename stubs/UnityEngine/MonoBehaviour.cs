// Stands in for the Unity engine: MonoBehaviour, its life cycle (Awake, OnEnable, Start, OnDisable, OnDestroy), Invoke and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken_;
        internal bool Started_;
        internal bool StartQueued_;

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Method(GetType(), methodName, value != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)m.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Coroutines.Stop(this, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutines.Stop(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Finish();
            }
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }

        // ---- invoke ----

        public void Invoke(string methodName, float time)
        {
            Invokes.Add(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Invokes.Add(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Invokes.Cancel(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Invokes.Cancel(this, methodName);
        }

        public bool IsInvoking()
        {
            return Invokes.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return Invokes.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    // Calls the engine's messages (Awake, Update, OnClick, ...) by name; methods are looked up once per type.
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        // Per type and name: [0] the method called without an argument, [1] the one called with an argument.
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> Cache_ = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        // The most derived method of that name: with an argument, the one-parameter method (else the parameterless one, as
        // Unity does); without, only a parameterless one.
        internal static MethodInfo Method(Type type, string name, bool withArg)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!Cache_.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                Cache_[type] = byName;
            }
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found))
            {
                return found[withArg ? 1 : 0];
            }
            MethodInfo zero = null;
            MethodInfo one = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int n = m.GetParameters().Length;
                    if (n == 0 && zero == null)
                    {
                        zero = m;
                    }
                    else if (n == 1 && one == null)
                    {
                        one = m;
                    }
                }
            }
            found = new[] { zero, one ?? zero };
            byName[name] = found;
            return found[withArg ? 1 : 0];
        }

        // Calls the method if the behaviour has it; exceptions are logged as Unity does. Returns whether it exists.
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            MethodInfo m = Method(mb.GetType(), name, withArg);
            if (m == null)
            {
                return false;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                if (arg != null && !ps[0].ParameterType.IsInstanceOfType(arg))
                {
                    Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": wrong argument type");
                    return true;
                }
                args = new object[] { arg };
            }
            MonoBehaviour caller = Running;
            Running = mb;
            try
            {
                object result = m.Invoke(mb, args);
                IEnumerator routine = result as IEnumerator;
                if (routine != null && !mb.Destroyed_)
                {
                    Coroutines.Start(mb, routine, null);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            finally
            {
                Running = caller;
            }
            return true;
        }

        // The behaviour whose message or coroutine is running (GameObject.Find looks in its placeholder prefab).
        internal static MonoBehaviour Running;

        internal static bool Has(MonoBehaviour mb, string name)
        {
            return Method(mb.GetType(), name, false) != null;
        }

        internal static bool SendTo(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in go.Components_.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.Destroyed_)
                {
                    received |= Call(mb, name, value, value != null);
                }
            }
            return received;
        }

        internal static void CheckReceiver(GameObject go, string name, bool received, SendMessageOptions options)
        {
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
            }
        }
    }

    // Awake / OnEnable / Start / OnDisable / OnDestroy, driven by activity, enabled, AddComponent and Destroy.
    internal static class LifeCycle
    {
        // A component was just added to go (not by Instantiate, which activates the whole copy at once).
        internal static void Added(MonoBehaviour mb)
        {
            if (mb.GameObject_.activeInHierarchy)
            {
                Activate(mb);
            }
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.Awoken_)
            {
                mb.Awoken_ = true;
                Scene.Register(mb);
                Messages.Call(mb, "Awake");
            }
            if (mb.Destroyed_ || !mb.GameObject_.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled)
            {
                Messages.Call(mb, "OnEnable");
            }
            if (!mb.Started_ && !mb.StartQueued_)
            {
                mb.StartQueued_ = true;
                Scene.QueueStart(mb);
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (active)
            {
                ActivateTree(go);
            }
            else
            {
                DeactivateTree(go);
            }
        }

        // Every object of the tree that is now active in the hierarchy wakes up (Awake, OnEnable).
        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.Components_.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.Destroyed_ && go.activeInHierarchy)
                {
                    Activate(mb);
                }
            }
            foreach (Transform child in go.transform.Children_.ToArray())
            {
                if (child.GameObject_.activeSelf)
                {
                    ActivateTree(child.GameObject_);
                }
            }
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.Components_.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.Awoken_ && !mb.Destroyed_)
                {
                    Coroutines.StopAll(mb);
                    if (mb.enabled)
                    {
                        Messages.Call(mb, "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transform.Children_.ToArray())
            {
                if (child.GameObject_.activeSelf)
                {
                    DeactivateTree(child.GameObject_);
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (!mb.Awoken_)
            {
                return;
            }
            Messages.Call(mb, enabled ? "OnEnable" : "OnDisable");
        }

        // The behaviour goes away: OnDisable if it was enabled and active, then OnDestroy if it was awake.
        internal static void Destroying(MonoBehaviour mb, bool active)
        {
            if (mb.Destroyed_)
            {
                return;
            }
            if (mb.Awoken_)
            {
                if (active && mb.enabled)
                {
                    Messages.Call(mb, "OnDisable");
                }
                Messages.Call(mb, "OnDestroy");
            }
            Coroutines.StopAll(mb);
            Invokes.Cancel(mb, null);
            Scene.Unregister(mb);
        }
    }
}
