/// <summary>
/// 任务完成条件（QuestReference.condition），1 为 proto.QuestConditionType.MapPass。
/// </summary>
public enum QuestCondition
{
    RoleLevel = 2,          // 玩家等级
    RoleCount = 3,          // 英雄数量
    RoleUpgradeCount = 4,   // 品阶达到 param1 的英雄数量
    RoleStarCount = 5,      // 星级达到 param1 的英雄数量
    EquipLevelUp = 6,       // 强化达到 param1 的装备数量
    LearningComplete = 7,   // 限时（param1 点到 param2 点）领取
    Card = 8,               // 月卡有效期内领取
    StrongestKingWin = 9,   // 最强王者积分
}
