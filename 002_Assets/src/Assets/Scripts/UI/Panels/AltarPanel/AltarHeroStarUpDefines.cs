// 祭坛英雄升星界面（AltarHeroStarUp）用的编号。

// 英雄魂魄的获得途径（ItemReference.desc）
public enum SpecialHeroFragmentDesc
{
    SHFD_RANDOM = 0,                // 副本掉落
    SHFD_ARENA = 1,                 // 竞技场
    SHFD_PIT = 2,                   // 深渊
    SHFD_COLOSSEUM = 3,             // 角斗场
}

// 系统提示编号
public enum NoticeDefine
{
    NOTICE_FUNCTION_OPEN_LEVEL = 500332,    // {0} 级开放
}

// MiscReference.misc_type
public enum MiscReferenceDefine
{
    EMR_HERO_STAR_BETWEEN_RANK = 15,        // 升到某星级需要的魂魄数（amount）
}

// 打开英雄界面的地图类型
public enum ExtraMapTypeDefine
{
    EMT_COLOSSEUM = proto.MapType.Colosseum,
}
