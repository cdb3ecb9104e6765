/// <summary>
/// 英雄属性数组的下标，编号与 _ItemEffectType 相同（技能 attr_type 直接作下标）。
/// </summary>
public enum ERoleAttDef
{
    ERoleAtt_Attack = 1,
    ERoleAtt_Def = 2,
    ERoleAtt_Mdef = 3,
    ERoleAtt_MaxHp = 4,
    ERoleAtt_ActSpeed = 5,
    ERoleAtt_FinalInjurePercent = 6,            // 最终伤害加成
    ERoleAtt_MidjurePercent = 7,                // 魔法最终伤害加成
    ERoleAtt_RealInjureReducePercent = 8,       // 最终减免伤害
    ERoleAtt_MidjureReducePercent = 9,          // 魔法最终减免伤害
    ERoleAtt_HitPercent = 10,
    ERoleAtt_DodgePercent = 11,
    ERoleAtt_CritPercent = 12,
    ERoleAtt_ToughnessPercent = 13,
    ERoleAtt_InitAttackPercent = 14,
    ERoleAtt_InitDefPercent = 15,
    ERoleAtt_InitMdefPercent = 16,
    ERoleAtt_InitMaxHpPercent = 17,
    ERoleAtt_Count = 18,
}
