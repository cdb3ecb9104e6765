using UnityEngine;
using proto;

/// <summary>
/// 登录界面：加载参考数据，选服（上次进入的或推荐的），以输入的帐号登录，成功后进入主城。
/// Global.InitScene 在 login 场景里把它挂到 LoginUI/login 上。
/// </summary>
public class Login : MonoBehaviour
{
    /// <summary>服务器拒绝登录时的提示</summary>
    public const int LoginRefusedNotice = 12;

    UIInput Account_;
    bool BinLoaded_;
    bool LoginRequested_;
    bool BinLoading_;
    ServerInfo Server_;

    void Awake()
    {
        Account_ = transform.FindChild("Account").GetComponent<UIInput>();
        UIEventListener.Get(transform.FindChild("Enter").gameObject).onClick = OnEnterClick;
        PlayerSys.Login_Result += OnLoginResult;

        // 回到登录（选项面板、S2CSystem）：跨场景保留的主城界面属于上一次登录，下次进城时重建
        if (UICityManager.Instance != null)
        {
            Destroy(UICityManager.Instance.gameObject);
        }
    }

    void Start()
    {
        string account, password;
        if (Global.GetAccountAndPassword(out account, out password))
        {
            Account_.value = account;
        }

        Server_ = Global.GetLastEnterServer();
        if (Server_ != null)
        {
            RuntimeSetting.GameServerIp = Server_.Ip;
            RuntimeSetting.GameServerPort = Server_.Port;
        }
        RuntimeSetting.ReferenceFilePath = AssetLoader.GetResourceRemoteUrl("res/runtimebin/reference.bytes");
        BinLoading_ = true;
        StartCoroutine(Global.LoadBin(OnBinLoaded));
    }

    void OnDestroy()
    {
        PlayerSys.Login_Result -= OnLoginResult;
    }

    void OnBinLoaded(bool success)
    {
        BinLoaded_ = success;
        BinLoading_ = false;
        if (LoginRequested_ && success)
        {
            DoLogin();
        }
    }

    void OnEnterClick(GameObject go)
    {
        Global.LoginUUID = Account_.value.Trim();
        LoginRequested_ = true;
        if (BinLoaded_)
        {
            DoLogin();
        }
        else if (!BinLoading_)
        {
            BinLoading_ = true;
            StartCoroutine(Global.LoadBin(OnBinLoaded));
        }
    }

    void DoLogin()
    {
        LoginRequested_ = false;
        PlayerSys.Login(Global.LoginUUID, Global.LoginUUID, string.Empty, PlatformSDK.PlatformID.ToString());
    }

    void OnLoginResult(S2CLogin.ErrorCode code)
    {
        if (code != S2CLogin.ErrorCode.OK)
        {
            Global.Instance.SetSysNotice(LoginRefusedNotice);
            return;
        }
        if (Server_ != null)
        {
            Global.WriteEnterServer(Server_.Ip);
        }
        Global.LoadMainTown();
    }
}
