/// <summary>
/// 道具类型（ItemReference.item_type），与 proto.ItemType 同一编号。
/// </summary>
public enum eItemType
{
    Equip = 1,          // 装备
    Rune = 2,           // 符文
    Material = 7,       // 材料
}

/// <summary>
/// 道具效果编号（ItemReference.effect1..5）中以整数显示的两项，其余效果值按万分比显示。
/// 编号见 _ItemEffectType。
/// </summary>
public enum eEffectType
{
    Attack = 1,         // 攻击
    Armor = 2,          // 防御
}

/// <summary>
/// 道具功能（ItemReference.item_func），1 为经验药水。
/// </summary>
public enum eItemFunc
{
    Bag = 2,            // 礼包，在背包里打开
    Fragment = 3,       // 碎片，在背包里合成
}
