/*
 * Shows details for one of a hero's five skill slots and sends upgrade requests. The constructor
 * wires the five icons and the upgrade button to click handlers. SetUIContent fills the icons with
 * the role's non-normal-attack skills and selects SkillIndex_. Icon clicks change the selection,
 * and level-up clicks pass guide, level-cap and gold checks before calling PlayerSys.SkillLevelup.
 * The success event, hooked by OnRegEvent and removed by OnUnregEvent, writes the new level and
 * redraws. CurSkill_, SkillIndex_ and LevelUpCost_ are shared between these handlers and must be
 * set by SetUIContent before any click.
 */
using UnityEngine;
using UIElements;
using proto;

public class HeroSkillLevelUpPanel
{
    private Transform Root_;
    private ClientRole Role_;

    private UILabel CurSkillName_;
    private UILabel CurSkillLevel_;
    private UILabel CurSkillTypeLabel_;
    private UISprite CurSkillType_;
    private UILabel CurSkillDesc_;
    private UILabel CurSkillEffect_;

    private GameObject CurLevelUpGo_;
    private UILabel CurLevelUpCost_;
    private UILabel CurOpenLevel_;
    private UIBase BtnLevelUp_;

    private GameObject SkillSelectFlag_;

    /// <summary>
    /// Holds the five skill icons, child names "0" to "4" under Skills.
    /// </summary>
    private UISkillInfo[] AllSkills_ = new UISkillInfo[5];
    private ClientSkill CurSkill_;
    /// <summary>
    /// Cost from the last SetSkillDetial call; OnLevelUpClick compares gold against it.
    /// </summary>
    private int LevelUpCost_;
    private int SkillIndex_;

    public HeroSkillLevelUpPanel(Transform root)
    {
        Root_ = root;
        CurSkillName_ = root.FindChild("SkillInfo/NameLabel").GetComponent<UILabel>();
        CurSkillLevel_ = root.FindChild("SkillInfo/LevelLabel").GetComponent<UILabel>();
        CurSkillTypeLabel_ = root.FindChild("SkillInfo/SkillTypeLabel").GetComponent<UILabel>();
        CurSkillType_ = root.FindChild("SkillInfo/SkillType").GetComponent<UISprite>();
        CurSkillDesc_ = root.FindChild("SkillInfo/ExplainLabel").GetComponent<UILabel>();
        CurSkillEffect_ = root.FindChild("SkillInfo/EffectLabel").GetComponent<UILabel>();

        CurLevelUpGo_ = root.FindChild("GoldIcon").gameObject;
        CurLevelUpCost_ = CurLevelUpGo_.transform.FindChild("PriceLabel").GetComponent<UILabel>();
        CurOpenLevel_ = root.FindChild("OpenLevel").GetComponent<UILabel>();
        BtnLevelUp_ = new UIBase(root.FindChild("SkillLevelupButton"));
        BtnLevelUp_.SetClickTrigger(OnLevelUpClick);
        SkillSelectFlag_ = root.FindChild("Skills/Light").gameObject;

        for (int i = 0; i < 5; i++)
        {
            var icon = new UISkillInfo(root.FindChild("Skills/" + i));
            icon.SetClickTrigger(OnSkillIconClick);
            AllSkills_[i] = icon;
        }
    }

    public void OnRegEvent()
    {
        PlayerSys.EventOnSkillLevelup += PlayerSys_EventOnSkillLevelup;
    }
    public void OnUnregEvent()
    {
        PlayerSys.EventOnSkillLevelup -= PlayerSys_EventOnSkillLevelup;
    }
    /// <summary>
    /// A failed reply changes nothing. A successful one writes the returned level onto the
    /// currently selected skill, redraws it, and plays the effect at the highlight.
    /// </summary>
    void PlayerSys_EventOnSkillLevelup(S2CSkillLevelUp msg)
    {
        if (!msg.success) return;
        CurSkill_.Level = msg.skill.level;
        SetSkillDetial(CurSkill_);
        Global.PlayUIEffect(GlobalEffectPath.UIQiangHua, SkillSelectFlag_.transform.position);
        Global.PlayUISound("skill_levelup", Vector3.zero, false);
    }

    public void SetActive(bool active)
    {
        Root_.gameObject.SetActive(active);
        SkillSelectFlag_.transform.position = AllSkills_[0].Root.transform.position;
    }

    public bool GetActiveSelf()
    {
        return Root_.gameObject.activeSelf;
    }
    /// <summary>
    /// Name, description and effect come from CurSkill_, while the lock branch tests the parameter;
    /// every caller passes CurSkill_.
    /// </summary>
    private void SetSkillDetial(ClientSkill skill)
    {
        CurSkillName_.text = CurSkill_.Reference.name;

        if (skill.Lock)
        {
            CurSkillLevel_.text = Global.GetSysNotice(500346);
            CurSkillLevel_.color = FontColor.Red;
            // Notice 500123 is used as the format, and the notice at 500123 plus the slot index as
            // its argument; slot 2 uses 500125.
            CurOpenLevel_.text = string.Format(Global.GetSysNotice(500123), Global.GetSysNotice(500123 + SkillIndex_));
            CurLevelUpGo_.SetActive(false);
            BtnLevelUp_.SetLabelColor(FontColor.ReceiveLabelColor.CannotReceive);
            BtnLevelUp_.SetLabelEffectColor(FontColor.ReceiveLabelColor.CannotReceiveEffect);
            BtnLevelUp_.SetBoxCollider(false);
            BtnLevelUp_.SetSprite("button_6", false);
        }
        else
        {
            CurSkillLevel_.text = "Lv." + CurSkill_.Level;
            CurSkillLevel_.color = FontColor.Tab.Checked;
            LevelUpCost_ = GlobalConfig.GetSkillLevelUpCost(CurSkill_);
            // A cost of -1 hides the gold icon and shows notice 500313 instead of a price.
            CurLevelUpGo_.SetActive(LevelUpCost_ != -1);
            CurOpenLevel_.text = LevelUpCost_ != -1 ? string.Empty : Global.GetSysNotice(500313);
            CurLevelUpCost_.text = LevelUpCost_.ToString();
            BtnLevelUp_.SetLabelColor(FontColor.Tab.Checked);
            BtnLevelUp_.SetLabelEffectColor(FontColor.Tab.CheckedEffect);
            BtnLevelUp_.SetBoxCollider(true);
            BtnLevelUp_.SetSprite("button_3", false);
        }

        // With three or more '|' parts, the first and third are brown and the second green;
        // anything after the third is dropped. Otherwise the whole comment is shown in brown.
        string[] s = CurSkill_.Reference.comment.Split('|');
        CurSkillDesc_.color = Color.white;
        CurSkillDesc_.text = s.Length >= 3 ? FontColor.BlackBrownHex + s[0] + FontColor.BlackGreenHex + s[1] + FontColor.BlackBrownHex + s[2] : FontColor.BlackBrownHex + CurSkill_.Reference.comment;
        CurSkillEffect_.text = Global.Instance.GenerateSkillDetailDesc(CurSkill_, null, null, true);
        CurSkillTypeLabel_.text = Global.Instance.GetSkillTypeString(CurSkill_.Reference);
        Global.SetSprite(CurSkillType_, Global.Instance.SetSkillType(CurSkill_.Reference), false);
    }

    public void SetUIContent(ClientRole role, bool isNewRole = false)
    {
        Role_ = role;
        // i counts only non-normal-attack skills, so icons fill from slot 0 in the order of
        // role.Skills.
        int i = 0;
        foreach (var skill in role.Skills)
        {
            if (skill.IsNormalAttack()) continue;
            AllSkills_[i].SetContent(skill);
            i++;
        }

        // Without isNewRole the previous selection index is kept when the same panel is refreshed.
        if (isNewRole)
            SkillIndex_ = 0;

        SkillSelectFlag_.transform.position = AllSkills_[SkillIndex_].Root.transform.position;
        CurSkill_ = AllSkills_[SkillIndex_].CurSkill;
        SetSkillDetial(CurSkill_);
    }

    /// <summary>
    /// Each guide check can abort before any request is made.
    /// </summary>
    public void OnLevelUpClick()          //技能升级
    {
        if (NoviceGuide.Instance.IsDraug())
            return;
        if (NoviceGuide.Instance.IsExp())
            return;
        if (NoviceGuide.Instance.IsRune())
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp2) ||
            NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp3) ||
            NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp4))
        {
            // During the later skill-upgrade guides, a click counts only while the guide arrow
            // points at this button.
            if (NoviceGuide.Instance.GetNowInfo().ArrowTarget != "HeroDetailsPanel/EventReceiver/MainProperty/SkillLevelUp/SkillLevelupButton")
                return;
        }

        // A skill may not reach role level minus the skill's interval; with role level 30 and
        // interval 5, a skill at 25 is refused.
        if (CurSkill_.Level >= Role_.Level - CurSkill_.Reference.interval)
        {
            Global.Instance.SetSysNotice(500314);
            return;
        }

        if (PackageSys.GetGold() >= LevelUpCost_)
        {
            // Even with enough gold, the guide level check can still stop the request.
            if (!NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.SkillLevelUp, true))
                return;
            PlayerSys.SkillLevelup(Role_.RoleIndex, CurSkill_.Reference.id);
        }
        else
            UINotice.Instance.ShowBugGoldNotice(Global.GetSysNotice(500190));
        
        // Reached after both the request and the not-enough-gold notice, but not after the early
        // returns.
        NoviceGuide.Instance.CheckNoviceGuide("Click", "SkillUp");
    }

    /// <summary>
    /// Blocked during several guides and the dragon, exp and rune guides.
    /// </summary>
    public void OnSkillIconClick()     //技能图标
    {
        if (NoviceGuide.Instance.IsDraug())
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp3))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp4))
            return;
        if (NoviceGuide.Instance.IsExp())
            return;
        if (NoviceGuide.Instance.IsRune())
            return;

        for (int i = 0; i < 5; i++)
        {
            // Only the icon that raised the current click event is handled.
            if (AllSkills_[i].IsCurrentEventTrigger())
            {
                // During the second upgrade guide only slot 1 may be chosen, and choosing it
                // advances the guide.
                if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp2))
                {
                    if (i != 1)
                        return;
                    NoviceGuide.Instance.CheckNoviceGuide("Click", "SecondSkill");
                }

                // Updates the selection, details and highlight together so later level-up clicks
                // act on this skill.
                SkillIndex_ = i;
                CurSkill_ = AllSkills_[i].CurSkill;
                SetSkillDetial(CurSkill_);
                SkillSelectFlag_.transform.position = AllSkills_[i].Root.transform.position;
            }
        }
    }
}
