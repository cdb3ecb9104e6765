namespace Services.Notify
{
    /// <summary>
    /// 在线 PvP 的类型(PVPManager.PvPType)。
    /// </summary>
    public enum PVPType
    {
        // 最强王者(巅峰争霸)：PVPManager.EnterPvP(2)
        Apse = 2,
    }
}
