// 主城据点图标（UIStrongHold）用的编号。

// boss 据点状态（StrongHoldSys.GetBossHoldState）
public enum SectionHoldStatus
{
    Close = 0,          // StrongHoldSys.BossHold_NotOpen
    Lock = 1,           // BossHold_CD
    Unlock = 2,         // BossHold_CanReceive
}

// 据点奖励（MapRewardReference.awardtype）
public enum SHReceiveType
{
    msrt_victory = 6,   // 击败守方（KillBoss）
}
