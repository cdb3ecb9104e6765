// Stands in for the Unity engine: coroutines, yield instructions, AsyncOperation and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds_;

        public WaitForSeconds(float seconds)
        {
            Seconds_ = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool Done_;
        internal float Progress_;

        public bool isDone
        {
            get { return Done_; }
        }

        public float progress
        {
            get { return Progress_; }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner_;
        internal readonly string MethodName_;
        internal readonly IEnumerator Root_;
        readonly Stack<IEnumerator> Stack_ = new Stack<IEnumerator>();
        object wait_;
        int readyFrame_;
        float readyTime_;
        internal bool Done_;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner_ = owner;
            Root_ = routine;
            MethodName_ = methodName;
            Stack_.Push(routine);
        }

        internal void Finish()
        {
            Done_ = true;
            Stack_.Clear();
        }

        internal bool WaitsForEndOfFrame
        {
            get { return wait_ is WaitForEndOfFrame; }
        }

        internal bool Ready(bool endOfFrame)
        {
            if (Done_)
            {
                return false;
            }
            if (endOfFrame)
            {
                return wait_ is WaitForEndOfFrame && Time.frameCount >= readyFrame_ - 1;
            }
            if (wait_ is WaitForEndOfFrame || Time.frameCount < readyFrame_)
            {
                return false;
            }
            if (wait_ is WaitForSeconds)
            {
                return Time.time >= readyTime_;
            }
            Coroutine other = wait_ as Coroutine;
            if (other != null)
            {
                return other.Done_;
            }
            WWW www = wait_ as WWW;
            if (www != null)
            {
                return www.isDone;
            }
            AsyncOperation op = wait_ as AsyncOperation;
            if (op != null)
            {
                return op.isDone;
            }
            return true;
        }

        // Runs the routine (and the routines it yields) up to its next wait.
        internal void Step()
        {
            while (!Done_)
            {
                IEnumerator top = Stack_.Peek();
                bool moved;
                MonoBehaviour caller = Messages.Running;
                Messages.Running = Owner_;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                finally
                {
                    Messages.Running = caller;
                }
                if (Done_)
                {
                    return;
                }
                if (!moved)
                {
                    Stack_.Pop();
                    if (Stack_.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    Stack_.Push(nested);
                    continue;
                }
                wait_ = y;
                // Between frames (host code, first scene setup) "next frame" is the frame about to run.
                readyFrame_ = PlayerLoop.InFrame_ ? Time.frameCount + 1 : Time.frameCount;
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null)
                {
                    readyTime_ = Time.time + ws.Seconds_;
                }
                return;
            }
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> All_ = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started: the routine is null");
                return null;
            }
            if (owner.Destroyed_ || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            All_.Add(c);
            c.Step();
            return c;
        }

        // One pass over the coroutines whose wait is over (endOfFrame: those waiting for WaitForEndOfFrame).
        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine c in All_.ToArray())
            {
                if (c.Ready(endOfFrame))
                {
                    c.Step();
                }
            }
            All_.RemoveAll(c => c.Done_);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in All_)
            {
                if (c.Owner_ == owner && c.MethodName_ == methodName)
                {
                    c.Finish();
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in All_)
            {
                if (c.Owner_ == owner && c.Root_ == routine)
                {
                    c.Finish();
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in All_)
            {
                if (ReferenceEquals(c.Owner_, owner))
                {
                    c.Finish();
                }
            }
        }

        internal static void Clear()
        {
            All_.Clear();
        }
    }

    internal static class Invokes
    {
        sealed class Entry
        {
            internal MonoBehaviour Owner;
            internal string Name;
            internal float Time;
            internal float Rate;
            internal bool Cancelled;
        }

        static readonly List<Entry> All_ = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string name, float delay, float rate)
        {
            if (Messages.Method(owner.GetType(), name, false) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            All_.Add(new Entry { Owner = owner, Name = name, Time = UnityEngine.Time.time + delay, Rate = rate });
        }

        internal static void Cancel(MonoBehaviour owner, string name)
        {
            foreach (Entry e in All_)
            {
                if (ReferenceEquals(e.Owner, owner) && (name == null || e.Name == name))
                {
                    e.Cancelled = true;
                }
            }
            All_.RemoveAll(e => e.Cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return All_.Exists(e => ReferenceEquals(e.Owner, owner) && !e.Cancelled && (name == null || e.Name == name));
        }

        internal static void Run()
        {
            float now = UnityEngine.Time.time;
            foreach (Entry e in All_.ToArray())
            {
                if (e.Cancelled || e.Time > now)
                {
                    continue;
                }
                if (e.Owner.Destroyed_)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (e.Rate > 0f)
                {
                    e.Time += e.Rate;
                }
                else
                {
                    e.Cancelled = true;
                }
                Messages.Call(e.Owner, e.Name);
            }
            All_.RemoveAll(e => e.Cancelled);
        }

        internal static void Clear()
        {
            All_.Clear();
        }
    }
}
