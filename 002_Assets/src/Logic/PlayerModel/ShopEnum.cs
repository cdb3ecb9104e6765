/// <summary>
/// 商店货币名称的系统提示编号：3000 + 货币类型（StoreItemReference.currency_type）。
/// </summary>
public enum ShopEnum
{
    CRYSTAL = 3001,         // 金币
    GOLD = 3002,            // 钻石
    BAPTIZE_CRYSTAL = 3003,
    ARENA_POINT = 3005,
    SKING_POINT = 3006,
    GUILD_POINT = 3007,
    PASS_POINT = 3009,
}
