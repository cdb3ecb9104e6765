/// <summary>
/// 战斗中英雄身上的状态位（ClientRole.CheckStatus/AttachStatus/DetachStatus）。
/// FightService、BuffEffect、AISkillSelector 各用一套名字，指的是同一组位。
/// </summary>
public enum BattleStatus
{
    Dizzy = 1,          // 眩晕：不能放技能
    Lethargy = 2,       // 沉默
    Alarm = 4,          // 隐身：攻击必定落空
    Stand = 8,          // 物理免疫
    Monolayer = 16,     // 魔法免疫
    Phantom = 32,       // 完全免疫
    Bulwark = 64,       // 护盾
    Exempt = 128,       // 免疫减益
    Furor = 256,        // 暴怒触发：生命低于 FuryThreshold 时放大招
}

/// <summary>
/// BuffEffect 用的状态位名字（免疫三项由 buff 类型 31~33 直接给出 8、16、32）。
/// </summary>
public enum FightStatus
{
    STUN = (int)BattleStatus.Dizzy,
    SILENCE = (int)BattleStatus.Lethargy,
    CLOAKING = (int)BattleStatus.Alarm,
    SHIELD = (int)BattleStatus.Bulwark,
    IMMUNE_CONTROL = (int)BattleStatus.Exempt,
    FURY_TRIGGRT = (int)BattleStatus.Furor,
    FURY = 512,             // 暴怒
    IMMUNE_HP_DIV = 1024,   // 免疫按比例扣血
}

/// <summary>
/// AISkillSelector 用的状态位名字。
/// </summary>
public enum BATTLE_STATUS
{
    BS_PHY_IMMU = (int)BattleStatus.Stand,
    BS_MAGIC_IMMU = (int)BattleStatus.Monolayer,
    BS_ABSOLUTE_IMMU = (int)BattleStatus.Phantom,
    BS_FURY = (int)BattleStatus.Furor,
    BS_SKILL_IMMU = 2048,   // 技能免疫
    BS_REVIVE_LOCK = 4096,  // 禁止复活
}
