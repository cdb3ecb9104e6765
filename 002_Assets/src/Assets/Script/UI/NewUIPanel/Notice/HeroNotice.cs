/*
 * Runs a hero detail popup. Awake binds the name, occupation and level labels, the portrait and
 * five skill slots, wires the press, release and close handlers, hides the object and publishes it
 * as Instance. SetHero fills the labels and the unlocked skill slots, and records each shown
 * skill's reference in SkillList_ in slot order. Pressing a slot looks up that list by the slot's
 * object name to fill the shared tip panel from UICityManager, and releasing the slot hides the
 * tip. Opening and closing report to NoviceGuide.
 */
using System.Collections.Generic;
using UIElements;
using UnityEngine;

public class HeroNotice : MonoBehaviour
{
    public static HeroNotice Instance { get; private set; }

    const int SKILL_COUNT = 5;

    UILabel Name_;
    UILabel Occupation_;
    UILabel Level_;
    UIRole Role_;

    /// <summary>
    /// Skills_ always holds the five slot widgets. SkillList_ holds only the skills shown by the
    /// last SetHero call, so it can have fewer than five entries.
    /// </summary>
    List<UISkill> Skills_ = new List<UISkill>();
    List<proto.SkillReference> SkillList_ = new List<proto.SkillReference>();

    void Awake()
    {
        Instance = this;

        Name_ = transform.FindChild("Name").GetComponent<UILabel>();
        Occupation_ = transform.FindChild("Occupation").GetComponent<UILabel>();
        Level_ = transform.FindChild("Level").GetComponent<UILabel>();
        Role_ = new UIRole(transform.FindChild("Icon"));

        for (int i = 0; i < SKILL_COUNT; i++)
        {
            // Slot i is bound to the child named by its number. OnSkillPress relies on these names
            // parsing back to the slot index.
            UISkill skill = new UISkill(transform.FindChild("Skills/" + i));
            Skills_.Add(skill);
            skill.SetPressTrigger(OnSkillPress);
            skill.SetReleaseTrigger(OnSkillRelease);
        }

        UIBase closeButton = new UIBase(transform.FindChild("CloseButton"));
        closeButton.SetClickTrigger(OnCloseClick);

        gameObject.SetActive(false);
    }


    public void SetHero(int index, ClientRole role, proto.MapReference map = null, BattleType type = BattleType.Unknow)
    {
        Role_.SetRole(role);
        Role_.SetStarPosition(role, -24, 6.0f);


        List<proto.GradeReference> grade = GlobalConfig.GetGradeReference(role.Grade);

        // The grade name is split on '+'. For example, "A+2" gives two parts, so the name becomes
        // role.Name + color code + " +2". A name with no '+' leaves the role name bare.
        string[] strs = grade[0].name.Split('+');
        string qualityColor = Global.SetTextColorHex(grade[0].quality);
        Name_.text = role.Name + (strs.Length == 1 ? string.Empty : qualityColor + " +" + strs[1]);

        Occupation_.text = Global.GetSysNotice(500317) + " : " + Global.GetOccupation(role.Reference.occupation);
        Level_.text = "Lv. " + role.Level;

        SkillList_.Clear();

        int skillIndex = 0;
        int[] levels = new int[SKILL_COUNT];
        // A map selects the enemy level set for this hero index and the map's monster_1 entry.
        // Without a map, the levels come from the colosseum table for the player's level. In both
        // cases the array is indexed by skill position.
        if (map != null)
        {
            levels = Global.GetEmemySkillLevels(index, map.monster_1);
        }
        else
        {
            levels = Global.GetColosseumSkillLevels(PlayerSys.GetLevel());
        }
        // i walks the role's skill positions up to the grade's unlock count, and skillIndex is the
        // next free slot. An id of 0 or less is skipped without using a slot, so the shown skills
        // are packed from slot 0 and SkillList_[k] always belongs to slot k.
        for (int i = 0; i < grade[0].unlock; i++)
        {
            int id = Global.GetSkillId(i, role.Reference);
            if (id > 0)
            {
                Skills_[skillIndex].SetSkill(id, true);


                // The level is read by skill position i, not by slot, so a skipped position does
                // not shift the levels of later skills.
                Skills_[skillIndex].SetSkillLevel(levels[i]);
                proto.SkillReference skillRef = GlobalConfig.GetSkillReference(id);
                SkillList_.Add(skillRef);
                Skills_[skillIndex].SetActive(true);
                skillIndex++;
            }
        }

        // Slots past the last filled one are hidden, so a hero with fewer skills does not show
        // skills left from an earlier hero.
        for (int i = skillIndex; i < SKILL_COUNT; i++)
        {
            Skills_[i].SetActive(false);
        }
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
        if (active)
        {
            NoviceGuide.Instance.CheckNoviceGuide("Open", "HeroNotice");
        }
        else
        {
            NoviceGuide.Instance.CheckNoviceGuide("Close", "HeroNotice");
        }
    }

    public void OnCloseClick()
    {
        gameObject.SetActive(false);
        NoviceGuide.Instance.CheckNoviceGuide("Close", "HeroNotice");
    }

    void OnSkillPress()
    {
        // The pressed object's name is its slot number, and that number indexes SkillList_
        // directly because both are filled in the same order.
        int index = int.Parse(UIEventTrigger.current.name);
        UICityManager.Instance.TipNotice.SetSkill(SkillList_[index]);
        UICityManager.Instance.TipNotice.SetBackground();
        // The tip is raised by 0.4 plus 0.06 for each 22 units of printed size beyond the first
        // 22. For example, a size of 44 gives (2 - 1) * 0.06 + 0.4 = 0.46 above the slot.
        UICityManager.Instance.TipNotice.SetPosition(new Vector3(UIEventTrigger.current.transform.position.x, UIEventTrigger.current.transform.position.y + (UICityManager.Instance.TipNotice.CommentPrintedSize() / 22.0f - 1) * 0.06f + 0.4f, 0.0f));
        UICityManager.Instance.TipNotice.SetActive(true);


        NoviceGuide.Instance.CheckNoviceGuide("HeroNotice", "ShowSkill");
    }

    void OnSkillRelease()
    {
        // Only the shared tip is hidden here. SkillList_ stays as it is until the next SetHero
        // call.
        UICityManager.Instance.TipNotice.SetActive(false);
    }
}
