/// <summary>
/// 全局常量。
/// </summary>
public static class GlobalDefine
{
    // 万分比的基数(配置表中的比率都是万分比)
    public const int TEN_THOUSANDS = 10000;

    // 层名(Utility.SetLayerRecursively)
    public static class Layers
    {
        public const string Player = "Player";
    }
}
