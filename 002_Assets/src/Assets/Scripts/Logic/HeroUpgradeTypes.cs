/// <summary>
/// 道具、技能、龙魂的属性效果编号（ItemReference.effectN、SkillReference.attr_type、
/// DraugAttrReference.draugattr），也是属性数组的下标。名称为系统提示 600000 + 编号。
/// 1~5 为整数值，其余为万分比。
/// </summary>
public enum _ItemEffectType
{
    Attack = 1,                 // 攻击
    Defense = 2,                // 防御
    MDefense = 3,               // 魔防
    MaxLife = 4,                // 生命
    ActSpeed = 5,               // 速度
    DmgInc = 6,                 // 伤害加成
    MDmgInc = 7,                // 魔法伤害加成
    DmgDec = 8,                 // 伤害减免
    MDmgDec = 9,                // 魔法伤害减免
    HitRate = 10,               // 命中
    Dodge = 11,                 // 闪避
    Critical = 12,              // 暴击
    Toughness = 13,             // 韧性
    AttackPer = 14,             // 攻击+%
    DefensePer = 15,            // 防御+%
    MDefensePer = 16,           // 魔防+%
    MaxLifePer = 17,            // 生命+%
    Count = 18,
}

/// <summary>
/// 逻辑配置（MiscReference.misc_type）。
/// </summary>
public enum _LogicConfigType
{
    Train = proto.MiscReference.MISCREFERENCE_ROLE_STAR_GROWUP,     // 星级成长万分比
}
