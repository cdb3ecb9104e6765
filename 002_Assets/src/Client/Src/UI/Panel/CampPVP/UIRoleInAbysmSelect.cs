/*
 * Drives one section entry in a selection list. SetInformation records the section id and index,
 * renames the root GameObject to the index, and sets a localized title. The entry takes a boss
 * icon and a normal frame when AbysmSys.SectionStateList contains the section, or a placeholder
 * icon and frame otherwise. OnButtonClick checks the same dictionary: a known section opens the
 * main panel for it, and an unknown one shows a notice.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using proto;
using Module.Log;

public class UIRoleInAbysmSelect
{

    #region Fields
    GameObject Root_;
    int SectionId_;
    int SectionIndex_;

    UIElements.UIBase Button_;
    UILabel Name_;
    UISprite Icon_;
    GameObject Frame_;
    UISprite BigFrame_;
    #endregion

    #region Constructors

    public UIRoleInAbysmSelect(Transform root)
    {
        Root_ = root.gameObject;
        Button_ = new UIElements.UIBase(root);
        Button_.SetClickTrigger(OnButtonClick);
        Name_ = root.FindChild("Name").GetComponent<UILabel>();
        Icon_ = root.FindChild("Icon").GetComponent<UISprite>();
        Frame_ = root.FindChild("Frame").gameObject;
        BigFrame_ = root.FindChild("BigFrame").GetComponent<UISprite>();
    }

    #endregion

    #region Methods

    public void SetInformation(SectionReference sectionState)
    {
        SectionId_ = sectionState.id;
        SectionIndex_ = sectionState.section_index;
        // The root's name becomes the index string, which OnButtonClick passes to the novice guide
        // check.
        Root_.name = SectionIndex_.ToString();
        Name_.text = string.Format(Global.GetSysNotice(500344), Global.ChangeNumberToChineseString(SectionIndex_));

        // Only the first sorted hold state is read, and only when the section is present in
        // SectionStateList, to pick the boss icon.
        List<AbysmHoldState> sectionStateList2 = AbysmSys.Sort(SectionId_);

        if (AbysmSys.SectionStateList.ContainsKey(SectionId_))
        {
            Frame_.SetActive(true);
            string bossIcon = AbysmSys.GetBossIconByMonsterMapId(sectionStateList2[0].monsterid);
            if (bossIcon != string.Empty)
            {
                Global.SetSprite(Icon_, bossIcon);
            }

            Global.SetSprite(BigFrame_, "frame_p18");
            // Sprite depth sets draw order; the placeholder frame uses depth 3, which draws it
            // above sprites with lower depth.
            BigFrame_.depth = 0;
        }
        else
        {
            Global.SetSprite(Icon_, "icon_jx");
            Frame_.SetActive(false);
            Global.SetSprite(BigFrame_, "icon_bd");
            BigFrame_.depth = 3;
        }      


    }

    void OnButtonClick()
    {
        // The novice guide can block the click, keyed by the section index held in the root's
        // name.
        if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.AbysmPanelSelectLevel, Root_.name))
            return;

        if (AbysmSys.SectionStateList.ContainsKey(SectionId_))
        {
            AbysmPanel.instance.showMainPanel(SectionId_);
            NoviceGuide.Instance.CheckNoviceGuide("Check", "AbysmPanelSelectLevel");
        }
        else
        {
            UINotice.Instance.ShowNotice(Global.GetSysNotice(4007), true, UIWidget.Pivot.Center);
        }
    }

    #endregion

}
