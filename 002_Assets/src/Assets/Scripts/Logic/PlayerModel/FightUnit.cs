/*
 * Holds a flat set of integer combat stats that can be reset and copied, and adapts a ClientRole
 * into a hero-type FightUnit. RoleProperty is plain data: ClearAll zeroes every property and Clone
 * copies every property into a fresh instance, so a property added to the class has to be added to
 * both methods as well. RoleUnit takes its fight id and action timing from the role it wraps when
 * it is constructed.
 */
using proto;
using UnityEngine;

/// <summary>
/// Mutable bag of 31 int stats with no validation or range checks, so negative values are stored as
/// given.
/// </summary>
public class RoleProperty
{
    public int Attack { get; set; }
    public int MaxHp { get; set; }
    public int Defense { get; set; }
    public int MDefense { get; set; }
    public int DmgInc { get; set; }
    public int DmgDec { get; set; }
    public int MDmgInc { get; set; }
    public int MDmgDec { get; set; }
    public int HitRate { get; set; }
    public int Dodge { get; set; }
    public int Critical { get; set; }
    public int Toughness { get; set; }
    public int Rage { get; set; }//能量
    public int Actspeed { get; set; }
    public int DamageAdd { get; set; }
    public int HpStolen { get; set; }
    public int CriticalDmgInc { get; set; }
    public int DmgReflect { get; set; }
    public int SkillDmgAdjust { get; set; }
    public int ActSpeedAdjust { get; set; }
    public int HurtAdjust { get; set; }
    public int MHurtAdjust { get; set; }
    public int AttackAddRage { get; set; }
    public int NormalDmgAdd { get; set; }
    public int NormalMDmgAdd { get; set; }
    public int CureValueAdd { get; set; }
    public int SkillDmgAdjustByHP { get; set; }
    public int AttackAddHP { get; set; }
    public int AttackAddHpRate { get; set; }
    public int RageSave { get; set; }
    public int Shield { get; set; }
    /// <summary>
    /// Resets all 31 properties to zero in place, keeping the same instance for callers that hold a
    /// reference to it.
    /// </summary>
    public void ClearAll()
    {
        Attack = 0;
        MaxHp = 0;
        Defense = 0;
        MDefense = 0;
        DmgInc = 0;
        DmgDec = 0;
        MDmgInc = 0;
        MDmgDec = 0;
        HitRate = 0;
        Dodge = 0;
        Critical = 0;
        CriticalDmgInc = 0;
        Toughness = 0;
        Rage = 0;
        Actspeed = 0;
        HpStolen = 0;
        DamageAdd = 0;
        DmgReflect = 0;
        SkillDmgAdjust = 0;
        ActSpeedAdjust = 0;
        HurtAdjust = 0;
        MHurtAdjust = 0;
        AttackAddRage = 0;
        NormalDmgAdd = 0;
        NormalMDmgAdd = 0;
        CureValueAdd = 0;
        SkillDmgAdjustByHP = 0;
        AttackAddHP = 0;
        AttackAddHpRate = 0;
        RageSave = 0;
        Shield = 0;
    }

    /// <summary>
    /// Builds a separate instance holding a property-by-property copy of p, so later changes to
    /// either object do not affect the other. A null p throws on the first read.
    /// </summary>
    public static RoleProperty Clone(RoleProperty p)
    {
        RoleProperty prop = new RoleProperty();
        prop.Attack = p.Attack;
        prop.MaxHp = p.MaxHp;
        prop.Defense = p.Defense;
        prop.MDefense = p.MDefense;
        prop.DmgInc = p.DmgInc;
        prop.DmgDec = p.DmgDec;
        prop.MDmgInc = p.MDmgInc;
        prop.MDmgDec = p.MDmgDec;
        prop.HitRate = p.HitRate;
        prop.Dodge = p.Dodge;
        prop.Critical = p.Critical;
        prop.CriticalDmgInc = p.CriticalDmgInc;
        prop.Toughness = p.Toughness;
        prop.Rage = p.Rage;
        prop.Actspeed = p.Actspeed;
        prop.HpStolen = p.HpStolen;
        prop.DamageAdd = p.DamageAdd;
        prop.DmgReflect = p.DmgReflect;
        prop.SkillDmgAdjust = p.SkillDmgAdjust;
        prop.ActSpeedAdjust = p.ActSpeedAdjust;
        prop.HurtAdjust = p.HurtAdjust;
        prop.MHurtAdjust = p.MHurtAdjust;
        prop.AttackAddRage = p.AttackAddRage;
        prop.NormalDmgAdd = p.NormalDmgAdd;
        prop.NormalMDmgAdd = p.NormalMDmgAdd;
        prop.CureValueAdd = p.CureValueAdd;
        prop.SkillDmgAdjustByHP = p.SkillDmgAdjustByHP;
        prop.AttackAddHP = p.AttackAddHP;
        prop.AttackAddHpRate = p.AttackAddHpRate;
        prop.RageSave = p.RageSave;
        prop.Shield = p.Shield;

        return prop;
    }
}

/// <summary>
/// FightUnit for a hero, with its id and timers taken from the wrapped ClientRole at construction.
/// </summary>
public class RoleUnit : FightUnit
{
    public RoleUnit(ClientRole role)
    {
        Role = role;
        // The unit id is the role's inFightId, not a fresh number, so units built from the same
        // role share an id.
        ID = role.inFightId;
        UnitType = FightUnitType.HERO;

        // ActionTime and RemainTime both start at the role's GetActMSTime value, so the unit
        // begins with its full interval remaining. PauseTime starts at zero.
        ActionTime = Role.GetActMSTime();
        RemainTime = Role.GetActMSTime();
        PauseTime = 0;
    }
	
    /// <summary>
    /// Set only in the constructor, so the wrapped role cannot be swapped later.
    /// </summary>
    public ClientRole Role { get; private set; }
}
