// 祭坛英雄界面（Panel_AltarHero）用的编号。

public enum Colosseum_CONST
{
    BATTLE_MAPTYPE = proto.MapType.Colosseum,   // 角斗场：英雄按角斗场等级显示
}

public enum SkillCasterType
{
    CasterSelf = 1,                 // SkillReference.caster_type：加自身属性的被动技能
}

public class RoleData
{
    public enum EHeroData
    {
        EHeroAttackSkillMaxCount = 5,       // attack_skill_1~5
    }
}

public class SkillData
{
    // 技能属性编号，与 _ItemEffectType 相同
    public enum ESkillAttrType
    {
        ESkillAttr_ActSpeed = 5,
    }
}
