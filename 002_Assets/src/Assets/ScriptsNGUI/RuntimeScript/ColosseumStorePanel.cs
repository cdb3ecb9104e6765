/*
 * Colosseum version of the shared store panel: it supplies the arena score as balance, the
 * currency type and the store type, lists the colosseum items sorted, and sends refresh and buy
 * clicks to notice dialogs. It redraws its items whenever StoreSys reports a store change while
 * the panel is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UIElements;
using proto;

public class ColosseumStorePanel : CommonStorePanel
{
    public ColosseumStorePanel()
        : base()
    {
    }

    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnBeginDestroy()
    {
        base.OnBeginDestroy();
    }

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
		// ToList copies the items, so the sort leaves ColosseumSys.StoreItems in its own order.
		var storeItems = ColosseumSys.StoreItems.ToList();
        storeItems.Sort(new StoreItemCompare());
        return storeItems;
    }

    protected override void OnCloseBtnClick()
    {
        UIManager.ClosePanel<ColosseumStorePanel>(true);
    }

    protected override void OnRefreshBtnClick()
    {
		// Passes the next refresh count, StoreResetTimes + 1, to the confirmation notice.
		UINotice.Instance.SetRefreshStoreNotice(3, ColosseumSys.StoreResetTimes + 1);
    }

    protected override void OnBuyStoreItem(int storeItemIndex)
    {
		StoreNotice.Instance.SetConent(storeItemIndex, proto.StoreType.Colosseum, StoreOpType.Buy);
    }

    protected override int GetBalance()
    {
		return ColosseumSys.ColosseumScore;
    }

    protected override int SetCurrencyType()
    {
		return (int)CurrencyType.CT_COLOSSEUM;
    }
	
	void StoreSys_EventOnStore()
    {
		// An inactive panel ignores the event, while an active one redraws its items and hides the
		// buy notice.
		if (!gameObject.activeSelf)
            return;

        UpdateStoreItems();
        StoreNotice.Instance.gameObject.SetActive(false);
    }
	
	protected override int StoreType()
	{
		return (int)proto.StoreType.Colosseum;
	}
}
