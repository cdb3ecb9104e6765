/*
 * Specialises the shared store panel for the strongest king shop. Items come from StrongestKingSys
 * sorted with StoreItemCompare, and the balance is the strongest king points. Buy and refresh
 * clicks open the common notices with the SKing store type. When the store event fires while the
 * panel is active, the items refresh and the buy notice is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using proto;
using G9;

public class StrongestKingStorePanel : CommonStorePanel
{
    protected override void OnRegEvent()
    {
        StoreSys.EventOnStore += StoreSys_EventOnStore;
    }

    protected override void OnUnregEvent()
    {
        StoreSys.EventOnStore -= StoreSys_EventOnStore;
    }

    protected override List<StoreItem> GetStoreItems()
    {
        List<StoreItem> items = StrongestKingSys.StoreItems.ToList();
        items.Sort(new StoreItemCompare());
        return items;
    }

    protected override void OnCloseBtnClick()
    {
       UIManager.ClosePanel<StrongestKingStorePanel>();
    }

    protected override void OnRefreshBtnClick()
    {
        // Passes the next refresh number: after 1 reset it passes 2.
        UINotice.Instance.SetRefreshStoreNotice((int)eStoreType.SKing, StrongestKingSys.StoreResetTimes + 1);
    }

    protected override void OnBuyStoreItem(int storeItemIndex)
    {
        StoreNotice.Instance.SetConent(storeItemIndex, proto.StoreType.SKing, proto.StoreOpType.Buy);
    }

    protected override int GetBalance()
    {
        return StrongestKingSys.Points;
    }

    protected override int SetCurrencyType()
    { 
        return (int)CurrencyType.SKing;
    }

    private void StoreSys_EventOnStore()
    {
        if (!gameObject.activeSelf)
            return;

        UpdateStoreItems();
        StoreNotice.Instance.gameObject.SetActive(false);
    }

    protected override int StoreType()
    {
        return 5;
    }

}
