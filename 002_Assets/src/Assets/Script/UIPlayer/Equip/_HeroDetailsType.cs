/// <summary>
/// 英雄详情界面显示的页。前六项是标签页的序号（HeroDetailsPanel.Tabs_）。
/// </summary>
public enum _HeroDetailsType
{
    Skill = 0,
    LevelUp = 1,
    Advance = 2,
    Starup = 3,
    Property = 4,
    CastSoul = 5,
    Draug = 5,          // 龙魂与命格共用第六个标签
    None = 6,
    Dropout,            // 材料掉落
    EquipUpgrade,       // 装备升阶
    RuneCompound,       // 符文合成
    Upgrade,
}
