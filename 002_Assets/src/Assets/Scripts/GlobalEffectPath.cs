/// <summary>
/// 特效资源路径。GlobalEffects 在启动时预加载(UpdateResource)，BattleEffects 在进入战斗前预加载(CombatLoadingPanel)。
/// </summary>
public static class GlobalEffectPath
{
    // 界面
    public const string UIQiangHua = "res/effects/ui/qianghua.go";
    public const string UIFuShi = "res/effects/ui/fushi.go";
    public const string LevelUp = "res/effects/ui/levelup.go";
    public const string HeroUpGradeEffect = "res/effects/ui/hero_upgrade.go";
    public const string HeroStarUpEffect = "res/effects/ui/hero_starup.go";
    public const string SelectstoneEffect = "res/effects/ui/selectstone.go";
    public const string AltarLightEffect = "res/effects/ui/altar_light.go";
    public const string AltarBoxEffect = "res/effects/ui/altar_box.go";
    public const string pointlight = "res/effects/ui/pointlight.go";
    public const string pointlight02 = "res/effects/ui/pointlight02.go";
    public const string RabbitEffect = "res/effects/ui/rabbit.go";

    // 主城
    public const string CurSectionEffect = "res/effects/city/cur_section.go";
    public const string SectionOpen = "res/effects/city/section_open.go";
    public const string StrongHoldEffect_Gold = "res/effects/city/stronghold_gold.go";
    public const string StrongHoldEffect_Exp = "res/effects/city/stronghold_exp.go";
    public const string StrongHoldEffect_ZS = "res/effects/city/stronghold_zs.go";

    // 战斗
    public const string Shadow = "res/effects/battle/shadow.go";
    public const string BossEffect = "res/effects/battle/boss.go";
    public const string DebutEffect = "res/effects/battle/debut.go";
    public const string SoulEffect = "res/effects/battle/soul.go";
    public const string Gold = "res/effects/battle/gold.go";
    public const string OnBattleAtt = "res/effects/battle/on_battle_att.go";
    public const string SkillSpell = "res/effects/battle/skill_spell.go";
    public const string OnStageSkillEffect = "res/effects/battle/on_stage_skill.go";
    public const string ThiefDieEffect = "res/effects/battle/thief_die.go";
    public const string ThiefSpeedEffect = "res/effects/battle/thief_speed.go";
    public const string TargetingEffect = "res/effects/battle/targeting.go";
    public const string NextWaveEffect = "res/effects/battle/next_wave.go";
    public const string BattleStart = "res/effects/battle/battle_start.go";
    public const string SecondFight = "res/effects/battle/second_fight.go";
    public const string LastFight = "res/effects/battle/last_fight.go";
    public const string BattleBossFight = "res/effects/battle/boss_fight.go";
    public const string BattleEliteFight = "res/effects/battle/elite_fight.go";
    public const string BattleWin = "res/effects/battle/battle_win.go";
    public const string BattleFailed = "res/effects/battle/battle_failed.go";

    public static readonly string[] GlobalEffects =
    {
        UIQiangHua, UIFuShi, LevelUp, HeroUpGradeEffect, HeroStarUpEffect, SelectstoneEffect, AltarLightEffect,
        AltarBoxEffect, pointlight, pointlight02, RabbitEffect, CurSectionEffect, SectionOpen,
        StrongHoldEffect_Gold, StrongHoldEffect_Exp, StrongHoldEffect_ZS,
    };

    public static readonly string[] BattleEffects =
    {
        Shadow, BossEffect, DebutEffect, SoulEffect, Gold, OnBattleAtt, SkillSpell, OnStageSkillEffect,
        ThiefDieEffect, ThiefSpeedEffect, TargetingEffect, NextWaveEffect, BattleStart, SecondFight, LastFight,
        BattleBossFight, BattleEliteFight, BattleWin, BattleFailed,
    };
}
