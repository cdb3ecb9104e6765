// 英雄详情子界面（UIHeroDetailsPanel.cs）用的编号。

// 升星前属性的下标（编号与 _ItemEffectType 相同），EP_INDEX_COUNT 为属性数组长度
public enum EFFECT_PROPERTY
{
    EP_INDEX_PHYSICS_HURT = 1,
    EP_INDEX_MAGIC_HURT = 2,
    EP_INDEX_BASE_PHYSICS_DODGE = 3,
    EP_INDEX_HP = 4,
    EP_INDEX_COUNT = 18,
}

// MiscReference.misc_type
public enum MISC_CONFIG_LINE
{
    MISCLINE_ROLE_NUMBER = 15,      // 升到某星级需要的魂魄数（amount）
}

// 材料的获得途径（ItemReference.desc）
public enum NEED_SYS_TYPE
{
    NST_NULL = 0,                   // 副本掉落
    NST_ARENA = 1,                  // 竞技场
    NST_ABYSS = 2,                  // 深渊
}
