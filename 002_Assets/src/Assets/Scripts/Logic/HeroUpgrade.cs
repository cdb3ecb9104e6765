/*
 * Shows a hero's stats before and after a grade advance and sends the advance request. ShowRole
 * takes the stored role from PlayerSys and a clone of it with Grade raised by one. It fills the
 * before column from the role's own stat values. It fills the after column by recomputing max hp,
 * attack, defense and magic defense from config bases, growth rates and skill, equipment and rune
 * bonuses. OnUpgradeClick checks the level table and the filled rune slots, snapshots the role
 * into OldRole and calls PlayerSys.RoleUpgrade. The reply handler, attached only between
 * OnRegEvent and OnUnregEvent, opens the advance view of the details panel. ShowRole has to run
 * before a click, because it sets RoleIndex_, which the click and the reply read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using proto;
using UIElements;
using UnityEngine;

/// <summary>
/// Wraps a scene root; beyond widget references it keeps only the shown role's index and the
/// pre-advance snapshot.
/// </summary>
public class HeroAdvancePanel
{
    GameObject Root_;																						//цЙАцМВш╜╜шКВчВ╣

    GameObject UnLockSkill_;
    UILabel LevelLabel_;

    UIElements.UIRole NowRole_;																				//х╜УхЙНшЛ▒щЫД
    /// <summary>
    /// Five star objects per side, found as children Stars/0 to Stars/4; ShowRole lights star i
    /// when i is below the role's Star value.
    /// </summary>
    List<GameObject> NowStar_ = new List<GameObject>();
    /// <summary>
    /// Slots 0 to 3 hold max hp, attack, defense and magic defense, in the order ShowRole writes
    /// them; NextPropertys_ uses the same order.
    /// </summary>
    UILabel[] NowPropertys_ = new UILabel[4];
    UIElements.UIRole NextRole_;
    List<GameObject> NextStar_ = new List<GameObject>();
    UILabel[] NextPropertys_ = new UILabel[4];

    int RoleIndex_;																							//шзТшЙ▓чЪДф╕ЛцаЗ

    /// <summary>
    /// Set only in OnUpgradeClick, to a ClientRole.Clone taken just before PlayerSys.RoleUpgrade is
    /// called; it stays null until a click passes both checks.
    /// </summary>
    public ClientRole OldRole
    {
        get;
        private set;
    }																						//цЩЛщШ╢хЙНчЪДщВгф╕кшЛ▒щЫДф┐бцБп

    /// <summary>
    /// Every widget is looked up by a fixed child path under root, so renaming a child in the scene
    /// breaks this lookup.
    /// </summary>
    public HeroAdvancePanel(Transform root)
    {
        Root_ = root.gameObject;
        UnLockSkill_ = root.FindChild("UnLockSkill").gameObject;
        LevelLabel_ = root.FindChild("LevelLabel").GetComponent<UILabel>();
        Transform trans = root.FindChild("BeforeHeroIcon");
        NowRole_ = new UIRole(trans);
        for (int i = 0; i < 5; i++)
        {
            NowStar_.Add(trans.FindChild("Stars/" + i).gameObject);
        }
        trans = root.FindChild("BeforeGrade");
        for (int i = 0; i < NowPropertys_.Length; i++)
        {
            NowPropertys_[i] = trans.FindChild(i + "/Property").GetComponent<UILabel>();
        }
        trans = root.FindChild("ThisHeroIcon");
        NextRole_ = new UIRole(trans);
        for (int i = 0; i < 5; i++)
        {
            NextStar_.Add(trans.FindChild("Stars/" + i).gameObject);
        }
        trans = root.FindChild("ThisGrade");
        for (int i = 0; i < NowPropertys_.Length; i++)
        {
            NextPropertys_[i] = trans.FindChild(i + "/Property").GetComponent<UILabel>();
        }
        UIBase HeroUpgradeButton = new UIBase(root.FindChild("HeroUpgradeButton"));
        HeroUpgradeButton.SetClickTrigger(OnUpgradeClick);
    }

    /// <summary>
    /// Pair each call with OnUnregEvent: the event is static, and every extra registration adds one
    /// more call of the reply handler.
    /// </summary>
    public void OnRegEvent()
    {
        PlayerSys.EventOnRoleUpgrade += PlayerSys_EventOnRoleUpgrade;
    }

    public void OnUnregEvent()
    {
        PlayerSys.EventOnRoleUpgrade -= PlayerSys_EventOnRoleUpgrade;
    }

    public bool GetActiveSelf()
    {
        return Root_.activeSelf;
    }

    //шо╛ч╜оцШпхРжц┤╗ш╖Г
    public void SetActive(bool active)
    {
        Root_.SetActive(active);
    }

    //цШ╛чд║шЛ▒щЫД
    public void ShowRole(int roleIndex)
    {
        // Remembered so that OnUpgradeClick and the reply handler act on the same role.
        RoleIndex_ = roleIndex;
        ClientRole oldRole = PlayerSys.GetRole(roleIndex);
        // The preview works on newRole, a clone of the stored role with Grade one higher; the stat
        // columns compare oldRole with it.
        ClientRole newRole = ClientRole.Clone(oldRole);
        newRole.Grade = oldRole.Grade + 1;
        List<GradeReference> oldList = GlobalConfig.GetGradeReference(oldRole.Grade);
        List<GradeReference> newList = GlobalConfig.GetGradeReference(newRole.Grade);
        // An empty config list for either grade ends the method here, so the widgets keep whatever
        // the previous call showed.
        if (oldList.Count == 0 || newList.Count == 0)
        {
            Debug.Log("老英雄的品阶超过了新配置");
            return;
        }

        // Only the first row of each grade is compared. A higher unlock value at the next grade
        // picks that attack_skill slot (1 to 5) and shows its skill name; for example, unlock 2
        // before and 3 after shows attack_skill_3. Any unlock value outside 1 to 5 leaves refid at
        // 0.
        if (newList[0].unlock > oldList[0].unlock)
        {
            int refid = 0;
            switch (newList[0].unlock)
            {
                case 1:
                    refid = oldRole.Reference.attack_skill_1;
                    break;
                case 2:
                    refid = oldRole.Reference.attack_skill_2;
                    break;
                case 3:
                    refid = oldRole.Reference.attack_skill_3;
                    break;
                case 4:
                    refid = oldRole.Reference.attack_skill_4;
                    break;
                case 5:
                    refid = oldRole.Reference.attack_skill_5;
                    break;
            }
            var skillReference = GlobalConfig.GetSkillReference(refid);
            UnLockSkill_.transform.FindChild("Property").GetComponent<UILabel>().text = skillReference.name;
            UnLockSkill_.SetActive(true);
        }
        else
        {
            UnLockSkill_.SetActive(false);
        }
        NowRole_.SetRole(oldRole);
        NowRole_.SetStarPosition(oldRole, -50, 10);
        NextRole_.SetRole(newRole);
        NextRole_.SetStarPosition(newRole, -50, 10);
        // Bounded by NextStar_.Count, which is 5; for example, Star 3 lights stars 0, 1 and 2 on
        // that side.
        for (int i = 0; i < NextStar_.Count; i++)
        {
            NowStar_[i].SetActive(i < oldRole.Star);
            NextStar_[i].SetActive(i < newRole.Star);
        }

        NowPropertys_[0].text = oldRole.MaxHp.ToString();
        NowPropertys_[1].text = oldRole.Attack.ToString();
        NowPropertys_[2].text = oldRole.Defense.ToString();
        NowPropertys_[3].text = oldRole.MDefense.ToString();
        var roleReference = newRole.Reference;
        var skills = newRole.Skills;
        int[] skillValueList = new int[(int)_ItemEffectType.Count];
        // A skill counts only if it is non-null, has caster_type 1 and is not locked. It adds
        // attr_value + attr_valve_grow × Level to its attr_type slot; for example, 100 + 20 × 3 =
        // 160.
        for (int i = 0; i < skills.Count; i++)
        {
            if (skills[i] == null)
            {
                continue;
            }
            if (skills[i].Reference.caster_type != 1)
            {
                continue;
            }
            if (skills[i].Lock == true)
            {
                continue;
            }
            var skillReference = GlobalConfig.GetSkillReference(skills[i].Reference.id);
            skillValueList[skillReference.attr_type] += skillReference.attr_value + skillReference.attr_valve_grow * skills[i].Level;
        }

        var equips = newRole.Equips;
        int[] equipValueList = new int[(int)_ItemEffectType.Count];
        int[] propertyValueList = null;
        // Each equipped item fills a fresh buffer, and that buffer is added slot by slot into
        // equipValueList; empty slots are skipped.
        for (int i = 0; i < equips.Length; i++)
        {
            if (equips[i] == null)
            {
                continue;
            }
            propertyValueList = new int[(int)_ItemEffectType.Count];
            propertyValueList = Global.GetItemEffectValueList(equips[i], propertyValueList);
            for (int j = 0; j < propertyValueList.Length; j++)
            {
                equipValueList[j] += propertyValueList[j];
            }
        }

        // Runes are read from oldRole, while skills and equips come from newRole. One buffer is
        // passed through every rune's call and copied into runeValueList once, after the loop.
        var runes = oldRole.Runes;
        int[] runeValueList = new int[(int)_ItemEffectType.Count];
        propertyValueList = new int[(int)_ItemEffectType.Count];
        for (int i = 0; i < runes.Length; i++)
        {
            if (runes[i] == null)
            {
                continue;
            }
            propertyValueList = Global.GetItemEffectValueList(runes[i], propertyValueList);
        }
        for (int i = 0; i < propertyValueList.Length; i++)
        {
            runeValueList[i] += propertyValueList[i];
        }

        int[] total = new int[(int)_ItemEffectType.Count];
        for (int i = 0; i < (int)_ItemEffectType.Count; i++)
        {
            total[i] += skillValueList[i];
            total[i] += equipValueList[i];
            total[i] += runeValueList[i];
        }
        // The grade growth of the new grade and the train value looked up by the star count are
        // added to GlobalDefine.TEN_THOUSANDS; the sum is the rate applied to every base stat
        // below.
        int gradeGrowthValue = GlobalConfig.GetGradeGrowup(newRole.Grade);
        int trainValue = GlobalConfig.GetMiscReference((int)_LogicConfigType.Train, newRole.Star).param_int;
        int rate = GlobalDefine.TEN_THOUSANDS + trainValue + gradeGrowthValue;
        //х╛Ч Hp
        int level = (newRole.Level - 1);
        // Each stat is built the same way: base plus GetValueByRate(level, grow), scaled by rate,
        // then scaled by 10000 plus the percent bonus, and finally the flat bonus is added.
        int roleReferenceMaxHp = Utility.GetValueByRate(roleReference.maxhp + Utility.GetValueByRate(level, roleReference.maxhp_grow), rate);
        int hp = Utility.GetValueByRate(roleReferenceMaxHp, 10000 + total[(int)_ItemEffectType.MaxLifePer]) + total[(int)_ItemEffectType.MaxLife];
        NextPropertys_[0].text = hp.ToString();
        //х╛ЧцФ╗хЗ╗
        int roleReferenceAttack = Utility.GetValueByRate(roleReference.attack + Utility.GetValueByRate(level, roleReference.attack_grow), rate);
        int attack = Utility.GetValueByRate(roleReferenceAttack, 10000 + total[(int)_ItemEffectType.AttackPer]) + total[(int)_ItemEffectType.Attack];
        NextPropertys_[1].text = attack.ToString();
        //х╛ЧщШ▓чж╕
        int roleReferenceDef = Utility.GetValueByRate(roleReference.def + Utility.GetValueByRate(level, roleReference.def_grow), rate);
        int def = Utility.GetValueByRate(roleReferenceDef, 10000 + total[(int)_ItemEffectType.DefensePer]) + total[(int)_ItemEffectType.Defense];
        NextPropertys_[2].text = def.ToString();
        //х╛ЧщнФщШ▓
        int roleReferenceMDef = Utility.GetValueByRate(roleReference.mdef + Utility.GetValueByRate(level, roleReference.mdef_grow), rate);
        int mDef = Utility.GetValueByRate(roleReferenceMDef, 10000 + total[(int)_ItemEffectType.MDefensePer]) + total[(int)_ItemEffectType.MDefense];
        NextPropertys_[3].text = mDef.ToString();

        // Counts the filled rune slots of the role; if any slot is empty, notice 500342 replaces
        // the level requirement text.
        int i0 = 0;
        ClientItem[] equipList = oldRole.Runes;
        for (int i = 0; i < equipList.Length; i++)
        {
            if (equipList[i] == null)
            {
                continue;
            }
            i0++;
        }
        if (i0 < equipList.Length)
        {
            LevelLabel_.text = Global.GetSysNotice(500342);
        }
        else
        {
            // With every rune slot filled, text is shown only when the next grade's levellimit is
            // within the level table and above the role's level; for example, levellimit 40 and
            // level 35 shows notice 500343 with 40.
            var gradeReferenceList = GlobalConfig.GetGradeReference(oldRole.Grade + 1);
            if (gradeReferenceList[0].levellimit <= GlobalConfig.GetLevelUpReferenceCount())
            {
                LevelLabel_.text = gradeReferenceList[0].levellimit > oldRole.Level
                    ? string.Format(Global.GetSysNotice(500343), gradeReferenceList[0].levellimit) : string.Empty;
            }
            else
            {
                LevelLabel_.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Refreshes the details panel first. It then checks that the current grade's levellimit is
    /// within the level table and that the filled rune slots are at least the next grade's row
    /// count. If either check fails, a notice is shown and no request is sent.
    /// </summary>
    private void OnUpgradeClick()
    {
        HeroDetailsPanel.Instance.ResetProperty();
        HeroDetailsPanel.Instance.Show(HeroDetailsPanel.Instance.ShowType, PlayerSys.GetRole(RoleIndex_), false);
        int levelReferenceCount = GlobalConfig.GetLevelUpReferenceCount();
        ClientRole oldRole = PlayerSys.GetRole(RoleIndex_);
        var gradeReferenceList = GlobalConfig.GetGradeReference(oldRole.Grade);
        if (gradeReferenceList[0].levellimit > levelReferenceCount)
        {
            UINotice.Instance.ShowNotice(Global.GetSysNotice(500174), true, UIWidget.Pivot.Center);
            return;
        }
        int count = 0;
        ClientItem[] oldEquipList = oldRole.Runes;
        for (int i = 0; i < oldEquipList.Length; i++)
        {
            if (oldEquipList[i] != null)
            {
                count++;
            }
        }
        var newGradeReferenceList = GlobalConfig.GetGradeReference(oldRole.Grade + 1);
        if (count < newGradeReferenceList.Count)
        {
            Global.Instance.SetNotice(Global.GetSysNotice(500180));
            return;
        }

        // Taken before the request, so OldRole still holds the values from before the advance when
        // the reply arrives.
        OldRole = ClientRole.Clone(oldRole);
        //хПСщАБхНЗчиОцЬНхКбхЩицХ░цНо
        PlayerSys.RoleUpgrade(RoleIndex_, null);

        if (NoviceGuideDef.CheckRuneUpgrade(oldRole))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Click", "UpgradeButton");
        }
    }

    /// <summary>
    /// Does nothing while the panel is hidden or when the reply reports failure; otherwise it plays
    /// a sound and opens the advance view for the stored role index.
    /// </summary>
    private void PlayerSys_EventOnRoleUpgrade(S2CRoleUpgrade obj)
    {
        if (Root_.activeSelf == false || obj.success == false)
        {
            return;
        }

        Global.PlayUISound("upgrade", Vector3.zero, false);
        HeroDetailsPanel.Instance.Show(_HeroDetailsType.Advance, PlayerSys.GetRole(RoleIndex_), false);
    }
}

/// <summary>
/// Orders GradeReference entries by id, ascending.
/// </summary>
public class GradeReferenceCompare : IComparer<proto.GradeReference>
{
    public GradeReferenceCompare()
    {
    }

    /// <summary>
    /// A null on either side returns -1; otherwise the ids decide the result: equal gives 0, larger
    /// first gives 1.
    /// </summary>
    public int Compare(proto.GradeReference gradeReference1, proto.GradeReference gradeReference2)
    {
        if (gradeReference1 == null)
        {
            return -1;
        }
        if (gradeReference2 == null)
        {
            return -1;
        }
        if (gradeReference1.id == gradeReference2.id)
        {
            return 0;
        }
        else if (gradeReference1.id > gradeReference2.id)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }
}
