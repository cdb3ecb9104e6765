// 活动界面用的编号。

// VipReference.vip_type
public enum FuncOpenType
{
    BuyGold = 5,                // 每日购买金币次数
}

// ConsumptionReference 的主类型
public enum ConsumptionMainType
{
    BuyGold = proto.C2SConsumption.MainType.BuyGold,
}

// 计时类型（PlayerSys.GetNextTime 的 int 参数）
public static class DailyTimeType
{
    public const int LoginReward = 1;       // 下次每日登录奖励
}
