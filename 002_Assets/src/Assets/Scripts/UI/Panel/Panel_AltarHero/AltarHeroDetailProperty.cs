/*
 * Fills the hero detail-stats tab of the altar hero panel: a comment line, an optional attack
 * line, the hero icon, five base stat labels and up to eight advanced-stat rows. The constructor
 * caches every label under the given root once. SetInformation then recomputes all the text on
 * each call and finally shows the root. For the Colosseum map type it builds a ClientRole at the
 * current Colosseum rank, sums passive self-cast skill bonuses, and scales base stats by star,
 * grade and level growth. For any other map type it shows the plain reference values. Advanced
 * rows are packed from the top, so the visible rows never leave gaps.
 */
using UnityEngine;
using proto;
public class AltarHeroDetailProperty
{
	/// <summary>
	/// Number of advanced-stat label slots. It matches the eight optional stats SetInformation can
	/// list, so the row index can reach at most 8 and never runs past the array.
	/// </summary>
	const int ADVANCEPROPERTY_COUNT = 8;
 	// 详细属性
    private Transform Root_;                  // 面板主体
    
	/// <summary>
	/// Scroll view over the stat list. SetInformation resets its position and clip offset, and
	/// enables scrolling only when more than three advanced rows are shown.
	/// </summary>
	private UIScrollView View_;
    private UILabel Comment_;
    private UILabel Attack_;
    /// <summary>
    /// Top mask fade. Its tween is disabled in the constructor, and SetInformation only resets its
    /// value to 0.
    /// </summary>
    private TweenAlpha Top_;
    /// <summary>
    /// Bottom mask object, shown together with scrolling when more than three advanced rows exist.
    /// </summary>
    private GameObject Bottom_;

    // 英雄头像
    private UIElements.UIRole RoleIcon_;

    // 基础属性
    private UILabel Hp_;
    private UILabel Att_;
    private UILabel Def_;
    private UILabel MDef_;
    private UILabel Spe_;

    // 进阶属性
    private UILabel[] AdvancePropertys_ = new UILabel[AdvancePropertys_Size];
    private const int AdvancePropertys_Size = ADVANCEPROPERTY_COUNT;

    /// <summary>
    /// Rank row for the current Colosseum level. It is refreshed only on the Colosseum path of
    /// SetInformation.
    /// </summary>
    private ColosseumRankReference ColosseumRankReference_;

    public AltarHeroDetailProperty(Transform root)
    {
        Root_ = root;
        
        // 英雄头像
        RoleIcon_ = new UIElements.UIRole(root.FindChild("Icon"));

		// Child paths are fixed. If a child is missing, FindChild returns null and the chained
		// GetComponent throws, so the prefab layout must match these names.
		View_ = root.FindChild("List").GetComponent<UIScrollView>();
        Comment_ = root.FindChild("Comment").GetComponent<UILabel>();
        Attack_ = root.FindChild("Attack").GetComponent<UILabel>();
        Top_ = root.FindChild("Mask/Top").GetComponent<TweenAlpha>();
        // Stops the tween from playing by itself, so the mask alpha is driven only by the value
        // SetInformation sets.
        Top_.enabled = false;
        Bottom_ = root.FindChild("Mask/Bottom").gameObject;

        // 基础属性区域
        var BasicGrounp = root.FindChild("List/Grid/Content/BaseProperty");
        Hp_ = BasicGrounp.FindChild("Hp/Property").GetComponent<UILabel>();
        Att_ = BasicGrounp.FindChild("Att/Property").GetComponent<UILabel>();
        Def_ = BasicGrounp.FindChild("Def/Property").GetComponent<UILabel>();
        MDef_ = BasicGrounp.FindChild("MDef/Property").GetComponent<UILabel>();
        Spe_ = BasicGrounp.FindChild("Spe/Property").GetComponent<UILabel>(); 
        //进阶属性区域

        for (int i = 0; i < AdvancePropertys_.Length; i++)
        {
            // Advanced-stat labels are the children named 0 through 7 under AdvanceProperty, in
            // display order.
            AdvancePropertys_[i] = root.FindChild("List/Grid/Content/AdvanceProperty/" + i).GetComponent<UILabel>();   
        }
    }

    /// <summary>
    /// Rebuilds every label for roleReference. mapType selects between the Colosseum-scaled stats
    /// and the plain reference stats. Both paths end by calling SetActive(true).
    /// </summary>
    public void SetInformation(RoleReference roleReference, int mapType)
    {
		// Returns the scroll view to its starting position with a zero clip offset, so a newly
		// shown hero always starts at the top of the list.
		View_.transform.localPosition = new Vector3(2, -190, 0);
		View_.GetComponent<UIPanel>().clipOffset = new Vector2(0, 0);

        // The reference comment is split on '|'. The first part is the description and an optional
        // second part fills the attack line. Example: "Tank|Melee" shows "Tank" and "Melee", while
        // "Tank" alone hides the attack label. Any parts after the second are ignored.
        var comment = roleReference.comment.Split('|');

        Comment_.text = comment[0];

        if (comment.Length >= 2)
        {
            Attack_.text = comment[1];
            Attack_.gameObject.SetActive(true);
        }
        else
        {
            Attack_.gameObject.SetActive(false);
        }

        if (mapType == (int)Colosseum_CONST.BATTLE_MAPTYPE)
        {
            // Colosseum heroes are shown at the rank's star, grade and level instead of the
            // reference's own values, matching the header that AltarHeroPanel.OnShow draws from
            // the same rank.
            ColosseumRankReference_ = GlobalConfig.GetColosseumRankReference(ColosseumSys.ColosseumLevel);
            ClientRole role = new ClientRole();
            role.ReadFromReference(roleReference);
            role.Star = ColosseumRankReference_.star;
            role.Grade = ColosseumRankReference_.grade;
            role.Level = ColosseumRankReference_.level;

            RoleIcon_.SetRole(role);

            var roleSkills = role.Skills;

            // Per-attribute totals of passive skill bonuses, indexed by each skill's attr_type, so
            // attr_type must stay below 19.
            int[] skillTypes = new int[19];
            // Only non-null, self-cast, unlocked skills contribute. The switch covers positions 0
            // to 4 only, and pairs each position with the rank's level for that slot. Skills at
            // later positions add nothing.
            for (int i = 0; i < roleSkills.Count; ++i)
            {
                if (roleSkills[i] == null) continue;
                if (roleSkills[i].Reference.caster_type != (byte)SkillCasterType.CasterSelf) continue;
                if (roleSkills[i].Lock) continue;

                var tempSkill = GlobalConfig.GetSkillReference(roleSkills[i].Reference.id);

                switch (i)
                {
                    case 0:
                        // Each slot adds its base value plus growth times the slot level. Example:
                        // attr_value 100, attr_valve_grow 10 and skill1_lv 3 add 100 + 10 * 3 =
                        // 130 to skillTypes[attr_type]. Two skills with the same attr_type stack.
                        skillTypes[tempSkill.attr_type] = skillTypes[tempSkill.attr_type] + tempSkill.attr_value + tempSkill.attr_valve_grow * ColosseumRankReference_.skill1_lv;
                        break;
                    case 1:
                        skillTypes[tempSkill.attr_type] = skillTypes[tempSkill.attr_type] + tempSkill.attr_value + tempSkill.attr_valve_grow * ColosseumRankReference_.skill2_lv;
                        break;
                    case 2:
                        skillTypes[tempSkill.attr_type] = skillTypes[tempSkill.attr_type] + tempSkill.attr_value + tempSkill.attr_valve_grow * ColosseumRankReference_.skill3_lv;
                        break;
                    case 3:
                        skillTypes[tempSkill.attr_type] = skillTypes[tempSkill.attr_type] + tempSkill.attr_value + tempSkill.attr_valve_grow * ColosseumRankReference_.skill4_lv;
                        break;
                    case 4:
                        skillTypes[tempSkill.attr_type] = skillTypes[tempSkill.attr_type] + tempSkill.attr_value + tempSkill.attr_valve_grow * ColosseumRankReference_.skill5_lv;
                        break;
                }
            }

            // The grade and star growth parameters are added to BASE_EQUAL_SCALE to form parBases,
            // the shared factor passed to GetValueByRate for the four scaled stats.
            int gradeGrowupPar = GlobalConfig.GetGradeGrowup(ColosseumRankReference_.grade);      // 进阶成长万分比参数
            int starGrowupPar = GlobalConfig.GetMiscReference((int)MiscReference.MISCREFERENCE_ROLE_STAR_GROWUP, ColosseumRankReference_.star).param_int;           // 星级成长万分比参数

            int parBases = ((int)MiscReference.BASE_EQUAL_SCALE + starGrowupPar + gradeGrowupPar);
            // Growth applies once per level above the first, so a level-1 rank gives growLevel 0
            // and adds no level growth.
            int growLevel = ColosseumRankReference_.level - 1;

            int[] finalAttributes = new int[19];

            #region 初声明的属性加上技能属性
            // Copies the skill totals into finalAttributes for every role attribute index below
            // ERoleAtt_Count. Indices at or above it stay 0.
            for (int i = 0; i < (int)ERoleAttDef.ERoleAtt_Count; ++i)
                finalAttributes[i] = finalAttributes[i] + skillTypes[i];
                #endregion

            #region 基础
          
            // Base HP is reference maxhp plus level growth, rated by parBases, then rated again by
            // BASE_EQUAL_SCALE plus the skill's initial-HP percent total. The flat HP total
            // follows the NGUI color tag only when it is nonzero.
            int maxHp = Utility.GetValueByRate(roleReference.maxhp + Utility.GetValueByRate(growLevel, roleReference.maxhp_grow), parBases);
            int finallyMaxHp = Utility.GetValueByRate(maxHp, ((int)MiscReference.BASE_EQUAL_SCALE + finalAttributes[(int)ERoleAttDef.ERoleAtt_InitMaxHpPercent]));
            int finallyOtherMaxHp = finalAttributes[(int)ERoleAttDef.ERoleAtt_MaxHp];
            Hp_.text = finallyMaxHp + "[00fb00]" + ((finallyOtherMaxHp == 0) ? (string.Empty) : (" + " + finallyOtherMaxHp));

            // Attack, defence and magic defence repeat the HP formula, each with its own growth
            // field, percent attribute and flat attribute.
            int attack = Utility.GetValueByRate(roleReference.attack + Utility.GetValueByRate(growLevel, roleReference.attack_grow), parBases);
            int finallyAttack = Utility.GetValueByRate(attack, ((int)MiscReference.BASE_EQUAL_SCALE + finalAttributes[(int)ERoleAttDef.ERoleAtt_InitAttackPercent]));
            int finallyOtherAttack = finalAttributes[(int)ERoleAttDef.ERoleAtt_Attack];
            Att_.text = (finallyAttack) + "[00fb00]" + ((finallyOtherAttack == 0) ? (string.Empty) : (" + " + finallyOtherAttack));

            int def = Utility.GetValueByRate(roleReference.def + Utility.GetValueByRate(growLevel, roleReference.def_grow), parBases);
            int finallyDef = Utility.GetValueByRate(def, ((int)MiscReference.BASE_EQUAL_SCALE + finalAttributes[(int)ERoleAttDef.ERoleAtt_InitDefPercent]));
            int finallyOtherDef = finalAttributes[(int)ERoleAttDef.ERoleAtt_Def];
            Def_.text = (finallyDef) + "[00fb00]" + ((finallyOtherDef == 0) ? (string.Empty) : (" + " + finallyOtherDef));

            int mdef = Utility.GetValueByRate(roleReference.mdef + Utility.GetValueByRate(growLevel, roleReference.mdef_grow), parBases);
            int finallyMDef = Utility.GetValueByRate(mdef, ((int)MiscReference.BASE_EQUAL_SCALE + finalAttributes[(int)ERoleAttDef.ERoleAtt_InitMdefPercent]));
            int finallyOtherMDef = finalAttributes[(int)ERoleAttDef.ERoleAtt_Mdef];
            MDef_.text = (finallyMDef) + "[00fb00]" + ((finallyOtherMDef == 0) ? (string.Empty) : (" + " + finallyOtherMDef));

            // Speed is not rated. It is reference act_speed plus the skill total at
            // ESkillAttr_ActSpeed, with the ERoleAtt_ActSpeed total appended when it is nonzero.
            Spe_.text = (roleReference.act_speed + skillTypes[(int)SkillData.ESkillAttrType.ESkillAttr_ActSpeed]) + " [00fb00]" + ((finalAttributes[(int)ERoleAttDef.ERoleAtt_ActSpeed] == 0) ? (string.Empty) : (" + " + finalAttributes[(int)ERoleAttDef.ERoleAtt_ActSpeed]));

            #endregion
            #region 进阶属性
            // Next free advanced row. Each stat that is present fills that row and advances the
            // index by one, so shown rows stay packed from the top.
            int index = 0;
            // 最终伤害加成
            if (roleReference.dmg_inc > 0 || finalAttributes[(int)ERoleAttDef.ERoleAtt_FinalInjurePercent] > 0)
            {
                // A row is shown when either the reference value or the skill total is positive.
                // Values are stored per ten thousand: dmg_inc 1500 becomes 1500 / 10000 = 0.15,
                // which {0:0%} formats as "15%". The skill part follows after the color tag with a
                // leading "+ ". A zero part is left out.
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600006) + "[-]:  " + ((roleReference.dmg_inc == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.dmg_inc / 10000.0f) + " ")) + " [00fb00]" + ((finalAttributes[(int)ERoleAttDef.ERoleAtt_FinalInjurePercent] == 0) ? (string.Empty) : ("+ " + string.Format("{0:0%}", finalAttributes[(int)ERoleAttDef.ERoleAtt_FinalInjurePercent] / 10000.0f)));
                ++index;
            }

            // 魔法最终伤害加成
            if (roleReference.mdmg_inc > 0 || finalAttributes[(int)ERoleAttDef.ERoleAtt_MidjurePercent] > 0)
            {
                // The remaining stats follow the same pattern, each with its own reference field,
                // system notice id and attribute index.
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600007) + "[-]:  " + ((roleReference.mdmg_inc == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.mdmg_inc / 10000.0f) + " ")) + " [00fb00]" + ((finalAttributes[(int)ERoleAttDef.ERoleAtt_MidjurePercent] == 0) ? (string.Empty) : ("+ " + string.Format("{0:0%}", finalAttributes[(int)ERoleAttDef.ERoleAtt_MidjurePercent] / 10000.0f)));
                ++index;
            }

            // 最终减免伤害
            if (roleReference.dmg_dec > 0 || finalAttributes[(int)ERoleAttDef.ERoleAtt_RealInjureReducePercent] > 0)
            {
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600008) + "[-]:  " + ((roleReference.dmg_dec == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.dmg_dec / 10000.0f) + " ")) + " [00fb00]" + ((finalAttributes[(int)ERoleAttDef.ERoleAtt_RealInjureReducePercent] == 0) ? (string.Empty) : ("+ " + string.Format("{0:0%}", finalAttributes[(int)ERoleAttDef.ERoleAtt_RealInjureReducePercent] / 10000.0f)));
                ++index;
            }

            // 魔法最终减免伤害
            if (roleReference.mdmg_dec > 0 || finalAttributes[(int)ERoleAttDef.ERoleAtt_MidjureReducePercent] > 0)
            {
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600009) + "[-]:  " + ((roleReference.mdmg_dec == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.mdmg_dec / 10000.0f) + " ")) + " [00fb00]" + ((finalAttributes[(int)ERoleAttDef.ERoleAtt_MidjureReducePercent] == 0) ? (string.Empty) : ("+ " + string.Format("{0:0%}", finalAttributes[(int)ERoleAttDef.ERoleAtt_MidjureReducePercent] / 10000.0f)));
                ++index;
            }

            // 命中率
            if (roleReference.hitrate > 0 || finalAttributes[(int)ERoleAttDef.ERoleAtt_HitPercent] > 0)
            {
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600010) + "[-]:  " + ((roleReference.hitrate == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.hitrate / 10000.0f) + " ")) + " [00fb00]" + ((finalAttributes[(int)ERoleAttDef.ERoleAtt_HitPercent] == 0) ? (string.Empty) : ("+ " + string.Format("{0:0%}", finalAttributes[(int)ERoleAttDef.ERoleAtt_HitPercent] / 10000.0f)));
                ++index;
            }

            // 闪避
            if (roleReference.dodge > 0 || finalAttributes[(int)ERoleAttDef.ERoleAtt_DodgePercent] > 0)
            {
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600011) + "[-]:  " + ((roleReference.dodge == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.dodge / 10000.0f) + " ")) + " [00fb00]" + ((finalAttributes[(int)ERoleAttDef.ERoleAtt_DodgePercent] == 0) ? (string.Empty) : ("+ " + string.Format("{0:0%}", finalAttributes[(int)ERoleAttDef.ERoleAtt_DodgePercent] / 10000.0f)));
                ++index;
            }

            // 暴击率
            if (roleReference.critical > 0 || finalAttributes[(int)ERoleAttDef.ERoleAtt_CritPercent] > 0)
            {
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600012) + "[-]:  " + ((roleReference.critical == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.critical / 10000.0f) + " ")) + " [00fb00]" + ((finalAttributes[(int)ERoleAttDef.ERoleAtt_CritPercent] == 0) ? (string.Empty) : ("+ " + string.Format("{0:0%}", finalAttributes[(int)ERoleAttDef.ERoleAtt_CritPercent] / 10000.0f)));
                ++index;
            }

            // 韧性
            if (roleReference.toughness > 0 || finalAttributes[(int)ERoleAttDef.ERoleAtt_ToughnessPercent] > 0)
            {
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600013) + "[-]:  " + ((roleReference.toughness == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.toughness / 10000.0f) + " ")) + " [00fb00]" + ((finalAttributes[(int)ERoleAttDef.ERoleAtt_ToughnessPercent] == 0) ? (string.Empty) : ("+ " + string.Format("{0:0%}", finalAttributes[(int)ERoleAttDef.ERoleAtt_ToughnessPercent] / 10000.0f)));
                ++index;
            }

            // Shows rows 0 to index - 1 and hides the rest, so rows left over from a previous hero
            // disappear. Example: three stats present gives index 3, which hides rows 3 to 7.
            for (int i = 0; i < AdvancePropertys_.Length; ++i)
            {
                AdvancePropertys_[i].gameObject.SetActive((i < index));
            }
            #endregion
			// Scrolling and the bottom mask turn on only past three rows. With three or fewer rows
			// everything fits, and the view stays fixed.
			View_.enabled = index > 3;
			Top_.value = 0f;
			Bottom_.SetActive(index > 3);
		}
        else
        {
            // Outside the Colosseum the icon comes straight from the reference, with no rank
            // overrides.
            RoleIcon_.SetRole(roleReference);

            #region 基础属性
            // These base stats use only the reference values rated by BASE_EQUAL_SCALE, with no
            // level, star, grade or skill bonus. Speed is shown unchanged.
            Hp_.text = Utility.GetValueByRate(roleReference.maxhp, ((int)MiscReference.BASE_EQUAL_SCALE)).ToString();
            Att_.text = Utility.GetValueByRate(roleReference.attack, ((int)MiscReference.BASE_EQUAL_SCALE)).ToString();
            Def_.text = Utility.GetValueByRate(roleReference.def, ((int)MiscReference.BASE_EQUAL_SCALE)).ToString();
            MDef_.text = Utility.GetValueByRate(roleReference.mdef, ((int)MiscReference.BASE_EQUAL_SCALE)).ToString();
            Spe_.text = roleReference.act_speed.ToString();
            #endregion

            #region 进阶属性
            // Same packed row layout as the Colosseum path, but a row depends only on the
            // reference value being positive and carries no skill part.
            int index = 0;
            // 最终伤害加成
            if (roleReference.dmg_inc > 0)
            {
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600006) + "[-]:  " + ((roleReference.dmg_inc == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.dmg_inc / 10000.0f) + " "));
                ++index;
            }

            // 魔法最终伤害加成
            if (roleReference.mdmg_inc > 0)
            {
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600007) + "[-]:  " + ((roleReference.mdmg_inc == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.mdmg_inc / 10000.0f) + " "));
                ++index;
            }

            // 最终减免伤害
            if (roleReference.dmg_dec > 0)
            {
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600008) + "[-]:  " + ((roleReference.dmg_dec == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.dmg_dec / 10000.0f) + " "));
                ++index;
            }

            // 魔法最终减免伤害
            if (roleReference.mdmg_dec > 0)
            {
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600009) + "[-]:  " + ((roleReference.mdmg_dec == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.mdmg_dec / 10000.0f) + " "));
                ++index;
            }

            // 命中率
            if (roleReference.hitrate > 0)
            {
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600010) + "[-]:  " + ((roleReference.hitrate == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.hitrate / 10000.0f) + " "));
                ++index;
            }

            // 闪避
            if (roleReference.dodge > 0)
            {
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600011) + "[-]:  " + ((roleReference.dodge == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.dodge / 10000.0f) + " "));
                ++index;
            }

            // 暴击率
            if (roleReference.critical > 0)
            {
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600012) + "[-]:  " + ((roleReference.critical == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.critical / 10000.0f) + " "));        
                ++index;
            }

            // 韧性
            if (roleReference.toughness > 0)
            {
                AdvancePropertys_[index].text = "[d3bd82]" + Global.GetSysNotice(600013) + "[-]:  " + ((roleReference.toughness == 0) ? (string.Empty) : (string.Format("{0:0%}", roleReference.toughness / 10000.0f) + " "));
                ++index;
            }

            // Hides every row past the last one filled, including rows a previous call left
            // visible.
            for (int i = 0; i < AdvancePropertys_.Length; ++i)
            {
                AdvancePropertys_[i].gameObject.SetActive((i < index));
            }
            #endregion
			// Same scroll and mask rule as the Colosseum path.
			View_.enabled = index > 3;
			Top_.value = 0f;
			Bottom_.SetActive(index > 3);
		}
        // Shows the tab only after all its labels are filled.
        SetActive(true);
    }

    /// <summary>
    /// Shows or hides the whole tab. AltarHeroPanel calls it with false when another tab is chosen.
    /// </summary>
    public void SetActive(bool active)
    {
        Root_.gameObject.SetActive(active);
    }
}
