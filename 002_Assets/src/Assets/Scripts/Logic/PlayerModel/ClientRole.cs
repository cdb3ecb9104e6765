using System.Collections.Generic;
using proto;

/// <summary>
/// 英雄（玩家的或怪物）。基础数值来自 RoleReference，属性按等级、品阶、星级成长，
/// 再加上已解锁被动技能、装备、符文和龙魂的效果；战斗中另有血量、怒气、状态位和 buff 加成（BattleProperty）。
/// </summary>
public class ClientRole
{
    public const int EQUIP_COUNT = 4;
    public const int RUNE_COUNT = 4;

    private const int BASE_RATE = 10000;        // 万分比
    private const int ACT_TIME_BASE = 100000;   // 速度 100 每 1000 毫秒行动一次
    private const int PASSIVE_SKILL = 1;        // SkillReference.caster_type：加属性的被动技能

    public int Id;                              // RoleReference id
    public string Guid;
    public int RoleIndex = -1;                  // 英雄库中的位置
    public int BattleIndex = -1;                // 阵型中的位置，-1 为未上阵
    public int inFightId;                       // 战斗单位 id：阵营前缀 + BattleIndex
    public int Level;
    public int Exp;
    public int Star;
    public int Power;                           // 战斗力（服务器给出）
    public bool Boss;

    public ClientItem[] Equips = new ClientItem[EQUIP_COUNT];
    public ClientItem[] Runes = new ClientItem[RUNE_COUNT];
    public List<ClientSkill> Skills = new List<ClientSkill>();
    public Draug DraugData;                     // 龙魂，未激活为 null

    // 战斗数据
    public int Hp;
    public int Rage;
    public bool Escape;                         // 已逃跑
    public int FuryThreshold;                   // 血量低于此值时暴怒
    public RoleProperty BattleProperty = new RoleProperty();

    private int Grade_;
    private int Status_;

    public RoleReference Reference { get; private set; }

    public string Name
    {
        get { return this.Reference != null ? this.Reference.name : string.Empty; }
    }

    // 品阶，决定解锁几个技能
    public int Grade
    {
        get { return this.Grade_; }
        set
        {
            this.Grade_ = value;
            UpdateSkillLock();
        }
    }

    #region 属性
    public int MaxHp
    {
        get { return CalcAttribute(this.Reference.maxhp, this.Reference.maxhp_grow, _ItemEffectType.MaxLifePer, _ItemEffectType.MaxLife); }
    }

    public int Attack
    {
        get { return CalcAttribute(this.Reference.attack, this.Reference.attack_grow, _ItemEffectType.AttackPer, _ItemEffectType.Attack); }
    }

    public int Defense
    {
        get { return CalcAttribute(this.Reference.def, this.Reference.def_grow, _ItemEffectType.DefensePer, _ItemEffectType.Defense); }
    }

    public int MDefense
    {
        get { return CalcAttribute(this.Reference.mdef, this.Reference.mdef_grow, _ItemEffectType.MDefensePer, _ItemEffectType.MDefense); }
    }

    public int HitRate
    {
        get { return this.Reference.hitrate + GetEffectValues()[(int)_ItemEffectType.HitRate] + this.BattleProperty.HitRate; }
    }

    public int Dodge
    {
        get { return this.Reference.dodge + GetEffectValues()[(int)_ItemEffectType.Dodge] + this.BattleProperty.Dodge; }
    }

    public int Critical
    {
        get { return this.Reference.critical + GetEffectValues()[(int)_ItemEffectType.Critical] + this.BattleProperty.Critical; }
    }

    public int Toughness
    {
        get { return this.Reference.toughness + GetEffectValues()[(int)_ItemEffectType.Toughness] + this.BattleProperty.Toughness; }
    }

    public int DmgInc
    {
        get { return this.Reference.dmg_inc + GetEffectValues()[(int)_ItemEffectType.DmgInc] + this.BattleProperty.DmgInc; }
    }

    public int DmgDec
    {
        get { return this.Reference.dmg_dec + GetEffectValues()[(int)_ItemEffectType.DmgDec] + this.BattleProperty.DmgDec; }
    }

    public int MDmgInc
    {
        get { return this.Reference.mdmg_inc + GetEffectValues()[(int)_ItemEffectType.MDmgInc] + this.BattleProperty.MDmgInc; }
    }

    public int MDmgDec
    {
        get { return this.Reference.mdmg_dec + GetEffectValues()[(int)_ItemEffectType.MDmgDec] + this.BattleProperty.MDmgDec; }
    }

    // 行动间隔（毫秒），速度越快间隔越短
    public int GetActMSTime()
    {
        int speed = this.Reference.act_speed + GetEffectValues()[(int)_ItemEffectType.ActSpeed];
        return ACT_TIME_BASE / (speed > 0 ? speed : 1);
    }

    // 成长万分比：星级成长 + 品阶成长
    private int GetGrowthRate()
    {
        MiscReference star = GlobalConfig.GetMiscReference((int)_LogicConfigType.Train, this.Star);
        return BASE_RATE + (star != null ? star.param_int : 0) + GlobalConfig.GetGradeGrowup(this.Grade);
    }

    // (基础 + (等级-1) * 成长) * 成长万分比，再乘百分比加成、加固定加成
    private int CalcAttribute(int baseValue, int grow, _ItemEffectType percent, _ItemEffectType value)
    {
        int[] effects = GetEffectValues();
        int origin = Utility.GetValueByRate(baseValue + Utility.GetValueByRate(this.Level - 1, grow), GetGrowthRate());
        return Utility.GetValueByRate(origin, BASE_RATE + effects[(int)percent]) + effects[(int)value];
    }

    // 已解锁被动技能、装备、符文、龙魂的效果合计，下标为 _ItemEffectType
    private int[] GetEffectValues()
    {
        int[] values = new int[(int)_ItemEffectType.Count];
        foreach (ClientSkill skill in this.Skills)
        {
            if (skill.Lock || skill.Reference == null || skill.Reference.caster_type != PASSIVE_SKILL)
                continue;
            values[skill.Reference.attr_type] += skill.Reference.attr_value + skill.Reference.attr_valve_grow * skill.Level;
        }
        for (int i = 0; i < this.Equips.Length; i++)
        {
            if (this.Equips[i] != null)
                values = Global.GetItemEffectValueList(this.Equips[i], values);
        }
        for (int i = 0; i < this.Runes.Length; i++)
        {
            if (this.Runes[i] != null)
                values = Global.GetItemEffectValueList(this.Runes[i], values);
        }
        if (this.DraugData != null)
        {
            for (int i = 0; i < this.DraugData.draugattrs_size(); i++)
            {
                DraugAttrReference attr = GlobalConfig.GetDraugAttrReference(this.DraugData.draugattrs(i).refid);
                if (attr == null)
                    continue;
                values[attr.draugattr] += attr.base_value + attr.grow_value * (this.DraugData.level - 1);
            }
        }
        return values;
    }
    #endregion

    #region 战斗
    public bool IsDead()
    {
        return this.Hp <= 0;
    }

    public bool IsAlive()
    {
        return this.Hp > 0 && !this.Escape;
    }

    public bool IsOnBattle()
    {
        return this.BattleIndex != -1;
    }

    public void ChangeHP(int value)
    {
        this.Hp += value;
        int maxHp = this.MaxHp;
        if (this.Hp > maxHp)
            this.Hp = maxHp;
        if (this.Hp < 0)
            this.Hp = 0;
    }

    public void ChangeRage(int value)
    {
        this.Rage += value;
        if (this.Rage < 0)
            this.Rage = 0;
    }

    // 状态位见 BattleStatus
    public bool CheckStatus(int status)
    {
        return (this.Status_ & status) != 0;
    }

    public void AttachStatus(int status)
    {
        this.Status_ |= status;
    }

    public void DetachStatus(int status)
    {
        this.Status_ &= ~status;
    }

    // 登场时释放的技能
    public ClientSkill GetOnStageSkill()
    {
        foreach (ClientSkill skill in this.Skills)
        {
            if (!skill.Lock && skill.Reference != null && skill.Reference.caster_type == (int)skill_caster_type.player_stage)
                return skill;
        }
        return null;
    }
    #endregion

    /// <summary>
    /// 按配置生成 1 级英雄（怪物、预览）
    /// </summary>
    public void ReadFromReference(RoleReference reference)
    {
        this.Id = reference.id;
        this.Reference = reference;
        this.Level = 1;
        this.Exp = 0;
        this.Star = reference.star_rank;
        this.Equips = new ClientItem[EQUIP_COUNT];
        this.Runes = new ClientItem[RUNE_COUNT];
        this.DraugData = null;
        CreateSkills(null);
        this.Grade = reference.grade;
        this.Hp = this.MaxHp;
        this.Rage = 0;
    }

    /// <summary>
    /// 从服务器数据读出英雄（RoleIndex 不在消息里，保持不变）
    /// </summary>
    public void ReadFromProto(Role src)
    {
        this.Id = src.id;
        this.Reference = GlobalConfig.GetRoleReference(src.id);
        this.Guid = src.guid;
        this.BattleIndex = src.battle_index;
        this.Level = src.level;
        this.Exp = src.exp;
        this.Star = src.star;
        this.Power = src.evaluation;
        this.Boss = src.boss;

        this.Equips = new ClientItem[EQUIP_COUNT];
        for (int i = 0; i < src.equip_indexes_size(); i++)
        {
            this.Equips[src.equip_indexes(i)] = PlayerSys.AnalyzeItem(src.equips(i));
        }
        this.Runes = new ClientItem[RUNE_COUNT];
        for (int i = 0; i < src.rune_indexes_size(); i++)
        {
            this.Runes[src.rune_indexes(i)] = PlayerSys.AnalyzeItem(src.runes(i));
        }
        this.DraugData = src.has_draug() ? src.draug : null;

        CreateSkills(src);
        this.Grade = src.grade;
        this.Hp = this.MaxHp;
        this.Rage = 0;
    }

    /// <summary>
    /// 写成服务器数据（战斗结算时带上剩余血量和怒气）
    /// </summary>
    public Role SyncToProto()
    {
        Role role = new Role();
        role.id = this.Id;
        role.guid = this.Guid;
        role.battle_index = this.BattleIndex;
        role.level = this.Level;
        role.exp = this.Exp;
        role.star = this.Star;
        role.grade = this.Grade;
        role.evaluation = this.Power;
        role.boss = this.Boss;
        role.hp = this.Hp;
        role.rage = this.Rage;
        for (int i = 0; i < this.Equips.Length; i++)
        {
            if (this.Equips[i] == null)
                continue;
            role.add_equip_indexes(i);
            role.add_equips(this.Equips[i].SyncToProto());
        }
        for (int i = 0; i < this.Runes.Length; i++)
        {
            if (this.Runes[i] == null)
                continue;
            role.add_rune_indexes(i);
            role.add_runes(this.Runes[i].SyncToProto());
        }
        foreach (ClientSkill skill in this.Skills)
        {
            Skill s = new Skill();
            s.level = skill.Level;
            role.add_skills(s);
        }
        role.draug = this.DraugData;
        return role;
    }

    public static ClientRole Clone(ClientRole role)
    {
        ClientRole clone = new ClientRole();
        clone.Id = role.Id;
        clone.Reference = role.Reference;
        clone.Guid = role.Guid;
        clone.RoleIndex = role.RoleIndex;
        clone.BattleIndex = role.BattleIndex;
        clone.inFightId = role.inFightId;
        clone.Level = role.Level;
        clone.Exp = role.Exp;
        clone.Star = role.Star;
        clone.Power = role.Power;
        clone.Boss = role.Boss;
        clone.Equips = (ClientItem[])role.Equips.Clone();
        clone.Runes = (ClientItem[])role.Runes.Clone();
        foreach (ClientSkill skill in role.Skills)
        {
            clone.Skills.Add(ClientSkill.Clone(skill));
        }
        clone.DraugData = role.DraugData;
        clone.Grade_ = role.Grade_;
        clone.Hp = role.Hp;
        clone.Rage = role.Rage;
        clone.Escape = role.Escape;
        clone.FuryThreshold = role.FuryThreshold;
        clone.BattleProperty = RoleProperty.Clone(role.BattleProperty);
        clone.Status_ = role.Status_;
        return clone;
    }

    // 技能：普通攻击和 attack_skill_1~5，等级取自服务器数据（没有则为 1）
    private void CreateSkills(Role src)
    {
        int[] ids =
        {
            this.Reference.attack_skill_id,
            this.Reference.attack_skill_1,
            this.Reference.attack_skill_2,
            this.Reference.attack_skill_3,
            this.Reference.attack_skill_4,
            this.Reference.attack_skill_5,
        };
        this.Skills = new List<ClientSkill>();
        for (int i = 0; i < ids.Length; i++)
        {
            int level = src != null && i < src.skills_size() ? src.skills(i).level : 1;
            this.Skills.Add(new ClientSkill(ids[i], level, i == 0));
        }
    }

    // 第 i 个技能（attack_skill_i）在品阶解锁数 GradeReference.unlock 之内才可用
    private void UpdateSkillLock()
    {
        List<GradeReference> grades = GlobalConfig.GetGradeReference(this.Grade_);
        int unlock = grades.Count > 0 ? grades[0].unlock : 0;
        for (int i = 1; i < this.Skills.Count; i++)
        {
            this.Skills[i].Lock = i > unlock;
        }
    }
}
