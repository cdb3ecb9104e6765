/*
 * Drives the skill tab: a row of skill icon buttons and a detail area for the selected skill.
 * SetInformation loads the hero's five attack skills, marks each button as levelled or locked, and
 * shows the first skill. Clicking an icon selects it and redraws the detail area through
 * SetSkillDetial. For the Colosseum map type, skill levels come from the current Colosseum rank
 * and level 0 means locked. Otherwise a skill is open when its position is below the grade's
 * unlock count, and it is shown at level 1. SetInformation must run before any click, since the
 * click path reads the skill list, map type and rank row it fills.
 */
using UnityEngine;
using proto;
using System.Collections.Generic;

public class AltarHeroSkillLevelUp
{
    // 技能信息
    private Transform Root_;                  // 面板主体
    private UILabel CurSkillName_;            // 当前技能名称
    private UILabel CurSkillLevel_;           // 当前技能等级
    private UILabel CurSkillTypeLabel_;       // 当前技能类型字
    private UISprite CurSkillType_;            // 技能类型
    private UILabel CurSkillDesc_;            // 当前技能描述
    private UILabel CurSkillEffect_;          // 技能效果

    /// <summary>
    /// Buttons and skill references share indices: button i shows AllSkillReferences_[i].
    /// </summary>
    private List<UIElements.UISkill> AllSkillsButton_ = new List<UIElements.UISkill>();    // 所有技能按钮
    private List<SkillReference> AllSkillReferences_ = new List<SkillReference>();         // 所有技能引用

    private GameObject SkillSelectFlag_;      // 被选中标志
    /// <summary>
    /// Selected position. SetInformation resets it to 0 and OnSkillIconClick changes it.
    /// </summary>
    private int SkillIndex_;                  // 当前技能编号
    /// <summary>
    /// Number of unlocked skills for the hero's grade. Outside the Colosseum, positions 0 to
    /// SkillUnlockNum_ - 1 are open.
    /// </summary>
    private int SkillUnlockNum_;               //解锁的技能数量
    /// <summary>
    /// Set only on the Colosseum path of SetInformation. The Colosseum branch of SetSkillDetial
    /// reads it.
    /// </summary>
    private ColosseumRankReference ColosseumRankReference_;
    /// <summary>
    /// Map type from the last SetInformation, reused when an icon is clicked.
    /// </summary>
    private int MapType_;

    public AltarHeroSkillLevelUp(Transform root)
    {
        Root_ = root;
        
        // 信息查找并赋值
        CurSkillName_ = root.FindChild("SkillInfo/NameLabel").GetComponent<UILabel>();
        CurSkillLevel_ = root.FindChild("SkillInfo/LevelLabel").GetComponent<UILabel>();
        CurSkillTypeLabel_ = root.FindChild("SkillInfo/SkillTypeLabel").GetComponent<UILabel>();
        CurSkillType_ = root.FindChild("SkillInfo/SkillType").GetComponent<UISprite>();
        CurSkillDesc_ = root.FindChild("SkillInfo/ExplainLabel").GetComponent<UILabel>();
        CurSkillEffect_ = root.FindChild("SkillInfo/EffectLabel").GetComponent<UILabel>();
        SkillSelectFlag_ = root.FindChild("Skills/Light").gameObject;

        // One button per skill slot, from the Skills/0/Icon child upward. All buttons share
        // OnSkillIconClick, which finds the clicked button itself.
        for (int i = 0; i < (int)RoleData.EHeroData.EHeroAttackSkillMaxCount; ++i)
        {
            UIElements.UISkill button = new UIElements.UISkill(root.FindChild("Skills/" + i + "/Icon"));
            button.SetClickTrigger(OnSkillIconClick);
            AllSkillsButton_.Add(button);           
        }
    }

    public void SetInformation(RoleReference roleReference, int mapType)
    {
        MapType_ = mapType;
        SkillIndex_ = 0;
        // The list is rebuilt on every call with exactly five references. The loop below therefore
        // needs EHeroAttackSkillMaxCount to be at most five.
        AllSkillReferences_.Clear();
        AllSkillReferences_.Add(GlobalConfig.GetSkillReference(roleReference.attack_skill_1));
        AllSkillReferences_.Add(GlobalConfig.GetSkillReference(roleReference.attack_skill_2));
        AllSkillReferences_.Add(GlobalConfig.GetSkillReference(roleReference.attack_skill_3));
        AllSkillReferences_.Add(GlobalConfig.GetSkillReference(roleReference.attack_skill_4));
        AllSkillReferences_.Add(GlobalConfig.GetSkillReference(roleReference.attack_skill_5));

        // The unlock count comes from the first grade entry for the reference's grade.
        SkillUnlockNum_ = GlobalConfig.GetGradeReference(roleReference.grade)[0].unlock;

        for (int i = 0; i < (int)RoleData.EHeroData.EHeroAttackSkillMaxCount; ++i)
        {
            AllSkillsButton_[i].SetSkill(AllSkillReferences_[i].id, true);
            
            // 竞技场战斗的技能入口，只有一部分开启
            if (mapType == (int)Colosseum_CONST.BATTLE_MAPTYPE)
            {
                // Each slot i uses the rank's level for skill i + 1.
                ColosseumRankReference_ = GlobalConfig.GetColosseumRankReference(ColosseumSys.ColosseumLevel);
                switch (i)
                {
                     case 0:
                        // Level 0 hides the level text and shows the lock. Any other level shows
                        // that level, unlocked.
                        int ColosseumSkillLevel0 = ColosseumRankReference_.skill1_lv;
                         AllSkillsButton_[i].SetSkillLevelActive(!(ColosseumSkillLevel0 == 0));
                         AllSkillsButton_[i].SetSkillLevel(ColosseumSkillLevel0);
                         AllSkillsButton_[i].SetLockActive(ColosseumSkillLevel0 == 0);                         
                         break;
                    case 1:
                        int ColosseumSkillLevel1 = ColosseumRankReference_.skill2_lv;
                        AllSkillsButton_[i].SetSkillLevelActive(!(ColosseumSkillLevel1 == 0));
                        AllSkillsButton_[i].SetSkillLevel(ColosseumSkillLevel1);
                        AllSkillsButton_[i].SetLockActive(ColosseumSkillLevel1 == 0);    
                         break;
                    case 2:
                        int ColosseumSkillLevel2 = ColosseumRankReference_.skill3_lv;
                        AllSkillsButton_[i].SetSkillLevelActive(!(ColosseumSkillLevel2 == 0));
                        AllSkillsButton_[i].SetSkillLevel(ColosseumSkillLevel2);
                        AllSkillsButton_[i].SetLockActive(ColosseumSkillLevel2 == 0);    
                         break;
                    case 3:
                        int ColosseumSkillLevel3 = ColosseumRankReference_.skill4_lv;
                        AllSkillsButton_[i].SetSkillLevelActive(!(ColosseumSkillLevel3 == 0));
                        AllSkillsButton_[i].SetSkillLevel(ColosseumSkillLevel3);
                        AllSkillsButton_[i].SetLockActive(ColosseumSkillLevel3 == 0);    
                        break;
                    case 4:
                        int ColosseumSkillLevel4 = ColosseumRankReference_.skill5_lv;
                        AllSkillsButton_[i].SetSkillLevelActive(!(ColosseumSkillLevel4 == 0));
                        AllSkillsButton_[i].SetSkillLevel(ColosseumSkillLevel4);
                        AllSkillsButton_[i].SetLockActive(ColosseumSkillLevel4 == 0);    
                        break;
                    default:
                         break;
                }
                // Shows details for SkillIndex_, which stays 0 throughout this loop.
                SetSkillDetial(AllSkillReferences_[SkillIndex_], mapType);
            }
            else
            {
                // Example: SkillUnlockNum_ 3 shows level 1 on slots 0 to 2 and locks slots 3 and
                // 4. A count of 0 locks every slot.
                AllSkillsButton_[i].SetSkillLevelActive((i <= SkillUnlockNum_ - 1));
                AllSkillsButton_[i].SetSkillLevel(1);
                AllSkillsButton_[i].SetLockActive((i > SkillUnlockNum_ - 1));
                SetSkillDetial(AllSkillReferences_[SkillIndex_]);
            }
        }

        SetActive(true);
    }

    /// <summary>
    /// Redraws the detail area for skillReference at position SkillIndex_. mapType defaults to -1,
    /// the same value AltarHeroPanel stores when no map type is given.
    /// </summary>
    private void SetSkillDetial(SkillReference skillReference, int mapType = -1)
    {
        // Moves the selection highlight onto the selected button.
        SkillSelectFlag_.transform.position = AllSkillsButton_[SkillIndex_].Root.transform.position;
        CurSkillName_.text = skillReference.name;

        if (mapType == (int)Colosseum_CONST.BATTLE_MAPTYPE)
        {
            // Skill used for the effect text. The switch replaces it with a clone at the rank's
            // level for the selected slot.
            ClientSkill skill = new ClientSkill();
            switch (SkillIndex_)
            {
                case 0:
                    if (ColosseumRankReference_.skill1_lv == 0)
                    {
                        // Level 0 shows system notice 500346 in red. Any other level shows the
                        // level number.
                        CurSkillLevel_.text = Global.GetSysNotice(500346);
                        CurSkillLevel_.color = FontColor.Red;
                    }
                    else
                    {
                        CurSkillLevel_.text = ColosseumRankReference_.skill1_lv.ToString();
                        CurSkillLevel_.color = FontColor.Tab.Checked;
                    }

                    skill = ClientSkill.Clone(skillReference.id, ColosseumRankReference_.skill1_lv);
                    break;
                case 1:
                    if (ColosseumRankReference_.skill2_lv == 0)
                    {
                        CurSkillLevel_.text = Global.GetSysNotice(500346);
                        CurSkillLevel_.color = FontColor.Red;
                    }
                    else
                    {
                        CurSkillLevel_.text = ColosseumRankReference_.skill2_lv.ToString();
                        CurSkillLevel_.color = FontColor.Tab.Checked;
                    }

                    skill = ClientSkill.Clone(skillReference.id, ColosseumRankReference_.skill2_lv);

                    break;
                case 2:
                    if (ColosseumRankReference_.skill3_lv == 0)
                    {
                        CurSkillLevel_.text = Global.GetSysNotice(500346);
                        CurSkillLevel_.color = FontColor.Red;
                    }
                    else
                    {
                        CurSkillLevel_.text = ColosseumRankReference_.skill3_lv.ToString();
                        CurSkillLevel_.color = FontColor.Tab.Checked;
                    }
                    skill = ClientSkill.Clone(skillReference.id, ColosseumRankReference_.skill3_lv);
                    break;
                case 3:
                    if (ColosseumRankReference_.skill4_lv == 0)
                    {
                        CurSkillLevel_.text = Global.GetSysNotice(500346);
                        CurSkillLevel_.color = FontColor.Red;
                    }
                    else
                    {
                        CurSkillLevel_.text = ColosseumRankReference_.skill4_lv.ToString();
                        CurSkillLevel_.color = FontColor.Tab.Checked;
                    }
                    skill = ClientSkill.Clone(skillReference.id, ColosseumRankReference_.skill4_lv);
                    break;
                case 4:
                    if (ColosseumRankReference_.skill5_lv == 0)
                    {
                        CurSkillLevel_.text = Global.GetSysNotice(500346);
                        CurSkillLevel_.color = FontColor.Red;
                    }
                    else
                    {
                        CurSkillLevel_.text = ColosseumRankReference_.skill5_lv.ToString();
                        CurSkillLevel_.color = FontColor.Tab.Checked;
                    }
                    skill = ClientSkill.Clone(skillReference.id, ColosseumRankReference_.skill5_lv);
                    break;
                default:
                    break;
            }
            // The effect text comes from the levelled clone, so it reflects the Colosseum level.
            // The other path describes the reference itself.
            CurSkillEffect_.text = Global.Instance.GenerateSkillDetailDesc(skill);
        }
        else
        {
            // Outside the Colosseum a slot at or past the unlock count is locked, and every
            // unlocked skill reads Lv.1.
            if (SkillIndex_ > SkillUnlockNum_ - 1)
            {
                CurSkillLevel_.text = Global.GetSysNotice(500346);
                CurSkillLevel_.color = FontColor.Red;
            }
            else
            {
                CurSkillLevel_.text = "Lv.1";
                CurSkillLevel_.color = FontColor.Tab.Checked;
            }
            CurSkillEffect_.text = Global.Instance.GenerateSkillDetailDesc(skillReference);
        }

        // The comment is split on '|'. With three or more parts, the first three are shown with
        // FontColor.BlackBrownHex, BlackGreenHex and BlackBrownHex prefixes, and any further parts
        // are dropped. Otherwise the whole comment gets the BlackBrownHex prefix. Example: "Deals
        // |150%| damage" sets "150%" apart.
        var comment = skillReference.comment.Split('|');
        CurSkillDesc_.color = Color.white;
        CurSkillDesc_.text = (comment.Length >= 3) ? (FontColor.BlackBrownHex + comment[0] + FontColor.BlackGreenHex + comment[1] + FontColor.BlackBrownHex + comment[2]) : (FontColor.BlackBrownHex + skillReference.comment);
        CurSkillTypeLabel_.text = Global.Instance.GetSkillTypeString(skillReference);
        Global.SetSprite(CurSkillType_, Global.Instance.SetSkillType(skillReference));
    }

    public void SetActive(bool active)
    {
        Root_.gameObject.SetActive(active);
    }

	public void OnSkillIconClick()
	{
        // Clicks are ignored while NoviceGuide.Instance.IsRune() returns true.
        if (NoviceGuide.Instance.IsRune() == true)
            return;

		// All icons share this handler, so it asks each button whether it raised the current event
		// and selects that one.
		for (int i = 0; i < (int)RoleData.EHeroData.EHeroAttackSkillMaxCount; ++i)
		{
			if (AllSkillsButton_[i].IsCurrentEventTrigger())
			{
				SkillIndex_ = i;
                SetSkillDetial(AllSkillReferences_[SkillIndex_], MapType_);
			}
		}
	}
}
