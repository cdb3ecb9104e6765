/// <summary>
/// 全局数值。
/// </summary>
public class GlobalValue
{
    public const int ZONE_TIME_SPAN = 8 * 3600;     // 服务器时间戳换成北京时间

    // boss 据点状态（StrongHoldSys.GetBossHoldState）
    public enum BossCardStatus
    {
        Dead = 3,           // StrongHoldSys.BossHold_NeedKill：可以挑战守方
        CanConquer = 4,     // BossHold_Garrison
    }
}
