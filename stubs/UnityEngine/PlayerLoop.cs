// Stands in for the Unity engine: the player loop (frames, scene loads, deferred destroy) and its driver for hosts and tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Driver of the stand-in engine (not part of Unity's API): the host program and tests run the game through it.
    /// (Named PlayerLoop, not Player: game files import both UnityEngine and proto, which has a Player.)
    ///   LoadFirstScene(name, setup)  sets Application.loadedLevelName and calls setup, which creates the scene's objects
    ///                                (CreateSceneObject gives lenient "scene" objects, as if read from a scene file).
    ///   DefineScene(name, setup)     what Application.LoadLevel(name) creates; a scene nobody defined holds a "Main Camera".
    ///   Frame(deltaTime)             one frame: pending Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, OnGUI,
    ///                                end-of-frame coroutines, pending scene load, destroy queue, then Time advances.
    ///   Run(seconds, deltaTime)      frames until that much (unscaled) time has passed.
    ///   Reset()                      destroys everything, forgets scenes, timers and coroutines, zeroes Time (for tests).
    ///   PressGui(text)               the next GUILayout.Button/Toggle showing that text is pressed once (OnGUI test benches).
    ///   PointAt(tag, name)           the next Physics.Raycast hits that scene model (a person's touch).
    ///   PressKey(key)                the key is down (and up) in the next frame.
    ///   Roots                        the root objects of the scene, DontDestroyOnLoad ones included.
    ///   Logged                       every Debug message (type, text), for hosts and tests that watch the log.
    ///   ErrorCount                   how many errors and exceptions were logged since Reset.
    ///   QuitRequested                set by Application.Quit.
    /// </summary>
    public static class PlayerLoop
    {
        public static event Action<LogType, string> Logged;

        public static int ErrorCount { get; internal set; }

        // Set by Application.Quit; the host ends its loop when it sees it.
        public static bool QuitRequested { get; internal set; }

        public static IEnumerable<GameObject> Roots
        {
            get { return Scene.RootsSnapshot(); }
        }

        public static void DefineScene(string name, Action setup)
        {
            Scene.Definitions[name] = setup;
        }

        public static void LoadFirstScene(string name, Action setup)
        {
            Scene.LevelName = name;
            Scene.LevelIndex(name);
            if (setup != null)
            {
                setup();
            }
        }

        // A lenient object as if read from a scene file: Find/GetComponent on it create what is asked for.
        public static GameObject CreateSceneObject(string name)
        {
            return new GameObject(name, true, false);
        }

        // A person's finger over the scene model of that tag and name: the next Physics.Raycast hits it. The scene's
        // art is missing, so a model nobody made is a blank placeholder, kept out of the scene's own lookups.
        public static GameObject PointAt(string tag, string name)
        {
            foreach (GameObject go in GameObject.FindGameObjectsWithTag(tag))
            {
                if (go.name == name)
                {
                    return Physics.Pointed_ = go;
                }
            }
            GameObject model = new GameObject(name, true, true);
            model.tag = tag;
            return Physics.Pointed_ = model;
        }

        // A key pressed and let go: down (and up) in the next frame.
        public static void PressKey(KeyCode key)
        {
            Input.Pressed_.Add(key);
        }

        // The next GUILayout.Button/Toggle with this text (in OnGUI) is pressed once.
        public static void PressGui(string text)
        {
            GUILayout.Pressed_.Add(text ?? "");
        }

        internal static bool InFrame_;

        public static void Frame(float deltaTime = 1f / 30f)
        {
            InFrame_ = true;
            Time.BeginFrame(deltaTime);
            GUI.changed = false;
            Scene.RunStarts();
            Scene.CallAll("FixedUpdate");
            Scene.RunStarts();
            Scene.CallAll("Update");
            Invokes.Run();
            Coroutines.Run(false);
            Scene.CallAll("LateUpdate");
            Scene.CallAll("OnGUI");
            Coroutines.Run(true);
            Scene.RunLevelLoad();
            Scene.RunDestroys();
            Time.EndFrame();
            Input.Pressed_.Clear();
            InFrame_ = false;
        }

        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            float end = Time.unscaledTime_ + seconds;
            while (Time.unscaledTime_ < end - deltaTime * 0.001f)
            {
                Frame(deltaTime);
            }
        }

        public static void Reset()
        {
            Scene.Reset();
            Coroutines.Clear();
            Invokes.Clear();
            Time.Reset();
            ErrorCount = 0;
            QuitRequested = false;
            GUILayout.Pressed_.Clear();
            PlayerPrefs.Forget();
        }

        internal static void Log(LogType type, string message)
        {
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                ErrorCount++;
            }
            Action<LogType, string> handler = Logged;
            if (handler != null)
            {
                handler(type, message);
            }
        }
    }

    // The scene's state: roots, live behaviours, the Start queue, the destroy queue and the pending level load.
    internal static class Scene
    {
        static readonly List<GameObject> Roots_ = new List<GameObject>();
        static readonly List<MonoBehaviour> Behaviours_ = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> StartQueue_ = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> DestroyQueue_ = new List<KeyValuePair<Object, float>>();
        static readonly List<string> LevelNames_ = new List<string>();
        internal static readonly Dictionary<string, Action> Definitions = new Dictionary<string, Action>();
        internal static string LevelName = "";

        // The loaded scene is a blank placeholder (nobody defined it): its content is answered with placeholders.
        internal static bool BlankScene;
        static string PendingLevel_;
        static AsyncOperation PendingOp_;

        internal static void AddRoot(GameObject go)
        {
            if (!Roots_.Contains(go))
            {
                Roots_.Add(go);
            }
        }

        internal static void RemoveRoot(GameObject go)
        {
            Roots_.Remove(go);
        }

        internal static List<GameObject> RootsSnapshot()
        {
            return Roots_.FindAll(g => !g.Destroyed_);
        }

        // Moves a tree between the assets (loaded prefabs) and the scene.
        internal static void SetAsset(GameObject go, bool asset)
        {
            foreach (GameObject g in Walk(go))
            {
                g.IsAsset_ = asset;
            }
        }

        // The object and all its descendants, parents first.
        internal static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.Children_.ToArray())
            {
                foreach (GameObject g in Walk(child.GameObject_))
                {
                    yield return g;
                }
            }
        }

        internal static void Register(MonoBehaviour mb)
        {
            Behaviours_.Add(mb);
        }

        internal static void Unregister(MonoBehaviour mb)
        {
            Behaviours_.Remove(mb);
            StartQueue_.Remove(mb);
        }

        internal static void QueueStart(MonoBehaviour mb)
        {
            StartQueue_.Add(mb);
        }

        // Start runs once, before the first Update, for behaviours that are enabled and active.
        internal static void RunStarts()
        {
            while (true)
            {
                MonoBehaviour next = StartQueue_.Find(mb => !mb.Destroyed_ && mb.enabled && mb.GameObject_.activeInHierarchy);
                if (next == null)
                {
                    return;
                }
                StartQueue_.Remove(next);
                next.StartQueued_ = false;
                next.Started_ = true;
                Messages.Call(next, "Start");
            }
        }

        internal static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in Behaviours_.ToArray())
            {
                if (mb.Started_ && !mb.Destroyed_ && mb.enabled && mb.GameObject_.activeInHierarchy && Messages.Has(mb, message))
                {
                    Messages.Call(mb, message);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            DestroyQueue_.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        internal static void RunDestroys()
        {
            float now = Time.time;
            List<KeyValuePair<Object, float>> due = DestroyQueue_.FindAll(p => p.Value <= now);
            DestroyQueue_.RemoveAll(p => p.Value <= now);
            foreach (KeyValuePair<Object, float> p in due)
            {
                if (!p.Key.Destroyed_)
                {
                    DestroyNow(p.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    LifeCycle.Destroying(mb, c.GameObject_.activeInHierarchy);
                }
                c.GameObject_.Components_.Remove(c);
                c.Destroyed_ = true;
                return;
            }
            obj.Destroyed_ = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.Destroyed_)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            foreach (Component c in go.Components_.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    LifeCycle.Destroying(mb, active);
                }
            }
            foreach (Transform child in go.transform.Children_.ToArray())
            {
                DestroyGameObject(child.GameObject_);
            }
            Transform p = go.transform.Parent_;
            if (p != null)
            {
                p.Children_.Remove(go.transform);
            }
            else
            {
                Roots_.Remove(go);
            }
            foreach (Component c in go.Components_)
            {
                c.Destroyed_ = true;
            }
            go.Destroyed_ = true;
        }

        // ---- levels ----

        internal static int LevelIndex(string name)
        {
            int i = LevelNames_.IndexOf(name);
            if (i < 0)
            {
                LevelNames_.Add(name);
                i = LevelNames_.Count - 1;
            }
            return i;
        }

        internal static AsyncOperation RequestLevel(string name)
        {
            PendingLevel_ = name;
            PendingOp_ = new AsyncOperation();
            return PendingOp_;
        }

        // Unity loads at the end of the frame: roots not kept by DontDestroyOnLoad go, the new scene's objects come,
        // then every behaviour hears OnLevelWasLoaded.
        internal static void RunLevelLoad()
        {
            if (PendingLevel_ == null)
            {
                return;
            }
            string name = PendingLevel_;
            AsyncOperation op = PendingOp_;
            PendingLevel_ = null;
            PendingOp_ = null;
            foreach (GameObject root in RootsSnapshot())
            {
                if (!root.DontDestroy_)
                {
                    DestroyGameObject(root);
                }
            }
            LevelName = name;
            int index = LevelIndex(name);
            Action setup;
            BlankScene = !Definitions.ContainsKey(name);
            if (Definitions.TryGetValue(name, out setup))
            {
                if (setup != null)
                {
                    setup();
                }
            }
            else
            {
                GameObject cam = new GameObject("Main Camera", true, false);
                cam.tag = "MainCamera";
                cam.AddComponent<Camera>();
                cam.AddComponent<AudioListener>();
            }
            foreach (MonoBehaviour mb in Behaviours_.ToArray())
            {
                if (!mb.Destroyed_ && mb.GameObject_.activeInHierarchy)
                {
                    Messages.Call(mb, "OnLevelWasLoaded", index, true);
                }
            }
            op.Progress_ = 1f;
            op.Done_ = true;
        }

        internal static void Reset()
        {
            foreach (GameObject root in RootsSnapshot())
            {
                DestroyGameObject(root);
            }
            Roots_.Clear();
            Behaviours_.Clear();
            StartQueue_.Clear();
            DestroyQueue_.Clear();
            Definitions.Clear();
            LevelNames_.Clear();
            LevelName = "";
            PendingLevel_ = null;
            PendingOp_ = null;
            Resources.Forget();
        }
    }
}
