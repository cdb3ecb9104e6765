/*
 * Shows up to six limited-time shop offers in fixed rows and lets the player buy one unit of an
 * offer. OnEnable only requests the list from the server. The rows are filled when
 * PlayerSys.EventUpdateItemMall fires and SetContent reads PlayerSys.GetRestrictionShopList. For
 * each offer, the remaining purchases are computed from the buy history, and the buy button is
 * disabled once they run out. Clicking buy checks the balance for the offer's currency and shows a
 * notice on shortage; otherwise it sends a buy request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using proto;
using UIElements;

/// <summary>
/// 限时商店界面
/// </summary>
public class RestrictionShopPanel : MonoBehaviour
{
    public static RestrictionShopPanel mInstance { get; private set; }

    /// <summary>
    /// Six fixed row objects named "0" to "5". OnBuyButtonClick parses a row's name back into its
    /// index.
    /// </summary>
    List<GameObject> mRestrictionList = new List<GameObject>();             //放置物品的模板List
    /// <summary>
    /// Replaced on each SetContent. OnBuyButtonClick indexes it by row, so it must match the rows
    /// on screen.
    /// </summary>
    List<MallItem> mRestrictionShopList = new List<MallItem>();             //物品列表

    void Awake()
    {
        mInstance = this;
        for (int i = 0; i < 6; i++)
        {
            mRestrictionList.Add(transform.FindChild("Content/" + i).gameObject);
            UIEventListener.Get(mRestrictionList[i].transform.FindChild("BuyButton").gameObject).onClick = OnBuyButtonClick;
        }

        // Every mall update refreshes the list, whatever its operation type. OnDestroy removes
        // this subscription.
        PlayerSys.EventUpdateItemMall += AccountSys_EventUpdateItemMall;
    }

    void AccountSys_EventUpdateItemMall(S2CItemMall.OperateType obj)
    {
        SetContent();
    }

    void OnEnable()
    {
        // Only sends the List request. The rows change when the update event calls SetContent.
        PlayerSys.ItemMall(C2SItemMall.OperateType.List, -1, 0);
    }

    /// <summary>
    /// 设置列表内容
    /// </summary>
    void SetContent()
    {
        mRestrictionShopList = PlayerSys.GetRestrictionShopList();

        // A null or empty list hides all six rows.
        if ( mRestrictionShopList == null || mRestrictionShopList.Count <= 0)
        {
            for (int i = 0; i < mRestrictionList.Count; i++)
            {
                mRestrictionList[i].SetActive(false);
            }
            return;
        }

        for (int i = 0; i < mRestrictionList.Count; i++)
        {
            if(i < mRestrictionShopList.Count)
            {
                SetItem(mRestrictionShopList[i], i);
            }
            // Rows beyond the number of offers are hidden. Offers beyond six are not shown.
            mRestrictionList[i].SetActive(i < mRestrictionShopList.Count);
        }
    }

    /// <summary>
    /// 设置显示内容
    /// </summary>
    /// <param name="mallItem"></param>
    /// <param name="index"></param>
    void SetItem(MallItem mallItem, int index)
    {
        UILabel numLabel = mRestrictionList[index].transform.FindChild("NumLabel").GetComponent<UILabel>();
        UILabel timeLabel = mRestrictionList[index].transform.FindChild("TimeLabel").GetComponent<UILabel>();
        UISprite priceNumIconSprite = mRestrictionList[index].transform.FindChild("Icon").GetComponent<UISprite>();
        UISprite iconSprite = mRestrictionList[index].transform.FindChild("IconButton/Icon").GetComponent<UISprite>();
        UISprite backgroundSprite = mRestrictionList[index].transform.FindChild("IconButton/Background").GetComponent<UISprite>();
        UIImageButton button = mRestrictionList[index].transform.FindChild("BuyButton").GetComponent<UIImageButton>();
        UISprite buttonSprite = button.transform.FindChild("Background").GetComponent<UISprite>();
        UILabel buttonLabel = button.transform.FindChild("Label").GetComponent<UILabel>();

        // A currency type not listed here keeps the row's previous price icon.
        switch (mallItem.currencytype)
        {
            case (int)ItemMall.CurrencyType.gold:
                Global.SetSprite(priceNumIconSprite, "icon_jq", false);
                break;
            case (int)ItemMall.CurrencyType.coin:
                Global.SetSprite(priceNumIconSprite, "icon_zs", false);
                break;
            case (int)ItemMall.CurrencyType.myth:
                Global.SetSprite(priceNumIconSprite, "ico_yxd", false);
                break;
        }
        numLabel.text = mallItem.prize.ToString();

        List<BuyHistory> buyHistoryList = PlayerSys.GetBuyHistoryList();
        int times = 0;
        // Uses the purchase count of the first history entry with this offer's id, or 0 when there
        // is none.
        for (int i = 0; i < buyHistoryList.Count; i++)
        {
            if (mallItem.id == buyHistoryList[i].id)
            {
                times = buyHistoryList[i].times;
                break;
            }
        }

        // With count 3 and times 7, bought is 2 by integer division. With maxbuy 5 the label shows
        // "3/5". A count of 0 or less uses times directly.
        int bought = mallItem.count > 0 ? times / mallItem.count : times;
        timeLabel.text = (mallItem.maxbuy - bought) + "/" + mallItem.maxbuy.ToString();

        // Once bought reaches maxbuy, the button is disabled and greyed.
        if (mallItem.maxbuy <= bought)
        {
            button.isEnabled = false;
            Global.SetSprite(buttonSprite, "an6", false);
            buttonLabel.color = FontColor.Click.Inactive;
            timeLabel.color = FontColor.Buy.Inactive;
        }
        else
        {
            button.isEnabled = true;
            Global.SetSprite(buttonSprite, "an1_1", false);
            buttonLabel.color = FontColor.Click.Active;
            timeLabel.color = FontColor.Buy.Active;
        }

        // Comparing category with notice text 5011 chooses between an item reference and a role
        // reference for the icon and frame.
        if (mallItem.category == Global.GetSysNotice(5011))
        {
            ItemReference itemReference = GlobalConfig.GetItemReference(mallItem.refid);
            Global.SetSprite(iconSprite, itemReference.icon_res, false);
            Global.SetSprite(backgroundSprite, Global.GetItemColorSpriteName(itemReference), false);
        }
        else
        {
            RoleReference roleReference = GlobalConfig.GetRoleReference(mallItem.refid);
            Global.SetSprite(iconSprite, roleReference.icon_res, false);
            Global.SetSprite(backgroundSprite, Global.GetRoleColorSpriteName(roleReference, 0), false);
        }
    }

    void OnDestroy()
    {
        mInstance = null;

        PlayerSys.EventUpdateItemMall -= AccountSys_EventUpdateItemMall;
    }

    /// <summary>
    /// 购买按钮
    /// </summary>
    /// <param name="go"></param>
    void OnBuyButtonClick(GameObject go)
    {
        int amount = int.Parse(go.transform.parent.name);        //索引

        // Gold is checked against PackageSys.GetGold, coin against GetCoins and myth against
        // GetHeroPoint. A shortage shows that currency's notice and sends nothing. Other currency
        // types go straight to the buy request.
        if (mRestrictionShopList[amount].currencytype == (int)ItemMall.CurrencyType.gold && PackageSys.GetGold() < mRestrictionShopList[amount].prize)
        {
           UINotice.Instance.ShowNotice(Global.GetSysNotice(500084), true, UIWidget.Pivot.Center);
        }
        else if (mRestrictionShopList[amount].currencytype == (int)ItemMall.CurrencyType.coin && PackageSys.GetCoins() < mRestrictionShopList[amount].prize)
        {
            UINotice.Instance.ShowNotice(Global.GetSysNotice(500085), true, UIWidget.Pivot.Center);
        }
        else if (mRestrictionShopList[amount].currencytype == (int)ItemMall.CurrencyType.myth && PlayerSys.GetHeroPoint() < mRestrictionShopList[amount].prize)
        {
            UINotice.Instance.ShowNotice(Global.GetSysNotice(500086), true, UIWidget.Pivot.Center);
        }
        else
        {
            // Buys a quantity of 1, then records the offer id with Refresh.immediately.
            PlayerSys.ItemMall(C2SItemMall.OperateType.Buy, mRestrictionShopList[amount].id, 1);
            Global.SetBuyItemMallId(mRestrictionShopList[amount].id, (int)ItemMall.Refresh.immediately);
        }
    }
}
