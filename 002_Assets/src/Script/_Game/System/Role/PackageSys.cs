/*
 * Keeps the client-side bag of 999 slots, filled from S2CItem and S2CSortBag replies and read by
 * slot index or item id. Replies write slots through the two SetItem overloads, which raise
 * OnUpdatePackage for the slot and UpdatePackageEquip when the item type is EQUIPABLE. Lookups
 * scan every slot in order and skip nulls, which mark empty slots. Init registers the handlers and
 * hooks PlayerSys.Reset_ so a reset replaces the whole array. Money totals are kept separately,
 * and SetMoney reports changes as deltas.
 */
using System;
using UnityEngine;
using proto;
using System.Collections.Generic;

public class PackageSys
{
    /// <summary>
    /// The slot index is the array index; null means the slot is empty.
    /// </summary>
    public static ClientItem[] Items = new ClientItem[999];
    public static event UpdatePackage OnUpdatePackage;
    public static event Action<int, int> OnAddItem;
    public static event Action UpdatePackageEquip;
    public static event Action<S2CItem> EventItem;

    private static void RaiseOnUpdatePackageEvent(int index)
    {
        if (OnUpdatePackage != null)
            OnUpdatePackage(index);
    }

    /// <summary>
    /// Returns the array itself, so callers see later updates and can change the bag directly.
    /// </summary>
    public static ClientItem[] GetItemList() { return Items; }

    /// <summary>
    /// Replaces the array without raising any update events.
    /// </summary>
    public static void OnReset() { Items = new ClientItem[999]; }

    public static void Init()
    {
        HttpGameNetwork.Register(MsgID.MsgIDS2CItemID, OnItem);
        HttpGameNetwork.Register(MsgID.MsgIDS2CSortBagID, OnSortBag);
        PlayerSys.Reset_ += OnReset;

    }

    static void OnItem(int pid, string sessionId, byte[] raw, int size)
    {
        S2CItem s2c = new S2CItem();
        s2c.Parse(raw, 0, size);

        // Each change either carries a full item, which replaces the slot, or only current_count,
        // which updates or empties an existing slot. OnAddItem fires for every change with the
        // index and the new count, and EventItem fires once for the whole message.
        int num = s2c.info_size();
        for (int i = 0; i < num; i++)
        {
            ItemChangeInfo info = s2c.info(i);
            if (info.has_item())
            {
                ClientItem citem = PlayerSys.AnalyzeItem(info.item);
                SetItem(info.index, citem);
            }
            else
            {
                SetItem(info.index, info.current_count);
            }
            if (OnAddItem != null)
                OnAddItem(info.index, info.current_count);
        }
        if (EventItem != null) 
        {
            EventItem.Invoke(s2c);
        }
    }

    public static int GetEmptyCellNum()
    {
        int count = 0;
        for (int i = 0; i < Items.Length; i++)
        {
            if(Items[i]==null)
            {
                count++;
            }
        }
        return count;
    }

    public static void SetItem(int index, int newnum)
    {
        // Out-of-range indices and empty slots are ignored, so a count update can never create an
        // item.
        if (index < 0 || index >= 999)
            return;

        if (Items[index] == null)
            return;

        // The type is read before the slot may be cleared, so the equip event still fires when an
        // equipable item drops to zero.
        int type = Items[index].Reference.item_type;

        // A count of 0 or below empties the slot.
        if (newnum <= 0)
            Items[index] = null;
        else
            Items[index].Count = newnum;

        if (type == (int)proto.ItemType.EQUIPABLE)
        {
            if (UpdatePackageEquip != null)
            {
                UpdatePackageEquip();
            }
        }
        RaiseOnUpdatePackageEvent(index);
    }

    private static int Gold_ = 0;
    private static int Coins_ = 0;

    public static event Action<int, int> EventUpdateMoney;

    public static void SetMoney(int gold, int coins)
    {
        // Deltas are taken against the previous totals. Starting from 0, a call with 150 gold
        // reports +150, and a later call with 120 reports -30; OnReset does not zero these totals.
        int deltaGold = gold - Gold_;
        int deltaCoins = coins - Coins_;
        Gold_ = gold;
        Coins_ = coins;
        if (EventUpdateMoney != null)
        {
            EventUpdateMoney(deltaGold, deltaCoins);
        }
    }

    public static void SetItem(int index, ClientItem src)
    {
        if (index < 0 || index >= 999)
            return;
        // A null item goes to the count overload with 0, which clears the slot and raises events
        // only if it held something.
        if (src == null)
        {
            SetItem(index, 0);
            return;
        }
        // Here the slot update event is raised before the equip event, the reverse of the count
        // overload.
        Items[index] = src;
        RaiseOnUpdatePackageEvent(index);

        //如果是装备装备 则刷新装备
        if (Items[index].Reference.item_type == (int)proto.ItemType.EQUIPABLE)
        {
            if (UpdatePackageEquip != null)
            {
                UpdatePackageEquip();
            }
        }
    }

    public static ClientItem GetItem(int index)
    {
        // An out-of-range index returns null, the same as an empty slot.
        return (index >= 0 && index < Items.Length) ? Items[index] : null;
    }

    public static int GetGold()
    {
        return Gold_;
    }

    public static string GetGoldStr()
    {
        return Gold_.ToString();
    }

    public static int GetCoins()
    {
        return Coins_;
    }

    static public bool CanEquip(int index)
    {
        // There is no bounds check here, so index must be 0 to 998.
        if (Items[index] == null)
            return false;
        return Items[index].IsEquip || Items[index].Reference.item_type == 3;
    }

    /// <summary>
    /// 判断某个id的道具是否存在(至少1个)
    /// </summary>
    static public bool Has(int id)
    {
        // Stops at the first slot with this id and a positive count.
        for (int i = 0; i < Items.Length; i++)
        {
            if (Items[i] == null)
                continue;
            if (Items[i].Id == id && Items[i].Count > 0)
            {
                return true;
            }
        }
        return false;
    }

    static public int GetFirstIndex(int id)
    {
        for (int i = 0; i < Items.Length; i++)
        {
            if (Items[i] == null)
                continue;
            if (Items[i].Count <= 0)
                continue;
            if (Items[i].Id == id)
            {
                return i;
            }
        }
        return -1;
    }
    static public int GetFirstIndexByItemFunc(int itemtype,int itemfunc)
    {
        for (int i = 0; i < Items.Length; i++)
        {
            if (Items[i] == null)
                continue;
            if (Items[i].Count <= 0)
                continue;
            if (Items[i].Reference.item_type == itemtype && Items[i].Reference.item_func ==itemfunc)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Checks one slot at a time: two stacks of 3 do not satisfy a count of 5, whereas GetCount
    /// sums them to 6.
    /// </summary>
    static public bool SingleCountEnough(int id, int count)
    {
        for (int i = 0; i < Items.Length; i++)
        {
            if (Items[i] == null)
                continue;
            if (Items[i].Id == id && Items[i].Count >= count)
            {
                return true;
            }
        }
        return false;
    }

    static public int GetCount(int id)
    {
        int found = 0;
        for (int i = 0; i < Items.Length; i++)
        {
            if (Items[i] == null)
                continue;
            if (Items[i].Id == id)
            {
                found += Items[i].Count;
            }
        }
        return found;
    }

    static public void SortBag()
    {
        C2SSortBag msg = new C2SSortBag();
        // Only sends the request; the bag changes when OnSortBag receives the reply.
        msg.empty = 1;
        HttpGameNetwork.SendMsg(MsgID.MsgIDC2SSortBagID, msg);
    }

    static public bool CheckUse(int index, int roleIndex)
    {
        if (index < 0 || index >= Items.Length)
            return false;
        if (Items[index] == null)
            return false;
        // If the role lookup returns null, the player's own level is used instead.
        ClientRole role = PlayerSys.GetRole(roleIndex);

        proto.ItemReference item = GlobalConfig.GetItemReference(Items[index].Id);

        int level = role != null ? role.Level : PlayerSys.GetLevel();

        // Fails when the item's role_level is above that level, showing notice 601 for equipable
        // items and 600 otherwise.
        if (item.role_level > level)
        {
            Global.Instance.SetSysNotice(item.item_type == (int)ItemType.EQUIPABLE ? 601 : 600);
            return false;
        }
        return true;
    }

    static void OnSortBag(int pid, string sessionId, byte[] data, int size)
    {

        S2CSortBag msg = new S2CSortBag();
        msg.Parse(data, 0, size);
        Debug.Log("OnSortBag:" + msg.success);
        {
            if (msg.success)
            {
                // On success the bag is rebuilt. Every slot is cleared and announced first, then
                // each index and item pair from the reply is written through SetItem, which raises
                // that slot's events again. On failure the bag is left untouched.
                Items = new ClientItem[999];

                for (int i = 0; i < 999; i++)
                    RaiseOnUpdatePackageEvent(i);

                for (int i = 0; i < msg.item_size(); i++)
                {
                    int index = msg.index(i);
                    proto.Item item = msg.item(i);
                    ClientItem citem = PlayerSys.AnalyzeItem(item);
                    SetItem(index, citem);
                }
            }

        }

    }

    public static ClientItem GetHeroFragment(int id)
    {
        for (int i = 0; i < Items.Length; i++)
        {
            ClientItem src = Items[i];
            if (src == null)
                continue;
            // Only item_type 5 is searched, matching effect1_value against id; the first match in
            // slot order is returned.
            if (src.Reference.item_type != 5)
            {
                continue;
            }
            if (src.Reference.effect1_value == id)
            {
                return src;
            }
        }
        return null;
    }

    public static ClientItem GetRuneFragment(int id)
    {
        for (int i = 0; i < Items.Length; i++)
        {
            ClientItem src = Items[i];
            if (src == null)
                continue;
            if (src.Reference.item_type != (int)ItemType.SOULISTONE)
            {
                continue;
            }
            if (src.Reference.effect1_value == id)
            {
                return src;
            }
        }
        return null;
    }

    public static int GetRuneCount(int id)
    {
        int count = 0;

        for (int i = 0; i < Items.Length; i++)
        {
            ClientItem citem = Items[i];
            if (citem == null)
                continue;

            if (citem.IsRune)
            {
                // An id of -1 counts every rune; slots are counted, not stack sizes.
                if (id == -1 || citem.Id == id)
                    count++;
            }
        }

        return count;
    }

    public static int GetRuneCount()
    {
        return GetRuneCount(-1);
    }

    public static List<ClientItem> GetAllExpPotion()
    {
        List<ClientItem> result = new List<ClientItem>();
        for (int i = 0; i < Items.Length; i++)
        {
            ClientItem src = Items[i];
            if (src == null)
                continue;
            // Only items whose item_func is 1 are gathered.
            if (src.Reference.item_func != 1)
                continue;
            bool merged = false;
            //同类型的物品合并
            for (int j = 0; j < result.Count; j++)
            {
                if(src.Id==result[j].Id)
                {
                    result[j].Count += src.Count;
                    merged = true; 
                    break;
                }
            }
            if(!merged)
            {
                ClientItem citem = new ClientItem(src.Id);
                citem.Index = i;
                citem.Count = src.Count;
                result.Add(citem);
            }
        }
        return result;
    }

}
