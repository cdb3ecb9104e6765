using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using Defines = ZalbeVik.Defines;
using ZalbeVik.Moblie;
using Object = UnityEngine.Object;

/// <summary>
/// 资源加载：服务器列表、资源列表，按路径加载资源包（res/...，扩展名表示资源类型）并缓存包里的主资源。
/// 资源按 已下载(persistentDataPath) -> 包内(StreamingAssets) -> 资源服务器 的顺序取。
/// 没有缓存的资源到 Resources 里找同路径的内置资源。
/// 全局资源（启动时预加载的特效、声音、界面、角色和 Buff 定义）一直留着，其余的切场景时释放。
/// </summary>
public class AssetLoader : MonoBehaviour
{
    const string ResourceListPath = "res/fileinfo.xml";
    const string CharacterDefinePath = "res/character/{0}." + Defines.AssetExt.CharacterDefine;
    const string BuffDefinePath = "res/buff/{0}." + Defines.AssetExt.Buff;
    const string ScenePath = "res/scenes/{0}.scene";

    public static AssetLoader Instance { get; private set; }

    public static List<ServerInfo> ServerInfoList { get; private set; }
    public static XmlResourceList RemoteResourceList { get; private set; }
    public static XmlResourceList BuiltinResourceList { get; private set; }

    static Dictionary<string, Object> GlobalAssets_ = new Dictionary<string, Object>();
    static Dictionary<string, Object> SceneAssets_ = new Dictionary<string, Object>();
    static Dictionary<string, AssetBundle> Bundles_ = new Dictionary<string, AssetBundle>();

    static string MusicPath_ = string.Empty;
    static Object Music_ = null;
    static AssetBundle SceneBundle_ = null;

    public static void Init()
    {
        GameObject go = new GameObject("AssetLoader");
        DontDestroyOnLoad(go);
        Instance = go.AddComponent<AssetLoader>();

        BuiltinResourceList = new XmlResourceList();
        string builtinPath = Path.Combine(Application.streamingAssetsPath, ResourceListPath);
        if (File.Exists(builtinPath))
        {
            BuiltinResourceList.ReadFromXml(File.ReadAllText(builtinPath));
        }
    }

    // 服务器列表：<ServerList><Server Id="1" Name="" Ip="" Port="" Recommend="1"/>...</ServerList>
    public static IEnumerator DownLoadServerList()
    {
        ServerInfoList = new List<ServerInfo>();
        using (WWW www = new WWW(RuntimeSetting.ServerlistPath))
        {
            yield return www;
            if (!Utility.CheckWww(www))
            {
                yield break;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(www.text);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.Name != "Server")
                {
                    continue;
                }
                ServerInfo info = new ServerInfo();
                info.Id = GetAttribute(node, "Id");
                info.Name = GetAttribute(node, "Name");
                info.Ip = GetAttribute(node, "Ip");
                int.TryParse(GetAttribute(node, "Port"), out info.Port);
                int.TryParse(GetAttribute(node, "Recommend"), out info.Recommend);
                ServerInfoList.Add(info);
            }
        }
    }

    // 资源服务器上的资源列表（res/fileinfo.xml），取不到时为 null
    public static IEnumerator DownLoadRemoteResourceList()
    {
        RemoteResourceList = null;
        using (WWW www = new WWW(GetResourceRemoteUrl(ResourceListPath)))
        {
            yield return www;
            if (!Utility.CheckWww(www))
            {
                yield break;
            }
            XmlResourceList list = new XmlResourceList();
            list.ReadFromXml(www.text);
            RemoteResourceList = list;
        }
    }

    public static string GetResourceRemoteUrl(string path)
    {
        return RuntimeSetting.RemoteResourceUri + path;
    }

    public static WWW SmartCreateWww(string path)
    {
        string localPath = Path.Combine(Application.persistentDataPath, path);
        if (File.Exists(localPath))
        {
            return new WWW("file:///" + localPath);
        }
        if (BuiltinResourceList.GetItem(path) != null)
        {
            return new WWW("file:///" + Path.Combine(Application.streamingAssetsPath, path));
        }
        return new WWW(GetResourceRemoteUrl(path));
    }

    // 加载资源包并缓存主资源；bGlobal 切场景时不释放，bKeepBundle 保留资源包（GetBundle）
    public static IEnumerator PreloadAssets(bool bGlobal, bool bKeepBundle, params string[] paths)
    {
        foreach (string path in paths)
        {
            if (string.IsNullOrEmpty(path) || GetCachedAsset(path) != null)
            {
                continue;
            }
            using (WWW www = SmartCreateWww(path))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogWarning("Load asset " + path + " failed: " + www.error);
                    continue;
                }
                AssetBundle bundle = www.assetBundle;
                (bGlobal ? GlobalAssets_ : SceneAssets_)[path] = bundle.mainAsset;
                if (bKeepBundle)
                {
                    Bundles_[path] = bundle;
                }
                else
                {
                    bundle.Unload(false);
                }
            }
        }
    }

    public static Object GetAsset(string path)
    {
        Object asset = GetCachedAsset(path);
        return asset != null ? asset : LoadBuiltinAsset(path);
    }

    public static Object GetUIAsset(string path)
    {
        return GetAsset(path);
    }

    public static Object GetMusicAsset(string path)
    {
        return path == MusicPath_ && Music_ != null ? Music_ : LoadBuiltinAsset(path);
    }

    // 界面名对应的资源路径 res/ui/<名字>.ui，已经是路径的原样返回
    public static string GetUIPath(string uiName)
    {
        if (uiName.EndsWith("." + Defines.AssetExt.UIPrefab))
        {
            return uiName;
        }
        return string.Format("res/ui/{0}.{1}", uiName, Defines.AssetExt.UIPrefab);
    }

    public static AssetBundle GetBundle(string path)
    {
        AssetBundle bundle = null;
        Bundles_.TryGetValue(path, out bundle);
        return bundle;
    }

    public static GameObject GetInstantiatedGameObject(string path)
    {
        Object asset = GetAsset(path);
        return asset != null ? Instantiate(asset) as GameObject : null;
    }

    public static GameObject PlayEffect(string path)
    {
        return GetInstantiatedGameObject(path);
    }

    public static void UnloadCaches(string[] paths)
    {
        foreach (string path in paths)
        {
            GlobalAssets_.Remove(path);
            SceneAssets_.Remove(path);
            AssetBundle bundle;
            if (Bundles_.TryGetValue(path, out bundle))
            {
                bundle.Unload(false);
                Bundles_.Remove(path);
            }
        }
    }

    // 切场景：释放非全局资源
    public static void ReleaseCaches()
    {
        SceneAssets_.Clear();
    }

    public static Character GetCharacterDefine(int res_id)
    {
        return GetAsset(string.Format(CharacterDefinePath, res_id)) as Character;
    }

    public static BuffFx GetBuffDefine(int res_id)
    {
        return GetAsset(string.Format(BuffDefinePath, res_id)) as BuffFx;
    }

    public static IEnumerator PreloadCharacterModel(Character chr)
    {
        return PreloadAssets(false, false, chr.ModelPath);
    }

    // 角色各技能的特效和音效
    public static IEnumerator PreloadEffectByCharacters(Character[] characters)
    {
        List<string> paths = new List<string>();
        foreach (Character chr in characters)
        {
            foreach (Spell spell in new Spell[] { chr.Attack, chr.Spell, chr.Spell1, chr.Spell2 })
            {
                AddEffectPaths(paths, spell.ConcentratingEffect);
                AddEffectPaths(paths, spell.CastingEffect);
                AddEffectPaths(paths, spell.CenterEffect);
                AddEffectPaths(paths, spell.ProjectileEffect);
                AddEffectPaths(paths, spell.ProjectileExplodeEffect);
                AddEffectPaths(paths, spell.DamageEffect);
            }
        }
        return PreloadAssets(false, false, paths.ToArray());
    }

    public static IEnumerator PreloadEffectByBuff(BuffFx[] buffs)
    {
        List<string> paths = new List<string>();
        foreach (BuffFx buff in buffs)
        {
            AddEffectPaths(paths, buff.AddEffect);
            AddEffectPaths(paths, buff.ActiveEffect);
            AddEffectPaths(paths, buff.RemoveEffect);
        }
        return PreloadAssets(false, false, paths.ToArray());
    }

    // 把模型摆到 parent 下，设好层、位置、缩放、朝向，循环播放动作
    public static void OnLoadRole(GameObject go, Character chr, string animation, Transform parent, Vector3 position, Vector3 scale, Vector3 angle)
    {
        ReplaceShader(go);
        Utility.SetLayerRecursively(go, GlobalDefine.Layers.Player);
        go.transform.parent = parent;
        go.transform.localPosition = position;
        go.transform.localScale = scale;
        go.transform.localEulerAngles = angle;

        string clipName = animation;
        foreach (AnimationMapping mapping in chr.Animations)
        {
            if (mapping.Name == animation)
            {
                clipName = mapping.ClipName;
                break;
            }
        }
        if (go.animation[clipName])
        {
            go.animation[clipName].wrapMode = WrapMode.Loop;
            go.animation.Play(clipName);
        }
    }

    // 按角色定义打开或关闭模型的各个部件
    public static void SetShowParts(Character chr, GameObject go)
    {
        foreach (CharacterPartConfig part in chr.Parts)
        {
            Transform partTransform = go.transform.FindChild(part.PartPath);
            if (partTransform != null)
            {
                partTransform.gameObject.SetActive(part.Enabled);
            }
        }
    }

    // 资源包里的材质按名字重新取一次着色器
    public static void ReplaceShader(GameObject go)
    {
        foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
        {
            foreach (Material material in renderer.materials)
            {
                if (material.shader != null)
                {
                    material.shader = Shader.Find(material.shader.name);
                }
            }
        }
    }

    public IEnumerator LoadMusic(string path)
    {
        if (path == MusicPath_)
        {
            yield break;
        }
        MusicPath_ = path;
        Music_ = null;
        if (string.IsNullOrEmpty(path))
        {
            yield break;
        }
        using (WWW www = SmartCreateWww(path))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("Load music " + path + " failed: " + www.error);
                yield break;
            }
            AssetBundle bundle = www.assetBundle;
            Music_ = bundle.mainAsset;
            bundle.Unload(false);
        }
    }

    // 地图场景的资源包，留到下次换场景
    public IEnumerator LoadScene(string sceneName)
    {
        if (SceneBundle_ != null)
        {
            SceneBundle_.Unload(false);
            SceneBundle_ = null;
        }
        using (WWW www = SmartCreateWww(string.Format(ScenePath, sceneName)))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("Load scene " + sceneName + " failed: " + www.error);
                yield break;
            }
            SceneBundle_ = www.assetBundle;
        }
    }

    public Coroutine PreLoadUIAsset(List<string> uiList)
    {
        return StartCoroutine(PreloadAssets(true, false, uiList.ToArray()));
    }

    public Coroutine PreloadCharacterDefines()
    {
        return StartCoroutine(PreloadAssets(true, false, GetListedPaths(Defines.AssetExt.CharacterDefine)));
    }

    public Coroutine PreloadBuffDefine()
    {
        return StartCoroutine(PreloadAssets(true, false, GetListedPaths(Defines.AssetExt.Buff)));
    }

    static Object GetCachedAsset(string path)
    {
        Object asset;
        if (GlobalAssets_.TryGetValue(path, out asset) || SceneAssets_.TryGetValue(path, out asset))
        {
            return asset;
        }
        return null;
    }

    // 包内资源：Resources 下同路径（去掉扩展名）、按扩展名定类型
    static Object LoadBuiltinAsset(string path)
    {
        string ext = Path.GetExtension(path);
        return Resources.Load(path.Substring(0, path.Length - ext.Length), GetAssetType(ext.TrimStart('.')));
    }

    static Type GetAssetType(string ext)
    {
        switch (ext)
        {
            case Defines.AssetExt.AudioClip:
                return typeof(AudioClip);
            case Defines.AssetExt.Texture:
                return typeof(Texture2D);
            case Defines.AssetExt.Material:
                return typeof(Material);
            case Defines.AssetExt.Mesh:
                return typeof(Mesh);
            case Defines.AssetExt.AnimationClip:
                return typeof(AnimationClip);
            case Defines.AssetExt.CharacterDefine:
                return typeof(Character);
            case Defines.AssetExt.Buff:
                return typeof(BuffFx);
            default:
                return typeof(GameObject);
        }
    }

    // 远端和包内资源列表里某类（扩展名）没删除的资源
    static string[] GetListedPaths(string ext)
    {
        List<string> paths = new List<string>();
        foreach (XmlResourceList list in new XmlResourceList[] { RemoteResourceList, BuiltinResourceList })
        {
            foreach (XmlResourceList.Item item in list.FindItem(ext))
            {
                if (!item.Deleted && !paths.Contains(item.Path))
                {
                    paths.Add(item.Path);
                }
            }
        }
        return paths.ToArray();
    }

    static void AddEffectPaths(List<string> paths, EffectConfig effect)
    {
        paths.Add(effect.EffectPath);
        paths.Add(effect.AudioPath);
    }

    static string GetAttribute(XmlNode node, string key)
    {
        XmlAttribute attribute = node.Attributes[key];
        return attribute != null ? attribute.Value : string.Empty;
    }
}
