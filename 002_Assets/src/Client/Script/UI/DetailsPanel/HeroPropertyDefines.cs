// 英雄属性界面（HeroDetailsPropertyPanel）用的编号。

public class AttrTypeChange
{
    // 属性效果编号，与 _ItemEffectType 相同；Attr_Limit 为最大编号
    public enum em_Attr_Type
    {
        Attr_Att = 1,
        Attr_Def = 2,
        Attr_MDef = 3,
        Attr_MaxHp = 4,
        Attr_Act_Speed = 5,
        Attr_Damage_Increase_Rate = 6,
        Attr_Magic_Damage_Increase_Rate = 7,
        Attr_Damage_Decrease_Rate = 8,
        Attr_Magic_Damage_Decrease_Rate = 9,
        Attr_Hit_Rate = 10,
        Attr_DodgeRate = 11,
        Attr_Critical_Rate = 12,
        Attr_Toughness = 13,
        Attr_Att_Rate = 14,
        Attr_Def_Rate = 15,
        Attr_MDef_Rate = 16,
        Attr_MaxHp_Rate = 17,
        Attr_Limit = 17,
    }
}

// MiscReference.misc_type
public enum MiscConfigType
{
    HeroStarUpArt = proto.MiscReference.MISCREFERENCE_ROLE_STAR_GROWUP,   // 星级成长万分比
}
