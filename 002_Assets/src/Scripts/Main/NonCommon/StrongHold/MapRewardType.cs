/// <summary>
/// 据点奖励（MapRewardReference.awardtype，与 proto.AwardType 同值）。
/// </summary>
public enum MapRewardType
{
    HONOR = 5,          // 镇守收获（Honour）
    STAR = 6,           // 击败守方（KillBoss）
}
