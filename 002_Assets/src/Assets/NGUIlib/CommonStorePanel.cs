/*
 * Abstract base for store panels: a subclass supplies the item list, balance, currency type, store
 * type and the close, refresh and buy actions, and this class turns them into UI. OnAwake looks up
 * the widgets, so it must run before any show. OnShow and OnReShow rebuild the item grid from a
 * pool of reused UIStoreItem rows. OnUpdate rewrites the refresh-time label every frame. A click
 * on a row reaches OnBuyStoreItem only when the matching store entry has can_buy set.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using UIElements;
using static Def;
using proto;

public abstract class CommonStorePanel : UIPanelBehaviour
{
    private UIBase BtnClose_;
    private UIBase BtnRefresh_;
    private UILabel RemainTime_;
    private UILabel Balance_;
    private UISprite PriceIcon_;

    private UIScrollView List_;
    private UIGrid Grid_;

    /// <summary>
    /// Pool of row widgets kept across refreshes; row i shows the i-th non-null entry returned by
    /// GetStoreItems.
    /// </summary>
    private List<UIStoreItem> StoreItems_ = new List<UIStoreItem>();

    protected override void OnAwake()
    {
        Transform trans = EventReceiver_.transform;

        BtnClose_ = new UIBase(trans.FindChild("Panel/CloseButton").transform);
        BtnClose_.SetClickTrigger(OnCloseBtnClick);

        BtnRefresh_ = new UIBase(trans.FindChild("Panel/RefreshButton"));
        BtnRefresh_.SetClickTrigger(OnRefreshBtnClick);

        RemainTime_ = trans.FindChild("Panel/Time").GetComponent<UILabel>();


		// The balance display is optional: without a Title/Balance child, Balance_ and PriceIcon_
		// stay null and UpdateStoreItems skips the balance step.
		Transform holder = trans.FindChild("Title/Balance");
		if (holder)
		{
			Balance_ = holder.GetComponent<UILabel>();
			PriceIcon_ = holder.FindChild("PriceIcon").GetComponent<UISprite>();
		}
		
        List_ = trans.FindChild("List").GetComponent<UIScrollView>();
        Grid_ = List_.transform.FindChild("Grid").GetComponent<UIGrid>();

		// Writes the concrete subclass name to the Unity log.
		print(GetType().Name);
    }

    /// <summary>
    /// Runs every frame so the time label follows the server clock.
    /// </summary>
    protected override void OnUpdate()
    {
        UpdateTime();
    }

    protected override IEnumerator OnStart()
    {
        yield return null;
    }
    protected override void OnBeginDestroy()
    {
    }
    protected override void OnShow(params object[] args)
    {
        UpdateStoreItems();

        // 普通商店需要通知服务器打开了商店
        if (StoreType() == (int)proto.StoreType.Normal)
        {
            // The Normal store sends a See operation with item index -1 each time it is shown.
            StoreSys.BuyItem(-1, proto.StoreType.Normal, proto.StoreOpType.See);
        }
    }
    protected override void OnReShow()
    {
        UpdateStoreItems();
    }
    protected override void OnClose()
    {
    }
    /// <summary>
    /// Subclass hooks. GetStoreItems is called on every refresh and on every row click, so it
    /// should return the current list. SetCurrencyType's result is passed to Global.SetCurrency for
    /// the balance icon.
    /// </summary>
    protected abstract List<StoreItem> GetStoreItems();
    protected abstract void OnCloseBtnClick();
    protected abstract void OnRefreshBtnClick();
    protected abstract void OnBuyStoreItem(int storeItemIndex);
    protected abstract int GetBalance();
    protected abstract int SetCurrencyType();
    protected abstract int StoreType();

    /// <summary>
    /// Finds the row that raised the click by asking each row IsCurrentEventTrigger. It reads
    /// can_buy from the store entry at that same position and stops if it is false. Otherwise it
    /// passes the row's StoreItemIndex to OnBuyStoreItem.
    /// </summary>
    void OnStoreItemClick()
    {
        for (int i = 0; i < StoreItems_.Count; ++i)
        {
            if (StoreItems_[i].IsCurrentEventTrigger())
            {
                List<proto.StoreItem> storeItems = GetStoreItems();

                if (!storeItems[i].can_buy)
                {
                    return;
                }

                OnBuyStoreItem(StoreItems_[i].StoreItemIndex);
            }
        }
    }
    /// <summary>
    /// Skips empty package slots and stops at the first item whose reference has auto_sale set. If
    /// one is found, it starts the SaleNotice coroutine on this panel.
    /// </summary>
    void ShowSaleNotice()
    {
        bool flag = false;
        foreach (ClientItem ci in PackageSys.Items)
        {
            if (ci == null)
            {
                continue;
            }
            if (ci.Reference.auto_sale)
            {
                flag = true;
                break;
            }
        }
        if (flag)
        {
            StartCoroutine(SaleNotice.Instance.Show(true));
        }
    }
    /// <summary>
    /// Uses a separate row counter so null entries leave no gap. For example, the list [A, null, B]
    /// puts A in row 0 and B in row 1, and every row from 2 onward is hidden.
    /// </summary>
    protected void UpdateStoreItems()
    {
        List<StoreItem> storeItems = GetStoreItems();

        int index = 0;
        for (int i = 0; i < storeItems.Count; ++i)
        {
            if (storeItems[i] == null)
            {
                continue;
            }

            StoreItem storeItem = storeItems[i];

            if (index >= StoreItems_.Count)
            {
                GameObject prefab = Global.GetUITemplate("StoreListItem");
                GameObject go = NGUITools.AddChild(Grid_.gameObject, prefab);
                // Each new row is named after its index so that the FindChild(index) call just
                // below finds it.
                go.name = index.ToString();

                UIStoreItem uiStoreItem = new UIStoreItem(Grid_.transform.FindChild(index.ToString()));
                uiStoreItem.SetClickTrigger(OnStoreItemClick);
                uiStoreItem.SetActive(true);
                uiStoreItem.SetStoreItem(storeItem);

                StoreItems_.Add(uiStoreItem);
            }
            else
            {
                StoreItems_[index].SetActive(true);
                StoreItems_[index].SetStoreItem(storeItem);
            }

            ++index;
        }

        // Rows left over from an earlier, longer list are hidden rather than destroyed, so later
        // refreshes can reuse them.
        for (int i = index; i < StoreItems_.Count; ++i)
        {
            StoreItems_[i].SetActive(false);
        }

        // Repositions the grid after the set of active rows changes, so hidden rows leave no
        // holes.
        Grid_.Reposition();

		if (Balance_)
		{
			Balance_.text = GetBalance().ToString();
			Global.SetCurrency(PriceIcon_, SetCurrencyType());
		}
    }

    /// <summary>
    /// Computes the time left until the next refresh. The Normal store takes that time from
    /// PlayerSys.GetNextTime(RefreshTime.Store); every other store counts to the next midnight of
    /// server time.
    /// </summary>
    void UpdateTime()
    {
        if (RemainTime_ == null)
        {
            return;
        }

        string H, M, S;

        DateTime serverTime = Global.GetServerTime();
        DateTime fixedTime;

        if (StoreType() == (int)proto.StoreType.Normal)
        {
            fixedTime = PlayerSys.GetNextTime((int)RefreshTime.Store);
        }
        else
        {
            // Example: a server time of 22:30:15 gives 00:00:00 of the next day, so the span is
            // 01:29:45.
            DateTime nextTime = serverTime.AddDays(1.0);
            fixedTime = new DateTime(nextTime.Year, nextTime.Month, nextTime.Day);
        }

        TimeSpan span = fixedTime - serverTime;
        // Pads each part to two digits, so 5 becomes "05". Only the Hours component is used, so
        // whole days are dropped. A span of one second or less shows 00:00:00.
        if (span.TotalSeconds > 1)
        {
            H = (span.Hours / 10) + "" + (span.Hours % 10);
            M = (span.Minutes / 10) + "" + (span.Minutes % 10);
            S = (span.Seconds / 10) + "" + (span.Seconds % 10);
        }
        else
        {
            H = "00";
            M = "00";
            S = "00";
        }

        DateTime time = Global.GetServerTime();

        // The store types with their own case put a system notice on the label; only the default
        // case shows the H:M:S countdown built above.
        switch (StoreType())
        {
            // 普通商店文字说明
            case (int)proto.StoreType.Normal:
                {
                    if (time.Hour < 9 || time.Hour == 24)
                    {
                        //00：00-09：00每次刷新打折商品
                        RemainTime_.text = Global.GetSysNotice(3022);
                    }
                    else if (time.Hour >= 9 && time.Hour < 12)
                    {
                        //09：00-12：00每次刷新打折商品
                        RemainTime_.text = Global.GetSysNotice(3023);
                    }
                    else if (time.Hour >= 12 && time.Hour < 18)
                    {
                        //12：00-18：00每次刷新打折商品
                        RemainTime_.text = Global.GetSysNotice(3024);
                    }
                    else if (time.Hour >= 18 && time.Hour < 21)
                    {
                        //18：00-21：00每次刷新打折商品
                        RemainTime_.text = Global.GetSysNotice(3020);
                    }
                    else if (time.Hour >= 21 && time.Hour < 24)
                    {
                        //21：00-24：00每次刷新打折商品
                        RemainTime_.text = Global.GetSysNotice(3025);
                    }
                    //每日12：00刷新打折商品
                    RemainTime_.text = Global.GetSysNotice(3026);

                    break;
                }
            // 黑市商店文字说明
            case (int)proto.StoreType.Black:
            // Black and SinglePayForYou share this branch: notice 3020 before 21:00 and notice
            // 3021 from 21:00 on.
            case (int)proto.StoreType.SinglePayForYou:
                    {
                        if (time.Hour < 21 || time.Hour == 24)
                        {
                            RemainTime_.text = Global.GetSysNotice(3020);
                        }
                        else if (time.Hour >= 21 && time.Hour < 24)
                        {
                            RemainTime_.text = Global.GetSysNotice(3021);
                        }

                        break;
                    }
            // 代购商店文字说明
            case (int)proto.StoreType.PayForYou:
                    {
                        // PayForYou shows notice 3023 in the morning and notice 3026 from noon.
                        if (time.Hour >= 0 && time.Hour < 12)
                        {
                            RemainTime_.text = Global.GetSysNotice(3023);
                        }
                        else if (time.Hour >= 12 && time.Hour < 24)
                        {
                            RemainTime_.text = Global.GetSysNotice(3026);
                        }
                        break;
                    }
            // 兑换所文字说明
            case (int)proto.StoreType.Exchange:
                    {
                        // The Exchange store always shows notice 3026, whatever the time.
                        RemainTime_.text = Global.GetSysNotice(3026);
                        break;
                    }
            default:
                    {
                        RemainTime_.text = H + ":" + M + ":" + S;
                        break;
                    }
        }
    }
}
