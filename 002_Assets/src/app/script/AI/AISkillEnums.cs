// AI 选技能用到的技能、buff、职业编号，与 FightService 的战斗计算同一套值。

// 技能在 ClientRole.Skills 中的位置，以及 SkillReference.skill_type
public enum SKILL_TYPE
{
    NORMAL_SKILL = 0,       // 普通攻击
    PASSIVITY_SKILL = 1,
    ULTRA_SKILL = 3,        // 大招（暴怒时放）
    DAMAGE_TYPE = 0,        // skill_type：伤害
    CURE_TYPE = 1,          // skill_type：治疗
}

// SkillReference.caster_type
public enum SKILL_CASTER_TYPE
{
    CASTER_NORMAL = 0,      // 主动技能
}

// SkillReference.damage_type：0 物理，1 魔法
public enum DAMAGE_TYPE
{
    PHY_DAMAGE = 0,
    MAGIC_DAMAGE = 1,
}

// SkillReference.effect_type（FightService.DoSkillEffect）
public enum SKILL_EFFECT_TYPE
{
    MAX_HP_DAMAGE = 2,      // 追伤：目标最大生命比例
    STOLE_HP = 3,           // 吸血
    RATE_DAMAGE = 4,        // 目标有指定 buff 时加伤
    CRITICAL_DAMAGE = 5,    // 概率双倍
    BLOOD_HURT = 6,         // 血量低于比例时秒杀
    STOLE_SELF_HP = 7,      // 自身气血越少伤害越高
    MINUS_RAGE = 8,         // 削怒
    BECAUSE_HP = 11,        // 击杀回血
    INIT_HURT = 12,         // 概率造成 10% 最大生命伤害
}

// BuffReference.bufftype（BuffEffect 的效果编号）
public enum BUFF_TYPE
{
    BT_DIZZINESS = 1,       // 眩晕
    BT_MINUS_CURE = 23,     // 治疗效果调整
    BT_ADD_SHIELD = 28,     // 护盾
    BT_SILENCE = 30,        // 沉默
    BT_PHY_IMMU = 31,       // 物理免疫
    BT_MAGIC_IMMU = 32,     // 魔法免疫
    BT_ABS_IMMU = 33,       // 完全免疫
}

// RoleReference.occupation
public enum OCCUPATION_TYPE
{
    OCCUPATION_TANK = 1,
    OCCUPATION_WARRIOR = 2,
    OCCUPATION_ARCHER = 3,
    OCCUPATION_MAGE = 4,
    OCCUPATION_ASSIST = 5,
    OCCUPATION_ASSASSIN = 6,
}
