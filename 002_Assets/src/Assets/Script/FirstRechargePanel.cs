/*
 * Shows the first-deposit reward panel. OnAwake binds the six reward slots, the buttons and a
 * render-target texture once, and OnShow refills everything from the global config each time the
 * panel opens. The award list of type 6 with first parameter 1 supplies a character: its model,
 * name and comment are shown, and it is appended to the slots as an item reward. The list with
 * first parameter 0 supplies the gift bundle and the price. The get button hides once the award is
 * claimed, either at show time or on PlayerSys's first-deposit-award event; pressing a slot shows
 * a tooltip and releasing it hides the tooltip.
 */
using ZalbeVik.Moblie;
using ProtoBuf;
using proto;
using System;
using System.Collections.Generic;
using UnityEngine;
using UIElements;

public class FirstRechargePanel : UIPanelBehaviour
{
    /// <summary>
    /// Number of reward slots. OnAwake looks up children "Items/0" to "Items/5", and OnShow fills
    /// at most this many gifts and hides the unused slots.
    /// </summary>
    private const int MAX_ITEM_NUM = 6;

    private UILabel Price_;
    private List<UIItem> Items_ = new List<UIItem>();
    private UIBase GetButton_;
    private GameObject GetButtonHint_;
    private UIBase RechargeButton_;

    private UILabel Name_;
    private UILabel Description_;
    private GameObject EffectPos_;
    /// <summary>
    /// Gifts shown in the slots, rebuilt in every OnShow. Slot i shows GiftRefs_[i], and
    /// OnItemClick depends on that by parsing the pressed slot's object name as the index.
    /// </summary>
    private List<GiftReference> GiftRefs_;
    private UIBase CloseButton_;
    /// <summary>
    /// Kept from the last OnShow so OnReShow can show the same model again without repeating the
    /// config lookups.
    /// </summary>
    private Character Chr_;


    protected override void OnAwake()
    {
        Price_ = EventReceiver_.transform.Find("Price").GetComponent<UILabel>();
        Name_ = EventReceiver_.transform.Find("Name").GetComponent<UILabel>();
        Description_ = EventReceiver_.transform.Find("Description").GetComponent<UILabel>();
        EffectPos_ = EventReceiver_.transform.Find("EffectPos").gameObject;

        for (int i = 0; i < MAX_ITEM_NUM; ++i)
        {
            // Slots are found by index name, so the slot objects must be named 0 to 5 under Items;
            // that same name is the list index in OnItemClick.
            UIItem item = new UIItem(EventReceiver_.transform.Find("Items/" + i));
            Items_.Add(item);
        }
        GetButton_ = new UIBase(EventReceiver_.transform.Find("GetButton"));
        GetButton_.SetClickTrigger(OnGetButtonClick);
        GetButtonHint_ = EventReceiver_.transform.Find("GetButton/Hint").gameObject;
        RechargeButton_ = new UIBase(EventReceiver_.transform.Find("RechargeButton"));
        RechargeButton_.SetClickTrigger(OnRechargeButtonClick);
        CloseButton_ = new UIBase(EventReceiver_.transform.Find("CloseButton"));
        CloseButton_.SetClickTrigger(OnCloseButtonClick);

        UITexture texture = EventReceiver_.transform.Find("ModelTexture").GetComponent<UITexture>();
        // Binds this texture to the shared UI render target from Global. ShowModel is started
        // later, in OnShow and OnReShow.
        texture.mainTexture = Global.Instance.GetUIRenderTargetTextexture();
    }

    protected override void OnRegEvent()
    {
        // Lets the get button hide as soon as the award is granted while the panel is open.
        // Removing a newly built delegate in OnUnregEvent works because delegates compare equal by
        // target and method.
        PlayerSys.EventOnFirstDepositAward += new Action(OnEventOnFirstDepositAward);
    }

    protected override void OnUnregEvent()
    {
        PlayerSys.EventOnFirstDepositAward -= new Action(OnEventOnFirstDepositAward);
    }

    protected override void OnShow(params object[] _params)
    {
        // Both checks are redone on every show. The hint appears only when the player has
        // deposited and has not yet claimed: total_deposit 30 and unclaimed shows the button with
        // the hint, while total_deposit 0 shows the button without it.
        GetButton_.SetActive(!PlayerSys.IsGetFirstDepositAward());
        GetButtonHint_.SetActive(PlayerInfo.Instance.total_deposit > 0 && !PlayerSys.IsGetFirstDepositAward());
        // Award list for type 6 with first parameter 1. Its first entry names an item whose
        // effect1_value is a role id, and that role supplies the model, the name and the
        // description.
        List<AwardReference> awardRefs = GlobalConfig.GetAwardReferencesByTypeAndParm1(6, 1);
        if (awardRefs.Count > 0)
        {
            ItemReference iteamRef = GlobalConfig.GetItemReference(awardRefs[0].refid);
            RoleReference roleRef = GlobalConfig.GetRoleReference(iteamRef.effect1_value);
            Global.PlayUIEffect(GlobalEffectPath.AltarLightEffect, EffectPos_.transform.position);
            Chr_ = AssetLoader.GetCharacterDefine(roleRef.res_id);
            // Places the model at (0, -1, 7.5), scaled 1.3 on each axis and turned 180 degrees
            // about Y. OnReShow repeats the same values.
            StartCoroutine(ShowModel(Chr_, new Vector3(0f, -1f, 7.5f), new Vector3(1.3f, 1.3f, 1.3f), new Vector3(0f, 180f, 0f)));
            Name_.text = roleRef.name;
            Description_.text = roleRef.comment;

        }

        // Award list for type 6 with first parameter 0. Its first entry's refid is used twice:
        // GetGiftItem reads it as the gift bundle, and the item with that id gives the sale_price
        // shown as the price.
        List<AwardReference> attrAwards = GlobalConfig.GetAwardReferencesByTypeAndParm1(6, 0);
        GiftRefs_ = GlobalConfig.GetGiftItem(attrAwards[0].refid);
        ItemReference itemRef = GlobalConfig.GetItemReference(attrAwards[0].refid);
        Price_.text = itemRef.sale_price.ToString() + Global.GetSysNotice(500350);

        // The role item is appended after the bundle's gifts, so it takes the slot just after the
        // last bundle gift. If the bundle already has six gifts, it falls outside the displayed
        // slots.
        if (awardRefs.Count > 0)
        {
            GiftReference gift = new GiftReference();
            gift.gift_type = (int)GiftReference.Type.Item;
            gift.refid = awardRefs[0].refid;
            gift.amount = awardRefs[0].amount;
            GiftRefs_.Add(gift);
        }

        for (int i = 0; i < MAX_ITEM_NUM && i < GiftRefs_.Count; ++i)
        {
            // Currency-like types show a fixed sprite, the amount, no frame or fragment mark, and
            // a per-type icon size. Role and item gifts look up their config and show a framed
            // icon; if that config is null, the slot is left as it was.
            switch (GiftRefs_[i].gift_type)
            {
                case (int)GiftReference.Type.BindCoin:
                    Items_[i].SetIcon("icon_jb");
                    Items_[i].SetItemNum(GiftRefs_[i].amount);
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    Items_[i].SetIconSize(54, 68);
                    break;
                case (int)GiftReference.Type.Gold:
                    Items_[i].SetIcon("icon_zs");
                    Items_[i].SetItemNum(GiftRefs_[i].amount);
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    Items_[i].SetIconSize(54, 68);
                    break;
                case (int)GiftReference.Type.Sivler:
                    Items_[i].SetIcon("icon_ldb");
                    Items_[i].SetItemNum(GiftRefs_[i].amount);
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    Items_[i].SetIconSize(54, 68);
                    break;
                case (int)GiftReference.Type.Phystrength:
                    Items_[i].SetIcon("icon_tl");
                    Items_[i].SetItemNum(GiftRefs_[i].amount);
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    Items_[i].SetIconSize(54, 68);
                    break;
                case (int)GiftReference.Type.Exp:
                    Items_[i].SetIcon("icon_exp");
                    Items_[i].SetItemNum(GiftRefs_[i].amount);
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    Items_[i].SetIconSize(58, 56);
                    break;
                case (int)GiftReference.Type.CampaignCoin:
                    Items_[i].SetIcon("icon_jjd");
                    Items_[i].SetItemNum(GiftRefs_[i].amount);
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    Items_[i].SetIconSize(42, 38);
                    break;
                case (int)GiftReference.Type.TeamPK:
                    Items_[i].SetIcon("icon_zqwz");
                    Items_[i].SetItemNum(GiftRefs_[i].amount);
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    Items_[i].SetIconSize(42, 38);
                    break;
                case (int)GiftReference.Type.RoleHip:
                    RoleReference roleRef = GlobalConfig.GetRoleReference(GiftRefs_[i].refid);
                    if (roleRef != null)
                    {
                        Items_[i].SetRole(roleRef, true, false, null);
                        Items_[i].SetItemNum(string.Empty);
                        Items_[i].SetFrameActive(true);
                        Items_[i].SetFragment("null");
                        Items_[i].SetFragmentActive(false);
                    }
                    break;
                case (int)GiftReference.Type.Item:
                    ItemReference item = GlobalConfig.GetItemReference(GiftRefs_[i].refid);
                    if (item != null)
                    {
                        Items_[i].SetItem(item, true, false, (string)null);
                        Items_[i].SetItemNum(GiftRefs_[i].amount);
                        Items_[i].SetFrameActive(true);
                        Items_[i].SetFragmentActive(true);
                        Items_[i].SetIconSize(65, 65);
                    }
                    break;
            }
            // Press and release triggers are set on every filled slot whatever its type, but
            // OnItemClick only acts on item gifts.
            Items_[i].SetPressTrigger(OnItemClick);
            Items_[i].SetReleaseTrigger(OnReleaseButtonClick);
        }
        // Hides the slots past the gift count; for example, four gifts hide slots 4 and 5.
        for (int i = GiftRefs_.Count; i < MAX_ITEM_NUM; ++i)
        {
            Items_[i].SetActive(false);
        }
    }

    /// <summary>
    /// Shows Chr_ again with the same placement that OnShow used.
    /// </summary>
    protected override void OnReShow()
    {
        StartCoroutine(ShowModel(Chr_, new Vector3(0f, -1f, 7.5f), new Vector3(1.3f, 1.3f, 1.3f), new Vector3(0f, 180f, 0f)));
    }

    private void OnEventOnFirstDepositAward()
    {
        GetButton_.SetActive(false);
    }

    private void OnGetButtonClick()
    {
        // With no deposit yet, a recharge notice is shown and no claim is sent. Otherwise the
        // claim goes through PlayerSys, and the award event hides the button later.
        if (PlayerSys.GetTotalDeposit() <= 0)
        {
            UINotice.Instance.Recharge(Global.GetSysNotice(400155), UIWidget.Pivot.Center);
        }
        else
        {
            PlayerSys.GetFirstDepositAward();
        }
    }

    private void OnRechargeButtonClick()
    {
        UIManager.ShowPanel<RechargePanel>();
    }

    private void OnCloseButtonClick()
    {
        UIManager.ClosePanel<FirstRechargePanel>();
    }

    private void OnItemClick()
    {
        // The pressed slot's object name is its index, so a press on slot "2" reads GiftRefs_[2].
        int index = int.Parse(UIEventTrigger.current.gameObject.name);
        int type = GiftRefs_[index].gift_type;
        switch (type)
        {
            case (int)GiftReference.Type.Item:
                ItemReference item = GlobalConfig.GetItemReference(GiftRefs_[index].refid);
                UICityManager.Instance.TipNotice.SetItem(item);
                UICityManager.Instance.TipNotice.SetFrameActive(true);
                UICityManager.Instance.TipNotice.SetGoldActive(true);
                UICityManager.Instance.TipNotice.SetBackground();
                // Places the tip above the slot and raises it further for longer comments: offset
                // = (printed size / 22 - 1) * 0.06 + 0.4. A size of 44 gives (2 - 1) * 0.06 + 0.4
                // = 0.46.
                UICityManager.Instance.TipNotice.SetPosition(new Vector3(UIEventTrigger.current.transform.position.x,
                    UIEventTrigger.current.transform.position.y + (UICityManager.Instance.TipNotice.CommentPrintedSize() / 22f - 1f ) * 0.06f + 0.4f, 0f));
                UICityManager.Instance.TipNotice.SetActive(true);
                break;
        }
    }

    private void OnReleaseButtonClick()
    {
        // Hides the tip on release whatever the slot type. This also covers non-item slots, where
        // nothing was shown.
        UICityManager.Instance.TipNotice.SetActive(false);
    }
}
