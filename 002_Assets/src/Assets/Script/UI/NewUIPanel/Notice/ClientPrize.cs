/// <summary>
/// 奖励类型（PrizeReference.prize_type，与 proto.PrizeType 同值）。
/// </summary>
public static class ClientPrize
{
    public const int CONST_ITEM = 1;            // 道具
    public const int CONST_GOLD = 2;            // 金币
    public const int CONST_DIAMOND = 3;         // 钻石
    public const int CONST_BATTLE_GOLD = 4;
    public const int CONST_JJD = 5;             // 竞技点
    public const int CONST_ENERGY = 6;          // 体力
    public const int CONST_EXP = 7;             // 经验
    public const int CONST_SHENYUANBI = 8;      // 深渊币
    public const int CONST_ROLE = 9;            // 英雄
    public const int CONST_ZHANQU = 12;         // 战区威望
}
