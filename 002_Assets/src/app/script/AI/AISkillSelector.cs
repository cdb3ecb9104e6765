/*
 * Scores each eligible skill of an AI-controlled role and returns the highest scorer.
 * SetupAIParames loads weights into three maps (damage that kills, damage the target survives, and
 * cure), and Clear empties them; the weights must be loaded before SelectSkill runs. SelectSkill
 * first handles the fury and revive-lock states. It then gets living targets for each unlocked,
 * normally cast skill through LineUp.GetTarget, sums per-target scores from the damage or cure
 * path, and weights the total by the skill's position. Caster_ and the two team fields are stored
 * during a call, so the helpers depend on SelectSkill and GetTargetList setting them first.
 */
using System.Collections.Generic;
using proto;

public class AISkillSelector
{
    // 伤害比率基数
    private const int MAX_DAMAGE_RATE = 10000;
    // 最低伤害比例
    private const float PER_MD = 0.05f;
    // 最大怒气
    private const int MAX_RAGE = 300;
    // 队伍人数
    private const int TEAM_SIZE = 5;

    /// <summary>
    /// The role being scored; SelectSkill sets it, and every damage and cure helper reads it.
    /// </summary>
    private ClientRole Caster_;
    
    /// <summary>
    /// Both team fields are assigned in GetTargetList; the alive-counting helpers read TargetTeam_,
    /// which holds the enemy team for every skill type.
    /// </summary>
    private Team OurTeam_;
    private Team TargetTeam_;

    /// <summary>
    /// Per-call scratch map from each candidate skill to its summed score, cleared at the start of
    /// each scored SelectSkill.
    /// </summary>
    private Dictionary<ClientSkill, int> skillPowerMap = new Dictionary<ClientSkill, int>();

    //伤害技能致死条件分数Map
    private Dictionary<int, int> DamageDieParamesMap = new Dictionary<int, int>();

    //伤害技能存活条件分数Map
    private Dictionary<int, int> DamageAliveParamesMap = new Dictionary<int, int>();

    //治疗技能分数Map
    private Dictionary<int, int> CureParamesMap = new Dictionary<int, int>();


    /// <summary>
    /// A shared single instance whose maps and role fields persist between calls.
    /// </summary>
    public static readonly AISkillSelector Instance = new AISkillSelector();

    /// <summary>
    /// Must run before a new parameter set is loaded, because SetupAIParames uses Add, which throws
    /// on a key already present.
    /// </summary>
    public void Clear()
    {
        DamageAliveParamesMap.Clear();
        DamageDieParamesMap.Clear();
        CureParamesMap.Clear();
    }

    public void SetupAIParames(AIParamesReference aiRefParames)
    {
        // Entries that match no branch, such as a cure entry with a die condition, are ignored.
        if (aiRefParames.skill_type == AISkillType.Damage)
        {
            if (aiRefParames.condition == AIConditionType.TargetAlive)
            {
                DamageAliveParamesMap.Add(aiRefParames.parames_type, aiRefParames.value);
            }
            else if (aiRefParames.condition == AIConditionType.TargetDie)
            {
                DamageDieParamesMap.Add(aiRefParames.parames_type, aiRefParames.value);
            }
        }
        else if (aiRefParames.skill_type == AISkillType.Cure && aiRefParames.condition == AIConditionType.TargetAlive)
        {
            CureParamesMap.Add(aiRefParames.parames_type, aiRefParames.value);
        }
    }


    // 选择技能
    public ClientSkill SelectSkill(ClientRole caster, Team myTeam, Team enemyTeam)
    {
        // 狂暴状态只能使用大招
        if (caster.CheckStatus((int)BATTLE_STATUS.BS_FURY))
        {
            // Under fury, the ultra skill fires once health falls below FuryThreshold, and fury is
            // removed so that later calls go through normal scoring; until then, only the normal
            // skill is used.
            if (caster.Hp < caster.FuryThreshold)
            {
                caster.DetachStatus((int)BATTLE_STATUS.BS_FURY);
                return caster.Skills[(int)SKILL_TYPE.ULTRA_SKILL];
            }

            return caster.Skills[(int)SKILL_TYPE.NORMAL_SKILL];
        }
        else if (caster.CheckStatus((int)BATTLE_STATUS.BS_REVIVE_LOCK)) //临时政策 禁止后续死了又复活导致做主角
        {
            return caster.Skills[(int)SKILL_TYPE.PASSIVITY_SKILL];
        }

        skillPowerMap.Clear();
        Caster_ = caster;

        // Locked skills and skills whose caster_type is not CASTER_NORMAL never enter the map, so
        // they can be returned only through the Skills[0] default below.
        foreach (ClientSkill skill in caster.Skills)
        {
            // 锁定技能
            if (skill.Lock)
                continue;

            // 只选择能指定目标技能
            if (skill.Reference.caster_type != (int)SKILL_CASTER_TYPE.CASTER_NORMAL)
                continue;

            // 计算技能威力
            int power = CalcTotalPower(skill, myTeam, enemyTeam);
            skillPowerMap.Add(skill, power);
        }

        // Skills[0] is returned when no adjusted score rises above zero, for example when no
        // candidate has a living target; the strict comparison also keeps the earlier skill on a
        // tie.
        ClientSkill retSkill = caster.Skills[0];
        int maxPower = 0;
        int sequence = 0;
        foreach (KeyValuePair<ClientSkill, int> pair in skillPowerMap)
        {
            // sequence numbers the skills in the order the dictionary enumerates them, and
            // AdjustBySequence gives later positions a higher weight.
            sequence += 1;
            int adjustPower = AdjustBySequence(pair.Value, sequence);

            if (maxPower < adjustPower)
            {
                maxPower = adjustPower;
                retSkill = pair.Key;
            }
        }
        return retSkill;
    }

    //根据先后顺序修改分数
    private int AdjustBySequence(int power, int sequence)
    {
        // Positions 1 and 2 pass the rate 10000 (MAX_DAMAGE_RATE), position 3 passes 10500 and
        // position 4 passes 11500; position 5 and beyond return power unchanged.
        switch (sequence)
        {
            case 1:
                power = Utility.GetValueByRate(power, 10000);
                break;

            case 2:
                power = Utility.GetValueByRate(power, 10000);
                break;

            case 3:
                power = Utility.GetValueByRate(power, 10500);
                break;

            case 4:
                power = Utility.GetValueByRate(power, 11500);
                break;
        }

        return power;
    }

	// 计算技能总分数
	private int CalcTotalPower(ClientSkill skill, Team myTeam, Team enemyTeam)
    {
		// GetTargetList also stores the teams that later helpers read, so it must run before any
		// CalcPower call; an empty target list scores 0.
		List<ClientRole> targets = GetTargetList(skill, myTeam, enemyTeam);
		int power = 0;
		foreach(ClientRole target in targets) 
        {
			power += CalcPower(skill, target);
		}

		return power;
	}

    // 计算对目标一个技能的分数
    private int CalcPower(ClientSkill skill, ClientRole target)
    {
        // Any skill_type other than DAMAGE_TYPE is scored as a cure.
        if (skill.Reference.skill_type == (int)SKILL_TYPE.DAMAGE_TYPE)
            return CalcDamageSkillPower(skill, target);
        else
            return CalcCureSkillPower(skill, target);
    }
    
    /// <summary>计算伤害类技能分数</summary>
    private int CalcDamageSkillPower(ClientSkill skill, ClientRole target)
    {
        // 计算伤害
        // 0为物理伤害，1为魔法伤害 2为纯粹伤害
        if (target.CheckStatus((int)BATTLE_STATUS.BS_ABSOLUTE_IMMU))
        {
            return 0;
        }
            
        //技能免疫
        if (target.CheckStatus((int)BATTLE_STATUS.BS_SKILL_IMMU))
        {
            return 0;
        }

        //物理技能免疫
        if (skill.Reference.damage_type == (int)DAMAGE_TYPE.PHY_DAMAGE && target.CheckStatus((int)BATTLE_STATUS.BS_PHY_IMMU))
        {
            return 0;
        }

        //魔法技能免疫
        if (skill.Reference.damage_type == (int)DAMAGE_TYPE.MAGIC_DAMAGE && target.CheckStatus((int)BATTLE_STATUS.BS_MAGIC_IMMU))
        {
            return 0;
        }

        // Reached only when no immunity applies; damage types other than physical and magic are
        // blocked only by absolute or skill immunity.
        int baseDamage = CalcDamage(skill, target);

        // A lethal hit scores the raw damage plus the kill bonuses, while a surviving target
        // scores only weighted terms, in which raw damage appears only through the DamageValue
        // weight.
        if (baseDamage >= target.Hp)
        {
            return baseDamage + DamageSkillDieConditionPower(skill, target);   
        }

        // 目标存活
        return DamageSkillAliveConditionPower(skill, baseDamage, target);
    }

    // 计算伤害类技能攻击力
    private int CalcDamage(ClientSkill skill, ClientRole target)
    {
        int baseDamage = 0;
        // 0为物理伤害，1为魔法伤害
        if (skill.Reference.damage_type == (int)DAMAGE_TYPE.PHY_DAMAGE)
        {
            // Any damage_type other than PHY_DAMAGE, pure damage included, goes through the magic
            // formula.
            baseDamage = CalcPhyDamage(skill, target);   
        }
        else
        {
            baseDamage = CalcMagicDamage(skill, target);   
        }

        // 技能效果伤害
        baseDamage = Utility.GetValueByRate(baseDamage, skill.Reference.damage_rate);
        // Level growth is added after the damage_rate scaling, so the rate does not scale it.
        baseDamage += skill.Reference.damage_grow * skill.Level;
        
        // Normal attacks skip the HP-based and skill-adjustment bonuses.
        if (!skill.IsNormalAttack())
        {
            int bonusByHP = Utility.GetValueByRate(Caster_.Hp, Caster_.BattleProperty.SkillDmgAdjustByHP) + Utility.GetValueByRate(target.Hp,target.BattleProperty.SkillDmgAdjust);
            int bonusBySkillAdjust = Utility.GetValueByRate(baseDamage, Caster_.BattleProperty.SkillDmgAdjust + target.BattleProperty.SkillDmgAdjust);
            baseDamage += bonusByHP + bonusBySkillAdjust;
        }
        
        // 技能伤害还受伤害效果加成
        baseDamage += CalcSkillEffect(skill, baseDamage, target);
        // CalcSkillEffect sees the damage after all the bonuses above, and its result is added on
        // top.
        return baseDamage;
    }

    //计算物理攻击
    private int CalcPhyDamage(ClientSkill skill, ClientRole target)
    {
        // Damage never drops below PER_MD of attack: Attack 1000 against Defense 980 gives 20,
        // which is raised to 50.
        int baseDamage = Caster_.Attack - target.Defense;
        int preMd = (int)(Caster_.Attack * PER_MD);

        if (baseDamage < preMd)
        {
            baseDamage = preMd;
        }

        // Caster and target modifiers shift the rate around MAX_DAMAGE_RATE; then the target's
        // hurt adjustment, plus the normal-attack bonus where it applies, is applied as a second
        // rate.
        baseDamage = Utility.GetValueByRate(baseDamage, MAX_DAMAGE_RATE + Caster_.DmgInc - target.DmgDec);
        
        // 被攻击类型增加
        int rateBase = MAX_DAMAGE_RATE + target.BattleProperty.HurtAdjust;
        if (skill.IsNormalAttack())
        {
            rateBase += Caster_.BattleProperty.NormalDmgAdd;
        }
        
        return Utility.GetValueByRate(baseDamage, rateBase);   
    }
    
    //计算魔法攻击
    private int CalcMagicDamage(ClientSkill skill, ClientRole target)
    {
        // Same steps as CalcPhyDamage, using magic defense and the magic modifiers.
        int baseDamage = Caster_.Attack - target.MDefense;
        int preMd = (int)(Caster_.Attack * PER_MD);

        if (baseDamage < preMd)
        {
            baseDamage = preMd;
        }

        baseDamage = Utility.GetValueByRate(baseDamage, MAX_DAMAGE_RATE + Caster_.MDmgInc - target.MDmgDec);

        // 被魔法攻击类型增加
        int rateBase = MAX_DAMAGE_RATE + target.BattleProperty.MHurtAdjust;
        if (skill.IsNormalAttack())
        {
            rateBase += Caster_.BattleProperty.NormalMDmgAdd;
        }
        
        return Utility.GetValueByRate(baseDamage, rateBase);   
    }

    // 技能效果伤害
    private int CalcSkillEffect(ClientSkill skill, int baseDamage, ClientRole target)
    {
        if(target.Hp <= baseDamage) 
        {
            // 已能打死目标，不再计算效果伤害
            return 0;
        }
        
        switch(skill.Reference.effect_type) 
        {
            //目标最大生命比例伤害
            case (int)SKILL_EFFECT_TYPE.MAX_HP_DAMAGE:
                // The result is at least 3.5 times baseDamage: with baseDamage 200, a smaller
                // max-HP share is raised to 700.
                int maxOfTargetHp = Utility.GetValueByRate(target.MaxHp, skill.Reference.effect_value + skill.Reference.effect_valve_grow * skill.Level);
                int minOfTargetHp = (int)(baseDamage * 3.5f);
                if (maxOfTargetHp < minOfTargetHp)
                {
                    maxOfTargetHp = minOfTargetHp;
                }
                return maxOfTargetHp;
            //削怒伤害
            case (int)SKILL_EFFECT_TYPE.MINUS_RAGE:
                break;
            case (int)SKILL_EFFECT_TYPE.RATE_DAMAGE:
                int attrValve = skill.Reference.attr_valve_grow;
                // attr_valve_grow serves as a buff ID here, and the extra damage applies only when
                // the target carries that buff.
                Buff buff = BuffProcessor.Instance.GetRoleBuffByID(target, attrValve);
                if (buff != null)
                {
                    return Utility.GetValueByRate(baseDamage, skill.Reference.effect_value);
                }
                break;
            case (int)SKILL_EFFECT_TYPE.CRITICAL_DAMAGE:
                // Returning baseDamage doubles the total once the caller adds it.
                return baseDamage;
            case (int)SKILL_EFFECT_TYPE.BLOOD_HURT:
                // The threshold is a rate over 10000: effect_value 2000 plus growth 100 at level 3
                // gives 0.23, so a target at 20% health scores extra damage equal to its remaining
                // Hp.
                float percent = (float)target.Hp / target.MaxHp;
                float extralMaxHp = skill.Reference.effect_value + skill.Reference.effect_valve_grow * skill.Level;
                extralMaxHp = extralMaxHp / 10000.0f;
                if (percent <= extralMaxHp)
                {
                    return target.Hp;
                }
                break;
            //削血伤害
            case (int)SKILL_EFFECT_TYPE.STOLE_SELF_HP:
                // The extra damage grows with the caster's missing health: MaxHp 1000 and Hp 600
                // give 0.4, so baseDamage 500 adds 500 × 0.4 × 0.4 = 80.
                float self_percent = (float)(Caster_.MaxHp - Caster_.Hp) / (float)Caster_.MaxHp;
                int altHurt = (int)(baseDamage * self_percent * 0.4);
                return altHurt;
            
            case (int)SKILL_EFFECT_TYPE.INIT_HURT:
                int tempInit = Utility.GetValueByRate(target.MaxHp, 1000);
                return tempInit;
            //伤血效果
            case (int)SKILL_EFFECT_TYPE.BECAUSE_HP:
                break;
        }

        // MINUS_RAGE, BECAUSE_HP, a missing buff and any unlisted effect type add nothing.
        return 0;
    }

    private int DamageSkillDieConditionPower(ClientSkill skill, ClientRole target)
    {
        // Die is read on every kill, and the other keys only when their branch is taken; any key
        // that SetupAIParames did not load makes the indexer throw KeyNotFoundException.
        int sumPower = DamageDieParamesMap[AIParamesType.Die];
        
        if (skill.Reference.effect_type == (int)SKILL_EFFECT_TYPE.STOLE_HP)
        {
            sumPower += DamageDieParamesMap[AIParamesType.DieStoleHP];
        }

        // Only rage exactly equal to MAX_RAGE counts here.
        if (target.Rage == MAX_RAGE)
        {
            sumPower += DamageDieParamesMap[AIParamesType.TargetFullRage];
        }

        // An occupation outside the six listed cases adds nothing.
        switch (target.Reference.occupation)
        {
            case (int)OCCUPATION_TYPE.OCCUPATION_ARCHER:
                sumPower += DamageDieParamesMap[AIParamesType.ProArcher];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_ASSASSIN:
                sumPower += DamageDieParamesMap[AIParamesType.ProAssassin];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_ASSIST:
                sumPower += DamageDieParamesMap[AIParamesType.ProAssist];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_MAGE:
                sumPower += DamageDieParamesMap[AIParamesType.ProMage];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_TANK:
                sumPower += DamageDieParamesMap[AIParamesType.ProTank];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_WARRIOR:
                sumPower += DamageDieParamesMap[AIParamesType.ProWarrior];
                break;
        }

        return sumPower;
    }

    private int DamageSkillAliveConditionPower(ClientSkill skill, int totalDamage, ClientRole target)
    {
        int sumPower = 0;

        // Multiplying before the integer division keeps small ratios: weight 100, damage 300 and
        // MaxHp 1000 give 30000 / 1000 = 30, where dividing first would give 0.
        sumPower += DamageAliveParamesMap[AIParamesType.DamageValue] * totalDamage / target.MaxHp;

        // Only the skill's first buff is considered, weighted by its hit rate.
        BuffReference buffRef = GlobalConfig.GetBuffReference(skill.Reference.buff1);
        if (buffRef != null)
        {
            switch (buffRef.bufftype)
            {
                //眩晕
                case (int)BUFF_TYPE.BT_DIZZINESS:
                    sumPower += DamageAliveParamesMap[AIParamesType.Dizziness] * skill.Reference.buff1_hit_rate;
                    break;

                //沉默
                case (int)BUFF_TYPE.BT_SILENCE:
                    sumPower += DamageAliveParamesMap[AIParamesType.Silence] * skill.Reference.buff1_hit_rate;
                    break;

                //治疗削弱
                case (int)BUFF_TYPE.BT_MINUS_CURE:
                    // The heal-reduction bonus counts only when TargetTeam_ has a living
                    // assist-occupation role.
                    if (GetAssistAliveHeroNum() > 0)
                    {
                        sumPower += DamageAliveParamesMap[AIParamesType.CureEffectDec] * skill.Reference.buff1_hit_rate;
                    }
                    break;

                default:
                    break;    
            }
        }

        //暴击攻击加分
        if (skill.Reference.effect_type == (int)SKILL_EFFECT_TYPE.CRITICAL_DAMAGE)
        {
            sumPower += DamageAliveParamesMap[AIParamesType.CriticalEffect];
        }

        if (target.Rage >= MAX_RAGE)
        {
            sumPower += DamageAliveParamesMap[AIParamesType.TargetFullRage];
        }

        // The missing-health ratio uses the same multiply-then-divide order, so a target at full
        // health adds 0.
        sumPower += DamageAliveParamesMap[AIParamesType.MinusHPRate] * (target.MaxHp - target.Hp) / target.MaxHp;

        switch (target.Reference.occupation)
        {
            case (int)OCCUPATION_TYPE.OCCUPATION_ARCHER:
                sumPower += DamageAliveParamesMap[AIParamesType.ProArcher];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_ASSASSIN:
                sumPower += DamageAliveParamesMap[AIParamesType.ProAssassin];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_ASSIST:
                sumPower += DamageAliveParamesMap[AIParamesType.ProAssist];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_MAGE:
                sumPower += DamageAliveParamesMap[AIParamesType.ProMage];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_TANK:
                sumPower += DamageAliveParamesMap[AIParamesType.ProTank];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_WARRIOR:
                sumPower += DamageAliveParamesMap[AIParamesType.ProWarrior];
                break;
        }

        return sumPower;
    }

    // 计算治疗技能分数
    private int CalcCureSkillPower(ClientSkill skill, ClientRole target)
    {
        int sumPower = 0;
        int baseCureHp = CalcCureValue(skill, target);
        // The cure amount becomes a share of the target's MaxHp, multiplied by the weight first,
        // as in the damage path.
        sumPower += CureParamesMap[AIParamesType.CureValue] * baseCureHp / target.MaxHp;

        BuffReference buffRef = GlobalConfig.GetBuffReference(skill.Reference.buff1);
        if (buffRef != null)
        {
            if (buffRef.bufftype == (int)BUFF_TYPE.BT_ADD_SHIELD)
            {
                sumPower += CureParamesMap[AIParamesType.HPShield] * skill.Reference.buff1_hit_rate;
            }
            else if (buffRef.bufftype == (int)BUFF_TYPE.BT_ABS_IMMU)
            {
                sumPower += CureParamesMap[AIParamesType.AllImmuBuff] * skill.Reference.buff1_hit_rate;
            }
            else if (buffRef.bufftype == (int)BUFF_TYPE.BT_PHY_IMMU)
            {
                int phyNums = GetPhyAliveHeroNum();
                // The living count out of TEAM_SIZE picks the tier: 0 of 5 is below 0.2, 1 or 2 of
                // 5 (0.2 or 0.4) fall in the middle tier, and 3 or more use the top tier.
                float phyRate = (float)phyNums / TEAM_SIZE;

                if (phyRate < 0.2f)
                {
                    // The hit rate and two weights are multiplied together here, unlike the
                    // single-weight buff branches.
                    sumPower += (skill.Reference.buff1_hit_rate * CureParamesMap[AIParamesType.PhyImmuBuff] * CureParamesMap[AIParamesType.PhyAlive20]);
                }
                else if (phyRate < 0.5f)
                {
                    sumPower += (skill.Reference.buff1_hit_rate * CureParamesMap[AIParamesType.PhyImmuBuff] * CureParamesMap[AIParamesType.PhyAlive50]);
                }
                else
                {
                    sumPower += (skill.Reference.buff1_hit_rate * CureParamesMap[AIParamesType.PhyImmuBuff] * CureParamesMap[AIParamesType.PhyAliveGreater50]);
                }
            }
            else if (buffRef.bufftype == (int)BUFF_TYPE.BT_MAGIC_IMMU)
            {
                int magNums = GetMagicAliveHeroNum();
                float magRate = (float)magNums / TEAM_SIZE;

                if (magRate < 0.2f)
                {
                    sumPower += (skill.Reference.buff1_hit_rate * CureParamesMap[AIParamesType.MageImmuBuff] * CureParamesMap[AIParamesType.MagAlive20]);
                }
                else if (magRate < 0.5f)
                {
                    sumPower += (skill.Reference.buff1_hit_rate * CureParamesMap[AIParamesType.MageImmuBuff] * CureParamesMap[AIParamesType.MagAlive50]);
                }
                else
                {
                    sumPower += (skill.Reference.buff1_hit_rate * CureParamesMap[AIParamesType.MageImmuBuff] * CureParamesMap[AIParamesType.MagAliveGreater50]);
                }
            }
            else
            {
                // Buff types other than the shield and the three immunities use the OtherEffect
                // weight.
                sumPower += skill.Reference.buff1_hit_rate * CureParamesMap[AIParamesType.OtherEffect];
            }
        }

        // The missing-health share picks one tier: MaxHp 1000 with Hp 700 gives 0.3, which falls
        // in MinusHpLow55.
        float percent = (float)(target.MaxHp - target.Hp) / target.MaxHp;
            
        if (percent < 0.2f)
        {
            sumPower += CureParamesMap[AIParamesType.MinusHpLow20];
        }
        else if (percent < 0.55f)
        {
            sumPower += CureParamesMap[AIParamesType.MinusHpLow55];
        }
        else
        {
            sumPower += CureParamesMap[AIParamesType.MinusHpLGeater55];
        }

        if (target.Rage >= MAX_RAGE)
        {
            sumPower += CureParamesMap[AIParamesType.TargetFullRage];
        }

        switch (target.Reference.occupation)
        {
            case (int)OCCUPATION_TYPE.OCCUPATION_ARCHER:
                sumPower += CureParamesMap[AIParamesType.ProArcher];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_ASSASSIN:
                sumPower += CureParamesMap[AIParamesType.ProAssassin];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_ASSIST:
                sumPower += CureParamesMap[AIParamesType.ProAssist];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_MAGE:
                sumPower += CureParamesMap[AIParamesType.ProMage];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_TANK:
                sumPower += CureParamesMap[AIParamesType.ProTank];
                break;

            case (int)OCCUPATION_TYPE.OCCUPATION_WARRIOR:
                sumPower += CureParamesMap[AIParamesType.ProWarrior];
                break;
        }

        return sumPower;
    }

    //治疗技能效果
    private int CalcCureValue(ClientSkill skill, ClientRole target)
    {
        // A positive total is shifted by MAX_DAMAGE_RATE: damage_rate 2000 plus damage_grow 100 at
        // level 5 gives 2500, then 12500; a zero or negative total passes unchanged.
        int baseCureValue = skill.Reference.damage_rate + skill.Reference.damage_grow * skill.Level;

        if (baseCureValue > 0)
        {
            baseCureValue += MAX_DAMAGE_RATE;
        }

        // Healing is based on the caster's Attack, not on the target's stats.
        int baseCureHp = Utility.GetValueByRate(Caster_.Attack, baseCureValue);

        return baseCureHp;
    }

    private int GetPhyAliveHeroNum()
    {
        int phyHero = 0;
        foreach (ClientRole t in TargetTeam_.Roles)
        {
            if(t == null)
                continue;

            // A role's damage type comes from its first skill; null slots and dead roles are not
            // counted.
            if (t.IsAlive() && t.Skills[0].Reference.damage_type == (int)DAMAGE_TYPE.PHY_DAMAGE)
            {
                phyHero += 1;
            }
        }

        return phyHero;
    }

    private int GetMagicAliveHeroNum()
    {
        int magicHero = 0;
        foreach (ClientRole t in TargetTeam_.Roles)
        {
            if(t == null)
                continue;

            if (t.IsAlive() && t.Skills[0].Reference.damage_type == (int)DAMAGE_TYPE.MAGIC_DAMAGE)
            {
                magicHero += 1;
            }
        }

        return magicHero;
    }

    private int GetAssistAliveHeroNum()
    {
        int assistHero = 0;
        foreach (ClientRole t in TargetTeam_.Roles)
        {
            if (t == null)
                continue;

            if (t.IsAlive() && t.Reference.occupation == (int)OCCUPATION_TYPE.OCCUPATION_ASSIST)
            {
                assistHero += 1;
            }
        }

        return assistHero;
    }

    
    // 取得目标列表
    private List<ClientRole> GetTargetList(ClientSkill skill, Team myTeam, Team enemyTeam)
    {	
        OurTeam_ = myTeam;
        TargetTeam_ = enemyTeam;
        Team targetTeam = enemyTeam;

        // Cure skills pick targets from the caster's own team, and damage skills from the enemy
        // team.
        if (skill.Reference.skill_type == (int)SKILL_TYPE.CURE_TYPE)
        {
            targetTeam = myTeam;
        }

        // LineUp.GetTarget returns slot positions into targetTeam.Roles.
        List<int> targetList = LineUp.GetTarget(skill.Reference.target_type, OurTeam_, targetTeam, Caster_);

        List<ClientRole> retTargetList = new List<ClientRole>();

        foreach (int pos in targetList)
        {
            ClientRole temp = targetTeam.Roles[pos];
            // Empty and dead slots are dropped, so they add nothing to the skill's score.
            if (temp != null && temp.IsAlive())
            {
                retTargetList.Add(temp);
            }

        }
        
        return retTargetList;
    }
	
}
