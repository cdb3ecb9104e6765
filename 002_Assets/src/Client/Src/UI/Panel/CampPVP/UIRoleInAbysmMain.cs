/*
 * Drives one node on a map screen. The constructor binds child widgets under the root and builds
 * three difficulty buttons, each with a "Light" child. SetInformation stores a hold state, places
 * the node from its section reference, and sets the boss icon and stars. It then checks this
 * node's state against the previous node, or against the higher section for the first node, to
 * show the difficulty choice, a notice or a big frame. Clicks on a difficulty button light only
 * that button and forward to AbysmPanel tips using the stored HoldState_, so SetInformation must
 * run before any click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto;
using Module.Log;

public class UIRoleInAbysmMain
{

    #region Fields

    /// <summary>
    /// Count of difficulty buttons; the constructor expects children "Difficult/0" to
    /// "Difficult/2", and Lights is indexed over the same range.
    /// </summary>
    private const int MAX_DEFFICULT = 3;
    /// <summary>
    /// Horizontal spacing between difficulty buttons: x = -80 + i * 80 gives -80, 0 and 80 for the
    /// three buttons.
    /// </summary>
    private const int STAR_MOVE = 80;

    GameObject Root_;
    UISprite Hero_;
    UIElements.UIStars Stars_;
    UIElements.UIBase Button_;
    private GameObject DifficultObject_;
    /// <summary>
    /// Difficult[i] and Lights[i] refer to the same button; Lights[i] is that button's "Light"
    /// child.
    /// </summary>
    private List<UIElements.UIBase> Difficult = new List<UIElements.UIBase>();
    private List<GameObject> Lights = new List<GameObject>();
    private AbysmHoldState HoldState_;
    private UISprite Palm_;
    private TweenScale PalmScale_;
    private GameObject BigFrame_;
    private UILabel NoticeLabel_;

    #endregion
    #region Constructors

    public UIRoleInAbysmMain(Transform root)
    {
        Root_ = root.gameObject;
        Button_ = new UIElements.UIBase(root);
        Hero_ = root.FindChild("Hero/Icon").GetComponent<UISprite>();
        Stars_ = new UIElements.UIStars(root.FindChild("Stars"), 3);
        DifficultObject_ = root.FindChild("Difficult").gameObject;
        Palm_ = root.FindChild("Palm").GetComponent<UISprite>();
        PalmScale_ = root.FindChild("Palm").GetComponent<TweenScale>();
        BigFrame_ = root.FindChild("BigFrame").gameObject;
        NoticeLabel_ = root.FindChild("NoticeLabel").GetComponent<UILabel>();
		
        // Child names are the bare index digits, which OnDifficultClick parses back with int.Parse
        // to learn which button was clicked.
        for (int i = 0; i < MAX_DEFFICULT; i++)
        {
            UIElements.UIBase uibase = new UIElements.UIBase(root.FindChild("Difficult/" + i));
            uibase.SetClickTrigger(OnDifficultClick);
			
            Difficult.Add(uibase);
			
            Lights.Add(uibase.RootTransform.FindChild("Light").gameObject);
			
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Resets the palm sprite, tween and difficulty group first, so a node reused for another hold
    /// state does not keep the previous layout.
    /// </summary>
    public void SetInformation(AbysmHoldState holdState)
    {
        Global.SetSprite(Palm_, "icon_bz", true);
        HoldState_ = holdState;
        DifficultObject_.SetActive(false);

        PalmScale_.enabled = false;
        SectionReference sr = GlobalConfig.GetSectionReference(holdState.refid);
        SetLocalPosition(sr.ui_posx, sr.ui_posy);
        string icon = AbysmSys.GetBossIconByMonsterMapId(holdState.monsterid);
        if (icon != string.Empty)
        {
            Global.SetSprite(Hero_, icon);
        }
        Stars_.SetAbysmStar(AbysmSys.GetMaxStars(holdState));


        SectionReference sectionReference = GlobalConfig.GetSectionReference(holdState.refid);


        // The sorted state list of the higher section; the previous node sits at section_index -
        // 2, so section_index 3 reads element 1.
        List<AbysmHoldState> sectionStateList2 = AbysmSys.Sort(sectionReference.section_higher);
        // The first node has no predecessor, so the higher section's own state in
        // AbysmSys.SectionStateList decides whether it is open.
        if (sectionReference.section_index == 1)
        {
            BigFrame_.SetActive(false);
            // && binds tighter than ||, so this is true when the higher section's state is 1, or
            // when it is 2 and this node's state is 1.
            if (AbysmSys.SectionStateList[sectionReference.section_higher].state == 1 || AbysmSys.SectionStateList[sectionReference.section_higher].state == 2 && holdState.state == 1)
            {
                SetChioceDifficultStatus(false);
            }
            else if (AbysmSys.SectionStateList[sectionReference.section_higher].state == 2 && holdState.state == 2)
            {
                SetChioceDifficultStatus(true);
            }
            else
            {
                NoticeLabel_.gameObject.SetActive(false);
            }
        }
        else if (sectionStateList2[sectionReference.section_index - 2].state == 3)
        {
            BigFrame_.SetActive(false);
            if (holdState.state == 2)
            {
                SetChioceDifficultStatus(true);
            }
            else if (holdState.state == 1)
            {
                SetChioceDifficultStatus(false);
            }
            else
            {
                NoticeLabel_.gameObject.SetActive(false);
            }

        }
        else
        {
            // Locked node: the big frame covers it and no notice is shown.
            BigFrame_.SetActive(true);
            NoticeLabel_.gameObject.SetActive(false);
        }
        // For a passed node only the difficulty recorded in the map reference stays visible,
        // centred at x 0 and not clickable. The map index is 1-based, so index 2 shows
        // Difficult[1] with sprite "icon_nd_2".
        if (holdState.state == (int)SectionState.SECTION_STATE_PASSED)
        {
            Button_.SetBoxCollider(true);
            for (int i = 0; i < Difficult.Count; i++)
            {
                if (i == GlobalConfig.GetMapReference(HoldState_.mapid).index - 1)
                {
                    Difficult[i].SetSprite("icon_nd_" + (i + 1), false);
                    Difficult[i].SetBoxCollider(false);
                    Difficult[i].RootTransform.localPosition = new Vector3(0, -115, 0);
                    Difficult[i].SetActive(true);
                }
                else
                {
                    Difficult[i].SetActive(false);
                }
            }
            SetDifficultActive(true);
        }
        else
        {
            Button_.SetBoxCollider(true);
        }

        SetActive(true);
    }



    /// <summary>
    /// Shows the difficulty buttons, then picks one of two system notices depending on whether a
    /// difficulty has already been chosen.
    /// </summary>
    void SetChioceDifficultStatus(bool alredyChioce)
    {
        EnermyShow();
        NoticeLabel_.gameObject.SetActive(true);
        if (alredyChioce)
            NoticeLabel_.text = Global.GetSysNotice(4010);
        else
            NoticeLabel_.text = Global.GetSysNotice(4009);
    }

    void EnermyShow()
    {
        // With state 3 only a system notice is shown, and the method returns before the difficulty
        // group or palm tween change.
        if (HoldState_.state == 3)
        {
            Global.Instance.SetNotice(Global.GetSysNotice(500245));
            return;
        }
		
        // Hides every node's difficulty buttons and tips first, so only this node's choice is
        // visible.
        AbysmPanel.instance.SetAllDifficultAndTipsNotActive();
        DifficultObject_.SetActive(true);
        Global.SetSprite(Palm_, "icon_bz_2", true);

        // Resetting before PlayForward restarts the palm scale tween from its start on every call
        // instead of resuming a finished tween.
        PalmScale_.ResetToBeginning();

        PalmScale_.PlayForward();

        // A nonzero mapid means a difficulty is already recorded. Only its button keeps the normal
        // sprite and a collider; the others get the "icon_ndh_" sprite and cannot be clicked.
        if (HoldState_.mapid != 0)
        {
            for (int i = 0; i < Difficult.Count; i++)
            {
                if (i == GlobalConfig.GetMapReference(HoldState_.mapid).index - 1)
                {
                    Difficult[i].SetSprite("icon_nd_" + (i + 1), false);
                    Difficult[i].SetBoxCollider(true);
					
                    Difficult[i].RootTransform.localPosition = new Vector3(-80 + i * STAR_MOVE, -115, 0);
					
                    Difficult[i].SetActive(true);
                }
                else
                {
                    Difficult[i].SetSprite("icon_ndh_" + (i + 1), false);
                    Difficult[i].SetBoxCollider(false);
                    Difficult[i].SetActive(true);
                }
            }
        }
        else
        {
            // With no recorded map, all three buttons are clickable at x -80, 0 and 80.
            for (int i = 0; i < Difficult.Count; i++)
            {
                Difficult[i].SetSprite("icon_nd_" + (i + 1), false);
                Difficult[i].SetBoxCollider(true);
                Difficult[i].RootTransform.localPosition = new Vector3(-80 + i * STAR_MOVE, -115, 0);
                Difficult[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// false only switches off every light and leaves the group visible; true shows the group and
    /// leaves the lights unchanged.
    /// </summary>
    public void SetDifficultActive(bool active)
    {
        if (!active)
        {
            for (int i = 0; i < MAX_DEFFICULT; i++)
            {
                Lights[i].SetActive(false);
					
            }
        }
        else
        {
            DifficultObject_.SetActive(active);
        }
    }

    void OnDifficultClick()
    {
        // The clicked GameObject's name is its index; int.Parse throws if a button is renamed to a
        // non-number.
        int tag = int.Parse(UIEventTrigger.current.gameObject.name);
        // The novice guide can block the click; returning here leaves the lights and tips
        // unchanged.
        if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.AbyssPanelSelectDifficult, tag.ToString()))
            return;
        for (int i = 0; i < Difficult.Count; i++)
        {
            if (i == tag)
            {
                Lights[i].SetActive(true);
            }
            else
            {
                Lights[i].SetActive(false);
            }
        }
        // Tips use HoldState_ from the last SetInformation call together with the clicked index.
        SetTips(HoldState_, tag);
        NoviceGuide.Instance.CheckNoviceGuide("Check", "AbyssPanelSelectDifficult");
    }

    void SetTips(AbysmHoldState holdSectionRef, int difficultIndex)
    {

        AbysmPanel.instance.SetTips(AbysmPanel.TipsType.FromMap, holdSectionRef, difficultIndex);

    }

    public void SetLocalPosition(int x, int y)
    {
        Root_.transform.localPosition = new Vector3(x, y, 0);
    }

    public void SetActive(bool active)
    {

        Root_.SetActive(active);
    }


    #endregion

}
