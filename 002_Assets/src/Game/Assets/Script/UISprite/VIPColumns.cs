/// <summary>
/// VipReference.vip_type（聚宝盆）。
/// </summary>
public enum VIPColumns
{
    OpenMegic = 8,      // 聚宝盆一键开启需要的 VIP
}
