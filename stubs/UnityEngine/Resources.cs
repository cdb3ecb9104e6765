// Stands in for the Unity engine: Resources (real text assets from UNITY_RESOURCES, placeholders for the rest), TextAsset, AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] Bytes_ = new byte[0];

        public string text
        {
            get
            {
                // Decoded as UTF-8, without a byte order mark.
                int skip = Bytes_.Length >= 3 && Bytes_[0] == 0xEF && Bytes_[1] == 0xBB && Bytes_[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(Bytes_, skip, Bytes_.Length - skip);
            }
        }

        public byte[] bytes
        {
            get { return Bytes_; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".xml", ".bytes", ".json" };
        static readonly Dictionary<string, Object> Cache_ = new Dictionary<string, Object>();

        static string[] Roots
        {
            get
            {
                string setting = Settings.Get("UNITY_RESOURCES", Path.Combine(Directory.GetCurrentDirectory(), "Resources"));
                return setting.Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        static string FindTextFile(string path)
        {
            foreach (string root in Roots)
            {
                foreach (string ext in TextExtensions)
                {
                    string file = Path.Combine(root, path + ext);
                    if (File.Exists(file))
                    {
                        return file;
                    }
                }
            }
            return null;
        }

        static TextAsset ReadText(string file)
        {
            TextAsset asset = new TextAsset();
            asset.name = Path.GetFileNameWithoutExtension(file);
            asset.Bytes_ = File.ReadAllBytes(file);
            return asset;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // A text file under UNITY_RESOURCES for text assets; a placeholder of the asked type for anything else.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string key = path + "|" + type.FullName;
            Object cached;
            if (Cache_.TryGetValue(key, out cached) && cached)
            {
                return cached;
            }
            Object result = null;
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindTextFile(path);
                if (file != null)
                {
                    result = ReadText(file);
                }
                else if (type == typeof(TextAsset))
                {
                    Debug.LogWarning("Resources.Load: no text asset '" + path + "' under " + string.Join(Path.PathSeparator.ToString(), Roots));
                    return null;
                }
            }
            if (result == null)
            {
                result = Assets.Placeholder(Path.GetFileName(path), type == typeof(Object) ? typeof(GameObject) : type);
            }
            if (result != null)
            {
                Cache_[key] = result;
            }
            return result;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                HashSet<string> seen = new HashSet<string>();
                foreach (string root in Roots)
                {
                    string dir = Path.Combine(root, path);
                    if (!Directory.Exists(dir))
                    {
                        continue;
                    }
                    string[] files = Directory.GetFiles(dir);
                    Array.Sort(files, StringComparer.Ordinal);
                    foreach (string file in files)
                    {
                        string ext = Path.GetExtension(file).ToLowerInvariant();
                        if (Array.IndexOf(TextExtensions, ext) >= 0 && seen.Add(Path.GetFileNameWithoutExtension(file)))
                        {
                            list.Add(ReadText(file) as T);
                        }
                    }
                }
            }
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Progress_ = 1f;
            op.Done_ = true;
            return op;
        }

        internal static void Forget()
        {
            Cache_.Clear();
        }
    }

    // Placeholder assets: art, sound and prefabs that do not exist here.
    internal static class Assets
    {
        internal static Object Placeholder(string name, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                return Placeholders.Asset(name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Placeholders.Asset(name);
                return go.GetComponent(type);
            }
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
            {
                return null;
            }
            Object o = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : (Object)Activator.CreateInstance(type, true);
            o.name = name;
            o.Placeholder_ = true;
            return o;
        }

        // The game's asset files name their kind by extension (ZalbeVik.Defines.AssetExt).
        internal static Type TypeForFile(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".audio":
                    return typeof(AudioClip);
                case ".tex":
                    return typeof(Texture2D);
                case ".material":
                    return typeof(Material);
                case ".mesh":
                    return typeof(Mesh);
                case ".animation":
                    return typeof(AnimationClip);
                default:
                    return typeof(GameObject);
            }
        }
    }

    // A bundle's contents are Unity's own binary format, which nothing reads here: what it holds are placeholders.
    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, Object> Loaded_ = new Dictionary<string, Object>();
        Object mainAsset_;
        internal string File_ = "";

        internal static AssetBundle ForFile(string file, byte[] bytes)
        {
            AssetBundle bundle = new AssetBundle();
            bundle.File_ = file ?? "";
            bundle.name = Path.GetFileNameWithoutExtension(bundle.File_);
            bundle.Placeholder_ = true;
            return bundle;
        }

        public Object mainAsset
        {
            get
            {
                if (mainAsset_ == null)
                {
                    mainAsset_ = Assets.Placeholder(name, Assets.TypeForFile(File_));
                }
                return mainAsset_;
            }
        }

        public Object Load(string name, Type type)
        {
            string key = name + "|" + type.FullName;
            Object o;
            if (!Loaded_.TryGetValue(key, out o) || !o)
            {
                o = Assets.Placeholder(name, type == typeof(Object) ? typeof(GameObject) : type);
                Loaded_[key] = o;
            }
            return o;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in Loaded_.Values)
                {
                    Object.DestroyImmediate(o);
                }
            }
            Loaded_.Clear();
            Destroyed_ = true;
        }
    }
}
