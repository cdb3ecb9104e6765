/*
 * One day's row in the seven-day login reward panel: it shows the day label, up to MAX_AWARD_NUM
 * reward icons and a claim button styled by status. SevenDayGiftPanel builds each row once, then
 * calls SetInformation and SetIndex on every show. The index set there is what the claim button
 * sends. Item rewards show a tooltip while pressed, found through the slot index each UIItem
 * carries.
 */
using UnityEngine;
using System.Collections.Generic;
using proto;
using UIElements;

//-----------------------------------------------------------------------------
// 7日登录奖励条目
//-----------------------------------------------------------------------------
internal class SevenDayGiftListItem
{
    private Transform Root_;
    private UIBase GetButton_;
    private UILabel GetLabel_;
    private UILabel DayLabel_;
    private int Index_;
    private UISprite Background_;

    /// <summary>
    /// Reward icon slots. Each one stores its own position through SetIndex so the press handler
    /// can find its reward.
    /// </summary>
    private List<UIItem> List = new List<UIItem>();
    private int NGSActivityId_;
    private List<AwardReference> SevenDayGiftAwardReferences_;

    public SevenDayGiftListItem(Transform root)
    {
        Root_ = root;
        GetButton_ = new UIBase(root.FindChild("GetButton"));
        GetButton_.SetClickTrigger(OnGetButtonClick);

        GetLabel_ = root.FindChild("GetLabel").GetComponent<UILabel>();
        Background_ = root.FindChild("Background").GetComponent<UISprite>();
        DayLabel_ = root.Find("DayLabel").GetComponent<UILabel>();

        // Slot children must be named Item/0 up to Item/MAX_AWARD_NUM-1.
        for (int i = 0; i < (int)SevenDayGiftPanel.MAX_AWARD_NUM; ++i)
        {
            UIItem item = new UIItem(root.FindChild("Item/" + i));
            item.SetIndex(i);
            List.Add(item);
        }
    }
    public void SetInformation(int level, SevenDayGiftPanel.Status status)
    {
        // level is zero-based while the config is one-based: level 0 loads the rewards for day 1
        // of the login-day activity, and the label shows that day number through
        // ChangeNumberToChineseString.
        NGSActivityId_ = GlobalConfig.GetNgsActivityReferenceByCondition(NGSActivityReference.NGSAType.LogInDay).id;
        SevenDayGiftAwardReferences_ = GlobalConfig.GetOpenServerAwardReference(17, NGSActivityId_, level + 1);
        DayLabel_.text = string.Format(Global.GetSysNotice(500265), Global.ChangeNumberToChineseString(level + 1));

        // At most MAX_AWARD_NUM rewards are shown even if the config lists more. Currency-like
        // prizes get a fixed icon and size with frame and fragment hidden. Items use their own
        // reference with the frame shown and get tooltip handlers. Unknown prize types leave the
        // slot unchanged.
        for (int i = 0; i < SevenDayGiftAwardReferences_.Count && i < (int)SevenDayGiftPanel.MAX_AWARD_NUM; ++i)
        {
            switch (SevenDayGiftAwardReferences_[i].prize_type)
            {
                case (int)PrizeType.PT_MONEY:
                    List[i].SetIcon("icon_jb");
                    List[i].SetFrameActive(false);
                    List[i].SetItemNum(SevenDayGiftAwardReferences_[i].amount);
                    List[i].SetIconSize(45, 55);
                    List[i].SetFragmentActive(false);
                    break;

                case (int)PrizeType.PT_DIAMOND:
                    List[i].SetIcon("icon_zs");
                    List[i].SetFrameActive(false);
                    List[i].SetItemNum(SevenDayGiftAwardReferences_[i].amount);
                    List[i].SetIconSize(47, 53);
                    List[i].SetFragmentActive(false);
                    break;

                case (int)PrizeType.PT_ITEM:
                    ItemReference itemReference = GlobalConfig.GetItemReference(SevenDayGiftAwardReferences_[i].refid);
                    List[i].SetItem(itemReference, true);
                    List[i].SetFrameActive(true);
                    List[i].SetItemNum(SevenDayGiftAwardReferences_[i].amount);
                    List[i].SetIconSize(85, 85);
                    List[i].SetPressTrigger(OnItemPress);
                    List[i].SetReleaseTrigger(OnItemRelease);
                    break;

                case (int)PrizeType.PT_CRYSTAL:
                    List[i].SetIcon("icon_syb");
                    List[i].SetFrameActive(false);
                    List[i].SetItemNum(SevenDayGiftAwardReferences_[i].amount);
                    List[i].SetIconSize(48, 48);
                    List[i].SetFragmentActive(false);
                    break;

                case (int)PrizeType.PT_TOKEN:
                    List[i].SetIcon("icon_jjd");
                    List[i].SetFrameActive(false);
                    List[i].SetItemNum(SevenDayGiftAwardReferences_[i].amount);
                    List[i].SetIconSize(50, 50);
                    List[i].SetFragmentActive(false);
                    break;

                case (int)PrizeType.PT_STREMGTH:
                    List[i].SetIcon("icon_tl");
                    List[i].SetFrameActive(false);
                    List[i].SetItemNum(SevenDayGiftAwardReferences_[i].amount);
                    List[i].SetIconSize(60, 60);
                    List[i].SetFragmentActive(false);
                    break;
                
                case (int)PrizeType.PT_EXP:
                    List[i].SetIcon("icon_exp");
                    List[i].SetFrameActive(false);
                    List[i].SetItemNum(SevenDayGiftAwardReferences_[i].amount);
                    List[i].SetIconSize(58, 56);
                    List[i].SetFragmentActive(false);
                    break;

                default:
                    break;
            }
        }

        // Hides unused slots; for example, 2 rewards with 4 slots hides slots 2 and 3. With more
        // rewards than slots this loop does nothing.
        for (int i = SevenDayGiftAwardReferences_.Count; i < (int)SevenDayGiftPanel.MAX_AWARD_NUM; ++i)
        {
            List[i].SetActive(false);
        }

        switch(status)
        {
            // AlreadyGet hides the button and shows text 76. CanGet shows a clickable button.
            // CanGetAfter shows the button with its collider off, so it cannot be clicked.
            case SevenDayGiftPanel.Status.AlreadyGet:
                GetButton_.SetActive(false);
                Global.SetSprite(Background_, "stretch_k20");
                GetLabel_.text = Global.GetSysNotice(76);
                GetLabel_.effectColor = FontColor.ReceiveLabelColor.CannotReceiveEffect;
                break;
            
            case SevenDayGiftPanel.Status.CanGet:
                GetButton_.SetActive(true);
                GetButton_.SetBoxCollider(true);
                GetButton_.SetSprite("button_3");
                GetLabel_.color = FontColor.Tab.Checked;
                GetLabel_.effectColor = FontColor.Tab.CheckedEffect;
                Global.SetSprite(Background_, "stretch_k13");
                GetLabel_.text = Global.GetSysNotice(77);
                break;

            case SevenDayGiftPanel.Status.CanGetAfter:
                GetButton_.SetActive(true);
                GetButton_.SetBoxCollider(false);
                GetButton_.SetSprite("button_6");
                GetLabel_.color = FontColor.ReceiveLabelColor.CannotReceive;
                GetLabel_.effectColor = FontColor.ReceiveLabelColor.CannotReceiveEffect;
                Global.SetSprite(Background_, "stretch_k13");
                GetLabel_.text = Global.GetSysNotice(78);
                break;
        }
    }
    /// <summary>
    /// Switches the row to the claimed look without reloading rewards. It matches the AlreadyGet
    /// case and also sets the label color.
    /// </summary>
    public void SetButtonLabelToAlreadyGet()
    {
        GetButton_.SetActive(false);
        GetLabel_.color = FontColor.ReceiveLabelColor.CannotReceive; 
        GetLabel_.effectColor = FontColor.ReceiveLabelColor.CannotReceiveEffect;
        Global.SetSprite(Background_, "stretch_k20");
        GetLabel_.text = Global.GetSysNotice(76); 
    }
    private void OnItemPress()
    {
        // UIBase.Current is the pressed slot. Its index, set in the constructor, picks the
        // matching reward from the list loaded by SetInformation.
        ItemReference itemReference = GlobalConfig.GetItemReference(SevenDayGiftAwardReferences_[UIBase.Current.Index].refid);
        UICityManager.Instance.TipNotice.SetItem(itemReference);
        UICityManager.Instance.TipNotice.SetActive(true);
    }
    /// <summary>
    /// The tooltip stays visible only while the item is held down.
    /// </summary>
    private void OnItemRelease()
    {
        UICityManager.Instance.TipNotice.SetActive(false);
    }
    private void OnGetButtonClick()
    {
        proto.C2SNGSActivityPrize msg = new proto.C2SNGSActivityPrize();
        // parm1 is the one-based day, so Index_ 0 sends 1. The panel redraws when the reply
        // arrives through PlayerSys.EventOnNGSActivityPrize.
        msg.op = 1;
        msg.id = NGSActivityId_;
        msg.parm1 = Index_ + 1;

        HttpGameNetwork.SendMsg((ushort)proto.StanderProtoType.C2S_NGS_ACTIVITY_PRIZE, msg);
    }
    /// <summary>
    /// Receives the row's zero-based day; the panel sets it on every show, and the claim button
    /// depends on it.
    /// </summary>
    public void SetIndex(int index)
    {
        Index_ = index;
    }
}
