/*
 * Holds client-wide state and helpers for the whole game on one object that persists across
 * scenes. Awake binds the notice bar, quit dialog, scrolling banner and fade overlay found in the
 * starting scene, creates the static lookup tables, parses the XML text config into them, and
 * keeps the object alive across level loads. Every scene change goes through LoadSceneByName or
 * LoadSceneByReference, which store the destination and load the "loading" level. OnLevelWasLoaded
 * then builds the loading or login UI, or the main, model and render-texture cameras for any other
 * level. Most of the remaining static methods read those tables, or systems such as PlayerSys and
 * PackageSys, to format names, colours, sprites, prices and red-dot hints for NGUI widgets. Static
 * helpers that reach Instance need Awake to have run first, and sprite lookups need InitAtalsList
 * to have filled the atlas list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using proto;
using ZalbeVik.Moblie;
using UIElements;
using System.Xml;
using System;
using System.IO;

/// <summary>
/// Static members below reach the live object through Instance, which Awake assigns.
/// DontDestroyOnLoad keeps the object through later levels, so its coroutines, invokes and
/// scene-bound widgets outlive each scene that loads after the first.
/// </summary>
public class Global : MonoBehaviour
{
	/// <summary>
	/// Result callback for LoadBin: false when the remote download reports an error, true after the
	/// downloaded or cached bytes have been handed to GlobalConfig.
	/// </summary>
	public delegate void OnDelegateBinLoaded( bool ok );

	// 奖励类型（AwardReference.prize_type，与邮件附件的类型同值）
	public enum RewardType { ITEM = 1, GOLD = 2, COIN = 3, HONOUR_TOKEN = 5, CHIVALROUS = 6, EXP = 7, HERO = 9, GOLD_REDEMPTION_TICKET = 12, ZQ_ZAN = 14 }
	// 迷雾森林重置的消费类型
	public const int PT_FOG_RESET = (int)C2SConsumption.MainType.FogForestReset;

	public static string LoginUUID = string.Empty;
	/// <summary>
	/// Saved dungeon section, where -1 means none. SaveSection sets it together with the panel
	/// scroll position, and LoadSceneByName resets it to -1 whenever the login scene is requested.
	/// </summary>
	public static int gSectionID = -1;
	public static Vector3 gDragDungeonPanelPosition;
	/// <summary>
	/// Destination of the next load by name. LoadSceneByReference empties it, and InitMainCamera
	/// treats an empty value plus a map of type 3 as the case that needs the city camera
	/// components.
	/// </summary>
	private static string gSceneName = string.Empty;
	/// <summary>
	/// Assigned in Awake. Static helpers such as SetSprite, PlaySound, CreateNovice and the notices
	/// inside CheckConsumption and Consumption dereference it, so calling them before Awake throws
	/// a NullReferenceException.
	/// </summary>
	public static Global Instance { get; private set; }

	/// <summary>
	/// Keyed by the ID attribute of each Child node in the Config/NoviceGuide text assets; each
	/// list holds that ID's Data steps in file order. An ID that appears twice makes Add throw,
	/// which stops the load.
	/// </summary>
	public static SortedDictionary<int, List<GuideInfo>> GuideList { get; private set; }
	/// <summary>
	/// Same layout as GuideList, filled from the single NoviceGuideSupplement asset; it is loaded
	/// before GuideList in LoadXml.
	/// </summary>
	public static SortedDictionary<int, List<GuideInfo>> Guide2List { get; private set; }
	/// <summary>
	/// Keyed by the GuideType attribute of NewFeatures nodes in Config/Global; a repeated GuideType
	/// makes Add throw and ends LoadXml's loop early.
	/// </summary>
	public static SortedDictionary<NoviceGuideDef.GuideType, NewFeaturesInfo> NewFeaturesInfoList { get; private set; }

	public static LastWindowType gLastWindType;
	public static object gLastWindInfo = null;

	public static object gLastLogicInfo = null;
	//TownSys MapReference
	private static proto.MapReference gMapReference = null;

	// 文件路径
    public static string binFilePath = string.Empty;

    /// <summary>
    /// Reset to 1 in Awake on every start of this object.
    /// </summary>
    public static int ClientCurrentStage = 1;
    // GameObject
    public static GameObject MainCamera { get; private set; }
    /// <summary>
    /// Created once by CreateNovice; while it is non-null, later CreateNovice calls return without
    /// building another guide.
    /// </summary>
    public static GameObject NoviceGuideGo_ { get; private set; }
    //当前进行中的服务器的数据
    private static DateTime ServerTime;

    //当点击铜汤，充值领取动态奖励时用，其他活动无关,点开后为1
    private static int main_type = 0;    
    /// <summary>
    /// Volume for looping background music when music is enabled, and the default volume for
    /// one-shot sounds from PlaySound unless bMaxVolume asks for full volume 1.0.
    /// </summary>
    readonly public static float MaxMusicVolume = 0.4f;
    private static int sub_type = 0;

	//点击跳转到商城购买道具时需要(点击后返回首页为0)
    private static int item_mall_id = 0;
    private static int item_mall_id_tag = 0;

    /// <summary>
    /// Bound by name in Awake; SetNotice returns silently while it is null, so notices do nothing
    /// before Awake.
    /// </summary>
    GameObject NoticeBar_ = null;
    UISprite NoticeBarSprite_ = null;

    /// <summary>
    /// Quit confirmation dialog. Awake wires its Ok and Cancel buttons and hides it, CheckQuit
    /// shows it on Escape, and OnCancelClick hides it again.
    /// </summary>
    static GameObject WindowNotice = null;

    /// <summary>
    /// Full-screen overlay sprite used by ShowBlack and FadeBlack; FadeBlack also expects a
    /// TweenAlpha component on the same object.
    /// </summary>
    static UISprite Black = null;
	// 系统公告字典
    private static Dictionary<int, string> SysNoticeList = null;

	// NPC对话字典
	static Dictionary<string, string> ScenarioDialogList = null;

	// 物品效果字典
	static Dictionary<int, string> ItemEffectList = null;

    /// <summary>
    /// The getter re-reads the persisted custom setting on every access, so the backing field only
    /// caches the last read. The setter persists "1" or "0" and fades the music rather than
    /// switching it.
    /// </summary>
    public bool mPlayMusic
    {
        get
        {
            _PlayMusic = PlayerSys.GetCustomSetting(kMusic);
            return _PlayMusic;
        }
        set
        {
            _PlayMusic = value;
            PlayerSys.SetCustomSetting(kMusic, _PlayMusic ? "1": "0");
            // The fade goes through ModifyMusicVolume, which moves the camera's AudioSource
            // towards 0.4 or 0 over about one second.
            ModifyMusicVolume(_PlayMusic ? Global.MaxMusicVolume : 0.0f);
        }
    }
    /// <summary>
    /// Persists the same way as mPlayMusic but starts no fade; PlaySound reads this value on every
    /// call, so a change takes effect on the next sound.
    /// </summary>
    public bool mPlaySound
    {
        get
        {
            _PlaySound = PlayerSys.GetCustomSetting(kSound);
            return _PlaySound;
        }
        set
        {
            _PlaySound = value;
            PlayerSys.SetCustomSetting(kSound, _PlaySound ? "1" : "0");
        }
    }
	public static bool CreateRole = false;

    GameObject ScrollingPanel_ = null;
    UILabel ScrollingMessage_ = null;
    /// <summary>
    /// FIFO queue of banner messages; SetScrollMsg appends at the end and the ScrollMsg coroutine
    /// takes entries from index 0.
    /// </summary>
    List<string> ScrollingMsgList_ = new List<string>();

    /// <summary>
    /// Version of the cached reference.bytes, read from PlayerPrefs in Awake with a default of 0.
    /// LoadBin downloads again whenever it differs from RuntimeSetting.ServerReferenceVersion.
    /// </summary>
    public static int LocalReferenceVersion = 0;

    /// <summary>
    /// Keyed by TargetName from the UIDisplayControl nodes in Config/Global; GetUIDisplayControl
    /// returns null for an unknown name.
    /// </summary>
    private static Dictionary<string, UIDisplayControl> UIDisplayControlList = null;

	static Vector2 OldPositionInCity = Vector2.zero;

    /// <summary>
    /// Both cameras are destroyed and rebuilt by InitOtherCamera on each level that is neither
    /// "loading" nor "login"; PlayUIEffect parents effects under ModelCamera.
    /// </summary>
    static GameObject ModelCamera = null;
    static GameObject RenderTextureCamera = null;
    /// <summary>
    /// Created once in Awake at 512x512 with a 24-bit depth buffer; each rebuilt
    /// RenderTextureCamera renders into this same texture, and GetUIRenderTargetTextexture hands it
    /// out.
    /// </summary>
    static RenderTexture RoleRenderTargetTexture = null;

    /// <summary>
    /// Atlases searched in order by SetCheckSprite, so the first atlas that holds a sprite name
    /// wins. InitAtalsList fills it, and it stays empty until then.
    /// </summary>
    private List<UIAtlas> AtlastList = new List<UIAtlas>();
    /// <summary>
    /// Set to false when any scene load starts and to true by Awake and by InitScene for every
    /// level except "loading".
    /// </summary>
    static bool bloadedCamera;
    public static bool HadOpenShop = false;
    /// <summary>
    /// Loaded lazily by CheckFilterWords the first time it finds the list null or empty.
    /// </summary>
    public static string[] FilterWordsList = null;

    //随机名字库   姓 名 名 2
    private static string[] FamilyNameList_ = null;
    /// <summary>
    /// Filled by the InitRandomNameLib coroutine and null until it has finished; GetRandomName
    /// indexes these arrays without a null check.
    /// </summary>
    private static string[] FemaleNameList1_ = null;
    private static string[] FemaleNameList2_ = null;
    private static string[] MaleNameList1_ = null;
    private static string[] MaleNameList2_ = null;

    private bool _PlayMusic = true;
    private bool _PlaySound = true;
    /// <summary>
    /// PlayerPrefs keys used by the readers and writers below; renaming one leaves values already
    /// saved under the old key unread.
    /// </summary>
    const string kAccount = "Account";
    const string kPassword = "Password";
    const string kLastEnterServer = "LastEnterServer";
    const string kMusic = "Music";
    const string kRefrenceVersion = "ReferenceVersion";
    const string kSound = "Sound";
    const string kOccupation = "Occupation";

    public static bool mBEnterChallenge = false;

    /// <summary>
    /// The last clip passed to PlaySound and when it started, used to drop repeats of the same clip
    /// within half its length.
    /// </summary>
    private static AudioClip LastPlayClip;
    private static float LastPlayClipTime;
    
    /// <summary>
    /// Cancel on the quit dialog only hides it, so the game keeps running.
    /// </summary>
    private void OnCancelClick()
    {
        WindowNotice.SetActive(false);
    }

    /// <summary>
    /// Confirm handler of the quit dialog; CheckQuit also calls it directly on platform 1004, which
    /// skips the dialog.
    /// </summary>
    private void OnOkClick()
    {
        // On platform 1004 the back press is only handed to the SDK, with no Application.Quit and
        // no logout report here.
        if (PlatformSDK.PlatformID == 1004)
        {
            PlatformSDK.CurrentSDK.BackPressed();
        }
        else
        {
            Application.Quit();
            // The logout report is sent only outside the login scene and only when the player
            // serial Sn is non-zero, because every argument is read from the current PlayerInfo.
            if (Application.loadedLevelName != "login" && PlayerInfo.Instance.Sn != 0)
            {
                PlatformSDK.CurrentSDK.PlayerLoginOut(GetLastEnterServer().Id, PlayerInfo.Instance.Sn.ToString(),
                    PlayerInfo.Instance.Name, "0", PlayerSys.GetVipLevel().ToString(), PlayerInfo.Instance.Exp.ToString(),
                    PlayerInfo.Instance.Level, PackageSys.GetCoins(), PackageSys.GetGold().ToString(), PlayerInfo.Instance.total_deposit.ToString());
            }
            PlatformSDK.CurrentSDK.BackPressed();
        }
    }

    void SendHeartBeat()
    {
        PlayerSys.SendHeartBeat();
    }

    /// <summary>
    /// Subscribed to PlayerSys.Login_Result in Awake; any result other than OK starts no heartbeat.
    /// </summary>
    void OnAs_LoginResult(S2CLogin.ErrorCode Code)
    {
        if (Code == S2CLogin.ErrorCode.OK)
        {
            // The first heartbeat goes out after 1 second and then one every 4 seconds, until
            // CancelHeartBeat, which LoadSceneByName calls when returning to login.
            InvokeRepeating("SendHeartBeat", 1, 4);
        }
    }

    public void CancelHeartBeat()
    {
        Debug.Log("cancel heart beat");
        // CancelInvoke by method name removes every pending SendHeartBeat invoke on this
        // component.
        CancelInvoke("SendHeartBeat");
    }

    /// <summary>
    /// 初始化一些场景相关的，与全局相关的组件，需要放在Global的实例场景之下
    /// </summary>
    /// <param name="level"></param>
    void OnLevelWasLoaded(int level)
    {
        // Global survives level loads, so this runs after each level finishes loading and sets up
        // the UI or cameras for it.
        InitScene();
    }

    void OnDestroy()
    {
        // Removes the handler added in Awake; without it the static Login_Result event would keep
        // calling into a destroyed component.
        PlayerSys.Login_Result -= new LoginResult(OnAs_LoginResult);
    }

    /// <summary>
    /// On regaining focus outside the login scene, the current player's server, name, VIP level,
    /// experience, level, coins, gold and total deposit are reported to the SDK as a login.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus && Application.loadedLevelName != "login")
        {
            PlatformSDK.CurrentSDK.PlayerLogin( GetLastEnterServer().Id, GetLastEnterServer().Name, PlayerInfo.Instance.Sn.ToString(),
                PlayerInfo.Instance.Name, "0", PlayerSys.GetVipLevel().ToString(), PlayerInfo.Instance.Exp.ToString(),
                PlayerInfo.Instance.Level, PackageSys.GetCoins(), PackageSys.GetGold().ToString(), PlayerInfo.Instance.total_deposit.ToString());
        }
    }

    /// <summary>
    /// Pausing outside the login scene reports a logout with the same player fields, so pause and
    /// focus produce matching logout and login reports.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && Application.loadedLevelName != "login")
        {
            PlatformSDK.CurrentSDK.PlayerLoginOut(GetLastEnterServer().Id, PlayerInfo.Instance.Sn.ToString(),
                    PlayerInfo.Instance.Name, "0", PlayerSys.GetVipLevel().ToString(), PlayerInfo.Instance.Exp.ToString(),
                    PlayerInfo.Instance.Level, PackageSys.GetCoins(), PackageSys.GetGold().ToString(), PlayerInfo.Instance.total_deposit.ToString());
        }
    }
    /// <summary>
    /// Runs once for the persistent object. It configures battle geometry, resets static state,
    /// binds scene objects, starts background coroutines and loads XML config; the tables must
    /// exist before LoadXml fills them.
    /// </summary>
    void Awake()
    {
        // Static formation geometry on BattleGrid is fixed here, before any battle code reads it.
        BattleGrid.Formation = BattleGrid.BattleFormation.Special3;
        BattleGrid.Radius = 2.4f;
        BattleGrid.SideDistance = 5.0f;
        BattleGrid.ColumnSpace = 2.3f;
        BattleGrid.ColumnSpaceAdjust = 1f;
        BattleGrid.RowSpace = 4.0f;

        // Assigned before anything else in Awake calls static helpers that go through Instance.
        Instance = this;
        bloadedCamera = true;
        MainCamera = null;
        ModelCamera = null;
        RenderTextureCamera = null;
        OldPositionInCity = Vector2.zero;
        // The tables are recreated here because LoadXml below adds into them; the getters return
        // empty results while they are null.
        SysNoticeList = new Dictionary<int, string>();
        ScenarioDialogList = new Dictionary<string, string>();
        ItemEffectList = new Dictionary<int, string>();
        GuideList = new SortedDictionary<int, List<GuideInfo>>();
        Guide2List = new SortedDictionary<int, List<GuideInfo>>();
        NewFeaturesInfoList = new SortedDictionary<NoviceGuideDef.GuideType, NewFeaturesInfo>();
        UIDisplayControlList = new Dictionary<string, UIDisplayControl>();

        // GameObject.Find returns null when no active object has that name, so the next line
        // throws if NoticeBar is missing or inactive in the starting scene. WindowNotice,
        // ScrollingPanel, Black and CombatLoadingPanel are needed in the same way.
        NoticeBar_ = GameObject.Find("NoticeBar");
        NoticeBarSprite_ = NoticeBar_.transform.FindChild("Image").GetComponent<UISprite>();
        // ResizeFreely lets the label grow to fit the text, so SetNotice can size the background
        // sprite from label.width.
        NoticeBar_.GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ResizeFreely;
        NoticeBar_.gameObject.SetActive(false);

        WindowNotice = GameObject.Find("WindowNotice");
        // The Ok and Cancel children of the dialog get click callbacks here; both must exist as
        // direct children with those names.
        UIBase ok = new UIBase(WindowNotice.transform.FindChild("Ok"));
        ok.SetClickTrigger(new EventDelegate.Callback(OnOkClick));
        UIBase cancel = new UIBase(WindowNotice.transform.FindChild("Cancel"));
        cancel.SetClickTrigger(new EventDelegate.Callback(OnCancelClick));
        WindowNotice.SetActive(false);

        ScrollingPanel_ = GameObject.Find("ScrollingPanel");
        ScrollingMessage_ = ScrollingPanel_.transform.FindChild("ScrollingMessage").GetComponent<UILabel>();
        ScrollingPanel_.SetActive(false);

        Black = GameObject.Find("Black").GetComponent<UISprite>();

        // combatLoadingPanel
        GameObject combatLoadingPanel = GameObject.Find("CombatLoadingPanel");
        // The CombatLoadingPanel and UINotice components are attached at runtime to objects found
        // in the starting scene, so those objects must exist under those names and paths.
        combatLoadingPanel.AddComponent<CombatLoadingPanel>();

        GameObject anchor = transform.FindChild("Anchor/UINotice").gameObject;
        anchor.AddComponent<UINotice>();

        // The role preview texture is created once here, with clamped wrap, bilinear filtering and
        // no mipmaps, before any camera targets it.
        RoleRenderTargetTexture = new RenderTexture(512, 512, 24, RenderTextureFormat.Default);
        RoleRenderTargetTexture.name = "3DUIPlayer";
        RoleRenderTargetTexture.antiAliasing = 1;
        RoleRenderTargetTexture.wrapMode = TextureWrapMode.Clamp;
        RoleRenderTargetTexture.filterMode = FilterMode.Bilinear;
        RoleRenderTargetTexture.generateMips = false;
        RoleRenderTargetTexture.anisoLevel = 0;

        // ScrollMsg loops for as long as this object lives; InitRandomNameLib fills the random
        // name lists in the background.
        StartCoroutine(ScrollMsg());
        StartCoroutine ( InitRandomNameLib() );
        // Keeps this object and its children across level loads, which is what makes
        // OnLevelWasLoaded fire on it for later scenes.
        DontDestroyOnLoad(gameObject);
        // A false result from LoadXml is not checked here; the tables keep whatever entries were
        // added before a failure.
        LoadXml();

        // The device screen never dims while the game runs, and builds outside the editor are
        // capped at 30 frames per second.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        if (!Application.isEditor)
        {
            Application.targetFrameRate = 30;
        }

        ClientCurrentStage = 1;
        PlayerSys.Login_Result += new LoginResult(OnAs_LoginResult);
        // With no saved version the value is 0, which makes LoadBin download unless the server
        // version is also 0 and the cache file exists.
        LocalReferenceVersion = PlayerPrefs.GetInt(kRefrenceVersion, 0);
    }

    /// <summary>
    /// Loads the surname file and the four given-name files one after another, waiting on each
    /// request, then splits each text on CRLF. Until the last four splits run, the lists stay null
    /// and GetRandomName cannot be used.
    /// </summary>
    IEnumerator InitRandomNameLib()
    {
        using (WWW www = AssetLoader.SmartCreateWww("res/misc/randomname/xing.txt"))
        {
            yield return www;
            // Only "\r\n" separates entries, so a file saved with bare "\n" line ends becomes one
            // long entry, and a trailing CRLF leaves an empty last entry.
            FamilyNameList_ = www.text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        }

        string m1Path = "res/misc/randomname/ming_ma1.txt";
        string m2Path = "res/misc/randomname/ming_ma2.txt";
        string fe1Path = "res/misc/randomname/ming_fe1.txt";
        string fe2Path = "res/misc/randomname/ming_fe2.txt";
        string m1 = string.Empty;
        string m2 = string.Empty;
        string fe1 = string.Empty;
        string fe2 = string.Empty;
        using( WWW www = AssetLoader.SmartCreateWww( m1Path ) )
        {
            yield return www;
            m1 = www.text;
        }
        using( WWW www = AssetLoader.SmartCreateWww( m2Path ) )
        {
            yield return www;
            m2 = www.text;
        }
        using (WWW www = AssetLoader.SmartCreateWww(fe1Path))
        {
            yield return www;
            fe1 = www.text;
        }
        using (WWW www = AssetLoader.SmartCreateWww(fe2Path))
        {
            yield return www;
            fe2 = www.text;
        }

        MaleNameList1_ = m1.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        MaleNameList2_ = m2.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        FemaleNameList1_ = fe1.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        FemaleNameList2_ = fe2.Split(new string[] { "\r\n" }, StringSplitOptions.None);
    }

    /// <summary>
    /// A missing or empty attribute gives 0. Any other text that is not an integer makes int.Parse
    /// throw, and the XML loaders catch that and return false.
    /// </summary>
    int AnalyzeXmlToInt(XmlNode node, string key)
    {
        if (node.Attributes[key] != null)
        {
            string value = node.Attributes[key].Value;
            if (value.Length > 0)
            {
                return int.Parse(value);
            }
        }
        return 0;
    }

    /// <summary>
    /// A missing attribute gives an empty string; a present attribute is returned as written,
    /// including an empty value.
    /// </summary>
    string AnalyzeXmlToString(XmlNode node, string key)
    {
        if (node.Attributes[key] != null)
        {
            return node.Attributes[key].Value;
        }
        return string.Empty;
    }

    public IEnumerator DownloadTexture(UITexture tex, string url, bool pixelPerfect = false)
    {
        // The texture is cleared first, so the old image is not shown while the new one loads or
        // when loading fails.
        tex.mainTexture = null;
        
        int startIndex = url.LastIndexOf( '/' ) + 1;
        string texName = url.Substring(startIndex, url.Length - startIndex);
        string localPath = Path.Combine( Application.persistentDataPath, "Image/" + texName);

        WWW www = null;
        // The downloaded bytes are written to the cache only after Utility.CheckWww accepts the
        // response.
        if( !File.Exists( localPath ) )
        {
            www = new WWW(url);
            yield return www;
            if( !Utility.CheckWww( www ) )
            {
                yield break;
            }
            Utility.CreateDirByFilePath(localPath);
            byte[] writeBytes = www.bytes;
            File.WriteAllBytes(localPath, writeBytes);
        }
        else
        {
            www = new WWW("file:///" + localPath);
            yield return www;
            if( !Utility.CheckWww( www ) )
            {
                yield break;
            }
        }
        Texture2D tempTex = www.texture;
        if (tempTex != null)
        {
            tex.mainTexture = tempTex;

            if (pixelPerfect)
            {
                tex.MakePixelPerfect();
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Builds a name from freshly loaded files on every call rather than from the cached lists: a
    /// surname, then two given-name parts from the male or female files. The label is blanked first
    /// and set only once all three parts are chosen.
    /// </summary>
    public IEnumerator RandomRoleName(UILabel label)
    {
        string result = string.Empty;
        label.text = result;
        string m1 = string.Empty;
        string m2 = string.Empty;
        string[] xingList;
        using (WWW www = AssetLoader.SmartCreateWww("res/misc/randomname/xing.txt"))
        {
            yield return www;
            xingList = www.text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        }
        // Random.Range with int arguments excludes the upper bound, so the index covers every
        // entry from 0 to Length-1, including an empty last entry left by a trailing CRLF.
        result = xingList[UnityEngine.Random.Range(0, xingList.Length)];

        // Range(0, 2) returns 0 or 1 with equal odds, so male and female file pairs are chosen
        // equally often.
        bool bMale = (UnityEngine.Random.Range(0, 2) != 0);
        string m1Path = string.Empty;
        string m2Path = string.Empty;
        if (bMale)
        {
            m1Path = "res/misc/randomname/ming_ma1.txt";
            m2Path = "res/misc/randomname/ming_ma2.txt";
        }
        else
        {
            m1Path = "res/misc/randomname/ming_fe1.txt";
            m2Path = "res/misc/randomname/ming_fe2.txt";
        }
        using (WWW www = AssetLoader.SmartCreateWww(m1Path))
        {
            yield return www;
            m1 = www.text;
        }
        using (WWW www = AssetLoader.SmartCreateWww(m2Path))
        {
            yield return www;
            m2 = www.text;
        }

        string[] m1List = m1.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        result += m1List[UnityEngine.Random.Range(0, m1List.Length)];
        string[] m2List = m2.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        result += m2List[UnityEngine.Random.Range(0, m2List.Length)];
        label.text = result;
    }

    /// <summary>
    /// Creates the novice guide UI once, under the Global object, on the Global layer, with unit
    /// scale and zero local position. It then attaches the NoviceGuide component; a failed UI
    /// lookup only logs and leaves NoviceGuideGo_ null, so a later call tries again.
    /// </summary>
    public static void CreateNovice()
    {
        if (NoviceGuideGo_ != null)
        {
            return;
        }

		string uiName = "NoviceGuide";
		Transform newParent = Instance.transform;
        NoviceGuideGo_ = CreateUI(uiName, newParent.gameObject);
        if (NoviceGuideGo_ == null)
        {
            Debug.Log("Create novice fail");
            return;
        }
        Utility.SetLayerRecursively(NoviceGuideGo_, "Global");
        NoviceGuideGo_.transform.name = uiName;
        NoviceGuideGo_.transform.localScale = Vector3.one;
        NoviceGuideGo_.transform.localPosition = Vector3.zero;
        NoviceGuideGo_.AddComponent<NoviceGuide>();
    }

    /// <summary>
    /// Returns true when the name contains no listed word. It returns false when it finds one, and
    /// also when the filter file cannot be loaded, so names are rejected while the list is
    /// unavailable.
    /// </summary>
    public static bool CheckFilterWords(string playerName)
    {
        if (FilterWordsList == null || FilterWordsList.Length <= 0 )
        {
			string filterWordPath = "Config/FilterWords";
            // The word list is read from Resources once and reused; a list that loaded but came
            // out empty is read again on the next call.
            TextAsset text = (TextAsset)Resources.Load(filterWordPath, typeof(TextAsset));
            if (text == null)
            {
                Debug.Log("have no filter words file");
                return false;
            }
            // analyze xml config file   
            FilterWordsList = text.text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        }

        for (int i = 0; i < FilterWordsList.Length; ++i)
        {
            if (FilterWordsList[i] == null)
            {
                continue;
            }

            // Empty entries must be skipped, because string.Contains("") is true for every string,
            // and a blank line such as the one after a trailing CRLF would otherwise reject every
            // name.
            if (FilterWordsList[i].Length <= 0)
            {
                continue;
            }
            // string.Contains is an ordinal, case-sensitive match, so letter case must agree with
            // the list entry for a word to be caught.
            if (playerName.Contains(FilterWordsList[i]))
            {
                Debug.Log(FilterWordsList[i]);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Stores the section and panel scroll position in statics so a dungeon panel opened later can
    /// restore them.
    /// </summary>
    public static void SaveSection(int sectionID, Vector3 scrollViewPosition)
    {
        gSectionID = sectionID;
        gDragDungeonPanelPosition = scrollViewPosition;
    }

    public static GameObject GetUITemplate(string uiName)
    {
        return (AssetLoader.GetUIAsset(AssetLoader.GetUIPath(uiName)) as GameObject);
    }

    /// <summary>
    /// Returns null when the template is not found. Otherwise NGUITools.AddChild instantiates the
    /// template under attachParent and the copy is renamed to uiName, dropping Unity's "(Clone)"
    /// suffix.
    /// </summary>
    public static GameObject CreateUI(string uiName, GameObject attachParent = null)
    {
        GameObject template = GetUITemplate(AssetLoader.GetUIPath(uiName));

        if (template == null)
        {
            return template;
        }

        GameObject go = NGUITools.AddChild(attachParent, template);
        go.name = uiName;
        return go;
    }

    /// <summary>
    /// Releases the cached UI asset for this name through AssetLoader's cache list.
    /// </summary>
    public static void UnloadUI(string uiName)
    {
        AssetLoader.UnloadCaches( new string[] { AssetLoader.GetUIPath( uiName ) } );
    }

    /// <summary>
    /// Lays the objects out in a row starting from the first object's current x, so repeated calls
    /// keep the same origin. Only the first count objects stay active. For example, with the first
    /// at x -60, width 30 and count 2, the positions are -60, -30, 0 … and only two are shown. An
    /// empty list throws at list[0].
    /// </summary>
    public static void SetStarPosition(List<GameObject> list, int width, float y, int count)
    {
        Vector3 pos = list[0].transform.localPosition;
        for (int i = 0; i < list.Count; ++i)
        {
            list[i].SetActive(i < count);
            list[i].transform.localPosition = new Vector3(pos.x + i * width, y, 0);
        }
    }

	/// <summary>
	/// Animates maxValueNumber full fills, each ending in a reset to 0, then a climb to
	/// finallyValue/finallyMaxValue. At 2 units per second one full fill takes about half a second.
	/// </summary>
	public static IEnumerator LerpSlider(UISlider slider, int maxValueNumber, int finallyValue, int finallyMaxValue)
	{
		if (slider == null)
		{
			yield break;
		}
		float speed = 2.0f;	//满值暂定2s，可以根据幕布大小进行公式调整。

		// Each pass fills the bar to 1 frame by frame, then resets it to 0 and waits one frame, so
		// the bar visibly empties between fills.
		while (maxValueNumber > 0)
		{
			while (slider.value < 1.0f)
			{
				slider.value += speed * Time.deltaTime;
				yield return null;
			}

			--maxValueNumber;
			slider.value = 0.0f;
			yield return null;
		}

		// For example, finallyValue 30 with finallyMaxValue 100 gives 0.3, the point where the
		// last climb stops.
		float percentage = (float)finallyValue / (float)finallyMaxValue;
		while (slider.value < percentage)
		{
			slider.value += speed * Time.deltaTime;
			yield return null;
		}

		// The per-frame steps usually overshoot the target slightly, so the value is snapped to
		// the exact percentage at the end.
		slider.value = slider.value != percentage ? percentage : slider.value;
	}

    /// <summary>
    /// Counts maxValue up to finallyValue at 2 units per second and shows only the fractional part,
    /// so the bar wraps at each whole number. For example, going from 1.5 to 3.2 shows 0.5 rising,
    /// wraps twice and ends at about 0.2. When maxValue already reaches finallyValue, the slider is
    /// left untouched.
    /// </summary>
    public static IEnumerator LerpSlider(UISlider slider, float maxValue, float finallyValue)
    {
        if (slider == null)
        {
            yield break;
        }
        float speed = 2.0f;	//满值暂定2s，可以根据幕布大小进行公式调整。		
        while (maxValue < finallyValue)
        {
            maxValue += Time.deltaTime * speed;
            if (maxValue > finallyValue)
            {
                // The last frame shows the target's fraction rather than the overshoot; a
                // whole-number target therefore ends at 0.
                slider.value = finallyValue % 1;
            }
            else
            {
                slider.value = maxValue % 1;
            }
            yield return null;
        }
    }


    /// <summary>
    /// Reveals content one character per tick at charsPerSecond, with a longer pause after sentence
    /// punctuation. NGUI bracket tags are revealed whole, and the full text is set once the loop
    /// ends.
    /// </summary>
    public static IEnumerator TypewriterDialog(UILabel label, string content, int charsPerSecond = 60)
    {
        label.text = string.Empty;
        string text = string.Empty;
        int offset = 0;
        float nextChar = 0f;
        text = content;
        while (offset < text.Length)
        {
            if (nextChar <= Time.time)
            {
                // The rate is clamped to at least 1, so 1f / charsPerSecond cannot divide by zero.
                charsPerSecond = Mathf.Max(1, charsPerSecond);
                float delay = 1f / charsPerSecond;
                char ch = text[offset];
                // A period, newline, '!' or '?' waits four ticks. At the default 60 characters per
                // second that is 4/60, about 0.067 s, instead of 1/60.
                if (ch == '.' || ch == '\n' || ch == '!' || ch == '?')
                {
                    delay *= 4;
                }
                else if (ch == '[')
                {
                    // A '[' jumps offset to the next ']', so a markup tag appears in one step. For
                    // "[ff0000]Hi", the first tick shows "[ff0000]" and the next tick adds 'H'.
                    // When no ']' follows, IndexOf gives -1 and the '[' is shown as an ordinary
                    // character.
                    int index = text.IndexOf(']', offset);

                    if (index > 0)
                    {
                        offset = index;
                    }
                }
                nextChar = Time.time + delay;
                // Substring with the pre-incremented offset shows every character up to and
                // including the current one.
                label.text = text.Substring(0, ++offset);
            }
            yield return null;
        }
        // Sets the exact content at the end, so the label matches the input whatever the tag
        // skipping produced.
        label.text = content;
    }
    /// <summary>
    /// Sound names are turned into the asset path res/audio/music/&lt;name&gt;.audio before the
    /// path overload does the lookup.
    /// </summary>
    public static void PlayUISound(string soundName, Vector3 position = default(Vector3), bool bMaxVolume = false)
    {
        string path = string.Format("res/audio/music/{0}.audio", soundName);
        PlaySound(path, position, bMaxVolume);
    }

    /// <summary>
    /// A sound asset that AssetLoader cannot return is skipped without a message.
    /// </summary>
    public static void PlaySound(string path, Vector3 position = default(Vector3), bool bMaxVolume = false)
    {
        UnityEngine.Object soundAsset = AssetLoader.GetAsset(path);
        if (!soundAsset)
        {
            return;
        }
        PlaySound(soundAsset as AudioClip, position, bMaxVolume);
    }

    /// <summary>
    /// Plays a one-shot clip at a world position. A repeat of the same clip is dropped while less
    /// than half its length has passed; for example, with a 2 s clip a second call within 1 s is
    /// ignored. Muted sound returns only after the repeat bookkeeping.
    /// </summary>
    public static void PlaySound(AudioClip clip, Vector3 position, bool bMaxVolume = false)
    {
        if (LastPlayClip == clip && Time.time - LastPlayClipTime < clip.length / 2) 
        {
            return;
        }
        // The clip and time are recorded before the mute check, so calls made while muted still
        // suppress repeats.
        LastPlayClip = clip;
        LastPlayClipTime = Time.time;
        if (!Global.Instance.mPlaySound) 
        { 
            return;
        }
        // PlayClipAtPoint creates a temporary audio source at the position; volume is 1.0 with
        // bMaxVolume, otherwise MaxMusicVolume.
        AudioSource.PlayClipAtPoint(clip, position, bMaxVolume ? 1.0f : Global.MaxMusicVolume);
    }

    /// <summary>
    /// Removes every child of go except children named "ui_rabbit", which are kept and attached
    /// again.
    /// </summary>
    public static void ClearChild(GameObject go)
    {
        if (!go)
        {
            return;
        }

        List<GameObject> temp = new List<GameObject>();
        for (int i = 0; i < go.transform.childCount; ++i)
        {
            temp.Add(go.transform.GetChild(i).gameObject);
        }
        // Collecting the children before DetachChildren means go has no children left, apart from
        // the re-attached "ui_rabbit" objects, as soon as this returns, whenever the destroys
        // actually take place.
        go.transform.DetachChildren();
        // Walking backwards lets RemoveAt drop entries without skipping unvisited ones. Kept
        // children are re-attached last-first, which reverses their sibling order.
        for (int i = temp.Count - 1; i >= 0;  --i)
        {
            if (temp[i].name == "ui_rabbit")
            {
                temp[i].transform.parent = go.transform;
            }
            else
            {
                NGUITools.Destroy(temp[i]);
                temp.RemoveAt(i);
            }
        }
    }


    /// <summary>
    /// Maps quality 1 to 5 onto frame sprite names; any other value gives an empty string, which
    /// SetSprite treats as "hide the sprite".
    /// </summary>
    public static string GetColorSpriteName(int quality)
    {
        string color = string.Empty;
        switch (quality)
        {
            case 1:
                color = "frame_p1";
                break;
            case 2:
                color = "frame_p2";
                break;
            case 3:
                color = "frame_p4";
                break;
            case 4:
                color = "frame_p8";
                break;
            case 5:
                color = "frame_p13";
                break;
            default:
                break;
        }

        return color;
    }

    public static string GetRoleColorSpriteName( int id )
    {
        RoleReference reference = GlobalConfig.GetRoleReference(id);
        return GetRoleColorSpriteName(reference, 0);
    }

    /// <summary>
    /// Each ten grades raise the frame by one quality step. For example, quality 3 at grade 12
    /// becomes 4, giving "frame_p8". Quality 5 at grade 20 becomes 7, which has no frame and yields
    /// an empty name. A null reference gives -1 and also an empty name.
    /// </summary>
    public static string GetRoleColorSpriteName(RoleReference reference, int grade)
    {
        int quality = -1;
        if (reference != null)
        {
            quality = reference.quality;
            if (grade >= 10 && grade < 20)
            {
                quality += 1;
            }
            else if (grade >= 20)
            {
                quality += 2;
            }
        }
        return GetColorSpriteName(quality);
    }

    /// <summary>
    /// A null reference maps to quality -1 and therefore to an empty sprite name.
    /// </summary>
    public static string GetItemColorSpriteName(ItemReference reference)
    {
        int quality = -1;
        if (reference != null)
        {
            quality = reference.quality;
        }
        return GetColorSpriteName(quality);
    }

    /// <summary>
    ///   <para>return hex string</para>
    /// </summary>
    /// <returns></returns>
    private static string GetItemColor(ItemReference reference)
    {
        // Maps quality to an NGUI colour code: 1 white, 2 green, 3 blue, 4 purple, 5 or above
        // orange. A null reference, 0 or a negative quality gives the normal colour. Callers close
        // the colour with "[-]".
        if (reference == null) return FontColor.Normal;

        if (reference.quality == 1)
        {
            return FontColor.WhiteItem;
        }
        else if( reference.quality == 4) 
        {
            return FontColor.PurpleItem;
        }
        else if (reference.quality == 2)
        {
            return FontColor.GreenItem;
        }
        else if (reference.quality == 3)
        {
            return FontColor.BlueItem;
        }
        else if (reference.quality >= 5)
        {
            return FontColor.OrangeItem;
        }
        return FontColor.Normal;
    }

    /// <summary>
    /// The level is passed only when bShowLevel is set; otherwise 0 goes through, which GetLevel
    /// renders as nothing.
    /// </summary>
    public static string GetRoleName(ClientRole role, bool bShowLevel = false)
    {
        if (role == null)
        {
            return string.Empty;
        }
        return GetRoleName(role.Reference, role.Grade, bShowLevel ? role.Level : 0);
    }

    public static string GetRoleName(proto.RoleReference reference)
    {
        return GetRoleName(reference, 0, 0);
    }

    public static string GetRoleName(proto.RoleReference reference, int grade, int level)
    {
        // Concatenates colour code, name, grade text and level text. For example, a quality-3 role
        // at grade 12 and level 30 gives the blue code, the name, notice 100004, "+2", "[-]" and
        // then "    Lv.30", so the level sits outside the colour.
        return GetRoleNameColor(reference) + (reference != null ? reference.name : "can not find") + GetRoleGrade(grade) + GetLevel(level);
    }

    /// <summary>
    /// Grades below 1 give an empty string, or "0" with bShowZero. From grade 1 up, the optional
    /// "+" is followed by the grade number, or by "Max" when no further grade exists.
    /// </summary>
    public static string GetItemGrade(int quality, int grade, bool bShowPlus, bool bShowZero = false)
    {
        string result = bShowPlus ? "+" : string.Empty;

        if (grade < 1)
        {
            result = bShowZero ? "0" : string.Empty;
        }
        else
        {
            // The upgrade cost to grade+1 decides the text. For example, grade 3 with a positive
            // cost for grade 4 gives "+3", while a cost of 0 gives "+Max".
            int up = GlobalConfig.GetEquipUpGradeCost(quality, grade + 1);
            result += up > 0 ? grade.ToString() : "Max";
        }
        return result;
    }

    /// <summary>
    /// Level 1 and below are not shown at all; higher levels get four leading spaces before "Lv.".
    /// </summary>
    public static string GetLevel(int level)
    {
        if (level <= 1)
        {
            return string.Empty;
        }
        return "    Lv." + level;
    }

    /// <summary>
    /// Grades 1 to 9 show "+N". Grades 10 to 19 show notice 100004, plus "+N" for the units digit
    /// when it is non-zero. Grade 20 and above show notice 100005. The result always ends with
    /// "[-]", which closes the name colour opened by GetRoleNameColor even when grade is 0.
    /// </summary>
    public static string GetRoleGrade(int grade)
    {
        string grade_string = string.Empty;
        
        if ((grade > 0) && (grade < 10))
        {
            grade_string = "+" + grade.ToString();
        }
        else if ((grade >= 10) && (grade < 20))
        {
            // For example, grade 13 gives notice 100004 followed by "+3", while grade 10 gives the
            // notice alone because n is 0.
            int n = grade % 10;
            grade_string = GetSysNotice(100004) + ((n > 0) ? "+" + n.ToString() : string.Empty);
        }
        else if (grade >= 20)
        {
            grade_string = GetSysNotice(100005);
        }
        
        return grade_string + "[-]";
    }

    public static string GetItemName(int id)
    {
        ItemReference reference = GlobalConfig.GetItemReference(id);
        return GetItemName(reference, 0, 0);
    }

    public static string GetItemName(ClientItem item, bool bShowLevel = false)
    {
        if (item == null)
        {
            return string.Empty;
        }
        return GetItemName(item.Reference, item.Grade, bShowLevel ? item.Level : 0);
    }

    public static string GetItemName(proto.ItemReference reference)
    {
        return GetItemName(reference, 0, 0);
    }

    /// <summary>
    /// Colour, name, grade with a leading "+", and level, closed by "[-]". A missing reference
    /// prints "can not find" and uses quality 1 for the grade cap lookup.
    /// </summary>
    static string GetItemName(proto.ItemReference reference, int grade, int level)
    {
        return GetItemColor(reference) + (reference != null ? reference.name : "can not find")
            + GetItemGrade( reference != null ? reference.quality : 1, grade, true) + GetLevel(level) + "[-]";
    }

    public static string GetRuneName(proto.ItemReference reference)
    {
        return GetRuneName(reference, 0);
    }

    /// <summary>
    /// Rune names carry no grade part, only colour, name, level and the closing tag.
    /// </summary>
    static string GetRuneName(proto.ItemReference reference, int level)
    {
        return GetItemColor(reference) + (reference != null ? reference.name : "can not find") + GetLevel(level) + "[-]";
    }

    /// <summary>
    /// A null reference gives green here, unlike item colours; quality 1 and any other unlisted
    /// value fall through to white.
    /// </summary>
    static string GetRoleNameColor(proto.RoleReference reference)
    {
        if( reference == null )
        {
            return FontColor.GreenItem;
        }
        switch (reference.quality)
        {
            case 3:
                return FontColor.BlueItem;
            case 2:
                return FontColor.GreenItem;
            case 4:
                return FontColor.PurpleItem;
            case 5:
                return FontColor.OrangeItem;
            default:
                return FontColor.WhiteItem;
        }
    }

    public static void LoadMainTown()
    {
        LoadSceneByReference(MapReference.MainTown);
    }

    /// <summary>
    /// Starts a scene change by name: the destination is stored, cameras are marked unloaded, UI
    /// and asset caches are released, and the "loading" level is loaded.
    /// </summary>
    public static void LoadSceneByName(string sceneName)
    {
        if (sceneName == "login")
        {
            // Going back to login forgets the saved section and stops the heartbeat started after
            // the last successful login.
            gSectionID = -1;
            Instance.CancelHeartBeat();
        }
        gSceneName = sceneName;
        // Clearing the map reference makes the name the only destination, so InitMainCamera does
        // not apply the city branch.
        gMapReference = null;
        bloadedCamera = false;
        // Both load paths release UI panels and asset caches in this same order before the switch.
        UIManager.ClearAllPanel();
        AssetLoader.ReleaseCaches();
        // Every scene change passes through the "loading" level; GetNextMapName and GetNextMap
        // expose the stored destination.
        Application.LoadLevel("loading");
    }

    /// <summary>
    /// An empty scene name marks this as a map-driven load; GetNextMap returns this reference until
    /// the next load request.
    /// </summary>
    public static void LoadSceneByReference(proto.MapReference reference)
    {
        gSceneName = string.Empty;
        gMapReference = reference;
        bloadedCamera = false;
        UIManager.ClearAllPanel();
        AssetLoader.ReleaseCaches();
        Application.LoadLevel( "loading");
    }

    public static string GetNextMapName()
    {
        return gSceneName;
    }
    public static MapReference GetNextMap()
    {
        return gMapReference;
    }
    /// <summary>
    /// Values are written as given into PlayerPrefs under the Account and Password keys and saved
    /// to disk at once.
    /// </summary>
    public static void WriteAccountAndPassword(string Account, string Password)
    {
        PlayerPrefs.SetString(kAccount, Account);
        PlayerPrefs.SetString(kPassword, Password);
        PlayerPrefs.Save();
    }
    public static void WriteEnterServer(string server)
    {
        PlayerPrefs.SetString(kLastEnterServer, server);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Both keys must exist; otherwise both outputs are empty and the result is false, even when
    /// one of the two is stored.
    /// </summary>
    public static bool GetAccountAndPassword(out string Account, out string Password)
    {
        if (!PlayerPrefs.HasKey(kAccount) || !PlayerPrefs.HasKey(kPassword))
        {
            Account = string.Empty;
            Password = string.Empty;
            return false;
        }
        Account = PlayerPrefs.GetString(kAccount);
        Password = PlayerPrefs.GetString(kPassword);
        return true;
    }

    /// <summary>
    /// Picks the server to show: the first recommended server when nothing was saved, otherwise the
    /// server whose Ip equals the saved value. The result is null when nothing matches.
    /// </summary>
    public static ServerInfo GetLastEnterServer()
    {
        ServerInfo info = null;
        // A missing key and a saved empty string are handled the same way and fall back to the
        // recommendation.
        string lastServer = PlayerPrefs.HasKey(kLastEnterServer)? PlayerPrefs.GetString(kLastEnterServer) : string.Empty;
		if (lastServer == string.Empty)
		{
			List<ServerInfo> allServer = AssetLoader.ServerInfoList;

			for ( int i = 0;i < allServer.Count;i++ )
			{
				if( allServer[i] == null )
				{
					continue;
				}

				// The first non-null entry with Recommend above 0 wins, in
				// AssetLoader.ServerInfoList order.
				if( allServer[i].Recommend > 0 )
				{
					info = allServer[i];
					break;
				}
			}
		}
		else 
		{
			List<ServerInfo> allServer = AssetLoader.ServerInfoList;
			
			for ( int i = 0;i < allServer.Count;i++ )
			{
				if( allServer[i] == null )
				{
					continue;
				}
				
				// There is no break here, so when several entries share the saved Ip, the last one
				// in the list is returned.
				if( allServer[i].Ip == lastServer )
				{
					info = allServer[i];
				}
			}
		}

        return info;
    }

            
    /// <summary>
    /// No PlayerPrefs.Save call follows, unlike the account writers, so this value reaches disk at
    /// the next Save elsewhere or when the application quits.
    /// </summary>
    public static void WriteShowOccupation(string occupation)
    {
        PlayerPrefs.SetString(kOccupation, occupation);
    }

    /// <summary>
    /// Returns an empty string when no occupation was stored.
    /// </summary>
    public static string GetShowOccupation()
    {
        return PlayerPrefs.GetString(kOccupation);
    }
	// 获取系统通知
    public static string GetSysNotice(int ID)
    {
        // Before Awake creates the table this returns an empty string. After that, an unknown ID
        // returns null, because TryGetValue sets the out value to null on a miss.
        string notice = string.Empty;
        if (SysNoticeList == null) return notice;

        SysNoticeList.TryGetValue(ID, out notice);

        return notice;
    }
    /// <summary>
    /// The uint is cast unchecked, so IDs above int.MaxValue wrap to negative keys.
    /// </summary>
    public static string GetSysNotice(uint ID) { return GetSysNotice((int)ID); }

	// 获取NPC对话
	public static string GetScenarioDialog(string npcName)
	{
		// Each dialog can be read once: the entry is removed after lookup, so a second call for
		// the same NPC returns null until the config is loaded again.
		string content = string.Empty;
		if (ScenarioDialogList == null) return content;
		
		ScenarioDialogList.TryGetValue(npcName, out content);
		ScenarioDialogList.Remove(npcName);
		
		return content;
	}

	// 获取物品效果描述列表
	public static string GetItemEffect(int ID)
    {
        // Returns an empty string before Awake creates the tables; afterwards, an unknown ID
        // yields null from TryGetValue.
        if (SysNoticeList == null) return string.Empty;

        string Effect = string.Empty;
        ItemEffectList.TryGetValue(ID, out Effect);

        return Effect;
    }

    /// <summary>
    /// Returns null for an unknown name; before Awake creates the dictionary, the lookup throws.
    /// </summary>
    public static UIDisplayControl GetUIDisplayControl(string name)
    {
        UIDisplayControl uiDisplay = null;
        UIDisplayControlList.TryGetValue(name, out uiDisplay);
        return uiDisplay;
    }

    /// <summary>
    /// Loads the reference data into GlobalConfig, from the network when the cached copy is missing
    /// or out of date, and from the cached file otherwise. The callback gets false only when the
    /// download fails.
    /// </summary>
    public static IEnumerator LoadBin(OnDelegateBinLoaded callBack)
    {
        string localPath = Path.Combine( Application.persistentDataPath, "res/runtimebin/reference.bytes" );
        // For example, a saved version of 0 on first run against server version 7 downloads the
        // file. Equal versions with the file on disk read the local copy instead.
        if ( LocalReferenceVersion != RuntimeSetting.ServerReferenceVersion 
            || !File.Exists(localPath) )
        {
            // 重新下载
            using (WWW www = new WWW(RuntimeSetting.ReferenceFilePath))
            {
                yield return www;
                
                Debug.Log( "Reference File loaded: " + www.error);
                // On a download error nothing is parsed, cached or saved, and the version stays as
                // before.
                if ( !string.IsNullOrEmpty(www.error) )
                {
                    Debug.Log("load bin fail");
                    if( callBack != null )
                    {
                        callBack( false );
                    }
                    yield break;
                }

                // binFilePath records the remote path only in this branch; a load from the cache
                // leaves it unchanged.
                binFilePath = RuntimeSetting.ReferenceFilePath;
                GlobalConfig.InitBin();
                GlobalConfig.AnalyzeBin(www.bytes);

                // The bytes are parsed first, then written to the cache, and only then is the
                // version stored. If writing throws, the old version remains and the next start
                // downloads again.
                Utility.CreateDirByFilePath( localPath );
                File.WriteAllBytes(localPath, www.bytes);
                LocalReferenceVersion = RuntimeSetting.ServerReferenceVersion;
                PlayerPrefs.SetInt(kRefrenceVersion, LocalReferenceVersion);
                Debug.Log("Current Reference Version:" + LocalReferenceVersion);
                if( callBack != null )
                {
                    callBack( true );
                }
            }
        }
        else
        {
			if( ! localPath.Contains( "://" ) )
			{
				localPath = "file:///" + localPath;
			}
            using (WWW www = new WWW(localPath))
            {
                yield return www;
                GlobalConfig.InitBin();
                GlobalConfig.AnalyzeBin(www.bytes);

                if ( callBack != null )
                {
                    callBack( true );
                }
            }
        }
    }

    /// <summary>
    /// Maps occupation 1 to 4 onto profession sprite names; other values give an empty string.
    /// </summary>
    public static string GetProfessionSprite(RoleReference reference)
    {
        if (reference.occupation == 1)
        {
            return "zy_tk";
        }
        else if (reference.occupation == 2)
        {
            return "zy_zs";
        }
        else if (reference.occupation == 4)
        {
            return "zy_fs";
        }
        else if (reference.occupation == 3)
        {
            return "zy_ss";
        }
        return string.Empty;
    }

    //获取对应VIP类型数值
    public static int GetVIPValueByType(int type)
    {
        // Finds the VIP level from the total deposit, then reads that level's column from the VIP
        // row for this type. For example, a misc row with level 4 gives VIP level 3, and the
        // method returns ref_.vip3.
        int totalDeposit = PlayerSys.GetTotalDeposit();
        proto.MiscReference miscRef = GlobalConfig.GetVipLevelConfig(totalDeposit);
        // With no misc row for the deposit, the level defaults to 9, the highest column. A level
        // outside 0 to 9 matches no case and returns 0.
        int vipLevel = (miscRef==null)?9:(miscRef.level - 1);
        proto.VipReference ref_ = GlobalConfig.GetVipConfig(type);
        int vipValue = 0;
        switch (vipLevel)
        {
            case 0:
                vipValue = ref_.vip0;
                break;
            case 1:
                vipValue = ref_.vip1;
                break;
            case 2:
                vipValue =ref_.vip2;
                break;
            case 3:
                vipValue =ref_.vip3;
                break;
            case 4:
                vipValue = ref_.vip4;
                break;
            case 5:
                vipValue = ref_.vip5;
                break;
            case 6:
                vipValue =ref_.vip6;
                break;
            case 7:
                vipValue = ref_.vip7;
                break;
            case 8:
                vipValue =ref_.vip8;
                break;
            case 9:
                vipValue =ref_.vip9;
                break;
        }

        return vipValue;
    }

    /// <summary>
    /// Translates a logical animation name to the character's clip name; a name not in the list is
    /// played unchanged as a clip name.
    /// </summary>
    public static void PlayAnimation(GameObject go, Character chr, string name)
    {
        for (int i = 0; i < chr.Animations.Length; ++i)
        {
            if (chr.Animations[i].Name == name)
            {
                name = chr.Animations[i].ClipName;
                break;
            }
        }
        go.animation.Play(name);
    }

    /// <summary>
    /// Maps the currency type to the player's balance (1 gold, 2 coins, 3 hero points, 5 abysm
    /// coin, 6 colosseum score, 7 arena coin, 9 strongest-king points). Any other type counts as 0,
    /// so any positive price fails and a price of 0 passes.
    /// </summary>
    public static bool CheckConsumption(int currencyType, int prize)
    {
        int currency = 0;
	    if(currencyType == 2)
	    {
            currency = PackageSys.GetCoins();
	    }
	    else if(currencyType == 1)
	    {
            currency = PackageSys.GetGold();
	    }
	    else if(currencyType == 3)
	    {
            currency = PlayerSys.GetHeroPoint();
	    }
        else if (currencyType == 5)
        {
            currency = AbysmSys.AbysmCoin;
        }
        else if (currencyType == 7)
        {
            currency = ArenaSys.ArenaCoin;
        }
        else if (currencyType == 9)
        {
            currency = StrongestKingSys.Points;
        }
        else if (currencyType == 6)
        {
            currency = ColosseumSys.ColosseumScore;
        }

        // A balance equal to the price passes.
        if (currency < prize)//验证货币是否足够
	    {
            return false;
	    }
        return true;
    }

    /// <summary>
    /// Returns how many items are missing, or 0 when there are enough. For example, owning 3 of a
    /// required 5 returns 2.
    /// </summary>
    public static int CheckConsumptionItem(int itemID, int count)
    {
        int deficiency = 0;
        int num = PackageSys.GetCount(itemID);
        if (num < count)//验证物品是否足够
        {
            deficiency = count - num;
        }
        return deficiency;
    }

    /// <summary>
    /// Fills the price outputs from the consumption row for type and subType. When no row exists,
    /// currency type 1, price 0 and item -1 remain, so the later checks pass.
    /// </summary>
    public static void GetConsumptionPrize(C2SConsumption.MainType type, int subType, int index, int param1, int param2, int param3, ref int currencyType, ref int singlePrize, ref int normalPirze, ref int itemID, ref int itemPrize)
    {
        // Outputs are reset first, because callers pass ref variables that may hold earlier
        // values.
        currencyType = 1;
        singlePrize = 0;
        normalPirze = 0;
        itemID = -1;
        itemPrize = 0;
        ConsumptionReference itemRef = GlobalConfig.GetConsumptionReference((int)type, subType);
        if (itemRef == null)
        {
            return;
        }

        currencyType = itemRef.currency_type;
        // The total price is amount times sub_item_count. For example, amount 20 with 3 items
        // gives 60 in the row's currency.
        singlePrize = itemRef.amount * itemRef.sub_item_count;
        normalPirze = singlePrize;

        itemID = itemRef.sub_item;
        itemPrize = itemRef.sub_item_count;
    }

    /// <summary>
    /// 根据消消费类型获得相应消费数据
    /// </summary>
    /// <param name="type">消费枚举</param>
    /// <param name="subType">Sub类型</param>
    /// <param name="index">次数</param>
    /// <param name="param1">参数1</param>
    /// <param name="param2">参数2</param>
    /// <param name="param3">参数3</param>
    /// <param name="needNotice">不够有提示</param>
    /// <returns>true 允许消费 false 不允许消费 弹出提示</returns>
    public static bool CheckConsumption(C2SConsumption.MainType type, int subType, int index, int param1, int param2, int param3, bool needNotice)
    {
        // Decides whether a spend can go ahead. When the row names an item, owning enough of it
        // passes without any currency check; the spend fails only when items are short and
        // currency is short too. Without an item, only the currency is checked.
        int CurrencyType = 0;
        int SinglePrize = 0;
        int NormalPirze = 0;
        int itemID = -1;
        int itemPrize = 0;
        GetConsumptionPrize(type, subType, index, param1, param2, param3, ref CurrencyType, ref SinglePrize, ref NormalPirze, ref itemID, ref itemPrize);

        // For example, needing 3 items while holding 1 still passes if the balance covers the full
        // price of 60.
        if (itemID > 0)
        {
            int deficiency = CheckConsumptionItem(itemID, itemPrize);
            //验证物品是否足够
            if ( deficiency > 0 && !CheckConsumption(CurrencyType, NormalPirze))
            {
                if (needNotice)
                {
                    // The item-shortage notice fills format notice 4050 with the item name and the
                    // currency's name, notice 3000 plus the currency type.
                    Instance.SetNotice(string.Format(GetSysNotice(4050), GlobalConfig.GetItemReference(itemID).name, GetSysNotice(3000 + CurrencyType)));
                }
                return false;
            }
        }
        //验证货币是否足够
        else if (!CheckConsumption(CurrencyType, NormalPirze))
        {
            if (needNotice)
            {
                // The currency-shortage notice joins the currency name (3000 plus the type) with
                // notice 4001, and adds notice 75 only for currency type 2.
                Instance.SetNotice(GetSysNotice(3000 + CurrencyType) + GetSysNotice(4001) + (CurrencyType == 2 ? GetSysNotice(75) : string.Empty));
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// Sends a spend request after a per-type gate and the price check. A blocked gate shows notice
    /// 1000 plus the type's numeric value, and a failed price check shows its own notice when
    /// bNeedNotice is set. param0 to param2 go to CheckConsumption as its param1 to param3.
    /// </summary>
    public static void Consumption(C2SConsumption.MainType type, bool bNeedNotice = true, int subType = 0, int index = 1, int param0 = 0, int param1 = 0, int param2 = 0, string param3 = null)
    {
        // Types not listed below, and listed ones with no condition, leave the gate open.
        bool bOpen = true;
        switch (type)
        {
            case C2SConsumption.MainType.Arena:
                {
                    // Blocked once ArenaSys.Time reaches 5.
                    if (ArenaSys.Time >= 5)
                    {
                        bOpen = false;
                    }
                    break;
                }
            case C2SConsumption.MainType.ArenaStoreReset:
                {
                    bOpen = true;
                    break;
                }
            case C2SConsumption.MainType.Challenge:
                {
                    break;
                }
            case C2SConsumption.MainType.Dungeon:
                {
                    break;
                }
            case C2SConsumption.MainType.Energy:
                {
                    break;
                }
            case C2SConsumption.MainType.ForgeCd:
                {
                    break;
                }
            case C2SConsumption.MainType.HeroCallOne_Gold:
                {
                    // Single draws are blocked at 999 heroes; for example, 998 heroes still allow
                    // one draw.
                    if (PlayerSys.GetPlayerHeroCount() >= 999)
                    {
                        bOpen = false;
                    }
                    // The draw size and a value are passed to DrawHeroNotice before the result is
                    // known, so they are recorded even when the draw is blocked.
                    DrawHeroNotice.Instance.SetDrawHeroType( 1, 22 );
                    break;
                }
            case C2SConsumption.MainType.HeroCallOne_Coin:
                {
                    if (PlayerSys.GetPlayerHeroCount() >= 999)
                    {
                        bOpen = false;
                    }
                    DrawHeroNotice.Instance.SetDrawHeroType( 1, 24 );
                    break;
                }
            case C2SConsumption.MainType.HeroCallTen_Gold:
                {
                    // Ten-draws are blocked once the count plus 10 reaches 999, that is from 989
                    // heroes.
                    if (PlayerSys.GetPlayerHeroCount() + 10 >= 999)
                    {
                        bOpen = false;
                    }
                    DrawHeroNotice.Instance.SetDrawHeroType( 10, 23 );
                    break;
                }
            case C2SConsumption.MainType.HeroCallTen_Coin:
                {
                    if (PlayerSys.GetPlayerHeroCount() + 10 >= 999)
                    {
                        bOpen = false;
                    }
                    DrawHeroNotice.Instance.SetDrawHeroType( 10, 25 );
                    break;
                }
            case C2SConsumption.MainType.BuyGold:
                {
                    break;
                }
            case C2SConsumption.MainType.ADEnergy:
                {
                    break;
                }
            case C2SConsumption.MainType.Pillage:
                {
                    // Blocked while GetPillagePiont returns 1 or more.
                    if (PlayerSys.GetPillagePiont() >= 1)
                    {
                        bOpen = false;
                    }
                    break;
                }
            case C2SConsumption.MainType.AbysmStoreReset:
                {
                    bOpen = true;
                    break;
                }
            case C2SConsumption.MainType.DraugSuccinct:
                {
                    // Reads the price row with main type 36 and the given subType. When coins fall
                    // short, the recharge prompt opens and the spend is blocked before the generic
                    // check runs.
                    ConsumptionReference Ref = GlobalConfig.GetConsumptionReference(36, subType);
                    if (PackageSys.GetCoins() < Ref.amount)
                    {
                        UINotice.Instance.Recharge(GetSysNotice(500176), UIWidget.Pivot.Center);
                        bOpen = false;
                    }
                    break;
                }
            case C2SConsumption.MainType.ColosseumReset:
                {
                    ConsumptionReference Ref = GlobalConfig.GetConsumptionReference(28, subType);
                    if (PackageSys.GetCoins() < Ref.amount)
                    {
                        UINotice.Instance.Recharge(GetSysNotice(500176), UIWidget.Pivot.Center);
                        bOpen = false;
                    }
                    break;
                }
            case C2SConsumption.MainType.ColosseumStoreReset:
                {
                    ConsumptionReference Ref = GlobalConfig.GetConsumptionReference(31, subType);
                    // A missing price row ends the call with no request and no notice.
                    if (Ref == null)
                    {
                        return;
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }

        int NoticeID = (int)type;

        if (bOpen)
        {
            // The generic check shows its own notice, so a failure here simply ends the call.
            if ( !CheckConsumption(type, subType, index, param0, param1, param2, bNeedNotice) )
            {
                return;
            }
            PlayerSys.Consumption(type, subType, index, param0, param1, param2, param3);
        }
        else // show the notice info.
        {
            // The blocked notice ID is 1000 plus the numeric value of the type.
            Instance.SetSysNotice(1000 + NoticeID);
        }
    }

    /// <summary>
    /// Assigns a sprite by name from whichever atlas in AtlastList holds it. An empty name hides
    /// the sprite, and with bReset the sprite takes the atlas sprite's native size.
    /// </summary>
    private void SetCheckSprite(UISprite sprite, string spriteName, bool bReset)
    {
        if (sprite == null)
        {
            return;
        }

        // remove name
        if (string.IsNullOrEmpty(spriteName))
        {
            // An empty or null name clears and disables the sprite.
            sprite.spriteName = string.Empty;
            sprite.enabled = false;
            return;
        }

        UISpriteData s = null;
        UIAtlas atlas = null;
        // Atlases are searched in list order and the first match wins. For example, a name present
        // in both Head and UI_3.0 is taken from Head, which InitAtalsList adds first.
        for (int i = 0; i < AtlastList.Count; i++)
        {
            atlas = AtlastList[i];
            if (atlas == null)
            {
                continue;
            }

            s = atlas.GetSprite(spriteName);
            if (s != null)
            {
                break;
            }
        }

        // When no atlas holds the name, atlas is left at the last atlas in the list, and the
        // checks below show the sprite as "icon_wh" unless the name is "null".
        if (s == null)
        {
            sprite.spriteName = string.Empty;
            sprite.enabled = false;
        }

        // Sprite must be in the atlas
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        sprite.enabled = true;

        // The name "null" is kept as it is, even though it is not in the atlas; other unknown
        // names become "icon_wh".
        if (spriteName != "null" && atlas.GetSprite(spriteName) == null)
        {
            sprite.spriteName = "icon_wh";
            return;
        }

        // Resizing uses the found sprite's pixel size; without bReset the widget keeps its current
        // width and height.
        if (bReset)
        {
           sprite.width = atlas.GetSprite(spriteName).width;
           sprite.height = atlas.GetSprite(spriteName).height;
        }
    }

    /// <summary>
    /// Builds one guide step from a Data node: condition strings, force and exit-button flags, then
    /// optional Arrow and Dialog children. A Dialog can hold Small and Big children for the dialog
    /// position and step.
    /// </summary>
    private GuideInfo LoadNoviceGuideNode(XmlNode node, int id)
    {
        GuideInfo info = new GuideInfo();
        info.GuideType = (NoviceGuideDef.GuideType)id;
        info.ConditionType = AnalyzeXmlToString(node, "ConditionType");
        info.ConditionValue = AnalyzeXmlToString(node, "ConditionValue");
        // Integer flags count as true only when above 0; a missing attribute parses as 0 and gives
        // false.
        info.IsForce = AnalyzeXmlToInt(node, "IsForce") > 0 ? true : false;
        info.ExitButtonLeft = AnalyzeXmlToInt(node, "ExitButtonLeft") > 0 ? true : false;

        // Missing Arrow or Dialog children leave those fields at the defaults set by GuideInfo.
        foreach (XmlNode subNode in node.ChildNodes)
        {
            if (subNode.Name == "Arrow")
            {
                info.ArrowTarget = AnalyzeXmlToString(subNode, "ArrowTarget");
                info.ArrowPosition = (GuideInfo.SmallArrowPosition)AnalyzeXmlToInt(subNode, "ArrowPosition");
            }

            if (subNode.Name == "Dialog")
            {
                info.IsBigDialog = AnalyzeXmlToInt(subNode, "IsBigDialog") > 0 ? true : false;
                info.Content = AnalyzeXmlToString(subNode, "Content");
                foreach (XmlNode node1 in subNode)
                {
                    if (node1.Name == "Small")
                    {
                        info.SmallDialogPosition = (GuideInfo.SmallDialogPositionType)AnalyzeXmlToInt(node1, "SmallDialogPosition");
                    }

                    if (node1.Name == "Big")
                    {
                        info.BigDialogStep = AnalyzeXmlToInt(node1, "BigDialogStep");
                    }
                }
            }
        }

        return info;
    }

    /// <summary>
    /// Fills Guide2List from a single XML text asset. Any exception, including a duplicate ID or a
    /// missing Config root, is logged, leaves the entries added so far, and returns false.
    /// </summary>
    private bool LoadNoviceGuideSupplement()
    {
        try
        {
            TextAsset xmlAsset = (TextAsset)Resources.Load("Config/NoviceGuideSupplement/NoviceGuideSupplement", typeof(TextAsset));
            if (xmlAsset == null)
            {
                Debug.Log( "can not load resource Config/NoviceGuideSupplement/NoviceGuideSupplement.xml");
                return false;
            }

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, XmlDocument does not fetch external DTDs or entities referenced by
            // the text.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlAsset.text);
            // SelectSingleNode returns null when there is no Config root, and the ChildNodes
            // access then throws into the catch.
            XmlNodeList nodeList = xmlDoc.SelectSingleNode("Config").ChildNodes;
            foreach (XmlNode xn in nodeList)
            {
                if (xn.Name != "Child")
                {
                    continue;
                }

                int id = AnalyzeXmlToInt(xn, "ID");
                List<GuideInfo> pairList = new List<GuideInfo>();
                foreach (XmlNode subNode in xn.ChildNodes)
                {
                    if (subNode.Name != "Data")
                    {
                        continue;
                    }
                    pairList.Add(LoadNoviceGuideNode(subNode, id));
                }
                // SortedDictionary.Add throws on a repeated ID, which ends the whole file at that
                // point.
                Guide2List.Add(id, pairList);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Loads every text asset in Config/NoviceGuide into GuideList. IDs must be unique across all
    /// files, because a repeated ID throws and stops the remaining files.
    /// </summary>
    private bool LoadAllNoviceGuide()
    {
        try
        {
            // LoadAll returns an empty array for an empty folder, so then the loop does nothing
            // and the method returns true.
            TextAsset[] xmlAsset = Resources.LoadAll<TextAsset>("Config/NoviceGuide");
            if (xmlAsset == null)
            {
                Debug.Log( "can not load resource Config/NoviceGuide folder");
                return false;
            }

            for (int k = 0; k < xmlAsset.Length; k++)
            {
                if (xmlAsset[k] == null)
                {
                    continue;
                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlAsset[k].text);
                XmlNodeList nodeList = xmlDoc.SelectSingleNode("Config").ChildNodes;
                foreach (XmlNode xn in nodeList)
                {
                    if (xn.Name != "Child")
                    {
                        continue;
                    }

                    int id = AnalyzeXmlToInt(xn, "ID");
                    List<GuideInfo> pairList = new List<GuideInfo>();
                    foreach (XmlNode subNode in xn.ChildNodes)
                    {
                        if (subNode.Name != "Data")
                        {
                            continue;
                        }
                        pairList.Add(LoadNoviceGuideNode(subNode, id));
                    }
                    // Guide IDs share one dictionary across files, so the same ID in two files
                    // fails here.
                    Global.GuideList.Add(id, pairList);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Loads both guide sets, then reads Config/Global into the notice, dialog, item-effect,
    /// new-feature and display-control tables. An exception aborts the rest of the file and returns
    /// false.
    /// </summary>
    private bool LoadXml()
    {
        try
        {
            // Both guide loaders catch their own exceptions, and their results are not checked, so
            // a guide failure does not stop Global.xml from loading.
            LoadNoviceGuideSupplement();
            LoadAllNoviceGuide();

            TextAsset xmlAsset = (TextAsset)Resources.Load( "Config/Global", typeof(TextAsset));
            if (xmlAsset == null)
            {
                Debug.Log( "can not load resource Config/Global.xml");
                return false;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlAsset.text);
            XmlNodeList nodeList = xmlDoc.SelectSingleNode("Config").ChildNodes;

            foreach (XmlNode xn in nodeList)
            {
                if (xn.Name == "SysNotice")
                {
                    int ID = AnalyzeXmlToInt(xn, "ID");
                    string value = AnalyzeXmlToString(xn, "Content");
                    if (value == string.Empty)
                    {
                        continue;
                    }
                    // For SysNotice and ScenarioDialog, the first entry with an ID or name wins
                    // and later duplicates are skipped; entries with empty content are ignored.
                    if (!SysNoticeList.ContainsKey(ID))
                    {
                        SysNoticeList.Add(ID, value);
                    }
                    continue;
                }
                if (xn.Name == "ScenarioDialog")
                {
                    string name = AnalyzeXmlToString(xn, "Name");
                    string value = AnalyzeXmlToString(xn, "Content");
                    if (name == string.Empty || value == string.Empty)
                    {
                        continue;
                    }
                    if (!ScenarioDialogList.ContainsKey(name))
                    {
                        ScenarioDialogList.Add(name, value);
                    }
                    continue;
                }
                if (xn.Name == "ItemEffectType")
                {
                    int ID = AnalyzeXmlToInt(xn, "ID");
                    string value = AnalyzeXmlToString(xn, "Content");
                    if (value == string.Empty)
                    {
                        continue;
                    }
                    // Unlike notices, a repeated ItemEffectType ID throws and ends the parse of
                    // every node after it.
                    ItemEffectList.Add(ID, value);
                    continue;
                }
                if (xn.Name == "NewFeatures")
                {
                    NewFeaturesInfo info = new NewFeaturesInfo();
                    info.GuideType = (NoviceGuideDef.GuideType)AnalyzeXmlToInt(xn, "GuideType");
                    info.NeedLevel = AnalyzeXmlToInt(xn, "Level");
                    info.CantUseNoticeContent = AnalyzeXmlToString(xn, "CantUseNoticeContent");
                    info.OpenNoticeContent = AnalyzeXmlToString(xn, "OpenNoticeContent");
                    NewFeaturesInfoList.Add(info.GuideType, info);
                    continue;
                }

                if (xn.Name == "UIDisplayControl")
                {
                    UIDisplayControl display = new UIDisplayControl();
                    display.TargetName = AnalyzeXmlToString(xn, "TargetName");
                    string srcName = AnalyzeXmlToString(xn, "SrcName");
                    // Source names are split on commas without trimming, so "a, b" stores " b"
                    // with a leading space, and an empty attribute stores one empty name.
                    string[] srcNameList = srcName.Split(',');
                    foreach (string name in srcNameList)
                    {
                        display.SrcNameList.Add(name);
                    }
                    display.CloseType = (UIDisplayControl._CloseType)AnalyzeXmlToInt(xn, "CloseType");
                    // A repeated TargetName throws here as well and ends the parse.
                    UIDisplayControlList.Add(display.TargetName, display);
                    continue;
                }
            }

            return true;
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
            return false;
        }
    }
    /// <summary>
    /// Starts a fade on the AudioSource of the child named "Camera"; when that object has no
    /// AudioSource, the coroutine ends at once.
    /// </summary>
    public void ModifyMusicVolume(float target)
    {
        GameObject camera = transform.FindChild("Camera").gameObject;
        AudioSource audio = camera.GetComponent<AudioSource>();
        StartCoroutine(ModifyVolume(audio, target));
    }
    /// <summary>
    /// Moves the volume towards target during about one second of frames, clamping at the target so
    /// it never overshoots.
    /// </summary>
    IEnumerator ModifyVolume(AudioSource source, float target)
    {
        if (source == null)
        {
            yield break;
        }

        float nowTime = 0.0f;
        float endTime = 1.0f;

        // The direction is fixed at the start; a target equal to the current volume takes the
        // lowering path, which clamps back to the same value.
        bool bAddVolume = source.volume < target;

        // One frame is skipped before the first step, so the fade starts on the next frame.
        yield return null;
        while (nowTime < endTime)
        {
            if (source == null)
            {
                yield break;
            }
            float temp = Time.deltaTime;
            float modify = 0.0f;
            if (bAddVolume)
            {
                // When raising, each step adds the larger of one frame's time and the current
                // volume, so the volume roughly doubles each frame. For example, from 0 at 0.033 s
                // per frame it goes 0.033, 0.066, 0.132, 0.264, then clamps at 0.4. When lowering,
                // each step removes the smaller of the two, so 0.4 falls to 0 in about 12 frames.
                modify = (source.volume < (temp / endTime) ? (temp / endTime) : source.volume);
            }
            else
            {
                modify = -(source.volume > (temp / endTime) ? (temp / endTime) : source.volume);
            }

            source.volume += modify;
            if (bAddVolume)
            {
                // Clamping keeps the volume at the target for the remaining frames of the second.
                source.volume = source.volume > target ? target : source.volume;
            }
            else
            {
                source.volume = source.volume < target ? target : source.volume;
            }

            nowTime += temp;
            // Elapsed time is capped at endTime, so the loop stops once a full second of frame
            // time has passed.
            nowTime = nowTime > endTime ? endTime : nowTime;
            yield return null;
        }
    }
    //迭代出listener，设置，播放  声音
    public void InitListener()
    {
        // Adds an AudioListener to the child camera only when it has none, so repeated scene
        // setups do not stack listeners.
        GameObject camera = transform.FindChild("Camera").gameObject;
        if (camera.GetComponent<AudioListener>() == null)
        {
            camera.AddComponent<AudioListener>();
        }
    }
    /// <summary>
    /// Reuses or adds the child camera's AudioSource and loops the clip at 0.4 or 0 according to
    /// the music setting. A null clip leaves whatever was already playing.
    /// </summary>
    public void InitAudioClip(UnityEngine.Object clip)
    {
        GameObject camera = transform.FindChild("Camera").gameObject;
        AudioSource audio = camera.GetComponent<AudioSource>();
        if (audio == null)
        {
            audio = camera.AddComponent<AudioSource>();
        }

        if (clip != null)
        {
            audio.clip = clip as AudioClip;
            audio.loop = true;
            // Reading mPlayMusic re-reads the stored setting, so a change made before this scene
            // loaded takes effect here.
            audio.volume = mPlayMusic ? MaxMusicVolume : 0.0f;
            audio.Play();
        }
    }
    /// <summary>
    /// An empty path keeps the current music; otherwise the music asset for the path is started
    /// through InitAudioClip.
    /// </summary>
    private void InitAudioSource(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        UnityEngine.Object clip = AssetLoader.GetMusicAsset(path);
        InitAudioClip(clip);
    }
    /// <summary>
    /// Sets up the listener and then the music last chosen by Loading.LastMusicPath.
    /// </summary>
    private void InitMusic()
    {
        InitListener();
        InitAudioSource(Loading.LastMusicPath);
    }
    /// <summary>
    /// Replaces the main camera for a newly loaded level and attaches either city or dungeon camera
    /// behaviour, depending on the load that led here.
    /// </summary>
    private void InitMainCamera()
    {
        if (MainCamera)
        {
            Destroy(MainCamera);
            MainCamera = null;
        }

        //main camera
        MainCamera = Camera.main ? Camera.main.gameObject : (new GameObject());
        // The level's own Camera.main is reused when it exists; otherwise a bare object is created
        // and gets a Camera component below.
        MainCamera.name = "MainCamera";
        MainCamera.tag = "MainCamera";

        //start play music
        InitMusic();

        if (MainCamera.GetComponent<Camera>() == null)
        {
            MainCamera.AddComponent<Camera>();
        }
        // Clears the NGUI and Global layer bits, so UI drawn by other cameras does not render
        // twice. For example, if NGUI were layer 8 and Global layer 9, bits 256 and 512 would be
        // removed.
        MainCamera.camera.cullingMask = MainCamera.camera.cullingMask & ~((1 << LayerMask.NameToLayer("NGUI")) | (1 << LayerMask.NameToLayer("Global")));

        // Only a map-driven load of a type-3 map gets the city camera components; loads by name
        // and all other maps take the dungeon branch.
        if (string.IsNullOrEmpty(gSceneName) && gMapReference != null && gMapReference.map_type == 3)// is game city
        {
            MainCamera.AddComponent<CameraCtrl>();
            MainCamera.AddComponent<CitySceneDisplay>();
        }
        else
        {
            // The parent copies the camera's world position, rotation and scale, so the camera
            // keeps its pose and ends with an identity local transform under the parent that
            // CameraFloatPosition drives.
            GameObject cameraParent = new GameObject( "CameraParent" );
            cameraParent.transform.position = MainCamera.transform.position;
            cameraParent.transform.rotation = MainCamera.transform.rotation;
            cameraParent.transform.localScale = MainCamera.transform.localScale;
            MainCamera.transform.parent = cameraParent.transform;
            cameraParent.AddComponent<CameraFloatPosition>();
            MainCamera.AddComponent<DungeonCamera>();
            MainCamera.AddComponent<DungeonSceneDisplay>();
        }
    }

    /// <summary>
    /// Adds a base value plus growth times item level into the slot for the effect type, and
    /// returns the same array.
    /// </summary>
    private static int[] GetEffectValue(int itemLevel, int effectType, int effectValue, int effectGrow, int[] paramList)
    {
        paramList[effectType] += effectValue + effectGrow * itemLevel;  
        return paramList;
    }

    /// <summary>
    /// Adds all five effect slots of an item into paramList, indexed by effect type, and returns
    /// the same array. For example, type 2 with value 100 and growth 5 at level 10 adds 150 to
    /// paramList[2]. A slot with type 0 adds into index 0, which GetPropertyList skips, and the
    /// array must be longer than the largest effect type.
    /// </summary>
    public static int[] GetItemEffectValueList(int level, ItemReference item, int[] paramList)
    {
        int effectType = item.effect1;
        int effectValue = item.effect1_value;
        int effectGrow = item.effect1_grow;
        paramList = GetEffectValue(level, effectType, effectValue, effectGrow, paramList);

        effectType = item.effect2;
        effectValue = item.effect2_value;
        effectGrow = item.effect2_grow;
        paramList = GetEffectValue(level, effectType, effectValue, effectGrow, paramList);

        effectType = item.effect3;
        effectValue = item.effect3_value;
        effectGrow = item.effect3_grow;
        paramList = GetEffectValue(level, effectType, effectValue, effectGrow, paramList);

        effectType = item.effect4;
        effectValue = item.effect4_value;
        effectGrow = item.effect4_grow;
        paramList = GetEffectValue(level, effectType, effectValue, effectGrow, paramList);

        effectType = item.effect5;
        effectValue = item.effect5_value;
        effectGrow = item.effect5_grow;
        paramList = GetEffectValue(level, effectType, effectValue, effectGrow, paramList);

        return paramList;
    }

    /// <summary>
    /// Uses the client item's own level and reference.
    /// </summary>
    public static int[] GetItemEffectValueList(ClientItem item, int[] paramList)
    {
        return GetItemEffectValueList(item.Level, item.Reference, paramList);
    }

    /// <summary>
    /// Rebuilds the model camera and the role render-texture camera. It needs MainCamera to exist,
    /// since the model camera copies its rotation.
    /// </summary>
    private void InitOtherCamera()
    {
        if (ModelCamera != null)
        {
            Destroy( ModelCamera );
            ModelCamera = null;
        }
        if (RenderTextureCamera != null)
        {
            Destroy( RenderTextureCamera );
            RenderTextureCamera = null;
        }

        ModelCamera = new GameObject();
        ModelCamera.name = "ModelCamera";
        Camera modelCamera = ModelCamera.AddComponent<Camera>();
        // Placed far above the level at y 10000, with the main camera's angles, so models staged
        // there for previews stay out of the level's view.
        ModelCamera.transform.position = new Vector3(0, 10000, 0);
        ModelCamera.transform.eulerAngles = MainCamera.transform.eulerAngles;
        modelCamera.depth = 5.0f;
        modelCamera.fieldOfView = 27f;
        // Depth 5 with a depth-only clear draws the Player layer over cameras of lower depth
        // without erasing their image.
        modelCamera.clearFlags = CameraClearFlags.Depth;
        modelCamera.cullingMask = 1 << LayerMask.NameToLayer("Player");

        RenderTextureCamera = new GameObject();
        RenderTextureCamera.name = "RenderTextureCamera";
        Camera renderTextureCamera = RenderTextureCamera.AddComponent<Camera>();
        renderTextureCamera.transform.position = new Vector3(0, 0, 0);
        renderTextureCamera.transform.eulerAngles = Vector3.zero;
        renderTextureCamera.depth = 3.0f;
        renderTextureCamera.fieldOfView = 30;
        // Renders the Player layer into the shared 512x512 texture, clearing to a solid colour and
        // drawing at most 10 units ahead.
        renderTextureCamera.targetTexture = RoleRenderTargetTexture;
        renderTextureCamera.clearFlags = CameraClearFlags.SolidColor;
        renderTextureCamera.farClipPlane = 10f;
        renderTextureCamera.cullingMask = 1 << LayerMask.NameToLayer("Player");
        renderTextureCamera.enabled = false;
        renderTextureCamera.enabled = true;

    }

    /// <summary>
    /// Called after every level load. The loading level gets only its UI, the login level gets the
    /// login UI, and any other level gets new cameras.
    /// </summary>
    void InitScene()
    {
        string name = Application.loadedLevelName;

        // The "loading" level leaves bloadedCamera false, because a load is still in progress.
        if (name == "loading")
        {
            CreateLoadingUI();
            return;
        }

        // Every level other than "loading" marks the cameras as loaded, including login, which
        // builds no cameras.
        bloadedCamera = true;

        if (name == "login")
        {
            HadOpenShop = false;
            CreateLoginUI();
            return;
        }

        // The main camera is built first, because InitOtherCamera reads its rotation.
        InitMainCamera();
        InitOtherCamera();
    }

    /// <summary>
    /// Instantiates the LoadingUI prefab at the root and attaches Loading to its Camera child; a
    /// missing prefab makes the next line throw.
    /// </summary>
    void CreateLoadingUI()
    {
        string uiName = "LoadingUI";
        GameObject loadingUI = CreateUI(uiName, null);
        loadingUI.transform.FindChild("Camera").gameObject.AddComponent<Loading>();
    }

    void CreateLoginUI()
    {
        string uiName = "LoginUI";
        GameObject loginUI = CreateUI(uiName, null);
        loginUI.transform.FindChild("login").gameObject.AddComponent<Login>();
    }

    /// <summary>
    /// Platform 1004 goes straight to the confirm handler; other platforms show the quit dialog if
    /// it is hidden, so pressing again while it is open changes nothing.
    /// </summary>
    void CheckQuit()
    {
        if (PlatformSDK.PlatformID == 1004)
        {
            OnOkClick();
        }
        else
        {
            if (WindowNotice.activeSelf == false)
            {
                WindowNotice.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Escape, which is also the Android back button in Unity, is checked every frame.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CheckQuit();
            return;
        }
    }


    /// <summary>
    /// Looks up the notice text and shows it on the notice bar; an unknown ID gives null, which
    /// SetNotice ignores.
    /// </summary>
    public void SetSysNotice(int ID)
    {
        string notice = GetSysNotice(ID);
        SetNotice(notice);
    }

    /// <summary>
    /// Shows content on the notice bar, fully opaque, and fades it out over 2 seconds. Null or
    /// empty content and a missing bar leave it unchanged.
    /// </summary>
    public void SetNotice(string content)
    {
        if (NoticeBar_ == null)
        {
            return;
        }

        if (content == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(content))
        {
            return;
        }

        // The TweenAlpha on the bar is read before Begin, so the bar must already carry that
        // component. Setting value to 1 first restarts each new notice from full opacity.
        TweenAlpha tween = NoticeBar_.GetComponent<TweenAlpha>();
        tween.value = 1.0f;
        tween.from = 1;
        tween.to = 0;
        TweenAlpha.Begin(NoticeBar_, 2, 0);

        if (NoticeBar_.activeSelf == false)
        {
            NoticeBar_.SetActive(true);
        }

        UILabel label = NoticeBar_.GetComponent<UILabel>();
        // Every notice is prefixed with a fixed NGUI colour tag.
        label.text = "[f1c32e]" + content;

        // The background sprite is made 150 pixels wider than the resized label.
        NoticeBarSprite_.width = label.width + 150;
    }

    /// <summary>
    /// Makes the overlay fully opaque at once, with no fade.
    /// </summary>
    public static void ShowBlack()
    {
        Black.alpha = 1.0f;
        Black.enabled = true;
    }

    /// <summary>
    /// Shows the overlay at full alpha and replays its TweenAlpha from the beginning over duration
    /// seconds.
    /// </summary>
    public static void FadeBlack( float duration = 0.5f )
    {
        Black.alpha = 1;
        Black.enabled = true;

        TweenAlpha tween = Black.gameObject.GetComponent<TweenAlpha>();
        tween.duration = duration;
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    public void SetScrollMsg(string content)
    {
        ScrollingMsgList_.Add(content);
    }

    /// <summary>
    /// Shows queued banner messages one at a time for the life of the object. When the queue is
    /// empty it checks again every 3 seconds, so a newly queued message can wait up to 3 seconds.
    /// </summary>
    IEnumerator ScrollMsg()
    {
        while (true)
        {
            if (ScrollingMsgList_.Count <= 0)
            {
                yield return new WaitForSeconds(3.0f);
                continue;
            }

            ScrollingPanel_.SetActive(true);
            ScrollingMessage_.text = ScrollingMsgList_[0];
            ScrollingMsgList_.RemoveAt(0);

            // The tweens on the message object are restarted, and the wait below uses their
            // longest duration.
            Utility.ResetAndPlayTweeners(ScrollingMessage_.gameObject, false);
            float dur = Utility.GetMaxTweenerDuration(ScrollingMessage_.gameObject);

            // Each message stays for its longest tween plus one extra second.
            yield return new WaitForSeconds(dur + 1.0f);
            ScrollingMessage_.text = string.Empty;
            // The panel is hidden only when nothing is left; otherwise the next message follows
            // immediately on the next pass.
            if (ScrollingMsgList_.Count <= 0)
            {
                ScrollingPanel_.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Stores the server clock; until this is called, GetServerTime returns default(DateTime),
    /// whose hour is 0.
    /// </summary>
    public static void SetServerTime(System.DateTime time)
    {
        ServerTime = time;
    }

    public static System.DateTime GetServerTime()
    {
        return ServerTime;
    }

    /// <summary>
    /// Has the signature of System.Timers.Timer.Elapsed and moves the stored server time forward
    /// one second per call, so a one-second timer keeps it ticking.
    /// </summary>
    public static void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        ServerTime = ServerTime.AddSeconds(1);
    }

    /// <summary>
    /// Stores the activity award selection in the main_type and sub_type statics.
    /// </summary>
    public static void SetActivityAward(int mainType, int subType)
    {
        main_type = mainType;
        sub_type = subType;
    }

    /// <summary>
    /// Stores the mall item ID and its tag in statics.
    /// </summary>
    public static void SetBuyItemMallId(int itemMallId, int tag)
    {
        item_mall_id = itemMallId;
        item_mall_id_tag = tag;    	   
    }


    /// <summary>
    /// Goes through Instance, because the atlas list is instance state.
    /// </summary>
    public static void SetSprite(UISprite sprite, string spriteName, bool bReset = false)
    {
        Instance.SetCheckSprite(sprite, spriteName, bReset);
    }

    /// <summary>
    /// Quality 1 to 5 pick frame sprites; any other quality hides the sprite through the empty
    /// name.
    /// </summary>
    public static void SetFrameColor(UISprite sprite, int quality)
    {
        switch (quality)
        {
            case 1:
                SetSprite(sprite, "frame_p1");
                break;
            case 2:
                SetSprite(sprite, "frame_p2");
                break;
            case 3:
                SetSprite(sprite, "frame_p3_z");
                break;
            case 4:
                SetSprite(sprite, "frame_p4_z");
                break;
            case 5:
                SetSprite(sprite, "frame_p19");
                break;
            default:
                SetSprite(sprite, string.Empty);
                break;
        }
    }

    /// <summary>
    /// Grade n from 0 to 11 picks "frame_p" followed by n+1; any other grade leaves the sprite
    /// unchanged.
    /// </summary>
    public static void SetHeroFrameColor(UISprite sprite, int grade)
    {
        switch (grade)
        {
            case 0:
                SetSprite(sprite, "frame_p1");
                break;
            case 1:
                SetSprite(sprite, "frame_p2");
                break;
            case 2:
                SetSprite(sprite, "frame_p3");
                break;
            case 3:
                SetSprite(sprite, "frame_p4");
                break;
            case 4:
                SetSprite(sprite, "frame_p5");
                break;
            case 5:
                SetSprite(sprite, "frame_p6");
                break;
            case 6:
                SetSprite(sprite, "frame_p7");
                break;
            case 7:
                SetSprite(sprite, "frame_p8");
                break;
            case 8:
                SetSprite(sprite, "frame_p9");
                break;
            case 9:
                SetSprite(sprite, "frame_p10");
                break;
            case 10:
                SetSprite(sprite, "frame_p11");
                break;
            case 11:
                SetSprite(sprite, "frame_p12");
                break;
        }
    }

    /// <summary>
    /// 设置技能升级界面，称号的颜色
    /// </summary>
    /// <param name="quality"></param> 传入的quality
    /// <returns></returns>
    public static string SetTextColorHex(int quality)
    {
        // Text colours here are keyed from 0 to 4, one lower than SetItemNameColor's 1 to 5; other
        // values give an empty string.
        string hexString = string.Empty;
        
        switch (quality)
        {
            case 0:
                hexString = FontColor.TextColorHex.One;
                break;
            case 1:
                hexString = FontColor.TextColorHex.Two;
                break;
            case 2:
                hexString = FontColor.TextColorHex.Three;
                break;
            case 3:
                hexString = FontColor.TextColorHex.Four;
                break;
            case 4:
                hexString = FontColor.TextColorHex.Five;
                break;
            default:
                break;
        }
        
        return hexString;
    }

    /// <summary>
    /// 刷新称号背景
    /// </summary>
    /// <param name="sprite"></param> UISprite
    /// <param name="quality"></param> quality
    public static void SetTitleBackground(UISprite sprite, int quality)
    {
        // Uses the quality of the first grade row for the given value, so a value with no grade
        // rows throws at [0]. Qualities 0 to 4 pick title backgrounds, and anything else sets
        // "null", which SetCheckSprite keeps as the name.
        int q = GlobalConfig.GetGradeReference(quality)[0].quality;
        switch (q)
        {
            case 0:
                SetSprite(sprite, "top_15");
                break;
            case 1:
                SetSprite(sprite, "top_14");
                break;
            case 2:
                SetSprite(sprite, "top_13");
                break;
            case 3:
                SetSprite(sprite, "top_12");
                break;
            case 4:
                SetSprite(sprite, "top_1");
                break;
            default:
                SetSprite(sprite, "null");
                break;
        }
    }

    /// <summary>
    /// 备用
    /// 刷新英雄名字后面的框的颜色
    /// </summary>
    /// <param name="sprite"></param> UISprite
    /// <param name="quality"></param> quality
    public static void SetHeroFrame(UISprite sprite, int quality)
    {
        // Same lookup and "null" fallback as SetTitleBackground, with stretch frame sprites.
        int q = GlobalConfig.GetGradeReference(quality)[0].quality;
        switch (q)
        {
            case 0:
                SetSprite(sprite, "stretch_by");
                break;
            case 1:
                SetSprite(sprite, "stretch_bl");
                break;
            case 2:
                SetSprite(sprite, "stretch_bn");
                break;
            case 3:
                SetSprite(sprite, "stretch_bz");
                break;
            case 4:
                SetSprite(sprite, "stretch_bc");
                break;
            default:
                SetSprite(sprite, "null");
                break;
        }
    }

    /// <summary>
    /// Quality 1 to 5 set the label colour; other values leave the colour unchanged.
    /// </summary>
    public static void SetItemNameColor(UILabel label, int quality)
    {
        switch (quality)
        {
            case 1:
                label.color = FontColor.TextColor.One;
                break;
            case 2:
                label.color = FontColor.TextColor.Two;
                break;
            case 3:
                label.color = FontColor.TextColor.Three;
                break;
            case 4:
                label.color = FontColor.TextColor.Four;
                break;
            case 5:
                label.color = FontColor.TextColor.Five;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same 1-to-5 keys as the label overload, returned as hex strings; other values give an empty
    /// string.
    /// </summary>
    public static string SetItemNameColor(int quality)
    {
        string hexString = string.Empty;

        switch (quality)
        {
            case 1:
                hexString = FontColor.TextColorHex.One;
                break;
            case 2:
                hexString = FontColor.TextColorHex.Two;
                break;
            case 3:
                hexString = FontColor.TextColorHex.Three;
                break;
            case 4:
                hexString = FontColor.TextColorHex.Four;
                break;
            case 5:
                hexString = FontColor.TextColorHex.Five;
                break;
        }
        return hexString;
    }


    /// <summary>
    /// 设置职业标志
    /// </summary>
    public static void SetOccupation(UISprite sprite, int occupation)
    {
        // Occupation 1 to 8 map to job icons; other values hide the sprite through the empty name.
        switch (occupation)
        {
            case 1:
                SetSprite(sprite, "job_tk");
                break;
            case 2:
                SetSprite(sprite, "job_zs");
                break;
            case 3:
                SetSprite(sprite, "job_ss");
                break;
            case 4:
                SetSprite(sprite, "job_fs");
                break;
            case 5:
                SetSprite(sprite, "job_fz");
                break;
            case 6:
                SetSprite(sprite, "job_ck");
                break;
            case 7:
                SetSprite(sprite, "job_xt");
                break;
            case 8:
                SetSprite(sprite, "job_zb");
                break;
            default:
                SetSprite(sprite, string.Empty);
                break;
        }
    }

    public static string GetOccupation(int occupation)
    {
        // Occupation 1 to 8 map to notice IDs 37 to 42, 47 and 48, with 3 and 4 swapped to 40 and
        // 39; other values give an empty string.
        string str = string.Empty;

        switch (occupation)
        {
            case 1:
                str = GetSysNotice(37);
                break;
            case 2:
                str = GetSysNotice(38);
                break;
            case 3:
                str = GetSysNotice(40);
                break;
            case 4:
                str = GetSysNotice(39);
                break;
            case 5:
                str = GetSysNotice(41);
                break;
            case 6:
                str = GetSysNotice(42);
                break;
            case 7:
                str = GetSysNotice(47);
                break;
            case 8:
                str = GetSysNotice(48);
                break;
        }

        return str;
    }

    /// <summary>
    /// 设置星级
    /// </summary>
    /// <param name="starGameObjcet"></param>
    /// <param name="star"></param>
    public static void SetStarPosition(GameObject starGameObjcet, int star,int vectorY, float distancce)
    {
        // Places a single star at x = -distance × (star - 1). For example, star 3 with distance 20
        // gives x -40. A star outside 1 to 5 leaves the position unchanged.
        switch (star)
        {
            case 1:
                starGameObjcet.transform.localPosition = new Vector3(-distancce * 0, vectorY, 0);
                break;
            case 2:
                starGameObjcet.transform.localPosition = new Vector3(-distancce * 1, vectorY, 0);
                break;
            case 3:
                starGameObjcet.transform.localPosition = new Vector3(-distancce * 2, vectorY, 0);
                break;
            case 4:
                starGameObjcet.transform.localPosition = new Vector3(-distancce * 3, vectorY, 0);
                break;
            case 5:
                starGameObjcet.transform.localPosition = new Vector3(-distancce * 4, vectorY, 0);
                break;
        }
    }


    /// <summary>
    /// Turns an effect array into a list of non-zero entries, each holding the index as Name and
    /// the value as Property.
    /// </summary>
    public static List<ItemProperty> GetPropertyList(int[] effectList)
    {
        List<ItemProperty> propertyList = new List<ItemProperty>();
        // Starting at 1 skips index 0, where GetEffectValue collects slots whose effect type is 0.
        for (int i = 1; i < effectList.Length; ++i)
        {
            if ((int)effectList[i] != 0)
            {
                ItemProperty p = new ItemProperty();
                p.Name = i;
                p.Property = effectList[i];
                propertyList.Add(p);
            }
        }
        return propertyList;
    }

    /// <summary>
    /// 设置符版的图标
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public static string GetRuneIcon(int index)
    {
        // Indexes 0 to 3 map to rune icons; other indexes give an empty string.
        string spriteName = string.Empty;
        switch (index)
        {
            case 0:
                spriteName = "rune_gj_0";
                break;
            case 1:
                spriteName = "rune_wf_0";
                break;
            case 2:
                spriteName = "rune_mf_0";
                break;
            case 3:
                spriteName = "rune_sm_0";
                break;
        }
        return spriteName;
    }

    /// <summary>
    /// Offers an energy purchase while today's purchases are below the VIP limit for type 4,
    /// otherwise shows the limit-reached notice.
    /// </summary>
    public static void ShowBuyEnergyNotice()
    {
        int limit = GetVIPValueByType(4);
        int current = PlayerSys.GetBuyEnergyTimes();
        if (current < limit)
        {
            // The price row is subType current+1. For example, after 2 purchases row 3 is used,
            // and its amount times sub_item_count is shown as the price.
            ConsumptionReference reference = GlobalConfig.GetConsumptionReference(3, current + 1);
            int price = reference.amount * reference.sub_item_count;
            string context = string.Format(GetSysNotice(500013), price, 50);
            UINotice.Instance.BuyThings(context, _OperateType.buyEnergy, false ,-1,-1);
        }
        else
        {
            UINotice.Instance.ShowNotice(GetSysNotice(500018), true, UIWidget.Pivot.Center);
        }
    }

    /// <summary>
    /// Fills the UI slots in order with the quest's non-zero rewards: experience, money, ib,
    /// energy, then items 1 to 4. It stops at awardCount filled slots, hides the unused slots, and
    /// optionally shifts go by 90 units per unused slot.
    /// </summary>
    public static void SetQuestAward(List<UIItem> items, ClientQuest quest, int maxAwardCount, int awardCount, GameObject go = null)
    {
        int hadAwardCount = 0;
        // For example, with exp 100, money 0, ib 50 and awardCount 2: k 0 fills items[0], k 1
        // activates items[1] but skips it, and k 2 fills items[1], which ends the loop.
        for (int k = 0; k < maxAwardCount; k++)
        {
            if (hadAwardCount >= awardCount)
            {
                break;
            }
            items[hadAwardCount].SetActive(true);
            UIItem item = items[hadAwardCount];
            item.SetActive(true);
            QuestReference questRef = quest.Reference;
            ItemReference itemRef = new ItemReference();
            
            switch (k)
            {
                case 0:
                    if (questRef.exp != 0)
                    {
                        item.SetItemNum(questRef.exp, true);
                        item.SetIcon("icon_exp");
                        item.SetIconSize(58, 56);
                        item.SetFrameActive(false);
                        item.SetFragment("null");
                        item.SetIndex(0);
                        hadAwardCount++;
                    }
                    break;

                case 1:
                    if (questRef.money != 0)
                    {
                        item.SetItemNum(questRef.money, true);
                        item.SetIcon("icon_jb");
                        item.SetIconSize(54, 68);
                        item.SetFrameActive(false);
                        item.SetFragment("null");
                        item.SetIndex(1);
                        hadAwardCount++;
                    }
                    break;

                case 2:
                    if (questRef.ib != 0)
                    {
                        item.SetItemNum(questRef.ib, true);
                        item.SetIcon("icon_zs");
                        item.SetIconSize(54,68);
                        item.SetFrameActive(false);
                        item.SetFragment("null");
                        item.SetIndex(2);
                        hadAwardCount++;
                    }
                    break;

                case 3:
                    if (questRef.energy != 0)
                    {
                        item.SetItemNum(questRef.energy, true);
						item.SetIcon( "icon_tl" );
                        item.SetIconSize(54, 68);
                        item.SetFrameActive(false);
                        item.SetFragment("null");
                        item.SetIndex(3);
                        hadAwardCount++;
                    }
                    break;

                case 4:
                    if (questRef.item1 != 0)
                    {
                        itemRef = GlobalConfig.GetItemReference(questRef.item1);
                        item.SetItemNum(questRef.item1_count, true);
                        item.SetFrameActive(true);
                        item.SetItem(itemRef);
						item.SetIconSize( 44, 44 );
						item.SetFrameSize( 50, 50 );
                        item.SetIndex(4);
                        hadAwardCount++;
                    }
                    break;

                case 5:
                    if (questRef.item2 != 0)
                    {
                        itemRef = GlobalConfig.GetItemReference(questRef.item2);
                        item.SetItemNum(questRef.item2_count, true);
                        item.SetFrameActive(true);
                        item.SetItem(itemRef);
						item.SetIconSize( 44, 44 );
						item.SetFrameSize( 50, 50 );
                        item.SetIndex(5);
                        hadAwardCount++;
                    }
                    break;

                case 6:
                    if (questRef.item3 != 0)
                    {
                        itemRef = GlobalConfig.GetItemReference(questRef.item3);
                        item.SetItemNum(questRef.item3_count, true);
                        item.SetFrameActive(true);
                        item.SetItem(itemRef);
						item.SetIconSize( 44, 44 );
						item.SetFrameSize( 50, 50 );
                        item.SetIndex(6);
                        hadAwardCount++;
                    }
                    break;

                case 7:
                    if (questRef.item4 != 0)
                    {
                        itemRef = GlobalConfig.GetItemReference(questRef.item4);
                        item.SetItemNum(questRef.item4_count, true);
                        item.SetFrameActive(true);
                        item.SetItem(itemRef);
						item.SetIconSize( 44, 44 );
						item.SetFrameSize( 50, 50 );
                        item.SetIndex(7);
                        hadAwardCount++;
                    }
                    break;

                default:
                    break;
            }
        }
        if (go != null)
        {
            // The offset counts against the whole items list. For example, 5 slots with 2 rewards
            // shift go by 180.
            go.transform.localPosition = new Vector3((items.Count - hadAwardCount) * 90, 0, 0);
        }

        // Slots from the filled count up to awardCount are hidden, including a slot that was
        // activated for a zero reward.
        for (int i = hadAwardCount; i < awardCount; ++i)
        {
            items[i].SetActive(false);
        }

    }

    /// <summary>
    /// Shows one configured award in a UI slot. The amount is always set, and the type picks the
    /// icon, using the same codes as RewardType.
    /// </summary>
    public static void SetAward(UIItem item, int awardType, int type, int index)
    {
        proto.AwardReference sectionAward = GlobalConfig.GetAwardReference(awardType, type, index);
        // A type with no case below, such as hero type 9, gets only the amount; only type 1 also
        // activates the slot.
        item.SetItemNum(sectionAward.amount, false);
        switch (type)
        {
            case 1:
                ItemReference itemRef = GlobalConfig.GetItemReference(sectionAward.refid);
                item.SetItem(itemRef);
                item.SetIconSize(45, 45);
                item.SetFrameActive(true);
                item.SetActive(true);
                break;

            case 2:
                item.SetIcon("icon_jb");
                item.SetIconSize(45, 56);
                item.SetFragment("null");
                item.SetFrameActive(false);
                break;

            case 3:
                item.SetIcon("icon_zs");
                item.SetIconSize(45, 56);
                item.SetFragment("null");
                item.SetFrameActive(false);
                break;


            case 5:
                item.SetIcon("icon_ldb");
                item.SetIconSize(52, 52);
                item.SetFragment("null");
                item.SetFrameActive(false);
                break;
            case 6:
                item.SetIconSize(45, 56);
                item.SetIcon("icon_tl");
                item.SetFragment("null");
                item.SetFrameActive(false);
                break;

            case 7:
                item.SetIcon("icon_exp");
                item.SetIconSize(48, 45);
                item.SetFragment("null");
                item.SetFrameActive(false);
                break;

            case 12:
                item.SetIcon("icon_jjd");
                item.SetIconSize(42,38);
                item.SetFragment("null");
                item.SetFrameActive(false);
                break;

            case 14:
                item.SetIcon("icon_zqwz");
                item.SetIconSize(42,38);
                item.SetFragment("null");
                item.SetFrameActive(false);
                break;
        }
    }

    //获取当前的章节
    public static proto.SectionReference GetSection(int section)
    {
        // Returns the opened section with the highest ID in the given chapter's list.
        int nextSceneRefId = -1;
        List<proto.SectionReference> allSectionList = GlobalConfig.GetAllSectionReferenceList(section);
        for (int k = 0; k < allSectionList.Count; ++k)
        {
            bool bOpened = PlayerSys.IsSectionOpened(allSectionList[k].id);
            if (bOpened && nextSceneRefId < allSectionList[k].id)
            {
                nextSceneRefId = allSectionList[k].id;
            }
        }

        // When no section in the list is opened, the lookup runs with ID -1.
        SectionReference curSectionRef = GlobalConfig.GetSectionReference(nextSceneRefId);

        return curSectionRef;
    }


    /// <summary>
    /// Currency codes follow CheckConsumption: 1 gold, 2 coins, 3 hero points, 5 abysm coin, 6
    /// colosseum score, 7 arena coin, 9 strongest-king points. Types 3 and 6 share an icon, the
    /// explicit width and height replace any size from bReset, and unlisted types leave the sprite
    /// unchanged.
    /// </summary>
    public static void SetCurrency(UISprite sprite, int currency_type)
    {
        switch (currency_type)
        {
            case 1:
                SetSprite(sprite, "icon_jb", false);
                sprite.width = 43;
                sprite.height = 55;
                break;

            case 2:
                SetSprite(sprite, "icon_zs", false);
                sprite.width = 43;
                sprite.height = 58;
                break;

            case 3:
                SetSprite(sprite, "icon_ldb", true);
                sprite.width = 40;
                sprite.height = 40;
                break;

            case 5:
                SetSprite(sprite, "icon_syb", true);
                sprite.width = 40;
                sprite.height = 40;
                break;

            case 7:
                SetSprite(sprite, "icon_jjd", true);
                sprite.width = 40;
                sprite.height = 40;
                break;

            case 6:
                SetSprite(sprite, "icon_ldb", true);
                sprite.width = 40;
                sprite.height = 40;
                break;
            case 9:
                SetSprite(sprite, "icon_zqwz", true);
                sprite.width = 40;
                sprite.height = 40;
                break;
        }		
    }

    /// <summary>
    /// Colours the price label by whether the matching balance covers it, using the same currency
    /// codes; an unknown type leaves the colour unchanged.
    /// </summary>
    public static void SetPriceColor(UILabel label, int price, int currency_type)
    {
        switch (currency_type)
        {
            case 1:
                label.color = PackageSys.GetGold() >= price ? FontColor.Enough : FontColor.NotEnough;
                break;

            case 2:
                label.color = PackageSys.GetCoins() >= price ? FontColor.Enough : FontColor.NotEnough;
                break;
            case 3:
                label.color = PlayerSys.GetHeroPoint() >= price ? FontColor.Enough : FontColor.NotEnough;
                break;
            case 5:
                label.color = AbysmSys.AbysmCoin >= price ? FontColor.Enough : FontColor.NotEnough;
                break;

            case 7:
                label.color = ArenaSys.ArenaCoin >= price ? FontColor.Enough : FontColor.NotEnough;
                break;
            case 6:
                label.color = ColosseumSys.ColosseumScore >= price ? FontColor.Enough : FontColor.NotEnough;
                break;
            case 9:
                label.color = StrongestKingSys.Points >= price ? FontColor.Enough : FontColor.NotEnough;
                break;
        }
    }

    /// <summary>
    /// Same test as SetPriceColor with a different colour pair.
    /// </summary>
    public static void SetCurrencyColor(UILabel label, int currency_type, int price)
    {
        switch (currency_type)
        {
            case 1:
                label.color = PackageSys.GetGold() >= price ? FontColor.BlackGreen : FontColor.Red;
                break;

            case 2:
                label.color = PackageSys.GetCoins() >= price ? FontColor.BlackGreen : FontColor.Red;
                break;
            case 3:
                label.color = PlayerSys.GetHeroPoint() >= price ? FontColor.BlackGreen : FontColor.Red;
                break;
            case 5:
                label.color = AbysmSys.AbysmCoin >= price ? FontColor.BlackGreen : FontColor.Red;
                break;

            case 7:
                label.color = ArenaSys.ArenaCoin >= price ? FontColor.BlackGreen : FontColor.Red;
                break;
            case 6:
                label.color = ColosseumSys.ColosseumScore >= price ? FontColor.BlackGreen : FontColor.Red;
                break;
            case 9:
                label.color = StrongestKingSys.Points >= price ? FontColor.BlackGreen : FontColor.Red;
                break;
        }
    }

	/// <summary>
	/// 是否显示装备强化红点提醒玩家以提醒
	/// </summary>
	public static bool CheckHintEquip( ClientRole role )
	{
		// True as soon as one equipped item can be upgraded: a next grade exists, all of its item
		// costs are covered, and the role meets that grade's level and grade limits.
		bool bShowRedPoint = false;
		ClientItem[] equips = role.Equips;
		int grade;
		int id;
		ClientItem equip;
		EquipGradeReference reference;
		EquipGradeReference nextReference;

		List<EquipGradeReference> refList;

		for (int i = 0; i < equips.Length; i++)
		{
			if (equips[i] == null)
			{
				continue;
			}
			grade = equips[i].Level;
			id = equips[i].Id;
			reference = GlobalConfig.GetEquipGradeReference( id, grade );
			refList = GlobalConfig.GetEquipGradeReference(reference.refid);
			equip = equips[i];
			reference = GlobalConfig.GetEquipGradeReference(equip.Id, equip.Level);
			if (reference.nextrefid > 0)
			{
				// When the next row keeps the same refid, the upgrade stays in the same line at
				// level+1; otherwise it moves to the new refid at level 0. For example, refid 10
				// at level 4 with nextrefid 10 reads row (10, 5).
				nextReference = GlobalConfig.GetEquipGradeReference(reference.nextrefid, reference.refid == reference.nextrefid ? equip.Level + 1 : 0);
				bool bEnough = true;
				// A cost counts only when both its item ID and amount are positive; the checks
				// stop at the first cost that is not covered.
				if (nextReference.cost_refid1 > 0 && nextReference.cost_num1 > 0)
				{
					bEnough = PackageSys.SingleCountEnough(nextReference.cost_refid1, nextReference.cost_num1);
				}
				if (bEnough && nextReference.cost_refid2 > 0 && nextReference.cost_num2 > 0)
				{
					bEnough = PackageSys.SingleCountEnough(nextReference.cost_refid2, nextReference.cost_num2);
				}
				if (bEnough && nextReference.cost_refid3 > 0 && nextReference.cost_num3 > 0)
				{
					bEnough = PackageSys.SingleCountEnough(nextReference.cost_refid3, nextReference.cost_num3);
				}
				// Each equip overwrites the flag, and the loop stops on the first true.
				bShowRedPoint = bEnough && role.Level >= nextReference.levellimit && role.Grade >= nextReference.gradelimit;
			}

			if (bShowRedPoint)
			{
				break;	
			}
		}

		return bShowRedPoint;
	}

	/// <summary>
	/// 是否显示符文强化红点提醒玩家以提醒
	/// </summary>
	public static bool CheckHintRune( ClientRole role )
	{
		// True when an empty rune slot has a matching rune or enough fragments to merge one, and
		// the role's level reaches the rune's required level.
		bool bShowRedPoint = false;
		ClientItem[] runes = role.Runes;
		List<GradeReference> list = GlobalConfig.GetGradeReference( role.Grade + 1 );
		// The grade rows for Grade+1 are sorted in place, so slot i is matched with the i-th row
		// in comparer order.
		list.Sort(new GradeReferenceCompare());
		for ( int i = 0;i < runes.Length;i++)
		{
			// Only empty slots that have a row at the same position are checked.
			if (runes[i] == null && i < list.Count)
			{
				ClientItem rune = new ClientItem(list[i].cost_refid);
				bool haveRune = PackageSys.GetRuneCount(rune.Id) > 0;

				ClientItem findFragmentToMerge = PackageSys.GetRuneFragment(rune.Id);
				// A fragment counts as mergeable when its count reaches the fragment item's
				// effect2_value.
				bool haveFragment = (findFragmentToMerge != null && PackageSys.GetCount(findFragmentToMerge.Id) >= findFragmentToMerge.Reference.effect2_value);
				ItemReference reference = GlobalConfig.GetItemReference(list[i].cost_refid);
				bool bLevelEnough = role.Level >= reference.role_level;
				if (haveRune)
				{
					bShowRedPoint = bLevelEnough;
				}
				else if (!haveRune && haveFragment)
				{
					bShowRedPoint = bLevelEnough;
				}
			}

			if (bShowRedPoint)
			{
				break;	
			}
		}

		return bShowRedPoint;
	}

	/// <summary>
	/// 是否显示英雄碎片列表里面的红点提醒玩家以提醒
	/// </summary>
	public static bool CheckHintSoulStone( ClientRole role )
	{
		// True when the role's fragment count reaches the misc type-15 amount for the next star; a
		// missing row gives false.
		bool bShowRedPoint = false;

		ClientItem soulStone = PackageSys.GetHeroFragment( role.Id );

		int count = soulStone == null ? 0 : PackageSys.GetCount( soulStone.Id );

		// For example, a 2-star role reads the row for star 3, and 30 fragments against an amount
		// of 30 is enough.
		MiscReference reference = GlobalConfig.GetMiscReference( 15, role.Star + 1 );

		if (reference != null && count >= reference.amount)
		{
			bShowRedPoint = true;
		}

		return bShowRedPoint;
	}

	/// <summary>
	/// 检查所有卡牌的星级并存到migraionIndexList
	/// </summary>
	public static int CheckAllRolesSoulStone()
	{
		// Returns the index, in RoleListCompare order, of the first role whose fragments are
		// enough to raise its star; -1 when none are.
		ClientRole[] roles= PlayerSys.GetAllRoles();
		List<ClientRole> roleList = new List<ClientRole>();
		for (int i = 0; i < roles.Length; ++i)
		{
			ClientRole role = roles[i];
			if (role == null)
			{
				continue;
			}
			
			roleList.Add( role );
		}
		
		// The returned index only makes sense for a list sorted the same way and with nulls
		// removed first.
		roleList.Sort(new RoleListCompare());
		
		for ( int i = 0;i < roleList.Count;i++)
		{
			ClientRole role = roleList[i];

			if (role == null)
			{
				continue;
			}

			ClientItem soulStone = PackageSys.GetHeroFragment(role.Id);
			int count = soulStone == null ? 0 : PackageSys.GetCount(soulStone.Id);
			
			MiscReference reference = GlobalConfig.GetMiscReference(15, role.Star + 1);
			
			if (reference != null && count >= reference.amount)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// 是否显示符文强化红点提醒玩家以提醒
	/// </summary>
	public static bool CheckHintDraug( ClientRole role )
	{
		// True only for a role that has no draug data yet and has reached the role level set on
		// the function row of type 12.
		bool bShowRedPoint = false;

		if (role.DraugData == null)
		{
			int funcRoleLevel = GlobalConfig.GetFunctionParmReferenceByType(12).rolelevel;
			if (role.Level >= funcRoleLevel)
			{
				bShowRedPoint = true;
			}
		}

		return bShowRedPoint;
	}

	/// <summary>
	/// 是否显示进阶红点提醒玩家以提醒
	/// </summary>
	public static bool CheckHintAdvance( ClientRole role )
	{
		// True only when every rune slot is filled, a grade row exists for Grade+1, that row's
		// level limit does not exceed the level table size, and the role's level reaches the
		// limit.
		bool bShowRedPoint = true;
		bool bAllOpen = true;

		ClientItem[] roleRunes = role.Runes;
		
		foreach ( ClientItem rune in roleRunes )
		{
			if (rune == null)
			{
				bAllOpen = false;
				break;
			}
		}
		
		if (bAllOpen)
		{
			List<GradeReference> referenceList = GlobalConfig.GetGradeReference(role.Grade + 1);
			if (referenceList.Count == 0 || referenceList == null)
			{
				Debug.Log("可进阶英雄品阶超出表内总阶数错误!");
				return false;
			}
			// A level limit beyond the level table cannot be reached, so no hint is shown for it.
			if (referenceList[0].levellimit <= GlobalConfig.GetLevelUpReferenceCount())
			{
				//获得等级小于本阶限制等级时显示提示
				if (referenceList[0].levellimit > role.Level)
				{
					bShowRedPoint = false;
				}
			}
			else
			{
				bShowRedPoint = false;
			}
		}
		else
		{
			bShowRedPoint = false;
		}

		return bShowRedPoint;
	}

	/// <summary>
	/// 获取没有的英雄碎片
	/// </summary>
	/// <returns></returns>
	public static List<ClientRoleFragment> GetHeroSouls()
	{
		// Builds a fragment entry for every role the player does not own. Count is 0 and Index -1
		// when no fragment of that role is in the package.
		List<ClientRoleFragment> result = new List<ClientRoleFragment>();
		List<RoleReference> refs = GlobalConfig.GetNotHaveRoleReference();
		for (int i = 0; i < refs.Count; ++i)
		{
			RoleReference reference = refs[i];
			ClientRoleFragment fragment = new ClientRoleFragment();
			fragment.Id = reference.id;
			fragment.Reference = reference;
			ClientItem heroFragment = PackageSys.GetHeroFragment(reference.id);
			fragment.Count = heroFragment == null ? 0 : PackageSys.GetCount(heroFragment.Id);
			fragment.Index = heroFragment == null ? -1 : PackageSys.GetFirstIndex(heroFragment.Id);
			result.Add(fragment);
		}
		return result;
	}

    /// <summary>
    /// Returns the live list, so changes made by callers affect sprite lookups in SetCheckSprite.
    /// </summary>
    public List<UIAtlas> GetAtlasList()
    {
        return AtlastList;
    }

    public void InitAtalsList()
    {
        // Adds ten atlases from the FrontAsset bundle in a fixed order, which is the lookup
        // priority of SetCheckSprite. Calling it again appends the same atlases again.
        AssetBundle ui = AssetLoader.GetBundle("res/ui/FrontAsset.ui");
        GameObject item = ui.Load("Item", typeof(GameObject)) as GameObject;
        AtlastList.Add(item.GetComponent<UIAtlas>());
        GameObject head = ui.Load("Head", typeof(GameObject)) as GameObject;
        AtlastList.Add(head.GetComponent<UIAtlas>());

        GameObject skill = ui.Load("Skill", typeof(GameObject)) as GameObject;
        AtlastList.Add(skill.GetComponent<UIAtlas>());

        GameObject ui3 = ui.Load("UI_3.0", typeof(GameObject)) as GameObject;
        AtlastList.Add(ui3.GetComponent<UIAtlas>());
		GameObject headNpc = ui.Load("HeadNpc", typeof(GameObject)) as GameObject;
		AtlastList.Add(headNpc.GetComponent<UIAtlas>());

        GameObject skillIconPart2 = ui.Load("SkillIconPart2", typeof(GameObject)) as GameObject;
        AtlastList.Add(skillIconPart2.GetComponent<UIAtlas>());

        GameObject ui3_2 = ui.Load("UI_3.0Part2", typeof(GameObject)) as GameObject;
        AtlastList.Add(ui3_2.GetComponent<UIAtlas>());

        GameObject bigImage = ui.Load("BigImage", typeof(GameObject)) as GameObject;
        AtlastList.Add(bigImage.GetComponent<UIAtlas>());

        GameObject bigImage2 = ui.Load("BigImage2", typeof(GameObject)) as GameObject;
        AtlastList.Add(bigImage2.GetComponent<UIAtlas>());

        GameObject bigImage3 = ui.Load("BigImage3", typeof(GameObject)) as GameObject;
        AtlastList.Add(bigImage3.GetComponent<UIAtlas>());
    }

    public RenderTexture GetUIRenderTargetTextexture()
    {
        return RoleRenderTargetTexture;
    }

    /// <summary>
    /// 获取技能详细说明文字
    /// <para>技能详细描述和英雄详细里的技能图标的详细描述不一样</para>
    /// </summary>
    /// <param name="skill">技能数据</param>
    /// <param name="showEffect">是否显示项目特效</param>
    /// <returns></returns>
    public string GenerateSkillDetailDesc(ClientSkill skill, string color = null, string otherColor = null, bool showEffect = true)
    {
        // Builds a multi-line NGUI description of a skill at its level. Self or friend skills get
        // damage and effect lines, enemy skills get an attribute line, and a buff adds its value
        // and duration. color opens plain text, otherColor opens numbers, and each part is closed
        // with "[-]".
        string str = string.Empty;
        SkillReference reference = skill.Reference;

        if (skill.Level == 0)
        {
            // A level of 0 is written back to the skill as 1, so the caller's skill object is
            // changed.
            skill.Level = 1;
        }

        // For a single-target attack the damage line is shown whenever showEffect is set; for a
        // range attack only when damage_grow × level is positive.
        if (reference.caster_type == (int)SkillReference.TargetType.SELF || reference.caster_type == (int)SkillReference.TargetType.FRIEND)
        {
            string skillDamageInfo = string.Empty;

            if (reference.skill_type == (int)SkillReference.SkillType.ATTACK_SINGLE && showEffect)
            {
                skillDamageInfo += color + GetSysNotice(400100) + otherColor + reference.damage_grow * skill.Level;
            }
            else if (reference.skill_type == (int)SkillReference.SkillType.ATTACK_RANGE)
            {
                int damage = reference.damage_grow * skill.Level;
                if (damage > 0 && showEffect)
                {
                    skillDamageInfo += color + GetSysNotice(400101) + otherColor + reference.damage_grow * skill.Level;
                }
            }

            // Damage text is closed and ended with a line break before the effect line is added.
            if (skillDamageInfo != string.Empty)
            {
                skillDamageInfo += "[-]\n";
            }

            if (reference.effect_type != (int)SkillReference.EffectType.INVALID)
            {
                // The comma is added only when the text so far is exactly "[-]\n".
                skillDamageInfo += (skillDamageInfo == "[-]\n") ? color + "," + "[-]" : string.Empty;

                int value = reference.effect_value + reference.effect_valve_grow * skill.Level;
                string skillInfo = GetSkillEffectDesc(value, reference.effect_type, color, otherColor);
                if (!string.IsNullOrEmpty(skillInfo))
                {
                    skillDamageInfo += color + skillInfo + "[-]\n";
                }
            }

            // With no damage or effect text, a bare "[-]\n" stands in; the buff section removes it
            // when a buff exists.
            if (skillDamageInfo == string.Empty)
            {
                skillDamageInfo = "[-]\n";
            }

            str += skillDamageInfo;
        }

        // Enemy skills show the attribute name, notice 600020 and the attribute value from
        // GetSkillAttrValueString.
        if (reference.caster_type == (int)SkillReference.TargetType.ENEMY)
        {
            str += color + GetItemEffect(reference.attr_type) + GetSysNotice(600020) + otherColor + GetSkillAttrValueString(skill) + "[-]\n";
        }

        // Only buff1 is described, and the placeholder line is dropped first so the buff text
        // starts the description.
        if (reference.buff1 != 0)
        {
            // This clears str only when it is exactly the placeholder, so real damage or attribute
            // text is kept.
            if (str == "[-]\n")
            {
                str = string.Empty;
            }

            string skillBuffInfo = string.Empty;
            BuffReference buff = GlobalConfig.GetBuffReference(reference.buff1);

            double value = buff.effect1 + buff.effect1_grow * skill.Level;
            // Buff time is stored in milliseconds and shown in seconds with one decimal. For
            // example, 3000 plus 250 × 4 at level 4 shows 4.
            double time = System.Math.Round((buff.time + buff.time_grow * skill.Level) / 1000.0f, 1);
            skillBuffInfo += color + buff.comment + "[-]";
            value = System.Math.Abs(value);
            // Percentage buffs store hundredths of a percent. For example, 1000 plus 50 × 4 gives
            // 1200, shown as 12 followed by "%".
            if (buff.percentage)
            {
                value = System.Math.Round(value / 100, 1);
            }
            if (value > 0)
            {
                skillBuffInfo += otherColor + value + "[-]";
            }
            if (buff.percentage)
            {
                skillBuffInfo += otherColor + "%[-]";
            }

            // Self-and-friend skills show no duration; all others fill notice 400102 with the
            // seconds.
            if (reference.caster_type != (int)SkillReference.TargetType.SELF_AND_FRIEND)
            {
                skillBuffInfo += color + string.Format(GetSysNotice(400102), otherColor + time + "[-]");
            }

            if (skillBuffInfo != null)
            {
                skillBuffInfo += "[-]\n";
            }

            str += skillBuffInfo;
        }

        return str;
    }

    /// <summary>
    ///依据skill表和skillGrode表生成技能详细描述
    /// </summary>
    /// <returns></returns>
    public string GenerateSkillDetailDesc(SkillReference skill, string color = null, string otherColor = null, bool showEffect = true)
    {
        // Same layout as the ClientSkill overload, but every level term is fixed at 1, so it
        // describes a skill at level 1 straight from the table row.
        string str = string.Empty;

        if (skill.caster_type == (int)SkillReference.TargetType.SELF || skill.caster_type == (int)SkillReference.TargetType.FRIEND)
        {
            string skillDamageInfo = string.Empty;

            if (skill.skill_type == (int)SkillReference.SkillType.ATTACK_SINGLE && showEffect)
            {
                skillDamageInfo += color + GetSysNotice(400100) + otherColor + skill.damage_grow * 1;
            }
            else if (skill.skill_type == (int)SkillReference.SkillType.ATTACK_RANGE)
            {
                int damage = skill.damage_grow * 1;
                if (damage > 0 && showEffect)
                {
                    skillDamageInfo += color + GetSysNotice(400101) + otherColor + skill.damage_grow * 1;
                }
            }

            if (skillDamageInfo != string.Empty)
            {
                skillDamageInfo += "[-]\n";
            }

            if (skill.effect_type != (int)SkillReference.EffectType.INVALID)
            {
                skillDamageInfo += (skillDamageInfo == "[-]\n") ? color + "," + "[-]" : string.Empty;

                int value = skill.effect_value + skill.effect_valve_grow * 1;
                string skillInfo = GetSkillEffectDesc(value, skill.effect_type, color, otherColor);
                if (!string.IsNullOrEmpty(skillInfo))
                {
                    skillDamageInfo += color + skillInfo + "[-]\n";
                }
            }

            if (skillDamageInfo == string.Empty)
            {
                skillDamageInfo = "[-]\n";
            }
            str += skillDamageInfo;
        }

        if (skill.caster_type == (int)SkillReference.TargetType.ENEMY)
        {
            str += color + GetItemEffect(skill.attr_type) + GetSysNotice(600020) + otherColor + GetSkillAttrValueString(skill) + "[-]\n";
        }

        if (skill.buff1 != 0)
        {
            if (str == "[-]\n")
            {
                str = string.Empty;
            }

            string skillBuffInfo = string.Empty;
            BuffReference buff = GlobalConfig.GetBuffReference(skill.buff1);

            double value = buff.effect1 + buff.effect1_grow * 1;
            double time = System.Math.Round((buff.time + buff.time_grow * 1) / 1000.0f, 1);
            skillBuffInfo += color + buff.comment + "[-]";
            value = System.Math.Abs(value);
            if (buff.percentage)
            {
                value = System.Math.Round(value / 100, 1);
            }
            if (value > 0)
            {
                skillBuffInfo += otherColor + value + "[-]";
            }
            if (buff.percentage)
            {
                skillBuffInfo += otherColor + "%[-]";
            }

            if (skill.caster_type != (int)SkillReference.TargetType.SELF_AND_FRIEND)
            {
                skillBuffInfo += color + string.Format(GetSysNotice(400102), otherColor + time + "[-]");
            }

            if (skillBuffInfo != null)
            {
                skillBuffInfo += "[-]\n";
            }

            str += skillBuffInfo;
        }

        return str;
    }


    public string GetSkillAttrValueString(ClientSkill skill)
    {
        // HP, ATK, DEF, TEC and SKL_DMG show the raw value; every other attribute is in hundredths
        // of a percent. For example, 500 plus 50 × 3 at level 3 gives 650, shown as "6.5%" for a
        // percentage type.
        int value = skill.Reference.attr_value + skill.Reference.attr_valve_grow * skill.Level;
        switch (skill.Reference.attr_type)
        {
            //part 1
            case (int)AttrType.HP:
            case (int)AttrType.ATK:
            case (int)AttrType.DEF:
            case (int)AttrType.TEC:
            case (int)AttrType.SKL_DMG: //value: percent
                return value.ToString();

            //parts 2
            default:
                return System.Math.Round(value / 100.0f, 1) + "%";
        }
    }

    /// <summary>
    /// 判断斯特朗格王座四个时间段是否开放
    /// </summary>
    /// <returns></returns>
    public static bool IsOpenStrongest()
    {
        // True when the server hour falls inside any opening window of type 9.
        List<OpenTimeReference> referenceList = GlobalConfig.GetOpenTimeReferencesByType(9);
        DateTime time = GetServerTime();
        foreach (OpenTimeReference reference in referenceList)
        {
            // Both ends are whole hours and inclusive. For example, start 12 and end 13 is open
            // from 12:00 to 13:59.
            if (time.Hour >= reference.starttime && time.Hour <= reference.endtime)
            {
                return true;
            }
        }

        return false;
    }

	
	public string GetSkillAttrValueString( proto.SkillReference skill )
	{
		// Table-row version of the attribute text at level 1, with the same split between raw and
		// percentage types.
		int value = skill.attr_value + skill.attr_valve_grow * 1;
		switch (skill.attr_type)
		{
			//part 1
			case (int)AttrType.HP:
			case (int)AttrType.ATK:
			case (int)AttrType.DEF:
			case (int)AttrType.TEC:
			case (int)AttrType.SKL_DMG: //value: percent
				return value.ToString();
				
				//parts 2
			default:
				return System.Math.Round(value / 100.0f, 1) + "%";
		}
	}

    public string GetSkillTypeString(SkillReference skillProp)
    {
        // Maps the caster type to notices 81 to 84; other types give an empty string.
        switch (skillProp.caster_type)
        {
            case (int)SkillReference.TargetType.SELF:
                return GetSysNotice(81);
            case (int)SkillReference.TargetType.ENEMY:
                return GetSysNotice(82);
            case (int)SkillReference.TargetType.SELF_AND_FRIEND:
                return GetSysNotice(83);
            case (int)SkillReference.TargetType.FRIEND:
                return GetSysNotice(84);
            default:
                return string.Empty;
        }
    }

    public string SetSkillType(SkillReference skillProp)
    {
        // Maps the caster type to icon names; other types give an empty string.
        switch (skillProp.caster_type)
        {
            case (int)SkillReference.TargetType.SELF:
                return "icon_skill_01";
            case (int)SkillReference.TargetType.ENEMY:
                return "icon_skill_03";
            case (int)SkillReference.TargetType.SELF_AND_FRIEND:
                return "icon_skill_04";
            case (int)SkillReference.TargetType.FRIEND:
                return "icon_skill_02";
            default:
                return string.Empty;
        }
    }

    private string GetSkillEffectDesc(int value, int effectType, string color, string otherColor)
    {
        // Fills the effect's format notice, 400200 plus the effect type, with the value. Most
        // control effects show value/100 as a percentage, poison and burn show the raw value, and
        // ghost takes no argument.
        switch (effectType)
        {
            case (int)SkillReference.EffectType.NUMBNESS:
            case (int)SkillReference.EffectType.FROZEN:
            case (int)SkillReference.EffectType.SILENT:
            case (int)SkillReference.EffectType.SLUGGISH:
            case (int)SkillReference.EffectType.SLEEP:
            case (int)SkillReference.EffectType.BLOCK:
            case (int)SkillReference.EffectType.WEAK:
            case (int)SkillReference.EffectType.DUTIFUL:
                // For example, a value of 2500 is shown as "25%" inside the notice.
                return color + string.Format(GetSysNotice(400200 + effectType), otherColor + System.Math.Round(value / 100.0f, 1) + "%[-]");
            case (int)SkillReference.EffectType.FLY:
                // Fly takes a second argument that is always shown as 10%.
                return color + string.Format(GetSysNotice(400200 + effectType), otherColor + System.Math.Round(value / 100.0f, 1) + "%[-]", otherColor + "10%[-]");
            case (int)SkillReference.EffectType.POISON:
            case (int)SkillReference.EffectType.BURN:
                // For poison and burn the raw value is followed by color rather than "[-]", so the
                // text after it stays in the plain colour.
                return color + string.Format(GetSysNotice(400200 + effectType), otherColor + value + color);
            case (int)SkillReference.EffectType.GHOST:
                return color + GetSysNotice(400200 + effectType);
            default:
                return string.Empty;
        }
    }
    public static void SetMultiple(UISprite sprite, int multiple)
    {
        // Multiples 2 to 5 show their badge sprite, 1 sets "null", and any other value leaves the
        // sprite unchanged.
        switch (multiple)
        {
            case 1:
                SetSprite(sprite, "null");
                break;
            case 2:
                SetSprite(sprite, "art_bj2");
                break;
            case 3:
                SetSprite(sprite, "art_bj3");
                break;
            case 4:
                SetSprite(sprite, "art_bj4");
                break;
            case 5:
                SetSprite(sprite, "art_bj5");
                break;
        }
    }

	public string GetRandomName()
	{
		// Builds a name from the cached lists: a surname, then two given-name parts from the male
		// or female lists. It needs InitRandomNameLib to have finished.
		string result = string.Empty;
		// The upper bound Length-1 is excluded, so the last entry of each list, often the empty
		// one after a trailing CRLF, is never picked; a one-entry list gives Range(0, 0), which
		// returns 0.
		result += FamilyNameList_[UnityEngine.Random.Range(0, FamilyNameList_.Length-1)];		

		bool bMale = ( UnityEngine.Random.Range( 0, 2 ) != 0);

		if (bMale)
		{
			result += MaleNameList1_[UnityEngine.Random.Range(0, MaleNameList1_.Length-1)];
			result += MaleNameList2_[UnityEngine.Random.Range(0, MaleNameList2_.Length-1)];
		}
		else
		{
			result += FemaleNameList1_[UnityEngine.Random.Range(0, FemaleNameList1_.Length - 1)];
			result += FemaleNameList2_[UnityEngine.Random.Range(0, FemaleNameList2_.Length - 1)];
		}

		return result;
	}
    /// <summary>
    /// Returns null before the first level that builds cameras.
    /// </summary>
    public static GameObject GetModelCamera()
    {
        return ModelCamera;
    }

    public static GameObject GetRenderTextureCamera()
    {
        return RenderTextureCamera;
    }


    /// <summary>
    /// 播放特效 
    /// </summary>
    /// <param name="path">特效路径</param>
    /// <param name="uiPosition">播放的位置</param>
    /// <returns></returns> 
    public static GameObject PlayUIEffect(string path, Vector3 uiPosition)
    {
        // Spawns an effect where a UI element appears on screen, rendered by ModelCamera. The UI
        // position is converted to viewport coordinates with the UI camera, then back to world
        // coordinates with ModelCamera.
        GameObject effct = AssetLoader.PlayEffect(path);
        if (effct == null)
        {
            return null;
        }

        Vector3 viewportPosition = uiPosition;
        // The z of 14 sets the depth the conversion carries through, which is the effect's
        // distance from the camera.
        viewportPosition.z = 14f;
        Vector3 originEffectPosition = UIManager.Current.UICamera.WorldToViewportPoint(viewportPosition);
        
        // ModelCamera must exist here; it is created only for levels other than loading and login.
        viewportPosition = ModelCamera.camera.ViewportToWorldPoint(originEffectPosition);

        effct.transform.localScale = Vector3.one;
        effct.transform.parent = ModelCamera.transform;
        effct.transform.position = viewportPosition;
        effct.transform.localEulerAngles = Vector3.zero;
        // The Player layer is the only layer ModelCamera renders, so the effect shows only through
        // that camera.
        Utility.SetLayerRecursively(effct, "Player");

        return effct;
    }

    public static string GetHeadIconName()
    {
        // IDs of 605000 and above name their icon through a system notice; lower IDs use the role
        // table's icon.
        string iconName = string.Empty;
        int headId = PlayerSys.GetHeadIconId();
        // For example, 605002 returns the text of notice 605002, while a role ID reads that role's
        // icon_res.
        if (headId >= 605000)
        {
            iconName = GetSysNotice(headId);
            return iconName;		
        }

        RoleReference refrence = GlobalConfig.GetRoleReference(headId);
        iconName = refrence.icon_res;
        return iconName;
    }

    public static int GetRandomHeadIconId()
    {
        // Picks one of the four IDs from 605000 to 605003.
        List<int> headIconList = new List<int>();
        for (int i = 605000; i <= 605000 + 3; i++)
        {
            headIconList.Add(i);
        }

        // Int Range excludes the upper bound and returns 0 to 3, so the index check below only
        // clamps a value that should not occur.
        int index = UnityEngine.Random.Range(0, headIconList.Count);
        //防万一，根据日志发过这个错
        if (index == headIconList.Count)
        {
            index = headIconList.Count - 1;
        }
        int headId = headIconList[index];
        return headId;
    }

    public static string GetRandomHeadIconName()
    {
        return GetHeadIconNameByIdOrRandom(GetRandomHeadIconId());
    }

    /// <summary>
    /// 根据headId（0：取随机头像。1：取当前头像。）获取头像名称
    /// </summary>
    /// <param name="headId">0：取随机头像。1：取当前头像。</param>
    /// <returns></returns>
    public static string GetHeadIconNameByIdOrRandom(int headId)
    {
        // An ID of 0 picks a random icon. The random ID is always 605000 or above, so the nested
        // call takes the notice branch and does not come back here.
        string iconName = string.Empty;
        if (headId == 0)
        {
            iconName = GetRandomHeadIconName();
            Debug.Log("Random a head icon");
            return iconName;
        }
        else if (headId >= 605000)
        {
            iconName = GetSysNotice(headId);
            return iconName;
        }
        RoleReference refrence = GlobalConfig.GetRoleReference(headId);
        iconName = refrence.icon_res;
        return iconName;
    }

    /// <summary>
    /// 根据headId 获取头像名称
    /// </summary>
    /// <param name="headId">0：取默认头像。X：取对应头像。</param>
    /// <returns></returns>
    //新增的获取其他人的头像的方法
    //返回值为iconName string类型
    //一句话解释就是根据英雄表里英雄的id读取该英雄的头像，
    //若传入的id大于等于605000，则该英雄使用的是随机头像（头像是开局随机的）
    public static string GetHeadIconNameById(int headId)
    {
        // A 0 here means the default icon 605000 rather than a random one.
        return GetHeadIconNameByIdOrRandom(headId == 0 ? 605000 : headId);
    }

    /// <summary>
    /// 加Chinese类型的字符串
    /// </summary>
    /// <param name="num">数字（0-9）</param>
    /// <returns>汉字代表的数字</returns>
    public static string ChangeNumberToChineseString(int num)
    {
        // Reads the notice at 1000000 plus the number.
        return GetSysNotice(1000000 + num);
    }

    public static int GetSkillId(int index, RoleReference role)
    {
        // Indexes 0 to 4 pick the role's attack skills 1 to 5; any other index gives 0.
        int skillId = 0;
        switch (index)
        {
            case 0:
                skillId = role.attack_skill_1;
                break;
            case 1:
                skillId = role.attack_skill_2;
                break;
            case 2:
                skillId = role.attack_skill_3;
                break;
            case 3:
                skillId = role.attack_skill_4;
                break;
            case 4:
                skillId = role.attack_skill_5;
                break;
        }
        return skillId;
    }
    public static int[] GetEmemySkillLevels(int index, int mapMonsterId)
    {
        // Returns five skill levels for a monster position. A missing row gives all zeros, and an
        // index outside 0 to 4 also leaves zeros.
        int[] levels = new int[5];
        MapMonsterReference reference = GlobalConfig.GetMapMonsterReference(mapMonsterId);
        if (reference == null)
        {
            Debug.Log("地图怪物技能等级未设置");
            return levels;
        }
        switch (index)
        {
            case 0:
                levels[0] = reference.pos1_skill1_lv;
                levels[1] = reference.pos1_skill2_lv;
                levels[2] = reference.pos1_skill3_lv;
                levels[3] = reference.pos1_skill4_lv;
                levels[4] = reference.pos1_skill5_lv;
                break;
            case 1:
                levels[0] = reference.pos2_skill1_lv;
                levels[1] = reference.pos2_skill2_lv;
                levels[2] = reference.pos2_skill3_lv;
                levels[3] = reference.pos2_skill4_lv;
                levels[4] = reference.pos2_skill5_lv;
                break;
            case 2:
                levels[0] = reference.pos3_skill1_lv;
                levels[1] = reference.pos3_skill2_lv;
                levels[2] = reference.pos3_skill3_lv;
                levels[3] = reference.pos3_skill4_lv;
                levels[4] = reference.pos3_skill5_lv;
                break;
            // For positions 3 and 4 the first level comes from position 1, and the other four from
            // that position's own columns.
            case 3://个王阵
                levels[0] = reference.pos1_skill1_lv;
                levels[1] = reference.pos4_skill2_lv;
                levels[2] = reference.pos4_skill3_lv;
                levels[3] = reference.pos4_skill4_lv;
                levels[4] = reference.pos4_skill5_lv;
                break;
            case 4://Boss    后期可怜boss五个技能全部一样
                levels[0] = reference.pos1_skill1_lv;
                levels[1] = reference.pos5_skill2_lv;
                levels[2] = reference.pos5_skill3_lv;
                levels[3] = reference.pos5_skill4_lv;
                levels[4] = reference.pos5_skill5_lv;
                break;
        }
        return levels;
    }

    public static int[] GetColosseumSkillLevels(int level)
    {
        // A missing rank row makes the array initialiser throw.
        ColosseumRankReference reference = GlobalConfig.GetColosseumRankReference(level);
        int[] levels = new int[] { reference.skill1_lv, reference.skill2_lv, reference.skill3_lv, reference.skill4_lv, reference.skill5_lv };
        return levels;
    }

    /// <summary>
    /// Loads the voice bundle, plays its main asset at full volume through PlaySound, then unloads
    /// the bundle.
    /// </summary>
    IEnumerator PlayRoleVoice(string voiceName)
    {
        string path = string.Format("res/audio/voices/{0}.audio", voiceName);
        using (WWW www = AssetLoader.SmartCreateWww(path))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error);
                yield break;
            }
            // PlaySound applies the mute setting and the repeat guard, and Unload(false) frees the
            // bundle while keeping the loaded clip.
            PlaySound(www.assetBundle.mainAsset as AudioClip, Vector3.zero, true);
            www.assetBundle.Unload(false);
        }
    }

    public void PlayRoleVoiceByIndex(RoleReference roleRef, int voiceIndex)
    {
        // Index 0 to 2 picks voice1 to voice3, and any other index falls back to voice1.
        string voiceName = roleRef.voice1;
        switch (voiceIndex)
        {
            case 0:
                voiceName = roleRef.voice1;
                break;

            case 1:
                voiceName = roleRef.voice2;
                break;

            case 2:
                voiceName = roleRef.voice3;
                break;

            default:
                break;
        }
        StopCoroutine("PlayRoleVoice");
        StartCoroutine(PlayRoleVoice(voiceName));
    }

    public void PlayRoleVoiceByRandomIndex(RoleReference roleRef)
    {
        // Range(0, 2) gives 0 or 1, so only voice1 and voice2 are chosen; voice3 is reached only
        // through an explicit index 2.
        int voiceIndex = UnityEngine.Random.Range(0, 2); //[0,1]
        PlayRoleVoiceByIndex(roleRef, voiceIndex);
    }

	public static bool ShowRoleHint()
	{
		// Builds the same fragment list as GetHeroSouls and returns true when any role the player
		// lacks has enough fragments to merge.
		List<RoleReference> refs = GlobalConfig.GetNotHaveRoleReference();
		List<ClientRoleFragment> result = new List<ClientRoleFragment>();
		for (int i = 0; i < refs.Count; ++i)
		{
			RoleReference reference = refs[i];
			ClientRoleFragment fragment = new ClientRoleFragment();
			fragment.Id = reference.id;
			fragment.Reference = reference;
			ClientItem heroFragment = PackageSys.GetHeroFragment(reference.id);
			fragment.Count = heroFragment == null ? 0 : PackageSys.GetCount(heroFragment.Id);
			fragment.Index = heroFragment == null ? -1 : PackageSys.GetFirstIndex(heroFragment.Id);
			result.Add(fragment);
		}

		bool bShowHint = false;
		for ( int i = 0;i < result.Count;i++)
		{
			ItemReference reference = GlobalConfig.GetItemReference(result[i].Reference.fragment_id);

			// The fragment item's effect2_value is the count needed, the same rule CheckHintRune
			// uses for rune fragments.
			if (result[i].Count >= reference.effect2_value)
			{
				bShowHint =true;
				break;
			}
		}

		return bShowHint;
	}

	public static string GetGradeColorString(int grade)
	{
		// Grades 6 and up, 3 to 5, and below 3 map to three notices.
		if (grade >= 6)
		{
			return GetSysNotice(500374);
		}
		if (grade >= 3)
		{
			return GetSysNotice(500373);
		}

		return GetSysNotice(500372);
	}

	public void CheckWaitOpenMap(proto.MapReference mapRef)
	{
		// Only story-line maps are checked. When the map they open needs a higher level than the
		// player has, an entry with that map's ID and level is queued on PlayerInfo.
		if (!mapRef.IsStoryLineMap())
		{
			//not open map
			return;
		}
		//提交新手护符 如桥新手护符123 和魔塔新手护符123为0会报错 起时走主线的地图需要开启的数据等级是和新手护符放在同一个map表中
		proto.MapReference targetMap = GlobalConfig.GetMapReference(mapRef.open_map_id);
		// A missing target map or one already within the player's level queues nothing.
		if (targetMap != null && targetMap.level > PlayerSys.GetLevel())
		{
			proto.WaitOpenMap waitMap = new proto.WaitOpenMap();
			waitMap.level = targetMap.level;
			waitMap.mapid = targetMap.id;
			PlayerInfo.Instance.WaitOpenMaps.Add(waitMap);

		}
	}
}
