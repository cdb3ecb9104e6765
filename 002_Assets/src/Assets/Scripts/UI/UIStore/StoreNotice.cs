/*
 * Shows a detail popup for one store entry and starts its purchase. Awake finds the child widgets,
 * wires the buy, background and close clicks, and hides the panel. SetConent picks the item list
 * for the given store type, fills the labels from the item's table rows, keeps the index, type and
 * operation, and shows the panel. OnBuyButtonClick reads that kept state, checks the balance for
 * the entry's currency, and either shows a notice or calls StoreSys.BuyItem, so SetConent must run
 * before a purchase.
 */
using Network;
using proto;
using UIElements;
using UnityEngine;

public class StoreNotice : MonoBehaviour
{
  
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened copy of this panel.
    /// </summary>
    public static StoreNotice Instance { get; private set; }

    UIElements.UIItem Icon_;
    UILabel Name_;
    UILabel Num_;
    UILabel Introduction_;
    UILabel BuyNum_;
    UILabel Price_;
    UISprite Currency_;

    /// <summary>
    /// Stored by SetConent and passed unchanged to StoreSys.BuyItem when the player confirms.
    /// </summary>
    int StoreItemIndex_;
    StoreType StoreType_;
    StoreOpType StoreOpType_;

    /// <summary>
    /// Replaced on every SetConent call; OnBuyButtonClick reads its currency type and price.
    /// </summary>
    ItemTableReference ItemTableReference_ = new ItemTableReference();

    void Awake()
    {
        Instance = this;
        // Children are found by exact name, so renaming one in the prefab makes its lookup return
        // null and the following call throw.
        Icon_ = new UIElements.UIItem(transform.FindChild("Icon"));
        Name_ = transform.FindChild("Name").GetComponent<UILabel>();
        Num_ = transform.FindChild("Num").GetComponent<UILabel>();
        Introduction_ = transform.FindChild("Introduction").GetComponent<UILabel>();
        BuyNum_ = transform.FindChild("BuyNumLabel").GetComponent<UILabel>();
        Price_ = transform.FindChild("Price").GetComponent<UILabel>();
        Currency_ = transform.FindChild("Currency").GetComponent<UISprite>();

        UIBase btn = new UIElements.UIBase(transform.FindChild("BuyButton"));
        btn.SetClickTrigger((EventDelegate.Callback)OnBuyButtonClick);

        // The background and the close button share one handler, so a click outside the content
        // also dismisses the panel.
        btn = new UIElements.UIBase(transform.FindChild("Background"));
        btn.SetClickTrigger((EventDelegate.Callback)OnCloseClick);

        btn = new UIElements.UIBase(transform.FindChild("CloseButton"));
        btn.SetClickTrigger((EventDelegate.Callback)OnCloseClick);


        // Deactivated only after the click handlers are wired, so the panel starts hidden until
        // SetConent shows it.
        gameObject.SetActive(false);
    }

    public void SetConent(int storeItemIndex, proto.StoreType type, proto.StoreOpType op)
    {
        StoreItemIndex_ = storeItemIndex;
        StoreType_ = type;
        StoreOpType_ = op;

        // Stays empty for a store type not listed below, and then any index on the next lookup is
        // out of range.
        StoreItem[] item = new StoreItem[0];
        switch (type)
        {
            case StoreType.Normal:  //默认
                item = StoreSys.StoreItems;
                break;
            case StoreType.Abysm:  //深渊
                item = AbysmSys.StoreItems;
                break;
            case StoreType.Colosseum: //竞技场
                item = ColosseumSys.StoreItems;
                break;
            case StoreType.Arena:    //英雄会
                item = ArenaSys.StoreItems;
                break;
            case StoreType.SKing:    //地苑争霸
                item = StrongestKingSys.StoreItems;
                break;
        }

        // storeItemIndex must be a valid index into the list chosen for this store type.
        StoreItem storeitem = item[storeItemIndex];
        ItemTableReference_ = GlobalConfig.GetItemTableReference(storeitem.item_table_id);
        ItemReference itr = GlobalConfig.GetItemReference(ItemTableReference_.refid);
        Icon_.SetItem(itr,true,false,null);
        Name_.text = itr.name;
        // The owned count uses one colour tag when it is zero and another otherwise, and it is
        // inserted into the format string as text.
        int num = PackageSys.GetCount(itr.id);
        if (num == 0)
            Num_.text = string.Format(Global.GetSysNotice(500155), "[fd0002]" + num + "[-]");
        else
            Num_.text = string.Format(Global.GetSysNotice(500155), "[0ab616]" + num + "[-]");
        Introduction_.text = itr.comment;
        BuyNum_.text = string.Format(Global.GetSysNotice(500154), ItemTableReference_.amount);
        Price_.text = ItemTableReference_.price.ToString();
        // The price is passed along with the currency type so the label colour can depend on the
        // amount.
        Global.SetCurrencyColor(Price_, ItemTableReference_.currency_type, ItemTableReference_.price);
        Global.SetCurrency(Currency_, ItemTableReference_.currency_type);

        gameObject.SetActive(true);
    }

    void OnBuyButtonClick()
    {
        // Each case compares the matching balance with the price cast to int using a strict
        // less-than, so an equal balance still buys: with price 100 and 100 gold, the purchase
        // goes ahead. A currency type with no case here matches nothing, so the click does
        // nothing.
        switch (ItemTableReference_.currency_type)
        {
            case 1:  //金币
                if (PackageSys.GetGold() < (int)ItemTableReference_.price)
                {
                    // Gold and silver shortfalls open their own notice calls, while the other
                    // currencies use the generic ShowNotice.
                    UINotice.Instance.ShowBugGoldNotice(Global.GetSysNotice(500190));
                    return;
                }else
                {
                    StoreSys.BuyItem(StoreItemIndex_, StoreType_, StoreOpType_);
                }
                    break;
            case 2: //银币
                if (PackageSys.GetCoins() < (int)ItemTableReference_.price)
                {
                    UINotice.Instance.Recharge(Global.GetSysNotice(500176), UIWidget.Pivot.Center);
                    return;
                }else
                {
                    StoreSys.BuyItem(StoreItemIndex_, StoreType_, StoreOpType_);
                }
                break;
            case 3: //英雄点
                if (PlayerSys.GetHeroPoint() < (int)ItemTableReference_.price)
                {
                    UINotice.Instance.ShowNotice(Global.GetSysNotice(500250), true, UIWidget.Pivot.Center);
                    return;
                }
                else
                {
                    StoreSys.BuyItem(StoreItemIndex_, StoreType_, StoreOpType_);
                }
                break;
            case 5: //深渊币
                if (AbysmSys.AbysmCoin < (int)ItemTableReference_.price)
                {
                    UINotice.Instance.ShowNotice(Global.GetSysNotice(500192), true, UIWidget.Pivot.Center);
                    return;
                }
                else
                {
                    StoreSys.BuyItem(StoreItemIndex_, StoreType_, StoreOpType_);
                }
                break;
            case 7:  //英雄会币
                if (ArenaSys.ArenaCoin < (int)ItemTableReference_.price)
                {
                    UINotice.Instance.ShowNotice(Global.GetSysNotice(500212), true, UIWidget.Pivot.Center);
                    return;
                }
                else
                {
                    StoreSys.BuyItem(StoreItemIndex_, StoreType_, StoreOpType_);
                }
                break;
            case 6:  //竞技场币
                if (ColosseumSys.ColosseumScore < (int)ItemTableReference_.price)
                {
                    UINotice.Instance.ShowNotice(Global.GetSysNotice(500191), true, UIWidget.Pivot.Center);
                    return;
                }
                else
                {
                    StoreSys.BuyItem(StoreItemIndex_, StoreType_, StoreOpType_);
                }
                break;
            case 9:  //地苑币
                if (StrongestKingSys.Points < (int)ItemTableReference_.price)
                {
                    UINotice.Instance.ShowNotice(Global.GetSysNotice(500252), true, UIWidget.Pivot.Center);
                    return;
                }
                else
                {
                    StoreSys.BuyItem(StoreItemIndex_, StoreType_, StoreOpType_);
                }
                break;
        }
    }

    /// <summary>
    /// Only hides the panel; the stored entry stays until the next SetConent call replaces it.
    /// </summary>
    void OnCloseClick()
    {
        gameObject.SetActive(false);
    }
}
