/// <summary>
/// 技能属性（SkillReference.attr_type）中以整数显示的几项，编号与 _ItemEffectType 相同。
/// </summary>
public enum AttrType
{
    ATK = 1,            // 攻击
    DEF = 2,            // 防御
    TEC = 3,            // 魔防
    HP = 4,             // 生命
    SKL_DMG = 5,        // 第五项（速度），整数显示
}
