/// <summary>
/// 符文界面的用途（RuneCompoundPanel）。
/// </summary>
public enum _RuneType
{
    RuneLook,       // 查看
    RuneMosaic,     // 镶嵌
    RuneCompound,   // 合成
}
