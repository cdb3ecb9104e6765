// VIP 特权列表（UIVipListItem）用的编号。

// 系统提示编号
public enum SystemNoticeType
{
    gold = 3001,                        // 金币
    dimond = 3002,                      // 钻石
    jades = 3002,                       // 价格单位：钻石
    receive = 500070,                   // 领取
    received = 500071,                  // 已领取
    vip_up_reward_level = 700001,       // 累计充值 {0} 可领取
    stamina = 700002,                   // 体力
    experience = 700003,                // 经验
    JH_score = 700004,                  // 积分
    more_jade = 700005,                 // VIP 等级不足，是否充值
    privilege_description_start = 700100,   // + VIP 等级：该级特权说明
}

// GiftReference.gift_type（与 GiftReference.Type 同值）
public enum GiftType
{
    Item = 1,                   // 道具
    Role = 2,                   // 金币
    Item_Costume = 3,           // 钻石
    Cargo_C = 4,
    Cargo_S = 6,                // 体力
    User_Exp = 7,               // 经验
    Costume = 9,                // 英雄
    Jianghu_Point = 12,
    Wcoin = 13,
}

// MiscReference.misc_type（与 proto.MiscType 同值）
public enum MiscCategory
{
    VIP_LEVEL = 1,              // VIP 等级需要的充值（param_int）
    VIP_GIFT = 2,               // VIP 每日礼包（item_id）
}
