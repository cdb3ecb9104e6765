/// <summary>
/// VipReference.vip_type（商店）。
/// </summary>
public enum Vip
{
    RECOVERY_SHOP = 7,  // 每日刷新商店次数
}
