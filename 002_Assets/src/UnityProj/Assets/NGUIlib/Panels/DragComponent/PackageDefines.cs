// 背包界面（DragPackagePanel）用的编号。

// ItemReference.item_type（与 eItemType、proto.ItemType 同值）
public enum PackageSubType
{
    Equipment = 1,      // 装备
    Consume = 3,        // 礼包等消耗品
    Fragment = 4,       // 装备碎片
    Stone = 5,          // 魂石
    Material = 7,       // 材料
    Event = 8,          // 活动道具
}

// ItemReference.item_func（与 eItemFunc 同值）
public enum ItemUseType
{
    Vip = 4,            // VIP 卡
    VipPoint = 5,       // VIP 点数
}
