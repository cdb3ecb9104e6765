// 商店界面（CommonStorePanel 及各商店）用的编号。

// 商店货币（StoreItemReference.currency_type，名称为系统提示 3000 + 值）
public enum CurrencyType
{
    CT_COLOSSEUM = 6,       // 角斗场积分（StoreNotice: 竞技场币）
    SKing = 9,              // 最强王者积分（StoreNotice: 地苑币）
}

// 计时类型（PlayerSys.GetNextTime）
public enum RefreshTime
{
    Store = 4,              // 商店下次刷新
}
