// 最强王者界面用的编号。

// 奖励页
public enum GiftPackage_Type
{
    SKing_Point = 1,            // 积分奖励
    SKing_Rank = 2,             // 排名奖励
}

// 系统提示编号
public enum NoticeID
{
    Times_up = 700201,          // 报名时间已过
    IN_postponing = 700202,     // 比赛延期中
    preparing = 700203,         // 比赛准备中，离开布阵
}

// OpenTimeReference 的系统类型
public enum SystemType
{
    skingvs = 9,                // 最强王者比赛（Global.IsOpenStrongest）
}

// 计时类型（PlayerSys.GetNextTime）
public enum eSystemTime
{
    notice_end = 21,            // 最强王者禁言结束
}
