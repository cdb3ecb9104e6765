/*
 * Runs a timeline-driven fight between two teams of up to five roles. BeginFight registers each
 * role, and each aura buff of an Aura or GreenAura type, as a timed unit in FightUnitMgr_. Each
 * ToNextRound call then runs ExecuteRound. The first call fires on-stage skills; later calls let
 * ProcessRound take units in action order, with heroes acting through DoFight and DoSkill and
 * buffs ticking by themselves. Every action is recorded as a FightEvent stamped with FightTick_,
 * and ExecuteRound packs these events with the result state into one S2CFightResult for BattleSys.
 */
using UnityEngine;
using proto;
using System.Collections.Generic;

public class FightService : MonoBehaviour {  
    
	/// <summary>
	/// Outcome of ProcessRound; ExecuteRound maps it onto S2CFightResult.Result.
	/// </summary>
	private enum FightState{
		State_Fight = 0,
		State_Win = 1,
		State_Fail = 2,
	}
	
	/// <summary>
	/// Selects which field of a FightEvent AddFightEvent fills.
	/// </summary>
	private enum FightEventType{
		EventUseSkill = 1,
		EventBuff = 2,
	}

    /// <summary>
    /// Rage gained by a caster whose chosen skill costs no rage; rage skills instead apply RageSave
    /// minus the cost (see DoFight).
    /// </summary>
    private const int RageAddPerAttack = 150;
    /// <summary>
    /// Rage gained by a target hit without miss or immunity; effect type 8 also takes this amount
    /// back from targets under 300 rage.
    /// </summary>
    private const int RageAddPerHit = 50;

    private static FightService mInstance = null;
    /// <summary>
    /// Lazily creates the singleton on a new GameObject marked DontDestroyOnLoad, so the service
    /// outlives scene changes.
    /// </summary>
    public static FightService Instance {
        get {
            if ( null == mInstance) {

                GameObject go = new GameObject("FightService");
                mInstance = go.AddComponent<FightService>();
                DontDestroyOnLoad(go);
            }
            return mInstance;
        }
    }

    /// <summary>
    /// Fight clock. Each acting or ticking unit advances it by its RemainTime before acting, and
    /// every event is stamped with the value current at that moment. It is reset only in
    /// BeginFight.
    /// </summary>
    private int FightTick_ = 0;
    
    public Team MyTeam;
    public Team EnemyTeam;

    /// <summary>
    /// Added to each role's BattleIndex in BeginFight to form its inFightId, letting the two teams
    /// use separate id ranges.
    /// </summary>
    private int MyTeamPrefix_ = 0;
    private int EnemyTeamPrefix_ = 0;
    /// <summary>
    /// False until the first ExecuteRound after BeginFight has run on-stage skills; that round does
    /// nothing else.
    /// </summary>
    private bool PerformOnStageSkill_ = false;

    /// <summary>
    /// Counts hero actions over the whole fight; ProcessRound ends the fight once it reaches
    /// MaxAttemptsTimes_.
    /// </summary>
    private int AttemptsTimes_ = 0;
    private int MaxAttemptsTimes_ = 0;

    /// <summary>
    /// Holds the timed units (roles and timed buffs) and their action order; removals here take a
    /// unit out of the fight timeline.
    /// </summary>
    private FightUnitMgr FightUnitMgr_ = new FightUnitMgr();
    private List<FightEvent> FightEvents_ = new List<FightEvent>();
    /// <summary>
    /// Reused every round: ExecuteRound clears it, fills it and hands it to BattleSys.
    /// </summary>
    private S2CFightResult MsgFightResult_ = new S2CFightResult();
    
    /// <summary>
    /// Only the field matching eventType is set; because of the `as` cast, a msg of another type
    /// leaves that field null. The tick is read now, so callers advance FightTick_ before
    /// recording.
    /// </summary>
    private void AddFightEvent(int OwnerID, FightEventType eventType, ProtoMessage msg)
    {
        FightEvent fe = new FightEvent();
        switch(eventType)
        {
            case FightEventType.EventUseSkill:
                fe.use_skill = msg as UseSkill;
                break;
            case FightEventType.EventBuff:
                fe.buff_timers = msg as BuffOnTimer;
                break;
        }
        fe.unitid = OwnerID;
        fe.tick = FightTick_;
        FightEvents_.Add(fe);
    }

    private bool IsCritical(ClientRole caster, ClientRole target)
    {
        // Crit chance is Critical minus Toughness, passed unclamped to Def.RateRand, so it can be
        // zero or negative.
        int criticalRate = caster.Critical - target.Toughness;
        return Def.RateRand(criticalRate);
    }
    
    /// <summary>
    /// Returns the HP change for one hit as a negative number. A miss and the immunity statuses
    /// return 0 early. Otherwise the base damage is scaled by damage increase and reduction rates,
    /// then by the skill's rate plus per-level growth, then adjusted for non-normal skills, and
    /// finally has a crit roll.
    /// </summary>
    private FightResult ComputeDamage(ClientRole caster, ClientRole target, ClientSkill skill)
    {
        int hitRate = caster.HitRate - target.Dodge;
        if(hitRate < 0) hitRate = 0;

        // Alarm status on the target counts as a miss even when the hit roll succeeds.
        if (!(Def.RateRand(hitRate)) || target.CheckStatus((int)BattleStatus.Alarm)) {
            return new FightResult(0, true, false, false);
        }
        // Phantom blocks every damage type and is reported as immunity, not a miss.
        if (target.CheckStatus((int)BattleStatus.Phantom)){
            return new FightResult(0, false, false, true);
        }
        int damage = 0;
        // damage_type 0 uses Defense, DmgInc/DmgDec, HurtAdjust and NormalDmgAdd, with Stand
        // giving immunity. Any other value uses the magic counterparts, with Monolayer giving
        // immunity.
        if (skill.Reference.damage_type == 0) {
            if (target.CheckStatus((int)BattleStatus.Stand)) {
                return new FightResult(0, false, false, true);
            }
            // Base damage is Attack minus Defense, raised to 5% of Attack and then to at least 1.
            // Attack 1000 against Defense 980 gives 20, which is raised to 50; Attack 10 against
            // Defense 50 gives a floor of 0, so the damage becomes 1.
            damage = caster.Attack - target.Defense;
            int valByAttack = (int)(caster.Attack * 0.05f);
            if (damage < valByAttack) {
                damage = valByAttack;
            }
            if (damage <= 0) {
                damage = 1;
            }  
            // Rates here use a 10000 base plus bonuses minus reductions, so DmgInc 500 against
            // DmgDec 200 gives a rate of 10300.
            damage = Utility.GetValueByRate(damage, 10000 + caster.DmgInc - target.DmgDec);
            int rateAdjust = 10000 + target.BattleProperty.HurtAdjust;
            if (skill.IsNormalAttack()) {
                rateAdjust += caster.BattleProperty.NormalDmgAdd;
            }
            damage = Utility.GetValueByRate(damage, rateAdjust);
        } else {     
            if (target.CheckStatus((int)BattleStatus.Monolayer)) {
                return new FightResult(0, false, false, true);
            }
            damage = caster.Attack - target.MDefense;
            int valByAttack = (int)(caster.Attack * 0.05f);
            if (damage < valByAttack) {
                damage = valByAttack;
            }
            if (damage <= 0) {
                damage = 1;
            } 
            damage = Utility.GetValueByRate(damage, 10000 + caster.MDmgInc - target.MDmgDec);
            int rateAdjust = 10000 + target.BattleProperty.MHurtAdjust;
            if (skill.IsNormalAttack()) {
                rateAdjust += caster.BattleProperty.NormalMDmgAdd;
            }
            damage = Utility.GetValueByRate(damage, rateAdjust);
        }
        // The skill's damage_rate scales the damage, then damage_grow times the skill level is
        // added flat; for example, growth 20 at level 5 adds 100.
        int injureRate = skill.Reference.damage_rate;
        damage = Utility.GetValueByRate(damage, injureRate);
        damage += skill.Reference.damage_grow * skill.Level;

        // Non-normal skills add a share of the caster's and of the target's current HP, each by
        // its own SkillDmgAdjustByHP, plus a share of the damage by the summed SkillDmgAdjust
        // values.
        if (!skill.IsNormalAttack()) {
            int hpAdjust = Utility.GetValueByRate(caster.Hp, caster.BattleProperty.SkillDmgAdjustByHP)
                    + Utility.GetValueByRate(target.Hp, target.BattleProperty.SkillDmgAdjustByHP);
            int totalDmgAdjust = Utility.GetValueByRate(damage,
                    caster.BattleProperty.SkillDmgAdjust
                            + target.BattleProperty.SkillDmgAdjust);
            damage += hpAdjust + totalDmgAdjust;
        }
        // Negative adjustments can bring damage to zero or below, so it is raised to 1 again
        // before the crit roll.
        if (damage <= 0) {
            damage = 1;
        } 
        int value = damage;
        bool critical = IsCritical(caster, target);
        if(critical) {
            // A crit scales the damage by 15000 on the same 10000 base.
            value = Utility.GetValueByRate(value, 15000);
        }
        return new FightResult(-value, false, critical, false);
    }
 
    /// <summary>
    /// skill_type 1 takes targets from the caster's own team; every other type takes them from
    /// enemyTeam. LineUp.GetTarget returns slot indices into that team. The method returns null
    /// when no index comes back. Otherwise it returns a list that is empty if every chosen slot is
    /// empty or dead, so callers check both.
    /// </summary>
    private List<ClientRole> GetSkillTargets(ClientRole caster, SkillReference skill, Team myTeam, Team enemyTeam)
    {
        List<int> roleIndices = null;
        Team defaultTeam = skill.skill_type == 1 ? myTeam : enemyTeam;
        roleIndices = LineUp.GetTarget(skill.target_type, myTeam, defaultTeam, caster);
        if(roleIndices.Count == 0) return null;
        
        List<ClientRole> roles = new List<ClientRole>();
        foreach(int index in roleIndices)
        {
            ClientRole role = defaultTeam.Roles[index];
            if(role == null || !role.IsAlive()) continue;
            roles.Add(role);
        }
        return roles;
    }

    /// <summary>
    /// Applies ComputeDamage to the target; Bulwark scales the loss by the target's Shield rate.
    /// The effect record reports the change, the remaining HP, the flags and the target's rage.
    /// Normal attacks then heal the caster by the flat AttackAddHP and by AttackAddHpRate of the
    /// damage, both summed into hp_stolen.
    /// </summary>
    private proto.SkillEffect DoSkillDamage(ClientRole caster, ClientRole target, ClientSkill skill)
    {
        FightResult result = ComputeDamage(caster, target, skill);
        if(target.CheckStatus((int)BattleStatus.Bulwark))
        {
            result.Hp = Utility.GetValueByRate(result.Hp, target.BattleProperty.Shield);
        }
        // A miss or immunity carries Hp 0, so this call changes nothing in those cases.
        target.ChangeHP(result.Hp);
        proto.SkillEffect skillEffect = new proto.SkillEffect();
        skillEffect.target = target.inFightId;
        skillEffect.val = result.Hp;
        skillEffect.hp = target.Hp;
        if (result.Miss) {
            skillEffect.miss = true;            
        }
        if (result.Critical) {
            skillEffect.critical = true;
        }
        if (result.Imu) {
            skillEffect.imu = true;
        }
        if (!result.Miss && !result.Imu) {
            target.ChangeRage(RageAddPerHit);
        }
        skillEffect.target_rage = target.Rage;

        //普通攻击额外影响
        if (skill.IsNormalAttack()) {
            int val;
            if (caster.BattleProperty.AttackAddHP > 0) {
                val = caster.BattleProperty.AttackAddHP;
                caster.ChangeHP(val);
                skillEffect.hp_stolen += val;
            }
            if (caster.BattleProperty.AttackAddHpRate > 0) {
                // Negating result.Hp turns the negative HP change back into positive damage, so
                // the drain heals the caster.
                val = Utility.GetValueByRate(-result.Hp, caster.BattleProperty.AttackAddHpRate);
                caster.ChangeHP(val);
                skillEffect.hp_stolen += val;
            }
        }
        return skillEffect;
    }

    /// <summary>
    /// Heals by scaling the caster's Attack by damage_rate plus damage_grow times level. A positive
    /// sum gets 10000 added (2000 becomes 12000); zero or a negative sum is used as is. The
    /// target's CureValueAdd then adds its share of the value. Returns a positive HP change.
    /// </summary>
    private proto.SkillEffect DoSkillCure(ClientRole caster, ClientRole target, ClientSkill skill)
    {
        int rate = skill.Reference.damage_rate + skill.Reference.damage_grow * skill.Level;
        if(rate > 0)
        {
            rate = rate + 10000;
        }
        int value = Utility.GetValueByRate(caster.Attack, rate);
        value += Utility.GetValueByRate(value, target.BattleProperty.CureValueAdd);
        target.ChangeHP(value);
        return new proto.SkillEffect{target = target.inFightId, val = value, hp = target.Hp, target_rage = target.Rage};
    }

    
    /// <summary>
    /// Applies the skill's extra effect, chosen by effect_type, after the main hit. It changes the
    /// passed skillEffect in place (and msgUseSkill for the rage refund or the double hit). Most
    /// cases do nothing when the target is already dead. Strengths are effect_value plus
    /// effect_valve_grow times level, except in case 5, where the growth is added without the
    /// level.
    /// </summary>
    private proto.SkillEffect DoSkillEffect(ClientRole caster, ClientRole target, ClientSkill skill, proto.SkillEffect skillEffect, UseSkill msgUseSkill)
    {
        switch(skill.Reference.effect_type)//附加效果类型
        {
            case 1://无
                break;
            case 2://追伤
                if (target.IsDead()) { return skillEffect; }
                // The extra damage is a negative share of the target's MaxHp. For non-suicide
                // skills it is pushed to at least 3.5 times the main hit: a main hit of -100 gives
                // minVal -350, so an extra of -200 becomes -350.
                int val = Utility.GetValueByRate(-target.MaxHp, 
                        (skill.Reference.effect_value + skill.Reference.effect_valve_grow * skill.Level));
                if (skill.Reference.skill_type != 3) {//不是自杀型技能,伤害计算安全处理
                    int minVal = (int) (skillEffect.val * 3.5);
                    if (val < minVal) {
                        val = minVal;
                    }
                }
                skillEffect.val += val;
                target.ChangeHP(val);  
                skillEffect.hp = target.Hp;
                break;
            case 3://吸血伤害
                // hp_stolen grows by a share of the dealt damage, then the caster is healed by the
                // whole current hp_stolen total.
                skillEffect.hp_stolen += Utility.GetValueByRate(-skillEffect.val, 
                        (skill.Reference.effect_value + skill.Reference.effect_valve_grow * skill.Level));
                caster.ChangeHP(skillEffect.hp_stolen);
                break;
            case 4://附加Buff特有属性
                if (target.IsDead()) { return skillEffect; } 
                // attr_valve_grow is used as the buff ID to look for on the target. If that buff
                // is present, the main hit is raised by effect_value rate and the buff is removed
                // from the target, BuffProcessor and the timeline.
                int trigger = skill.Reference.attr_valve_grow;
                Buff buff = BuffProcessor.Instance.GetRoleBuffByID(target, trigger);
                if (buff != null) {
                    int addVal = Utility.GetValueByRate(skillEffect.val, skill.Reference.effect_value);
                    skillEffect.val += addVal;
                    target.ChangeHP(addVal);
                    skillEffect.hp = target.Hp;
                    buff.Deattach();
                    BuffProcessor.Instance.DeattachBuff(target, buff);
                    FightUnitMgr_.RemoveFightUnit(buff.ID);
                }
            	break;
            case 5://概率双倍
                 if (target.IsDead()) { return skillEffect; } 
                 // On success the main hit is applied a second time and the reported val is
                 // doubled.
                 if (Def.RateRand((skill.Reference.effect_value + skill.Reference.effect_valve_grow))) {
                     skillEffect.critical = true;
                     target.ChangeHP(skillEffect.val);
                     skillEffect.hp = target.Hp;
                     skillEffect.val *= 2;
                 }
                 break;
            case 6://概率秒杀
                 if (target.IsDead()) { return skillEffect; }
                 // Finishes the target when its HP fraction is at or below strength/10000; a
                 // strength of 2000 finishes targets at 20% HP or less. val records the removed
                 // HP.
                 float selfHpRate = (float) target.Hp / (float) target.MaxHp;
                 float rate = (skill.Reference.effect_value + skill.Reference.effect_valve_grow * skill.Level) / 10000.0f;
                 if (selfHpRate <= rate) {
                     skillEffect.val -= target.Hp;
                     target.ChangeHP(-target.Hp);
                     skillEffect.hp = target.Hp;
                 } 
                 break;
            case 7://气血越少,额外伤害越高
                if (target.IsDead()) { return skillEffect; }
                // Extra damage is 40% of the main hit times the caster's missing HP fraction; a
                // caster at half HP with a main hit of -100 adds -20.
                float hpAdjust = (float) (caster.MaxHp - caster.Hp) / (float) caster.MaxHp;
                int hpDmg = (int) (skillEffect.val * hpAdjust * 0.4);
                target.ChangeHP(hpDmg);
                skillEffect.val += hpDmg;
                skillEffect.hp = target.Hp;
                break;
            case 8:
                int rage = -(skill.Reference.effect_value + skill.Reference.effect_valve_grow * skill.Level);
                // Targets under 300 rage also lose RageAddPerHit, which offsets the rage
                // DoSkillDamage gave them for the hit.
                if (target.Rage < 300) {
                    target.ChangeRage(rage - RageAddPerHit);
                } else {
                    target.ChangeRage(rage);
                }
                skillEffect.target_rage = target.Rage;
                break;
            case 9:
                int chageRate = skill.Reference.effect_value + skill.Reference.effect_valve_grow * skill.Level;
                // On success the skill's cost_rage goes back to the caster, and caster_rage in the
                // message is refreshed.
                if (Def.RateRand(chageRate)) {
                    caster.ChangeRage(skill.Reference.cost_rage);
                    msgUseSkill.caster_rage = caster.Rage;
                }
                break;
            case 10:
                int valRage = skill.Reference.effect_value + skill.Reference.effect_valve_grow * skill.Level;
                target.ChangeRage(valRage);
                skillEffect.target_rage = target.Rage;
                break;
            case 11:
                // Fires only when the target died: the caster heals by a share of the target's
                // MaxHp, and hp_stolen is overwritten with that amount.
                if (target.IsDead()) {
                    int hpRecover = Utility.GetValueByRate(target.MaxHp, (skill.Reference.effect_value + skill.Reference.effect_valve_grow * skill.Level));
                    caster.ChangeHP(hpRecover);                    
                    skillEffect.hp_stolen = hpRecover;
                }
                break;
            case 12:
                int dmgRate = skill.Reference.effect_value + skill.Reference.effect_valve_grow * skill.Level;
                if (Def.RateRand(dmgRate)) {
                    // On success deals extra damage of rate 1000 of the target's MaxHp.
                    int dmg = Utility.GetValueByRate(-target.MaxHp, 1000);
                    skillEffect.val += dmg;
                    target.ChangeHP(dmg);
                    skillEffect.hp = target.Hp;
                }
                break;
            case 13:
                 if (target.IsAlive()) { 
                     int againRate = skill.Reference.effect_value + skill.Reference.effect_valve_grow * skill.Level;
                     if (Def.RateRand(againRate)) {
                         // doublehit makes DoFight follow up with a normal attack on the same
                         // targets.
                         msgUseSkill.doublehit = true;
                     }
                 }
                 break;
        }

        return skillEffect; 
    }

    /// <summary>
    /// Returns null when the hit roll fails, the buff config is missing or nothing is attached.
    /// Exempt targets resist debuffs, which is reported with imu set. When the target already has a
    /// buff of this type, older buffs are removed first and replaceid names the last one removed.
    /// The new buff is registered with BuffProcessor and the timeline.
    /// </summary>
    private proto.BuffEffect DoSkillBuff(ClientRole caster, ClientRole target, ClientSkill skill, int buffID, int hitRate)
    {
        if (!Def.RateRand(hitRate)) {
            return null;
        }
        BuffReference br = GlobalConfig.GetBuffReference(buffID);
        if(br == null) return null;
        
        proto.BuffEffect buffEffect = new proto.BuffEffect();
        if (target.CheckStatus((int)BattleStatus.Exempt)) {
            if (br.bufftype == (int)BuffType.Debuff) {
                buffEffect.ownerid = target.inFightId;
                buffEffect.imu = true;
                return buffEffect;
            }
        }
        Buff buff = null;
        int replaceid = 0;
        if(BuffProcessor.Instance.CheckBuffByType(target, br.bufftype)){       
            //已经存在buff
            Buff buffbyid = BuffProcessor.Instance.GetRoleBuffByID(target, skill.Reference.id);
            if(buffbyid != null)
            {
                if (buffbyid.Level < skill.Level) {
                    replaceid = buffbyid.ID;
                    buffbyid.Deattach();
                    BuffProcessor.Instance.DeattachBuff(target, buffbyid);
                    FightUnitMgr_.RemoveFightUnit(buffbyid.ID) ;
                    Debug.Log("相同ID buff移除");
                } else {                  
                    return null;//目标身上有相同ID的BUFF
                }
            }
            Buff buffbytype = BuffProcessor.Instance.GetRoleBuffByType(target, br.bufftype);
            if(buffbytype != null)
            {
                replaceid = buffbytype.ID;
                buffbytype.Deattach();
                BuffProcessor.Instance.DeattachBuff(target, buffbytype);
                FightUnitMgr_.RemoveFightUnit(buffbytype.ID);
                Debug.Log("相同type的buff,移除");
            } else if (replaceid == 0) {
                return null;
            }
        }
        buff = new Buff(br, skill.Level);
        buff.Attach(target);     
        BuffProcessor.Instance.AttachBuff(target, buff);        
        FightUnitMgr_.AddFightUnit(new BuffUnit(buff));
        buffEffect.unitid = buff.ID;
        buffEffect.refid = buff.Reference.id;
        buffEffect.ownerid = target.inFightId;
        buffEffect.bufftype = br.bufftype;
        buffEffect.replaceid = replaceid;
        // Buffs with a positive interval apply on later BuffUnit ticks in ProcessRound; the others
        // apply once here and report the value.
        if(br.intervaltime <= 0) {
            buffEffect.valve = buff.DoBuffEffect();
        } else {
            buffEffect.valve = 0;
        }
        return buffEffect;
    }

    /// <summary>
    /// Builds the UseSkill message. skill_type 0 (damage) and 3 (suicide damage) hit each target;
    /// type 1 cures each target; type 2 only marks the caster as escaping. After damage, a miss,
    /// immunity or Bulwark skips the side effect and the buffs. Buffs are also skipped when buff1
    /// is 0 or the target died. buff2 is tried whenever buff1 is.
    /// </summary>
    private UseSkill DoSkill(ClientRole caster, ClientSkill skill, List<ClientRole> targets)
    {
        UseSkill msgUseSkill = new UseSkill();
        msgUseSkill.caster = caster.inFightId;
        msgUseSkill.skill_id = skill.Id;
        msgUseSkill.caster_rage = caster.Rage;

        if ((skill.Reference.skill_type == 0) || (skill.Reference.skill_type == 3)) {
            foreach (ClientRole target in targets)
            {
                proto.SkillEffect skillEffect = DoSkillDamage(caster, target, skill);
                msgUseSkill.add_effect(skillEffect);

                // The suicide caster's Hp is set to 0 directly after each target's hit, and its
                // full MaxHp is reported as lost.
                if (skill.Reference.skill_type == 3) {
                     skillEffect.hp_stolen = -caster.MaxHp;
                     caster.Hp = 0;
                }            
                if (skillEffect.miss || skillEffect.imu) {
                    continue;
                }  
                if (target.CheckStatus((int)BattleStatus.Bulwark)) {
                    continue;
                }
                DoSkillEffect(caster, target, skill, skillEffect, msgUseSkill);
                if ((skill.Reference.buff1 == 0) || !target.IsAlive()) {
                    continue;
                }
                proto.BuffEffect buffbb = DoSkillBuff(caster, target, skill, skill.Reference.buff1, skill.Reference.buff1_hit_rate);
                if (buffbb != null) {
                    msgUseSkill.add_buffeffect(buffbb);
                }
                buffbb = DoSkillBuff(caster, target, skill, skill.Reference.buff2, skill.Reference.buff2_hit_rate);
                if (buffbb != null) {
                    msgUseSkill.add_buffeffect(buffbb);
                }
            }
        } else if (skill.Reference.skill_type == 1) {
            foreach (ClientRole target in targets){
                proto.SkillEffect skillEffect = DoSkillCure(caster, target, skill);
                msgUseSkill.add_effect(skillEffect);
                DoSkillEffect(caster, target, skill, skillEffect, msgUseSkill);

                if (skill.Reference.buff1 == 0) {
                    continue;
                }
                proto.BuffEffect buffbb = DoSkillBuff(caster, target, skill, skill.Reference.buff1, skill.Reference.buff1_hit_rate);
                if (buffbb != null) {
                    msgUseSkill.add_buffeffect(buffbb);
                }
                buffbb = DoSkillBuff(caster, target, skill, skill.Reference.buff2, skill.Reference.buff2_hit_rate);
                if (buffbb != null) {
                    msgUseSkill.add_buffeffect(buffbb);
                }
            }
        } else if (skill.Reference.skill_type == 2) {
            caster.Escape = true;
        }
        return msgUseSkill;
    }


    /// <summary>
    /// One hero action. The normal attack (Skills[0]) is the default. At 300+ rage a non-Dizzy
    /// caster uses a player command (own team outside the arena) or the AI's choice. Below that,
    /// Furor with HP under FuryThreshold consumes the status for Skills[3]. Rage changes before
    /// targeting, so a skill with no targets still spends it.
    /// </summary>
    private void DoFight(ClientRole caster, Team myTeam, Team enemyTeam)
    {
        if (!caster.IsAlive()) {
            return;
        }
        ClientSkill skill = caster.Skills[0];//普通攻击
        if (caster.Rage >= 300) {//怒气
            if (!caster.CheckStatus((int)BattleStatus.Dizzy)) {
                if (BattleSys.IsMyTeamMember(caster.inFightId)
                    && BattleSys.CurBattleType != BattleType.Arena) {  //竞技场AI          
                    skill = MyTeam.QueryCommand(caster);
                } else {
                    skill = AISkillSelector.Instance.SelectSkill(caster, myTeam, enemyTeam);
                }              
            }
        } else if (caster.CheckStatus((int)BattleStatus.Furor) 
                && caster.Hp < caster.FuryThreshold 
                && !caster.CheckStatus((int)BattleStatus.Dizzy)
                && !caster.CheckStatus((int)BattleStatus.Lethargy)) {           
            caster.DetachStatus((int)BattleStatus.Furor);
            skill = caster.Skills[3];
        }
        //怒气
        if (skill.Reference.cost_rage > 0) {
            // Rage skills change rage by RageSave minus the cost: cost 300 with RageSave 50 gives
            // -250. Other skills give 150 plus AttackAddRage.
            caster.ChangeRage(caster.BattleProperty.RageSave - skill.Reference.cost_rage);
        } else {
            caster.ChangeRage(RageAddPerAttack + caster.BattleProperty.AttackAddRage);
        }
        List<ClientRole> targets = GetSkillTargets(caster, skill.Reference, myTeam, enemyTeam);
        if (targets == null) { return; }
        if (targets.Count == 0) { return; }
        //使用技能                       
        UseSkill useSkill = DoSkill(caster, skill, targets);
        AddFightEvent(caster.inFightId, FightEventType.EventUseSkill, useSkill);
        if (useSkill.doublehit) {//概率连击
            // The follow-up is a normal attack reusing the same target list and is recorded as its
            // own event.
            AddFightEvent(caster.inFightId, FightEventType.EventUseSkill, DoSkill(caster, caster.Skills[0], targets));
        }

        //检查一轮的BUG后续跑技能死亡问题
        foreach (ClientRole target in targets)
        {
            if (!target.IsAlive()) {
                FightUnitMgr_.RemoveFightUnit(target.inFightId);
                List<Buff> buffs = BuffProcessor.Instance.GetBuffListByRole(target);
                foreach (Buff buff in buffs) {
                    FightUnitMgr_.RemoveFightUnit(buff.ID);
                }
            } else {
                // A surviving target with Furor, under its FuryThreshold and not Dizzy,
                // counterattacks with Skills[3]. Its teams are passed swapped, so the counter aims
                // at the caster's side, and the event is recorded under the caster's id.
                if (target.CheckStatus((int)BattleStatus.Furor) 
                        && target.Hp < target.FuryThreshold 
                        && !target.CheckStatus((int)BattleStatus.Dizzy)) {
                    target.DetachStatus((int)BattleStatus.Furor);
                    ClientSkill skillTarget = target.Skills[3];
                    List<ClientRole> targetsTarget = GetSkillTargets(target, skillTarget.Reference, enemyTeam, myTeam);
                    // An empty counter target list returns from DoFight at once, so later targets
                    // and the caster cleanup below are not processed.
                    if (targetsTarget == null) { return; }
                    if (targetsTarget.Count == 0) { return; }

                    useSkill = DoSkill(target, skillTarget, targetsTarget);
                    AddFightEvent(caster.inFightId, FightEventType.EventUseSkill, useSkill);
                }
            }
        }

        //自杀技能，施法者死亡
        if (skill.Reference.skill_type == 3 || skill.Reference.skill_type == 2) {
            // After skill types 3 and 2, the caster and all its buffs leave the timeline; the role
            // stays in its team.
            FightUnitMgr_.RemoveFightUnit(caster.inFightId);
            List<Buff> buffs = BuffProcessor.Instance.GetBuffListByRole(caster);
            foreach (Buff buff in buffs) {
                FightUnitMgr_.RemoveFightUnit(buff.ID);                
            }
        }
    }
    
    /// <summary>
    /// Every unlocked skill with caster_type 2 on a role of myTeam attaches buff1 to each of that
    /// skill's targets and applies the buff's effect at once. Only Aura and GreenAura buffs become
    /// timeline units. BeginFight calls this for each side before the first action order is
    /// computed.
    /// </summary>
    private void ExeAllAuraSkill(Team myTeam, Team enemyTeam)
    {
        foreach(ClientRole caster in myTeam.Roles)
        {
            if(caster == null) continue;
            foreach(ClientSkill skill in caster.Skills)
            {
                if(skill.Lock) continue;
                if(skill.Reference.caster_type != 2) continue;
                List<ClientRole> targets = GetSkillTargets(caster, skill.Reference, myTeam, enemyTeam);
                if(targets == null) continue;
                if(targets.Count == 0) continue;
                

                foreach(ClientRole target in targets)
                {
                    //添加光环buff
                    BuffReference br = GlobalConfig.GetBuffReference(skill.Reference.buff1);
                    if(br == null) continue;
                    Buff aura = new Buff(br, skill.Level);
                    aura.Attach(target);
                    aura.DoBuffEffect();
                    BuffProcessor.Instance.AttachBuff(target, aura);

                    if(aura.Reference.bufftype == (int)BuffType.Aura
                        || aura.Reference.bufftype == (int)BuffType.GreenAura) {
                        FightUnitMgr_.AddFightUnit(new BuffUnit(aura));
                    }
                }
            }
        }
    }


    private ClientRole GetRoleByFightID(int id)
    {
        if(BattleSys.IsMyTeamMember(id)) {
            return MyTeam.GetRoleFromFightID(id);
        } 
        return EnemyTeam.GetRoleFromFightID(id);
    }
    
    /// <summary>
    /// A single on-stage cast: the caster gains a flat 100 rage instead of the usual rage rules,
    /// and caster_rage is refreshed after the skill. There is no double hit or Furor counter; dead
    /// targets and their buffs are removed.
    /// </summary>
    private void DoOnStageSkill(ClientRole caster, ClientSkill skill, Team myTeam, Team enemyTeam)
    {
        List<ClientRole> targets = GetSkillTargets(caster, skill.Reference, myTeam, enemyTeam);
        if(targets == null) return;
        if(targets.Count == 0) return;
 
        caster.ChangeRage(100);
        UseSkill msgUseSkill = DoSkill(caster, skill, targets);
        msgUseSkill.caster_rage = caster.Rage;
        AddFightEvent(caster.inFightId, FightEventType.EventUseSkill, msgUseSkill);

        foreach (ClientRole target in targets)
        {
            if (!target.IsAlive()) {
                FightUnitMgr_.RemoveFightUnit(target.inFightId);
                List<Buff> buffs = BuffProcessor.Instance.GetBuffListByRole(target);
                foreach (Buff buff in buffs) {
                    FightUnitMgr_.RemoveFightUnit(buff.ID);
                }
            }
        }
    }

    //现场技能效果产生
    private void ProcessOnStageSkill()
    {
        // Only hero units act. The loop stops once the caster's opposing team is all dead, and the
        // action order is recomputed afterwards.
        List<FightUnit> actionSequence = FightUnitMgr_.ColoneSequence();
        foreach(FightUnit fightUnit in actionSequence)
        {
            if (fightUnit.UnitType != FightUnitType.HERO) {
                continue;
            }
            ClientRole caster = GetRoleByFightID(fightUnit.ID);   
            if (caster.IsDead()) continue;
            
            ClientSkill skill = caster.GetOnStageSkill();
            if (skill == null) continue;
            
            Team myTeam = null;
            Team enemyTeam = null;
            if (BattleSys.IsMyTeamMember(fightUnit.ID)) { //我方英雄需要设置对对的队伍
                myTeam = MyTeam;
                enemyTeam = EnemyTeam;
            } else {
                myTeam = EnemyTeam;
                enemyTeam = MyTeam;
            }
            if (enemyTeam.AllDead()) { //敌人全灭
                break;
            }
            DoOnStageSkill(caster, skill, myTeam, enemyTeam);
        }
        FightUnitMgr_.ComputerActionSequence();
    }

    /// <summary>
    /// Checks end states first, so defeat wins over victory when both teams are dead. At the action
    /// limit, a limit of exactly 30 counts as a win and any other limit as a fail. Otherwise units
    /// act in turn, and the loop returns State_Fight when no unit is left, a side is wiped or the
    /// limit is reached. The next call then reports the final state.
    /// </summary>
    private FightState ProcessRound()
    {
        if (MyTeam.AllDead()) {
            return FightState.State_Fail;
        }
        if (EnemyTeam.AllDead()) {
            return FightState.State_Win;
        }        
        if (AttemptsTimes_ >= MaxAttemptsTimes_) {
            if(MaxAttemptsTimes_ == 30)
                return FightState.State_Win;
            else
                return FightState.State_Fail;
        }
         //依次出手
        while(true)
        {
            FightUnit currFightUnit = FightUnitMgr_.GetNextFightUnit();
            if(currFightUnit == null) return FightState.State_Fight;
          
            if(currFightUnit.UnitType == FightUnitType.HERO)
            {
                if (BattleSys.IsMyTeamMember(currFightUnit.ID)) {       //我方英雄
                    ClientRole caster = MyTeam.GetRoleFromFightID(currFightUnit.ID);
                    if (BattleSys.CurBattleType != BattleType.Arena) {  //竞技场AI控制
                        // A player-side hero at 300+ rage, with no command and not Dizzy, pauses
                        // the round: control_tick and control_unitid tell the client which hero
                        // must choose a skill, and ToNextRound supplies the choice.
                        if (caster.Rage >= 300 && !MyTeam.HaveCommand(caster) && !caster.CheckStatus((int)BattleStatus.Dizzy)) {
                            MsgFightResult_.control_tick = FightTick_ + currFightUnit.RemainTime;
                            MsgFightResult_.control_unitid = currFightUnit.ID;
                            FightTick_ += currFightUnit.RemainTime;
                            FightUnitMgr_.ElapseTime(currFightUnit);
                            break;
                        } else if (!MyTeam.CanCasterSkill(caster)) {//可以跳过该轮
                            FightTick_ += currFightUnit.RemainTime;
                            FightUnitMgr_.ElapseTime(currFightUnit);
                        }
                    } else {
                        FightTick_ += currFightUnit.RemainTime;
                        FightUnitMgr_.ElapseTime(currFightUnit);
                    }
                    DoFight(caster, MyTeam, EnemyTeam);
                    AttemptsTimes_++;
                    if (EnemyTeam.AllDead()) {
                        return FightState.State_Fight;
                    }
                } else {
                    ClientRole caster = EnemyTeam.GetRoleFromFightID(currFightUnit.ID);
                    FightTick_ += currFightUnit.RemainTime;
                    FightUnitMgr_.ElapseTime(currFightUnit);
                    DoFight(caster, EnemyTeam, MyTeam);
                    AttemptsTimes_++;
                    if (MyTeam.AllDead()) {
                        return FightState.State_Fight;
                    }
                }
                if(AttemptsTimes_ >= MaxAttemptsTimes_) {
                      return FightState.State_Fight;
                }
            }
            else
            {
                // A buff tick reports its ExecuteBuff value. A disabled buff leaves the timeline
                // and BuffProcessor and is reported as removed. If the tick killed its owner, the
                // owner and all its buffs leave the timeline.
                BuffUnit buffUnit = currFightUnit as BuffUnit;
                BuffOnTimer buffTimer = new BuffOnTimer();
                buffTimer.ownerid = buffUnit.OwnerID;
                buffTimer.refid = buffUnit.BuffReference.id;
                buffTimer.bufftype = buffUnit.BuffReference.bufftype;
                buffTimer.value = buffUnit.ExecuteBuff();      
                FightTick_ += currFightUnit.RemainTime;
                FightUnitMgr_.ElapseTime(currFightUnit);
                if (buffUnit.IsDisable()) {//下次回合清除BUFF,移除
                    FightUnitMgr_.RemoveFightUnit(buffUnit);
                    BuffProcessor.Instance.DeattachBuff(buffUnit.mBuff.Owner, buffUnit.mBuff);
                    buffTimer.timetype = BuffOnTimer.TimerType.buff_remove;
                } else {
                    buffTimer.timetype = BuffOnTimer.TimerType.buff_update;
                }
                AddFightEvent(currFightUnit.ID, FightEventType.EventBuff, buffTimer);   
                if (buffUnit.mBuff.Owner.IsDead()) {//宿主死亡,清除SPELL，BUFF等
                    FightUnitMgr_.RemoveFightUnit(buffUnit.mBuff.OwnerID);
                    List<Buff> buffsbyrole = BuffProcessor.Instance.GetBuffListByRole(buffUnit.mBuff.Owner);
                    foreach (Buff buff in buffsbyrole) {
                        FightUnitMgr_.RemoveFightUnit(buff.ID);
                    }
                }
                if (MyTeam.AllDead() || EnemyTeam.AllDead()) {
                    return FightState.State_Fight;
                }
            }
                // Reached only by units whose turn did not end the round early; their place in the
                // order is updated before the next unit is taken.
                FightUnitMgr_.UpdateActionSequence(currFightUnit);   
        }            
        
        return FightState.State_Fight;
    }
    
    /// <summary>
    /// The first call after BeginFight only runs on-stage skills and reports Combating. Later calls
    /// send a snapshot of the action order before ProcessRound. Buffered events are moved into the
    /// message and cleared, so each is sent once.
    /// </summary>
    private void ExecuteRound()
    {
        MsgFightResult_.Clear();

        FightState fightRes = FightState.State_Fight;
        if (!PerformOnStageSkill_) {
            PerformOnStageSkill_ = true;
            ProcessOnStageSkill();
        } else {  
            List<FightUnit> actionSequence = FightUnitMgr_.GetActionSequence();
            foreach(FightUnit fightUnit in actionSequence)
            {
                FightUnitInfo fuInfo = new FightUnitInfo();
                fuInfo.id = fightUnit.ID;
                fuInfo.acttime = fightUnit.ActionTime;
                fuInfo.remaintime = fightUnit.RemainTime;
                fuInfo.pausetime = fightUnit.PauseTime;
                fuInfo.unittype = fightUnit.UnitType == FightUnitType.HERO ? FightUnitInfo.FightUnitType.HERO : FightUnitInfo.FightUnitType.BUFF;
                MsgFightResult_.add_actionsquence(fuInfo);
            }
            fightRes = ProcessRound();
        }
        if (fightRes == FightState.State_Fight) {
            MsgFightResult_.result = S2CFightResult.Result.Combating;
        } else if (fightRes == FightState.State_Win) {
            MsgFightResult_.result = S2CFightResult.Result.Win;
        } else if (fightRes == FightState.State_Fail) {
            MsgFightResult_.result = S2CFightResult.Result.Fail;
        }

        foreach(FightEvent fe in FightEvents_)
        {
            MsgFightResult_.add_events(fe);
        }
        FightEvents_.Clear();
        
        BattleSys.OnFightResult(MsgFightResult_);
    }
    
    /// <summary>
    /// Resets all fight state and registers both teams. Roles are read from slots 0 to 4 of each
    /// team, so each Roles collection needs five slots; null slots are skipped. Auras are applied
    /// before ComputerActionSequence so aura units are part of the first order.
    /// </summary>
    public void BeginFight(Team myTeam, Team enemyTeam, int myTeamPrefix, int enemyPrefix, int maxAttempts)
    {
        MyTeam = myTeam;
        EnemyTeam = enemyTeam;
        MyTeamPrefix_ = myTeamPrefix;
        EnemyTeamPrefix_ = enemyPrefix;
        
        FightEvents_.Clear();
        
        FightUnitMgr_.Clear();
        
        FightTick_ = 0;
        BuffProcessor.Instance.Clear();
        AttemptsTimes_ = 0;
        MaxAttemptsTimes_ = maxAttempts;
        
        for(int i = 0; i < 5; ++i)
        {
            ClientRole role = myTeam.Roles[i];
            if(role != null)
            {
                role.inFightId = role.BattleIndex + MyTeamPrefix_;
                RoleUnit ru = new RoleUnit(role);
                FightUnitMgr_.AddFightUnit(ru);
                BuffProcessor.Instance.AddRole(role);
            }
            
            role = enemyTeam.Roles[i];
            if(role != null)
            {
                role.inFightId = role.BattleIndex + EnemyTeamPrefix_;
                RoleUnit ru = new RoleUnit(role);
                FightUnitMgr_.AddFightUnit(ru);
                BuffProcessor.Instance.AddRole(role);
            }
        }
        ExeAllAuraSkill(myTeam, enemyTeam);
        ExeAllAuraSkill(enemyTeam, myTeam);
        FightUnitMgr_.ComputerActionSequence();
        PerformOnStageSkill_ = false;
    }
    
    /// <summary>
    /// A fightID of -1 means no command. Otherwise the skill choice is stored on that unit's team
    /// before the round runs, where ProcessRound and DoFight read it.
    /// </summary>
    public void ToNextRound(int fightID = -1, int skillid = 0)
    {
        if(fightID != -1) {
            if (BattleSys.IsMyTeamMember(fightID)) {
                MyTeam.SetCommand(fightID, skillid);
            } else {
                EnemyTeam.SetCommand(fightID, skillid);
            }
        }
        ExecuteRound();
    }
    
    public FightUnit GetFightUnitByID(int id)
    {
        return FightUnitMgr_.GetFightUnitByID(id);
    }

    /// <summary>
    /// False only when the current map IsAbysm and the action limit has been reached.
    /// </summary>
    public bool NeedRecordFight() {
        bool res = true; 
        if (BattleSys.CurrentMap.IsAbysm() //深渊不用记录战报
                && AttemptsTimes_ >= MaxAttemptsTimes_) {
            res = false;
        }
        return res;
    }
}
