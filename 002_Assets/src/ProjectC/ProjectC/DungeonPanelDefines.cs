// 副本界面（DungeonPanel）用的编号。

// 系统提示编号
public enum NoticeType
{
    SECTION_NO_FINISHED = 700301,   // 请先通关本章
    BOSS_HOLD_NOT_OPEN = 700302,    // {0} 级开放 boss 据点
    MAP_IS_NOT_OPEN = 700303,       // {0} 级开放此关
}

// 据点收获
public enum PrizeList
{
    DUNGEON_P_HARVEST = 9,          // S2CPrizeList.operatetype：据点收获（PrizeNotice 不弹窗）
    DUNGEON_FAST_HARVEST = (int)proto.C2SConsumption.MainType.FastHarvest_SH,  // S2CConsumption.maintype：快速收获
}
