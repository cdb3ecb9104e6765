/// <summary>
/// 运行时设置：服务器地址、参考数据、服务器列表与远程资源地址。
/// 默认指向本机；实际的值在运行时由服务器列表和选择的服务器填入(UpdateResource、登录)。
/// </summary>
public static class RuntimeSetting
{
    // 游戏服务器
    public static string GameServerIp = "127.0.0.1";
    public static int GameServerPort = 9100;
    public static int PVPServerPort = 9101;
    public static int WebplayerPolicyPort = 843;

    // 参考数据(reference.bytes)的版本与下载地址
    public static int ServerReferenceVersion = 0;
    public static string ReferenceFilePath = "http://127.0.0.1/res/runtimebin/reference.bytes";

    // 服务器列表
    public static string ServerlistPath = "http://127.0.0.1";

    // 远程资源
    public static string RemoteResourceServerDomain = "127.0.0.1";
    public static string RemoteResourceUri = "http://127.0.0.1/";

    public static void UpdateRemoteResourceUri(string domain, string path)
    {
        RemoteResourceUri = "http://" + domain + "/" + path;
    }
}
