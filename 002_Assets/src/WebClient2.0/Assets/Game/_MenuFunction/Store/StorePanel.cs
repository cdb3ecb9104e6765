/*
 * Normal shop panel on top of CommonStorePanel. It supplies StoreSys items in sorted order, the
 * coin balance and shop-specific handlers, and redraws when StoreSys raises EventOnStore while the
 * panel is active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
//------------------------------------------------------------------------
// 商城面板
//------------------------------------------------------------------------
public class StorePanel : CommonStorePanel
{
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

    protected override List<proto.StoreItem> GetStoreItems()
    {
        // ToList makes a copy, so sorting does not reorder StoreSys.StoreItems.
        var ret = StoreSys.StoreItems.ToList();
        ret.Sort(new StoreItemCompare());
        return ret;
    }

    protected override void OnCloseBtnClick()
    {
        UIManager.ClosePanel<StorePanel>();
    }
    /// <summary>
    /// 刷新按钮的处理
    /// </summary>
    protected override void OnRefreshBtnClick()
    {
        // The VIP level sets the allowed resets. Example: a limit of 3 with 3 used shows notice
        // 500362, while with 2 used the confirmation shows reset number 3.
        int refreshMallTime = (int)Global.GetVIPValueByType((int)Vip.RECOVERY_SHOP);
        if (StoreSys.ShopResetTimes >= refreshMallTime)
        {
            Global.Instance.SetSysNotice(500362); 
            return;
        }
        UINotice.Instance.SetRefreshStoreNotice(1, StoreSys.ShopResetTimes + 1);   
    }

    protected override void OnBuyStoreItem(int storeItemIndex)
    {
        StoreNotice.Instance.SetConent(storeItemIndex, proto.StoreType.Normal, proto.StoreOpType.Buy);
    }

    protected override int GetBalance()
    {
        return PackageSys.GetCoins();
    }

    protected override int SetCurrencyType()
    {
        // 同GlobalConfig.CurrencyType
        return 2;
    }

    private void StoreSys_EventOnStore()
    {
        // A hidden panel skips the update; an active one redraws and closes the buy dialog.
        if (!gameObject.activeSelf) return;

        UpdateStoreItems();

        StoreNotice.Instance.gameObject.SetActive(false);
    }

    protected override int StoreType()
    {
        return 1;
    }
   
}
