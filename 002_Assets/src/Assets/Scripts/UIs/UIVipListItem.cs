/*
 * Fills one row of a VIP list with the level number, a title and description from system notices,
 * the gift's price and up to six gift slots. It also sets the claim button according to whether
 * that level's prize is already in the player's history. Awake must run before SetContent, because
 * it resolves the child widgets and builds the slots. A click either requests the level-up prize
 * or, if the player's VIP level is below this row's, opens a recharge notice.
 */
using System.Collections.Generic;
using UnityEngine;
using UIElements;

public class UIVipListItem : MonoBehaviour
{
    /// <summary>
    /// Awake expects children named Right/Items/0 through Right/Items/5, and gifts past the sixth
    /// are not shown.
    /// </summary>
    private const int MAX_ITEM_NUM = 6;

    private GameObject VIPIcon_;
    private UILabel VipPrivilegeLabel_;
    private UILabel Title_;
    private UILabel Content_;
    private UILabel Price_;
    List<UIItem> Items_ = new List<UIItem>();
    private UIBase GetButton_;
    /// <summary>
    /// Holds the index passed to SetContent and is sent with the claim request. Index_ holds the
    /// same value and is the one compared with the player's VIP level.
    /// </summary>
    private int Level_;

    private int Index_;
    public void Awake()
    {
        VIPIcon_ = transform.FindChild("VIPIcon").gameObject;
        VipPrivilegeLabel_ = transform.FindChild("VIPIcon/VIPLevel").GetComponent<UILabel>();
        Title_ = transform.FindChild("Title").GetComponent<UILabel>();
        Content_ = transform.FindChild("Left/Text").GetComponent<UILabel>();
        Price_ = transform.FindChild("Right/Title/Price").GetComponent<UILabel>();

        for (int i = 0; i < MAX_ITEM_NUM; ++i)
        {
            // Slots are found by index name, so slot order follows gift list order.
            UIItem item = new UIItem(transform.FindChild("Right/Items/" + i));
            Items_.Add(item);
        }

        GetButton_ = new UIBase(transform.FindChild("Right/Button"));
        // The handler reads Index_ and Level_, which only SetContent fills in.
        GetButton_.SetClickTrigger(OnGetButtonClick);
    }

    public void SetContent(int index)
    {
        Level_ = index;
        ShowVIPContent(index);
        SetGift(index);
    }

    private void ShowVIPContent(int index)
    {
        Index_ = index;
        Title_.text = string.Empty;
        Content_.text = string.Empty;

        VipPrivilegeLabel_.text = index.ToString();
        proto.MiscReference reference = GlobalConfig.GetMiscReference((int)MiscCategory.VIP_LEVEL, index);
        // The level's param_int times ten fills the notice's format placeholder, so param_int 60
        // shows 600.
        Title_.text = string.Format(Global.GetSysNotice((int)SystemNoticeType.vip_up_reward_level), reference.param_int * 10);
        // Description notice ids run consecutively from privilege_description_start, so level 3
        // reads the notice three past the start.
        Content_.text = Global.GetSysNotice((int)SystemNoticeType.privilege_description_start + index);

        // A claimed level gets a non-clickable button labelled as received. Otherwise the button
        // is shown, made clickable and labelled receive. Both branches set the collider, sprite,
        // colours and text, so a later SetContent call replaces the previous look.
        if (PlayerSys.GetVipLevelUpPrizeHistory().ContainsKey(index))
        {
            GetButton_.SetBoxCollider(false);
            GetButton_.SetSprite("button_6");
            GetButton_.SetLabelColor(FontColor.ReceiveLabelColor.CannotReceive);
            GetButton_.SetLabelEffectColor(FontColor.ReceiveLabelColor.CannotReceiveEffect);
            GetButton_.SetLabel(Global.GetSysNotice((int)SystemNoticeType.received));
        }
        else
        {
            GetButton_.SetActive(true);
            GetButton_.SetBoxCollider(true);
            GetButton_.SetSprite("button_3");
            GetButton_.SetLabelColor(FontColor.Tab.Checked);
            GetButton_.SetLabelEffectColor(FontColor.Tab.CheckedEffect);
            GetButton_.SetLabel(Global.GetSysNotice((int)SystemNoticeType.receive));
        }
    }

    private void SetGift(int index)
    {
        // The VIP_GIFT entry for this level names an item. Its sale price becomes the price text,
        // and its id keys the list of gift contents.
        proto.MiscReference reference = GlobalConfig.GetMiscReference((int)MiscCategory.VIP_GIFT, index);
        proto.ItemReference item = GlobalConfig.GetItemReference(reference.item_id);
        Price_.text = item.sale_price.ToString() + Global.GetSysNotice((int)SystemNoticeType.jades);

        var giftItems = GlobalConfig.GetGiftItem(item.id);
        // Stops at whichever runs out first, the gift list or the slots, so 4 gifts fill slots 0
        // to 3.
        for (int i = 0; i < giftItems.Count && i < Items_.Count; ++i)
        {
            var giftItem = giftItems[i];
            Items_[i].SetActive(true);
            // Item and Costume gifts take their icon from the referenced item or role and show a
            // frame. Other types use a fixed sprite, size and name label with no frame or fragment
            // marker. A gift_type matching no case leaves the slot visible with its earlier
            // content.
            switch (giftItem.gift_type)
            {
                case (int)GiftType.Item:
                    proto.ItemReference itemRef = GlobalConfig.GetItemReference(giftItem.refid);
                    Items_[i].SetItem(itemRef);
                    Items_[i].SetItemNum(giftItem.amount);
                    Items_[i].SetIconSize(68, 68);
                    Items_[i].SetFrameActive(true);
                    Items_[i].SetFragment(itemRef);
                    Items_[i].SetFragmentActive(true);
                    break;
                case (int)GiftType.Role:
                    Items_[i].SetIcon("icon_jb");
                    Items_[i].SetIconSize(54, 68);
                    Items_[i].SetItemNum(giftItem.amount);
                    Items_[i].SetName(Global.GetSysNotice((int)SystemNoticeType.gold));
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    break;
                case (int)GiftType.Item_Costume:
                    Items_[i].SetIcon("icon_zs");
                    Items_[i].SetIconSize(54, 68);
                    Items_[i].SetItemNum(giftItem.amount);
                    Items_[i].SetName(Global.GetSysNotice((int)SystemNoticeType.dimond));
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    break;
                case (int)GiftType.Cargo_C:
                    Items_[i].SetIcon("icon_ldb");
                    Items_[i].SetIconSize(56, 60);
                    Items_[i].SetItemNum(giftItem.amount);
                    Items_[i].SetName(Global.GetSysNotice((int)SystemNoticeType.gold));
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    break;
                case (int)GiftType.Cargo_S:
                    Items_[i].SetIcon("icon_tl");
                    Items_[i].SetIconSize(54, 68);
                    Items_[i].SetItemNum(giftItem.amount);
                    Items_[i].SetName(Global.GetSysNotice((int)SystemNoticeType.stamina));
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    break;
                case (int)GiftType.User_Exp:
                    Items_[i].SetIcon("icon_exp");
                    Items_[i].SetIconSize(46, 44);
                    Items_[i].SetItemNum(giftItem.amount);
                    Items_[i].SetName(Global.GetSysNotice((int)SystemNoticeType.experience));
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    break;
                case (int)GiftType.Costume:
                    proto.RoleReference roleRef = GlobalConfig.GetRoleReference(giftItem.refid);
                    Items_[i].SetRole(roleRef);
                    Items_[i].SetItemNum(giftItem.amount);
                    Items_[i].SetIconSize(68, 68);
                    Items_[i].SetFrameActive(true);
                    Items_[i].SetFragmentActive(false);
                    break;
                case (int)GiftType.Jianghu_Point:
                    Items_[i].SetIcon("icon_jb");
                    Items_[i].SetIconSize(54, 68);
                    Items_[i].SetItemNum(giftItem.amount);
                    Items_[i].SetName(Global.GetSysNotice((int)SystemNoticeType.JH_score));
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    break;
                case (int)GiftType.Wcoin:
                    Items_[i].SetIcon("icon_zqwz");
                    Items_[i].SetIconSize(52, 52);
                    Items_[i].SetItemNum(giftItem.amount);
                    Items_[i].SetName(Global.GetSysNotice((int)SystemNoticeType.JH_score));
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    break;
            }
        }
        // Hides the unused slots: 4 gifts hide slots 4 and 5, while 6 or more gifts hide none
        // because the loop starts past the last slot.
        for (int i = giftItems.Count; i < Items_.Count; ++i)
        {
            Items_[i].SetActive(false);
        }
    }

    private void OnGetButtonClick()
    {
        // A player at VIP 3 may claim rows 0 to 3, while row 4 opens the recharge notice with a
        // centre pivot instead.
        if (PlayerSys.GetVipLevel() >= Index_)
        {
            PlayerSys.GetVipGiftBag(proto.C2SVip.OperateType.GetLevelupPrize, Level_);
        }
        else
        {
            UINotice.Instance.Recharge(Global.GetSysNotice((int)SystemNoticeType.more_jade),UIWidget.Pivot.Center);
        }
    }
}
