/*
 * Supplies the abyss-specific pieces that CommonStorePanel needs: the item list, the coin balance,
 * the currency and store type codes, and the handlers for close, refresh and buy. Store changes
 * arrive through StoreSys.EventOnStore. That event is subscribed only between the register and
 * unregister hooks.
 */
using System.Collections.Generic;
using System.Linq;
using proto;

public class AbysmStorePanel : CommonStorePanel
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
        // ToList builds a new list, so the sort below does not reorder AbysmSys.StoreItems itself.
        List<StoreItem> sil = AbysmSys.StoreItems.ToList();
        sil.Sort(new StoreItemCompare());
        return sil;
    }

    protected override void OnCloseBtnClick()
    {
        UIManager.ClosePanel<AbysmStorePanel>();
    }

    protected override void OnRefreshBtnClick()
    {
        int type = 27;
        List<ConsumptionReference> times = GlobalConfig.GetConsumptionConfig(type);
        // Each configured consumption entry allows one reset. With three entries and three resets
        // already done, the refresh is refused with a notice instead of the confirmation dialog.
        if (AbysmSys.StoreResetTimes >= times.Count)
        {
            Global.Instance.SetSysNotice(500363);
            return;
        }
        UINotice.Instance.SetRefreshStoreNotice(2, AbysmSys.StoreResetTimes + 1);
    }

    protected override void OnBuyStoreItem(int storeItemIndex)
    {
        StoreNotice.Instance.SetConent(storeItemIndex, proto.StoreType.Abysm, StoreOpType.Buy);
    }

    protected override int GetBalance()
    {
        return AbysmSys.AbysmCoin;
    }

    protected override int SetCurrencyType()
    {
        return 5;
    }

    void StoreSys_EventOnStore()
    {
        // Ignored while the panel is hidden; otherwise the items are redrawn and the purchase
        // dialog is closed.
        if (gameObject.activeSelf == false) return;
        UpdateStoreItems();
        StoreNotice.Instance.gameObject.SetActive(false);
    }

    protected override int StoreType()
    {
        return 2;
    }
}
