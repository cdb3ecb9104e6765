/*
 * Builds a hero's stat readout from the role's reference data plus bonuses from unlocked passive
 * skills, equipment, runes and dragon data. The constructor caches every label under fixed child
 * paths, so the prefab hierarchy must match them. SetProperty resets the scroll list, fills the
 * icon and description, merges the bonus arrays, scales base stats by level, grade and star, then
 * writes the base stat labels and packs the nonzero advanced stats into the top rows. OnUpdate
 * reads the row count that SetProperty stored and fades the top mask once the list has scrolled.
 */
using System.Collections.Generic;
using UnityEngine;
using UIElements;
using proto;

public class HeroDetailsPropertyPanel
{
    /// <summary>
    /// Root object toggled by SetActive; the other fields are children found beneath it in the
    /// constructor.
    /// </summary>
    private GameObject Root_;
    private UIScrollView View_;
    private UILabel Comment_;
    private UILabel Attack_;
    private TweenAlpha Top_;
    private GameObject Bottom_;

    private UIRole RoleIcon_;

    //基础属性
    private UILabel Hp_;
    private UILabel Att_;
    private UILabel Def_;
    private UILabel MDef_;

    private UILabel Spe_;

    /// <summary>
    /// Number of advanced-stat rows; each row is a child named by its index under AdvanceProperty.
    /// </summary>
    private const int ADVANCEPROPERTY_COUNT = 8;
    //进阶属性
    private UILabel[] AdvancePropertys_ = new UILabel[ADVANCEPROPERTY_COUNT];
    /// <summary>
    /// Rows filled by the last SetProperty call; OnUpdate uses it to decide whether the list can
    /// scroll.
    /// </summary>
    private int PropertyCount_;


    public HeroDetailsPropertyPanel(Transform root)
    {
        Root_ = root.gameObject;
        RoleIcon_ = new UIRole(root.FindChild("Icon"));
        View_ = root.FindChild("List").GetComponent<UIScrollView>();
        Comment_ = root.FindChild("Comment").GetComponent<UILabel>();
        Attack_ = root.FindChild("Attack").GetComponent<UILabel>();
        Top_ = root.FindChild("Mask/Top").GetComponent<TweenAlpha>();
        // The fade stays off until OnUpdate sees more than three rows and turns it on.
        Top_.enabled = false;
        Bottom_ = root.FindChild("Mask/Bottom").gameObject;

        var baseProperty = root.FindChild("List/Grid/Content/BaseProperty");
        Hp_ = baseProperty.FindChild("Hp/Property").GetComponent<UILabel>();
        Att_ = baseProperty.FindChild("Att/Property").GetComponent<UILabel>();
        Def_ = baseProperty.FindChild("Def/Property").GetComponent<UILabel>();
        MDef_ = baseProperty.FindChild("MDef/Property").GetComponent<UILabel>();
        Spe_ = baseProperty.FindChild("Spe/Property").GetComponent<UILabel>();

        // Rows are looked up as children named "0" to "7", matching the array length.
        for (int i = 0; i < AdvancePropertys_.Length; i++)
            AdvancePropertys_[i] = root.FindChild("List/Grid/Content/AdvanceProperty/" + i).GetComponent<UILabel>();
    }

    public void SetActive(bool active)
    {
        Root_.SetActive(active);
    }

    public bool GetActiveSelf()
    {
        return Root_.activeSelf;
    }

    public void SetProperty(ClientRole role)
    {
        // Puts the list back at its start position; the -190 here is the baseline OnUpdate
        // compares against.
        View_.transform.localPosition = new Vector3(2, -190.0f, 0);
        View_.GetComponent<UIPanel>().clipOffset = new Vector2(0, 0);

        RoleIcon_.SetRole(role);

        // The part before the first '|' goes to Comment_ and the second part to Attack_; with no
        // '|' the split yields one element and the attack label is hidden.
        string[] s = role.Reference.comment.Split('|');
        Comment_.text = s[0];
        if (s.Length >= 2)
        {
            Attack_.text = s[1];
            Attack_.gameObject.SetActive(true);
        }
        else
            Attack_.gameObject.SetActive(false);

        List<ClientSkill> ClientSkill = role.Skills;
        //英雄属性
        int[] skill_effect_value =  new int[(int)AttrTypeChange.em_Attr_Type.Attr_Limit+1];
        // Only skills that are non-null, unlocked and have caster_type 1 add to attributes; e.g.
        // attr_value 100, attr_valve_grow 10, Level 5 adds 150 at attr_type.
        for (int i = 0; i < ClientSkill.Count; i++)
        {
            if(ClientSkill[i]==null)
                continue;

            if (ClientSkill[i].Reference.caster_type != 1)
                continue;


            if (ClientSkill[i].Lock == true)
                continue;
            var skill = GlobalConfig.GetSkillReference(ClientSkill[i].Reference.id);
            skill_effect_value[skill.attr_type] += skill.attr_value + skill.attr_valve_grow * ClientSkill[i].Level;
        }

        //装备属性
        ClientItem[] item = role.Equips;
        int[] item_effect_value = new int[(int)AttrTypeChange.em_Attr_Type.Attr_Limit + 1];
        int[] every_item = null;
        // Each equipped item fills a fresh array, which is then added slot by slot into
        // item_effect_value; null slots are skipped.
        for (int i = 0; i < item.Length; ++i)
        {
            if (item[i] == null)
                continue;
            every_item = new int[(int)AttrTypeChange.em_Attr_Type.Attr_Limit + 1];
            every_item = Global.GetItemEffectValueList(item[i], every_item); 
            for (int j = 0; j < every_item.Length; j++)
            {
                item_effect_value[j] += every_item[j];
            }
        }

        //符文属性
        ClientItem[] rune = role.Runes;
        every_item = new int[(int)AttrTypeChange.em_Attr_Type.Attr_Limit + 1];
        int[] rune_effect_value = new int[(int)AttrTypeChange.em_Attr_Type.Attr_Limit + 1];
        for (int k = 0; k < rune.Length; k++)
        {
            if (rune[k] == null)
                continue;
            every_item = Global.GetItemEffectValueList(rune[k], every_item);
        }

        for (int j = 0; j < every_item.Length; j++)
        {
            rune_effect_value[j] += every_item[j];
        }
        //龙属性
        int[] draug_effect_value = new int[(int)AttrTypeChange.em_Attr_Type.Attr_Limit + 1];
        if (role.DraugData != null)
        {
            // Each dragon attribute is base_value + grow_value*(level-1), e.g. base 50, grow 5,
            // level 3 gives 60. It is assigned, not added, so a later entry with the same
            // attribute type replaces an earlier one.
            for (int i = 0; i < role.DraugData.draugattrs_size();++i )
            {
                var data = GlobalConfig.GetDraugAttrReference(role.DraugData.draugattrs(i).refid);
                if (data == null)
                    continue;
                draug_effect_value[data.draugattr] = data.base_value + data.grow_value*(role.DraugData.level-1);
            }
        }

        int grad_rate = GlobalConfig.GetGradeGrowup(role.Grade);
        int star_rate = GlobalConfig.GetMiscReference((int)MiscConfigType.HeroStarUpArt, role.Star).param_int;
        // Rates are on a 10000 base: star 500 plus grade 1000 gives 11500.
        int final_rate = 10000 + (star_rate + grad_rate);
        var reference = role.Reference;
        // Growth is applied per level above the first, so level 1 passes 0 here.
        int level = role.Level - 1;
        //总属性
        int[] final_property = new int[(int)AttrTypeChange.em_Attr_Type.Attr_Limit + 1];
        // Adds skill, equipment, rune and dragon bonuses into one total per attribute.
        for (int k = 0; k < (int)AttrTypeChange.em_Attr_Type.Attr_Limit + 1; ++k)
        {
            final_property[k] +=  skill_effect_value[k];
            final_property[k] += item_effect_value[k];
            final_property[k] += rune_effect_value[k];
            final_property[k] += draug_effect_value[k];
        }
        
        //Hp
        int origin_hp = reference.maxhp + Utility.GetValueByRate(level,reference.maxhp_grow);
        int hp = Utility.GetValueByRate(origin_hp, final_rate);
        int hp_sum = Utility.GetValueByRate(hp,10000 + final_property[(int)AttrTypeChange.em_Attr_Type.Attr_MaxHp_Rate]);
        int hp_add = final_property[(int)AttrTypeChange.em_Attr_Type.Attr_MaxHp];
        // The text after [00fb00] is colored green and left empty when the flat bonus is 0.
        Hp_.text = string.Format("{0}[00fb00]{1}", 
            hp_sum, 
            hp_add == 0 ? string.Empty : " + " + hp_add);

        //Att
        int origin_att = reference.attack + Utility.GetValueByRate(level,reference.attack_grow);
        int att = Utility.GetValueByRate(origin_att, final_rate);
        int att_sum = Utility.GetValueByRate(att, 10000 + final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Att_Rate]);
        int att_add = final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Att];
        Att_.text = string.Format("{0}[00fb00]{1}",
            att_sum,
            att_add == 0 ? string.Empty : " + " + att_add);

        //Def
        int origin_Def = reference.def +  Utility.GetValueByRate(level,reference.def_grow);
        int def = Utility.GetValueByRate(origin_Def, final_rate);
        int def_sum = Utility.GetValueByRate(def, 10000 + final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Def_Rate]);
        int def_add = final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Def];
        Def_.text = string.Format("{0}[00fb00]{1}",
            def_sum,
            def_add == 0 ? string.Empty : " + " + def_add);

        //MDef
        int origin_mDef = reference.mdef + Utility.GetValueByRate(level,reference.mdef_grow) ;
        int magic_def = Utility.GetValueByRate(origin_mDef, final_rate);
        int m_def_sum = Utility.GetValueByRate(magic_def,10000 + final_property[(int)AttrTypeChange.em_Attr_Type.Attr_MDef_Rate]);
        int m_def_add = final_property[(int)AttrTypeChange.em_Attr_Type.Attr_MDef];
        // Magic defense follows the same three scaling steps as HP, attack and defense.
        MDef_.text = string.Format("{0}[00fb00]{1}",
            m_def_sum,
            m_def_add == 0 ? string.Empty : " + " + m_def_add);


        //Speed
        Spe_.text = reference.act_speed + " [00fb00]" +
                    ((final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Act_Speed] == 0) ? string.Empty : " + " + final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Act_Speed]);
        //高级属性

        int  index = 0;
        // A row appears when either the base or the bonus is positive. Values are on a 10000 base
        // and formatted as percent, e.g. dmg_inc 1500 becomes "15%". A zero base or zero bonus
        // part is left blank.
        if (reference.dmg_inc > 0 || final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Damage_Increase_Rate] > 0)
        {
            AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600006) + "[-]:  " +
                    ((reference.dmg_inc == 0) ? string.Empty: string.Format("{0:0%}", (reference.dmg_inc / 10000.0f)) + " ") +
                   " [00fb00]" + ((final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Damage_Increase_Rate] == 0) ? string.Empty : "+ " + string.Format("{0:0%}", (final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Damage_Increase_Rate] / 10000.0f)));
            index++;
            }

        if (reference.mdmg_inc > 0 || final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Magic_Damage_Increase_Rate] > 0)
        {
            AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600007) + "[-]:  " +
                    ((reference.mdmg_inc == 0) ? string.Empty : string.Format("{0:0%}", (reference.mdmg_inc / 10000.0f)) + " ") +
                   " [00fb00]" + ((final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Magic_Damage_Increase_Rate] == 0) ? string.Empty : "+ " + string.Format("{0:0%}", (final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Magic_Damage_Increase_Rate] / 10000.0f)));
            index++;
        }

        if (reference.dmg_dec > 0 || final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Damage_Decrease_Rate] > 0)
        {
            AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600008) + "[-]:  " +
                    ((reference.dmg_dec == 0) ? string.Empty : string.Format("{0:0%}", (reference.dmg_dec / 10000.0f)) + " ") +
                   " [00fb00]" + ((final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Damage_Decrease_Rate] == 0) ? string.Empty : "+ " + string.Format("{0:0%}", (final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Damage_Decrease_Rate] / 10000.0f)));
            index++;
        }

        if (reference.mdmg_dec > 0 || final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Magic_Damage_Decrease_Rate] > 0)
        {
            AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600009) + "[-]:  "
                + ((reference.mdmg_dec == 0) ? string.Empty : string.Format("{0:0%}", (reference.mdmg_dec / 10000.0f)) + " ") +
                   " [00fb00]" + ((final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Magic_Damage_Decrease_Rate] == 0) ? string.Empty : "+ " + string.Format("{0:0%}", (final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Magic_Damage_Decrease_Rate] / 10000.0f)));
            index++;
        }

        // Hit, dodge, crit and toughness follow the same pattern, each with its own notice text
        // id.
        if (reference.hitrate > 0 || final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Hit_Rate] > 0)
        {
            AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600010) + "[-]:  " +
                    ((reference.hitrate == 0) ? string.Empty : string.Format("{0:0%}", (reference.hitrate / 10000.0f)) + " ") +
                   " [00fb00]" + ((final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Hit_Rate] == 0) ? string.Empty : "+ " + string.Format("{0:0%}", (final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Hit_Rate] / 10000.0f)));
            index++;
        }

        if (reference.dodge > 0 || final_property[(int)AttrTypeChange.em_Attr_Type.Attr_DodgeRate] > 0)
        {
            AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600011) + "[-]:  " +
                    ((reference.dodge == 0) ? string.Empty : string.Format("{0:0%}", (reference.dodge / 10000.0f)) + " ") +
                   " [00fb00]" + ((final_property[(int)AttrTypeChange.em_Attr_Type.Attr_DodgeRate] == 0) ? string.Empty : "+ " + string.Format("{0:0%}", (final_property[(int)AttrTypeChange.em_Attr_Type.Attr_DodgeRate] / 10000.0f)));
            index++;
        }

        if (reference.critical > 0 || final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Critical_Rate] > 0)
        {
            AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600012) + "[-]:  " +
                    ((reference.critical == 0) ? string.Empty : string.Format("{0:0%}", (reference.critical / 10000.0f)) + " ") +
                   " [00fb00]" + ((final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Critical_Rate] == 0) ? string.Empty : "+ " + string.Format("{0:0%}", (final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Critical_Rate] / 10000.0f)));
            index++;
        }

        if (reference.toughness > 0 || final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Toughness] > 0)
        {
            AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600013) + "[-]:  " +
                    ((reference.toughness == 0) ? string.Empty : string.Format("{0:0%}", (reference.toughness / 10000.0f)) + " ") +
                   " [00fb00]" + ((final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Toughness] == 0) ? string.Empty : "+ " + string.Format("{0:0%}", (final_property[(int)AttrTypeChange.em_Attr_Type.Attr_Toughness] / 10000.0f)));
            index++;
        }

        // Rows past index are hidden so text left from a previous role does not show.
        for (int i = 0; i < AdvancePropertys_.Length; i++)
            AdvancePropertys_[i].gameObject.SetActive(i < index);

        // Scrolling and the bottom mask are used only when more than three rows are filled. The
        // top mask alpha is reset to 0 for the fresh list position.
        View_.enabled = index > 3;
        Top_.value = 0.0f;
        Bottom_.SetActive(index > 3);
        PropertyCount_ = index;

    }

    /// <summary>
    /// After the first call with more than three rows, the tween stays enabled. It fades in when
    /// the list has moved more than 4 units above the -190 start, and fades out otherwise.
    /// </summary>
    public void OnUpdate()
    {
        if (PropertyCount_ > 3)
        {
            if (!Top_.enabled)
                Top_.enabled = true;

            if (View_.transform.localPosition.y > -190 + 4.0f)
                Top_.PlayForward();
            else
                Top_.PlayReverse();
        }
    }
}
