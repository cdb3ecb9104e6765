// 祭坛（AltarPanel、UIAltar）用的编号。

// 召唤方式
public enum AltarType
{
    PRAY = 1,           // 钻石召唤
    WORSHIP = 2,        // 金币召唤
}

public class NewTimerDef
{
    // 计时类型（PlayerSys.GetNextTime）
    public enum TimerType
    {
        DEGREE_MAGIC_CALL_HERO_COIN = 17,   // 下次免费金币召唤
        DEGREE_MAGIC_CALL_HERO_GOLD = 20,   // 下次免费钻石召唤
    }
}

// VipReference.vip_type
public enum VIPValueDefine
{
    EVV_DEGREECALL_GOLD = 6,                // 每日钻石召唤次数
}
