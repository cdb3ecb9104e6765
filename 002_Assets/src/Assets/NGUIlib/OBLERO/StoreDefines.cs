// 商店界面（CommonStorePanel 及各商店）用的编号。

// 商店货币（StoreItemReference.currency_type，名称为系统提示 3000 + 值）
public enum CurrencyType
{
    CT_COLOSSEUM = 3,       // 角斗场积分
    SKing = 6,              // 最强王者积分
}

// 计时类型（PlayerSys.GetNextTime）
public enum RefreshTime
{
    Store = 4,              // 商店下次刷新
}
