/// <summary>
/// 服务器列表中的一个游戏服（AssetLoader.ServerInfoList）。
/// </summary>
public class ServerInfo
{
    public string Id;
    public string Name;
    public string Ip;           // 游戏服地址，也是“上次进入的服务器”的记录
    public int Port;
    public int Recommend;       // 大于 0 为推荐服，没有进入记录时默认选它
}
