/// <summary>
/// 奖励类型常量。
/// </summary>
public class ContantParam
{
    // PrizeReference.prize_type（与 proto.PrizeType 同值）
    public enum AwardType
    {
        ITEM = 1,
        GOLD = 2,           // 金币
        DIAMOND = 3,        // 钻石
    }

    // SpecialSectionReference.awardtype
    public enum SpecialAwardType
    {
        SAT_GOLD = 1,       // 只奖励金币，不给经验
    }
}
