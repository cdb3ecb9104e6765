/*
 * Runs the startup resource update and then hands off to the login scene. Start initializes the
 * asset loader, starts the hint and progress coroutines, and picks a resource server through
 * OnWanClick. OnLanClick and OnDomains can also pick a server, and all three start
 * StartUpdateResource. That coroutine runs its stages in a fixed order: server list, remote
 * resource list, per-file download, definition preloads, global effects, sounds, front UI and then
 * all UI. It increments mNowNum after each stage, while DownLoadResource advances mChildNowNum and
 * mChildMaxNum, and ShowProgress turns these shared counters into one bar every frame. A network
 * failure shows a retry box whose callback restarts the whole sequence from the server list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZalbeVik;
using System.IO;
using System.Linq;
using System;
using System.Xml;

public class UpdateResource : MonoBehaviour
{
    public UISlider progressbar;
    public UILabel content;
    public TweenAlpha Alpha;
    public GameObject[] EditorButtons;
    public UILabel HintLabel = null;
    string mContent = null;
    int mNowNum = 0;
    /// <summary>
    /// Stage count the progress bar divides by. Each completed stage fills 1/mMaxNum of the bar.
    /// </summary>
    int mMaxNum = 7;
    /// <summary>
    /// File total for the download stage. While it is 0, ShowProgress adds no sub-progress.
    /// </summary>
    int mChildMaxNum = 0;
    int mChildNowNum = 0;
    /// <summary>
    /// Set when a file is still missing after its download. StartUpdateResource clears it after
    /// showing the retry box, so a retry starts clean.
    /// </summary>
    bool mDownloadFailed = false;
    /// <summary>
    /// Where the list of resources already present locally is read and saved. Start sets it before
    /// any update coroutine runs.
    /// </summary>
    string LocalRLPath_ = string.Empty;
    /// <summary>
    /// Filled once in Awake from the LoadingHint config. It stays empty if that asset is missing.
    /// </summary>
    List<string> HintContent_ = new List<string>();

    /// <summary>
    /// Fetches remotePath and writes its bytes to localPath, creating the folders first. An empty
    /// remotePath skips the fetch but still counts as done. A failed CheckWww ends the coroutine
    /// without writing or counting, so callers detect failure by the file being absent.
    /// </summary>
    IEnumerator DownloadToLocal(string remotePath, string localPath)
    {
        if (!string.IsNullOrEmpty(remotePath))
        {
            using (WWW www = new WWW(remotePath))
            {
                yield return www;
                if (!Utility.CheckWww(www))
                    yield break;
                Utility.CreateDirByFilePath(localPath);
                byte[] writeBytes = www.bytes;
                File.WriteAllBytes(localPath, writeBytes);
            }
        }
        mChildNowNum++;
    }

    /// <summary>
    /// Loads the front UI asset on its own. PreloadAllUI skips this path, and StartUpdateResource
    /// later unloads it through Global.UnloadUI("FrontAsset").
    /// </summary>
    IEnumerator PreloadGlobalUI()
    {
        yield return StartCoroutine(AssetLoader.PreloadAssets(true, true, "res/ui/FrontAsset.ui"));
    }

    /// <summary>
    /// Collects every non-deleted "ui" path from the remote and builtin lists, except the front
    /// asset, into one deduplicated set. A builtin entry replaces a remote one only when its
    /// version is higher. Only the path keys are passed on, so a path appears once whichever list
    /// it came from.
    /// </summary>
    IEnumerator PreloadAllUI()
    {
        XmlResourceList.Item[] allDownload = AssetLoader.RemoteResourceList.FindItem("ui");
        XmlResourceList.Item[] allBuiltin = AssetLoader.BuiltinResourceList.FindItem("ui");
        Dictionary<string, XmlResourceList.Item> all = new Dictionary<string, XmlResourceList.Item>();

        foreach (XmlResourceList.Item item in allDownload)
        {
            if (item.Deleted) continue;
            if (item.Path == "res/ui/FrontAsset.ui") continue;
            // Add throws ArgumentException if the remote list repeats a path. The builtin loop
            // uses the indexer instead, so overlaps between the two lists are allowed.
            all.Add(item.Path, item);
        }
        foreach (XmlResourceList.Item item in allBuiltin)
        {
            if (item.Deleted) continue;
            if (item.Path == "res/ui/FrontAsset.ui") continue;
            XmlResourceList.Item exists;
            if (!all.TryGetValue(item.Path, out exists) || exists.Version < item.Version)
                all[item.Path] = item;
        }

        List<string> uiList = all.Keys.ToList<string>();
        yield return AssetLoader.Instance.PreLoadUIAsset(uiList);
    }

    IEnumerator PreloadGlobalSound()
    {
        // Global
        string[] list = {
            "res/audio/music/UI.audio",
            "res/audio/music/bag.audio",
            "res/audio/music/close.audio",
            "res/audio/music/mail.audio",
            "res/audio/music/qianghua.audio",
            "res/audio/music/qianghuaanniu.audio",
            "res/audio/music/zhandoushengli.audio",
            "res/audio/music/zhandoushibai.audio",
			"res/audio/music/skillstar.audio",
            "res/audio/sounds/xiaofaskill.audio",
            "res/audio/sounds/mumu_skill.audio",
            "res/audio/music/exp_shouge.audio",
            "res/audio/music/gold_shouge.audio",
            "res/audio/music/zs_shouge.audio",
            "res/audio/music/exppotion.audio",
			"res/audio/music/bagbutton.audio",
			"res/audio/music/gold_box02.audio",
			"res/audio/music/levelup_01.audio",
			"res/audio/music/starup.audio",
			"res/audio/music/upgrade.audio",
			"res/audio/music/hero_levelup.audio",
			"res/audio/music/skill_levelup.audio",
			"res/audio/music/dengchang_skill.audio",
            "res/audio/music/fuwenhecheng.audio",
            "res/audio/music/receive.audio",
			"res/audio/music/star_1.audio",
			"res/audio/music/star_2.audio",
			"res/audio/music/star_3.audio",
			"res/audio/music/fighting_levelup.audio",
            "res/audio/music/buy.audio",
            "res/audio/sounds/goblin.audio",
            "res/audio/music/magic_sublimation.audio",
            "res/audio/music/magic_perfusion.audio",
            "res/audio/music/treasure.audio" };
        yield return StartCoroutine(AssetLoader.PreloadAssets(true, false, list));
    }
    IEnumerator PreloadGlobalEffect()
    {
        yield return StartCoroutine(AssetLoader.PreloadAssets(true, false, GlobalEffectPath.GlobalEffects));
    }

    /// <summary>
    /// Decides per remote item whether a download is needed by comparing versions with the builtin
    /// list and with the list saved by the last run. Only items newer than both are fetched. Every
    /// item that ends up current is added to saveList, which replaces the saved list at the end.
    /// Deleted items are counted but never saved.
    /// </summary>
    IEnumerator DownLoadResource()
    {
        // An empty remote list downloads nothing and leaves the saved local list untouched.
        if (AssetLoader.RemoteResourceList.GetCount() <= 0) yield break;
        XmlResourceList.Item[] items = AssetLoader.RemoteResourceList.GetAllItems();
        XmlResourceList localList = new XmlResourceList();
        XmlResourceList saveList = new XmlResourceList();
        // Without a saved list, every remote item not covered by the builtin version is
        // downloaded.
        if (File.Exists(LocalRLPath_))
        {
            localList.ReadFromXml(File.ReadAllText(LocalRLPath_));
            UnityEngine.Debug.Log(LocalRLPath_ + " EXIST");
            UnityEngine.Debug.Log("Total:" + localList.GetCount());
        }
        else
        {
            UnityEngine.Debug.Log(LocalRLPath_ + " NOT EXIST");
        }
        // 遍历
        mChildMaxNum = items.Length;
        mChildNowNum = 0;
        for (int i = 0; i < mChildMaxNum; ++i)
        {
            XmlResourceList.Item item = items[i];
            XmlResourceList.Item localItem = localList.GetItem(item.Path);
            XmlResourceList.Item builtinItem = AssetLoader.BuiltinResourceList.GetItem(item.Path);
            if (item.Deleted)
            {
                mChildNowNum++;
                continue;
            }
            // Example: remote v4 with builtin v4 is skipped and recorded. Remote v5 with builtin
            // v4 and local v5 is skipped by the next check. Remote v5 with builtin v4 and local v4
            // is downloaded.
            if (builtinItem != null && item.Version <= builtinItem.Version)
            {
                mChildNowNum++;
                saveList.AddToItems(item);
                continue;
            }
            if (localItem != null && item.Version <= localItem.Version)
            {
                mChildNowNum++;
                saveList.AddToItems(item);
                continue;
            }
            // The saved list itself lives at res/fileinfo.xml, so entries naming it are neither
            // downloaded nor added to the new list.
            if (item.Path.Contains("fileinfo.xml"))
                continue;
            string readPath = AssetLoader.GetResourceRemoteUrl(item.Path);
            string writePath = Path.Combine(Application.persistentDataPath, item.Path);
            // Rejects remote paths that resolve outside persistentDataPath, for example "../x".
            // They are counted and skipped and are not added to saveList.
            if (!IsInsideFolder(Application.persistentDataPath, writePath))
            {
                UnityEngine.Debug.LogError("Invalid resource path:" + item.Path);
                mChildNowNum++;
                continue;
            }
            mContent = "Download:" + item.Path;
            // Deleting first makes the File.Exists check below reflect only this download.
            if (File.Exists(writePath))
                File.Delete(writePath);
            yield return StartCoroutine(DownloadToLocal(readPath, writePath));
            // Aborting here skips the Save below, so the old local list stays. Files already
            // fetched in this run compare against it again on retry and are downloaded again.
            if (!File.Exists(writePath))
            {
                UnityEngine.Debug.LogError("Download file failed:" + readPath);
                mDownloadFailed = true;
                yield break;
            }
            mChildNowNum++;
            saveList.AddToItems(item);
        }
        // Reached only after every item was processed, so the saved list never describes a
        // half-finished run.
        Utility.CreateDirByFilePath(LocalRLPath_);
        saveList.Save(LocalRLPath_);
        UnityEngine.Debug.Log("Write new resource list: " + LocalRLPath_);
    }
    /// <summary>
    /// Requests the remote URL for path only to check the response. Nothing is written, and the
    /// CheckWww result does not stop the counter increment.
    /// </summary>
    IEnumerator DoDownload(string path)
    {
        mContent = path;
        using (WWW www = new WWW(AssetLoader.GetResourceRemoteUrl(path)))
        {
            yield return www;
            Utility.CheckWww(www);
        }
        mChildNowNum++;
    }

    /// <summary>
    /// Normalizes baseDir to end with exactly one separator, so a base of "/data/app" does not
    /// accept "/data/app2/x". The ordinal comparison is case-sensitive.
    /// </summary>
    private static bool IsInsideFolder(string baseDir, string path)
    {
        string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(path);
        return full.StartsWith(root, StringComparison.Ordinal);
    }

    /// <summary>
    /// Returns the attribute value, or an empty string when the node lacks that attribute.
    /// </summary>
    private string AnalyzeXmlToString(XmlNode Node, string Key)
    {
        if (Node.Attributes[Key] != null)
        {
            return Node.Attributes[Key].Value;
        }
        return string.Empty;
    }

    /// <summary>
    /// Reads the Content attribute of each LoadingNotice child under the Config root into
    /// HintContent_. Other child names are ignored. The text must parse as XML and contain a Config
    /// root element, otherwise LoadXml or the ChildNodes access throws.
    /// </summary>
    private void LoadHintXML()
    {     
        TextAsset ta = (TextAsset)Resources.Load("Config/LoadingHint", typeof(TextAsset));   
        if (ta == null)
        {
            Debug.Log("can not load resource Config/LoadingHint.xml");
            return;
        }
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(ta.text);
        XmlNodeList RootNodeList = doc.SelectSingleNode("Config").ChildNodes;
        foreach (XmlNode No1 in RootNodeList)
        {
            if ( No1.Name == "LoadingNotice")
            {
               string Content = AnalyzeXmlToString(No1, "Content");              
               HintContent_.Add(Content);
            }
        }
    }

    /// <summary>
    /// Hides the LAN and WAN buttons, since Start picks the server itself. The child path must
    /// exist, or FindChild returns null and the next lines throw.
    /// </summary>
    void Awake()
    {
        LoadHintXML();

        Transform goret = transform.FindChild("Camera/Panel/GameObject/Center_Anchor");
        Transform goLan = goret.transform.FindChild("ButtonLan");
        Transform goWan = goret.transform.FindChild("ButtonWan");
        goLan.gameObject.SetActive(false);
        goWan.gameObject.SetActive(false);
    }
    IEnumerator Start()
    {
        // Must be set before any update coroutine, because DownLoadResource reads and writes this
        // path.
        LocalRLPath_ = Path.Combine(Application.persistentDataPath, "res/fileinfo.xml");
        AssetLoader.Init();

        progressbar.value = 0;
        progressbar.gameObject.SetActive(false);

        HintLabel.gameObject.SetActive(false);
		
		// Keeps the screen on during a possibly long download.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		//屏幕常亮

		GameObject go = new GameObject("UnityGuiConsole");
        // Keeps the console object alive after the switch to the login scene.
        DontDestroyOnLoad(go);
        go.AddComponent<UnityGuiConsole>();

        // One-second pause before the environment is logged and the update starts.
        yield return new WaitForSeconds(1f);
        UnityEngine.Debug.Log(Application.platform);
        UnityEngine.Debug.Log("Application.streamingAssetsPath: " + Application.streamingAssetsPath);
        UnityEngine.Debug.Log("Application.persistentDataPath: " + Application.persistentDataPath);
        UnityEngine.Debug.Log("Application.temporaryCachePath: " + Application.temporaryCachePath);
        UnityEngine.Debug.Log("QualitySettings.GetQualityLevel(): " + QualitySettings.GetQualityLevel());
        UnityEngine.Debug.Log("QualitySettings.antiAliasing" + QualitySettings.antiAliasing);
        UnityEngine.Debug.Log("QualitySettings.vSyncCount" + QualitySettings.vSyncCount);

        progressbar.gameObject.SetActive(true);
        StartCoroutine(ShowLoadingHint());
        StartCoroutine(ShowProgress());
        // Starts the update immediately with the WAN server settings, without waiting for a
        // button.
        OnWanClick();
    }

    /// <summary>
    /// Parses a query string of server settings. It requires "resourceserver" and "resourcepath"
    /// keys, and the dictionary indexer throws KeyNotFoundException when either is absent.
    /// </summary>
    void OnDomains(string domainParams)
    {
        Dictionary<string, string> dic = Utility.HttpParseQuery(domainParams);
        foreach (var kvp in dic)
        {
            Debug.Log("OnDomains, " + kvp.Key + ":" + kvp.Value);
        }
        RuntimeSetting.RemoteResourceServerDomain = dic["resourceserver"];
        RuntimeSetting.UpdateRemoteResourceUri(dic["resourceserver"], dic["resourcepath"]);

        StartCoroutine(StartUpdateResource());
    }

    /// <summary>
    /// Chooses the resource path by platform. An unsupported platform logs an error and returns
    /// without starting the update.
    /// </summary>
    void OnLanClick()
    {
        // 建立到内网服务器的连接
        RuntimeSetting.ServerlistPath = "http://lan.example:9000";
        if ((Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer ))
        {
            RuntimeSetting.RemoteResourceServerDomain = "internal.example";
            RuntimeSetting.UpdateRemoteResourceUri("internal.example", "gameres/branch/android/");
        }
        else if (Application.isWebPlayer)
        {
            RuntimeSetting.RemoteResourceServerDomain = "internal.example";
            RuntimeSetting.UpdateRemoteResourceUri("internal.example", "gameres/branch/webplayer/");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            RuntimeSetting.RemoteResourceServerDomain = "internal.example";
            RuntimeSetting.UpdateRemoteResourceUri("internal.example", "gameres/branch/ios/");
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            RuntimeSetting.RemoteResourceServerDomain = "internal.example";
            RuntimeSetting.UpdateRemoteResourceUri("internal.example", "steadyres/");
        }
        else
        {
            Debug.LogError("Unsupport Platform:" + Application.platform);
            return;
        }
        StartCoroutine(StartUpdateResource());
    }

    /// <summary>
    /// The editor and Windows player use the same resource path as the Android branch of
    /// OnLanClick. An unsupported platform logs an error and starts nothing.
    /// </summary>
    void OnWanClick()
    {
        // 建立到外网服务器的连接
        RuntimeSetting.ServerlistPath = "http://serverlist.example:9001";
        RuntimeSetting.RemoteResourceServerDomain = "download.example";
        if ((Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer))
        {
            RuntimeSetting.UpdateRemoteResourceUri("download.example", "gameres/branch/android/");
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            RuntimeSetting.UpdateRemoteResourceUri("mirror.example", "gameres/android/");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            RuntimeSetting.UpdateRemoteResourceUri("download.example", "gameres/branch/ios/");
        }
        else
        {
            Debug.LogError("Unsupport Platform:" + Application.platform);
            return;
        }
        StartCoroutine(StartUpdateResource());
    }

    /// <summary>
    /// Each completed stage adds 1/mMaxNum, and the current stage's file progress fills part of the
    /// next slice. Example: mMaxNum 7, mNowNum 2, 50 of 100 files gives 2/7 + 0.5/7 ≈ 0.357. It
    /// loops every frame until the object is destroyed.
    /// </summary>
    IEnumerator ShowProgress()
    {
        // Guards the divisions below against a zero stage count.
        if (mMaxNum <= 0) yield break;
        while (true)
        {
            float value = (mNowNum == mMaxNum) ? 1 : (float)mNowNum / mMaxNum;
            if (mChildMaxNum != 0)
            {
                value += ((float)mChildNowNum / mChildMaxNum) * (1f / mMaxNum);
            }
            progressbar.value = value;
            if (content != null)
                content.text = mContent;
            yield return null;
        }
    }

    /// <summary>
    /// Shows a random hint every two seconds. With no hints loaded, the label keeps its previous
    /// text.
    /// </summary>
    IEnumerator ShowLoadingHint()
    {
        HintLabel.gameObject.SetActive(true);

        while (true)
        {
            int hintNum = HintContent_.Count;
            if (hintNum > 0)
            {
                int hintIndex = UnityEngine.Random.Range(0, hintNum);
                HintLabel.text = HintContent_[hintIndex];
            }
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Retry callback of the message box. It restarts the update from the server list stage.
    /// </summary>
    void OnDialogClick()
    {
        StartCoroutine(StartUpdateResource());
    }

    /// <summary>
    /// Resets only the stage counters, so a retry starts from the first stage. The per-file
    /// counters are reset later, before the preload stages.
    /// </summary>
    IEnumerator StartUpdateResource()
    {
        mMaxNum = 7;
        mNowNum = 0;
        // 确保与服务器连接正常
        mContent = "Loading...";
        Debug.Log(mContent);
        yield return StartCoroutine(AssetLoader.DownLoadServerList());

        mNowNum++;
        // With no server list there is no point fetching resources, so the user gets the retry box
        // and the coroutine stops.
        if (AssetLoader.ServerInfoList == null || AssetLoader.ServerInfoList.Count <= 0)
        {
            UGUIMessageBox.Show("提示", "网络异常，请检查网络", "重试", OnDialogClick);
            yield break;
        }

        // 下载联机资源配置
        mContent = "Loading....";
        yield return StartCoroutine(AssetLoader.DownLoadRemoteResourceList());
        
		mNowNum++;
        mContent = "Loading.....";

        // A null remote list cannot be compared, so DownLoadResource is not run.
        if (AssetLoader.RemoteResourceList == null)
        {
            UGUIMessageBox.Show("提示", "网络异常，请检查网络", "重试", OnDialogClick);
            yield break;
        }

        yield return StartCoroutine(DownLoadResource());
        if (mDownloadFailed)
        {
            mDownloadFailed = false;
            UGUIMessageBox.Show("提示", "网络异常，请检查网络", "重试", OnDialogClick);
            yield break;
        }
        mNowNum++;

        // 下载完资源之后再下载DefineStorage
        mChildNowNum = 0;
        mChildMaxNum = 0;
        mContent = "Loading......";
        yield return AssetLoader.Instance.PreloadCharacterDefines();
        yield return AssetLoader.Instance.PreloadBuffDefine();
        mNowNum++;
        // 预加载全局特效
        yield return StartCoroutine(PreloadGlobalEffect());
        mNowNum++;
        // 预加载全局声音
        yield return StartCoroutine(PreloadGlobalSound());
        mNowNum++;
        // 预加载Global UI
        yield return StartCoroutine(PreloadGlobalUI());
        mNowNum++;

        yield return StartCoroutine(PreloadAllUI());
        mNowNum++;

        // 创建全局GameObject
        GameObject GlobalGo = Global.CreateUI("Global", null);
        if(GlobalGo != null)
        {
            GlobalGo.name = "Global";
            GlobalGo.AddComponent<Global>();
            GlobalGo.AddComponent<HttpGameNetwork>();
        }
		
        Global.Instance.InitAtalsList();
        Global.UnloadUI("FrontAsset");

        // Runs after the front UI is unloaded, so its unreferenced assets can be released.
        Resources.UnloadUnusedAssets();

        //资源下载结束，开启登陆
        Alpha.gameObject.SetActive(true);
        // Restarts the fade tween from its beginning. The login scene load is requested right
        // after.
        Alpha.ResetToBeginning();
        Alpha.Play(true);

        ChangeScene();
    }

    void ChangeScene()
    {
        Global.LoadSceneByName("login");
    }
}
