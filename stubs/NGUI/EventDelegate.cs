// Replacement of the NGUI toolkit (outside code that can't be had), written from the game's callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>A call to make later: a C# callback, or a method named on a MonoBehaviour (found by reflection).</summary>
public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;
    public bool oneShot;

    private Callback mCallback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        Set(call);
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        Set(target, methodName);
    }

    public bool isValid
    {
        get { return mCallback != null || (target != null && !string.IsNullOrEmpty(methodName)); }
    }

    public bool isEnabled
    {
        get
        {
            if (mCallback != null)
            {
                MonoBehaviour mb = mCallback.Target as MonoBehaviour;
                return mb == null || mb.enabled;
            }
            return target != null && target.enabled;
        }
    }

    public void Set(Callback call)
    {
        mCallback = call;
        target = call != null ? call.Target as MonoBehaviour : null;
        methodName = call != null ? call.Method.Name : null;
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        mCallback = null;
        this.target = target;
        this.methodName = methodName;
    }

    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (target == null || string.IsNullOrEmpty(methodName))
        {
            return false;
        }
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo mi = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (mi != null)
            {
                object r;
                try
                {
                    r = mi.Invoke(target, null);
                }
                catch (TargetInvocationException ex)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
                System.Collections.IEnumerator co = r as System.Collections.IEnumerator;
                if (co != null)
                {
                    target.StartCoroutine(co);
                }
                return true;
            }
        }
        Debug.LogError("EventDelegate: " + target.GetType() + " has no method " + methodName + "()");
        return false;
    }

    public void Clear()
    {
        mCallback = null;
        target = null;
        methodName = null;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return !isValid;
        }
        Callback cb = obj as Callback;
        if (cb != null)
        {
            return mCallback != null ? mCallback.Equals(cb) : (object)target == cb.Target && methodName == cb.Method.Name;
        }
        EventDelegate del = obj as EventDelegate;
        if (del != null)
        {
            if (mCallback != null || del.mCallback != null)
            {
                return mCallback != null && mCallback.Equals(del.mCallback);
            }
            return (object)target == del.target && methodName == del.methodName;
        }
        return false;
    }

    public override int GetHashCode()
    {
        return methodName == null ? 0 : methodName.GetHashCode();
    }

    public override string ToString()
    {
        return target != null ? target.GetType().Name + "/" + methodName : (methodName ?? "[delegate]");
    }

    /// <summary>Runs every delegate of the list in order; one-shot ones are removed once run. The list may change meanwhile.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del == null)
            {
                list.RemoveAt(i);
                continue;
            }
            del.Execute();
            if (i >= list.Count)
            {
                break;
            }
            if (list[i] != del)
            {
                continue;
            }
            if (del.oneShot)
            {
                list.RemoveAt(i);
                continue;
            }
            ++i;
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] != null && list[i].isValid)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        EventDelegate del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list != null)
        {
            list.Clear();
            list.Add(del);
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null)
        {
            return null;
        }
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Equals(callback))
            {
                return list[i];
            }
        }
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        Add(list, ev, ev != null && ev.oneShot);
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null || ev == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Equals(ev))
            {
                return;
            }
        }
        if (ev.oneShot != oneShot)
        {
            EventDelegate copy = new EventDelegate();
            copy.mCallback = ev.mCallback;
            copy.target = ev.target;
            copy.methodName = ev.methodName;
            copy.oneShot = oneShot;
            ev = copy;
        }
        list.Add(ev);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] != null && list[i].Equals(callback))
                {
                    list.RemoveAt(i);
                    return true;
                }
            }
        }
        return false;
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] != null && list[i].Equals(ev))
                {
                    list.RemoveAt(i);
                    return true;
                }
            }
        }
        return false;
    }
}
