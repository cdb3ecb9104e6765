// 扫荡界面（WipeOut）用的编号。

// VIP 等级 0~9；vip_max_sweep、vip_boss_reset 为 VipReference.vip_type
public enum _VipType
{
    vip0 = 0,
    vip1 = 1,
    vip2 = 2,
    vip3 = 3,
    vip4 = 4,
    vip5 = 5,
    vip6 = 6,
    vip7 = 7,
    vip8 = 8,
    vip9 = 9,
    vip_max_sweep = 10,     // 是否可以一键扫荡（各级 VipReference 值为 _VipCanAccess）
    vip_boss_reset = 11,    // 精英关卡每日重置次数
}

// VipReference 中开关类功能的值
public enum _VipCanAccess
{
    No = 0,
    Yes = 1,
}
