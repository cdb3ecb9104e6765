/*
 * Keeps the client's view of the normal store and sends buy or list requests, updating the item
 * arrays of several store modes from the server's replies. OnPlayerStoreSys rebuilds the
 * eight-slot normal store from the player snapshot and registers the store handler. OnStore then
 * applies each reply to the matching store's array by item index, updates the can_buy flags, and
 * records every purchase through DCItem.buy and a custom setting tag. GetBuyItemInfo turns an
 * item-table row into the localized strings that recording needs. Listeners are told about changes
 * through EventOnStore, which fires only after a successful reply.
 */
using System;
using proto;
using UnityEngine;

public class StoreSys
{
    /// <summary>
    /// Copied from the player snapshot in OnPlayerStoreSys; nothing else in this class changes it.
    /// </summary>
    public static int ShopResetTimes;
    /// <summary>
    /// Slots are addressed by each item's server index, which must be 0 to 7.
    /// </summary>
    public static StoreItem[] StoreItems;

    public static event Action EventOnStore;
    /// <summary>
    /// Set to true by a normal-store List reply and to false by any See reply, even a failed one.
    /// </summary>
    public static bool StoreRefresh;

    public StoreSys()
    {
    }

    /// <summary>
    /// Runs on every OnPlayerStoreSys call, so each snapshot starts from an empty eight-slot array.
    /// </summary>
    static void Init()
    {
        StoreItems = new StoreItem[8];

        RegisterMsg();
    }

    public static void RegisterMsg()
    {
        HttpGameNetwork.Register((int)C2SProtoId.L2CStorePID, new PackHandle(OnStore));
    }

    /// <summary>
    /// Loads the normal store from the player snapshot. A slot not present in the snapshot stays
    /// null.
    /// </summary>
    public static void OnPlayerStoreSys(Player msg)
    {
        Init();

        StoreRefresh = msg.storerefresh;

        for(int i = 0; i < msg.shopitems_size(); i++)
        {
            StoreItems[msg.shopitems(i).index] = msg.shopitems(i);
        }


        ShopResetTimes = msg.shopresettimes;
    }

    /// <summary>
    /// Sends the request only; the local arrays change when the reply is handled in OnStore.
    /// </summary>
    public static void BuyItem(int index, StoreType type, StoreOpType op)
    {
        var msg = new C2SStore();
        msg.index = index;
        msg.s_type = type;
        msg.op = op;
        HttpGameNetwork.SendMsg((int)C2SProtoId.C2LStorePID, msg);
    }

    /// <summary>
    /// The StoreRefresh updates happen before the success check, so a failed reply still changes
    /// the flag. A failed reply then shows err_msg and returns, with no sound and no event.
    /// </summary>
    private static void OnStore(int pid, string sessionId, byte[] data, int size)
    { 
        var succ = new S2CStore();
        succ.Parse(data, 0, size);

        if (succ.op == StoreOpType.List && succ.s_type == StoreType.Normal)
        {
            StoreRefresh = true;
        }

        if (succ.op == StoreOpType.See)
        {
            StoreRefresh = false;
        }

        if (!succ.success)
        {
            Global.Instance.SetNotice(succ.err_msg);
            return;
        }

        switch(succ.s_type)
        {
            case StoreType.Normal:
                for (int i = 0; i < succ.items_size(); i++)
                {
                    // The server's item replaces whatever was in the slot; the op then decides its
                    // can_buy.
                    StoreItems[succ.items(i).index] = succ.items(i);

                    switch (succ.op)
                    {
                        case StoreOpType.See:
                            StoreItems[succ.items(i).index].can_buy = succ.items(i).can_buy;
                            break;
                        // In this branch op is always Buy, so can_buy becomes false. The purchase
                        // is then recorded with the item's table data.
                        case StoreOpType.Buy:
                            var op = succ.op == StoreOpType.Buy ? false : true;
                            StoreItems[succ.items(i).index].can_buy = op;
                            BuyItemInfo info = GetBuyItemInfo(succ.items(i).item_table_id);
                            DCItem.buy(info.RefId, info.StoreType, info.Count, info.VituralCurrency, info.CurrencyType, info.ItemTabId);
                            PlayerSys.AddCustomSettingTag("NormalStoreBuyTimes", Global.GetSysNotice(400140));
                            break;
                        // Any other op, such as List, marks the item as buyable.
                        default:
                            op = succ.op == StoreOpType.Buy ? false : true;
                            StoreItems[succ.items(i).index].can_buy = op;
                            break;
                    }
                }
                break;
            case StoreType.Abysm:
                for (int i = 0; i < succ.items_size(); i++)
                {
                    // The first reply for a store allocates its array with one slot per item in
                    // that reply, so item indexes must be below that count. Later replies reuse
                    // the array. Arena, Colosseum and SKing follow the same pattern.
                    if (AbysmSys.StoreItems.Length == 0)
                    {
                        AbysmSys.StoreItems = new StoreItem[succ.items_size()];
                    }
                    AbysmSys.StoreItems[succ.items(i).index] = succ.items(i);
                    AbysmSys.StoreItems[succ.items(i).index].can_buy = succ.op == StoreOpType.Buy ? false : true;

                    if (succ.op == StoreOpType.Buy)
                    {
                        BuyItemInfo info = GetBuyItemInfo(succ.items(i).item_table_id);
                        DCItem.buy(info.RefId, info.StoreType, info.Count, info.VituralCurrency, info.CurrencyType, info.ItemTabId);
                        PlayerSys.AddCustomSettingTag("AbysmStoreBuyTimes", Global.GetSysNotice(400140));
                    }
                }
                    break;
            case StoreType.Colosseum:
                for (int i = 0; i < succ.items_size(); i++)
                {
                    if (ColosseumSys.StoreItems.Length == 0)
                    {
                        ColosseumSys.StoreItems = new StoreItem[succ.items_size()];
                    }
                    ColosseumSys.StoreItems[succ.items(i).index] = succ.items(i);
                    ColosseumSys.StoreItems[succ.items(i).index].can_buy = succ.op == StoreOpType.Buy ? false : true;

                    if (succ.op == StoreOpType.Buy)
                    {
                        BuyItemInfo info = GetBuyItemInfo(succ.items(i).item_table_id);
                        DCItem.buy(info.RefId, info.StoreType, info.Count, info.VituralCurrency, info.CurrencyType, info.ItemTabId);
                        PlayerSys.AddCustomSettingTag("ColosseumStoreBuyTimes", Global.GetSysNotice(400141));
                    }
                }
                    break;
            case StoreType.Arena:
                for (int i = 0; i < succ.items_size(); i++)
                {
                    if (ArenaSys.StoreItems.Length == 0)
                    {
                        ArenaSys.StoreItems = new StoreItem[succ.items_size()];
                    }
                    ArenaSys.StoreItems[succ.items(i).index] = succ.items(i);
                    ArenaSys.StoreItems[succ.items(i).index].can_buy = succ.op == StoreOpType.Buy ? false : true;

                    if (succ.op == StoreOpType.Buy)
                    {
                        BuyItemInfo info = GetBuyItemInfo(succ.items(i).item_table_id);
                        DCItem.buy(info.RefId, info.StoreType, info.Count, info.VituralCurrency, info.CurrencyType, info.ItemTabId);
                        PlayerSys.AddCustomSettingTag("ArenaStoreBuyTimes", Global.GetSysNotice(400142));
                    }
                }
                break;
            case StoreType.SKing:
                for(int i = 0; i < succ.items_size(); i++)
                {
                    if(StrongestKingSys.StoreItems.Length == 0)
                    {
                        StrongestKingSys.StoreItems = new StoreItem[succ.items_size()];
                    }
                    StrongestKingSys.StoreItems[succ.items(i).index] = succ.items(i);
                    StrongestKingSys.StoreItems[succ.items(i).index].can_buy = succ.op == StoreOpType.Buy ? false : true;

                    if (succ.op == StoreOpType.Buy)
                    {
                        BuyItemInfo info = GetBuyItemInfo(succ.items(i).item_table_id);
                        DCItem.buy(info.RefId, info.StoreType, info.Count, info.VituralCurrency, info.CurrencyType, info.ItemTabId);
                        PlayerSys.AddCustomSettingTag("SKingStoreBuyTimes", Global.GetSysNotice(400143));
                    }
                }
                    break;
            default:
                break;
        }
        // Every successful op other than See plays the buy sound, including List.
        if (succ.op != StoreOpType.See)
            Global.PlayUISound("buy", Vector3.zero, false);
        if (EventOnStore != null)
            EventOnStore();
    }

    /// <summary>
    /// Arguments passed to DCItem.buy for one purchase: the item's ids, amount and price, plus
    /// localized store and currency names.
    /// </summary>
    private struct BuyItemInfo
    {
        public string RefId;
        public int Count;
        public int VituralCurrency;
        public string StoreType;
        public string CurrencyType;
        public string ItemTabId;
    }

    /// <summary>
    /// Fills the struct from the item-table row. A module_type or currency_type not matched by a
    /// case leaves StoreType or CurrencyType null.
    /// </summary>
    private static BuyItemInfo GetBuyItemInfo(int ItemTableId)
    {
        BuyItemInfo info1;
        info1 = new BuyItemInfo();
        var it = GlobalConfig.GetItemTableReference(ItemTableId);

        info1.ItemTabId = ItemTableId.ToString();
        info1.RefId = it.refid.ToString();
        info1.Count = it.amount;
        info1.VituralCurrency = it.price;
        switch (it.module_type)
        {
            // Each module type maps to its own system notice, which is used as the store name.
            case 4:
                info1.StoreType = Global.GetSysNotice(400150);
                break;
            case 2:
                info1.StoreType = Global.GetSysNotice(400151);
                break;
            case 3:
                info1.StoreType = Global.GetSysNotice(400152);
                break;
            case 5:
                info1.StoreType = Global.GetSysNotice(400153);
                break;
            case 7:
                info1.StoreType = Global.GetSysNotice(400154);
                break;
        }

        // Each currency code maps to the notice for the matching ShopEnum member.
        switch (it.currency_type)
        {
            case 2:
                info1.CurrencyType = Global.GetSysNotice((int)ShopEnum.GOLD);
                break;
            case 1:
                info1.CurrencyType = Global.GetSysNotice((int)ShopEnum.CRYSTAL);
                break;
            case 3:
                info1.CurrencyType = Global.GetSysNotice((int)ShopEnum.BAPTIZE_CRYSTAL);
                break;
            case 7:
                info1.CurrencyType = Global.GetSysNotice((int)ShopEnum.GUILD_POINT);
                break;
            case 5:
                info1.CurrencyType = Global.GetSysNotice((int)ShopEnum.ARENA_POINT);
                break;
            case 9:
                info1.CurrencyType = Global.GetSysNotice((int)ShopEnum.PASS_POINT);
                break;
            case 6:
                info1.CurrencyType = Global.GetSysNotice((int)ShopEnum.SKING_POINT);
                break;
        }

        return info1;
    }
}
