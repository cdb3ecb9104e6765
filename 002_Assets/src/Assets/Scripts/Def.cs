/// <summary>
/// 通用定义。
/// </summary>
public static class Def
{
    /// <summary>
    /// 按万分比概率随机：rate 为 10000 时必定成功，0 及以下必定失败。
    /// </summary>
    public static bool RateRand(int rate)
    {
        return UnityEngine.Random.Range(0, GlobalDefine.TEN_THOUSANDS) < rate;
    }

    /// <summary>
    /// QQ 开放平台的玩家信息(PlayerInfo.QQInfo)。
    /// </summary>
    public class QQOpenInfo
    {
    }
}
