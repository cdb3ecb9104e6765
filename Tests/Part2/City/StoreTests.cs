using UnityEngine;
using Xunit;
using static BootedGame;

// Stores: the normal store of the city's store building (StorePanel: it tells the server it was opened and the
// server's list comes back, stubs/GameServer/replies/sample/store.txt), rows sorted by StoreItemCompare, buying through
// StoreNotice -> StoreSys.BuyItem, the refresh paid through Global.Consumption; the special stores (abysm, colosseum,
// strongest king) list the goods of the login snapshot and are paid in their own currency.
[Collection("city")]
public class StoreTests
{
    const string Store = "MainUI/StorePanel/EventReceiver/";
    const string Grid = Store + "List/Grid/";
    const string Notice = "MainUI/TopPanel/StoreNotice/";

    static string Sprite(string path)
    {
        GameObject go = NGUIScreen.Find(path);
        return go != null ? go.GetComponent<UISprite>().spriteName : null;
    }

    static bool Masked(int row)
    {
        return NGUIScreen.Find(Grid + row).transform.Find("Mask").gameObject.activeSelf;
    }

    // A touch on a city building, again until its panel shows (the city takes no touch while it comes in).
    public static void TapBuilding(string building, string shown)
    {
        Global.CreateNovice();
        BootedGame.RunUntil(() =>
        {
            PlayerLoop.PointAt("FuncBuilding", building);
            UICamera.Click(null);
            BootedGame.Run(0.2f);
            return NGUIScreen.Find(shown) != null;
        }, 10f);
    }

    // The store building's touch; waits for the server's list.
    static void OpenStore()
    {
        int replies = 0;
        System.Action onStore = () => replies++;
        StoreSys.EventOnStore += onStore;
        try
        {
            TapBuilding("0", Store + "Panel/CloseButton");
            BootedGame.RunUntil(() => replies > 0, 10f);
        }
        finally
        {
            StoreSys.EventOnStore -= onStore;
        }
    }

    // Closes the store and puts back the money and refreshes of the test's start.
    static void CloseStore(int gold, int coins, int resetTimes)
    {
        if (NGUIScreen.Find(Store + "Panel/CloseButton") != null)
        {
            Click(Store + "Panel/CloseButton");
        }
        PackageSys.SetMoney(gold, coins);
        StoreSys.ShopResetTimes = resetTimes;
        BootedGame.Run(0.2f);
    }

    [Fact]
    public void TheServersListShowsSortedAndABuyUpdatesListAndGold()
    {
        int gold = PackageSys.GetGold(), coins = PackageSys.GetCoins(), iron = PackageSys.GetItem(5).Count;
        try
        {
            OpenStore();
            Assert.Equal("每日12:00刷新打折商品", BootedGame.Label(Store + "Panel/Time"));
            Assert.Equal(PackageSys.GetCoins().ToString(), BootedGame.Label(Store + "Title/Balance"));
            Assert.Equal("icon_zs", Sprite(Store + "Title/Balance/PriceIcon"));
            // shelves 0-7 come as 11005, 11002, 11007, 11001, ...: the rows go by item table id
            string[] titles = { "小经验药水x5", "体力药剂x2", "剑士之魂x5", "金币袋x1", "勇者宝箱x1", "绿色符文x1", "精铁x5", "绿色符文碎片x5" };
            for (int i = 0; i < titles.Length; i++)
            {
                Assert.Equal(titles[i], BootedGame.Label(Grid + i + "/Title"));
            }
            Assert.Equal("icon_jb", Sprite(Grid + "6/PriceIcon"));

            // the gold bag is sold out: masked, and a touch opens nothing
            Assert.True(Masked(3));
            Click(Grid + "3");
            Assert.Null(NGUIScreen.Find(Notice + "BuyButton"));

            Click(Grid + "6");
            Assert.Equal("精铁", BootedGame.Label(Notice + "Name"));
            Assert.Equal("已拥有：[0ab616]" + iron + "[-]", BootedGame.Label(Notice + "Num"));
            Assert.Equal("购买数量：5", BootedGame.Label(Notice + "BuyNumLabel"));
            Assert.Equal("2000", BootedGame.Label(Notice + "Price"));
            Assert.False(Masked(6));
            Click(Notice + "BuyButton");
            BootedGame.RunUntil(() => Masked(6), 10f);
            Assert.Equal("50000", BootedGame.Label("MainUI/InfoPanel/Top_Anchor/Tweener/GoldInfo/Gold"));
            Assert.Null(NGUIScreen.Find(Notice + "BuyButton"));
            Assert.Equal(8, PackageSys.GetItem(5).Count);
        }
        finally
        {
            PackageSys.SetItem(5, iron);
            CloseStore(gold, coins, StoreSys.ShopResetTimes);
        }
    }

    [Fact]
    public void TooFewDiamondsShowTheRechargeNoticeAndBuyNothing()
    {
        int coins = PackageSys.GetCoins();
        try
        {
            OpenStore();
            Click(Grid + "4");
            Assert.Equal("1000", BootedGame.Label(Notice + "Price"));
            Click(Notice + "BuyButton");
            Assert.EndsWith("钻石不足，是否前往充值？", BootedGame.Label("Global/Anchor/UINotice/Label"));
            Assert.Equal("充值", BootedGame.Label("Global/Anchor/UINotice/Ok/Label"));
            Click("Global/Anchor/UINotice/Cancel");
            BootedGame.Run(1f);
            Assert.False(Masked(4));
            Assert.Equal(coins.ToString(), BootedGame.Label(Store + "Title/Balance"));
            Click(Notice + "CloseButton");
        }
        finally
        {
            CloseStore(PackageSys.GetGold(), coins, StoreSys.ShopResetTimes);
        }
    }

    [Fact]
    public void RefreshIsPaidOnceADayAtVipZero()
    {
        int coins = PackageSys.GetCoins(), resetTimes = StoreSys.ShopResetTimes;
        try
        {
            StoreSys.ShopResetTimes = 0;
            OpenStore();
            Click(Store + "Panel/RefreshButton");
            Assert.EndsWith("是否花费20钻石刷新商店？", BootedGame.Label("Global/Anchor/UINotice/Label"));
            Click("Global/Anchor/UINotice/Ok");
            BootedGame.RunUntil(() => BootedGame.Label(Grid + "5/Title") == "蓝色符文x1", 10f);
            Assert.Equal("体力药剂x2", BootedGame.Label(Grid + "0/Title"));
            Assert.Equal("弓手之魂x5", BootedGame.Label(Grid + "6/Title"));
            Assert.Equal("金币袋x1", BootedGame.Label(Grid + "2/Title"));
            Assert.False(Masked(2));   // the gold bag is back
            Assert.Equal("860", BootedGame.Label(Store + "Title/Balance"));
            Assert.Equal(1, StoreSys.ShopResetTimes);

            // VIP 0 refreshes once a day (vip_type 7)
            Click(Store + "Panel/RefreshButton");
            Assert.EndsWith("今日商店刷新次数已用完，提升VIP等级可增加次数", BootedGame.Label("Global/NoticeBar"));
        }
        finally
        {
            CloseStore(PackageSys.GetGold(), coins, resetTimes);
        }
    }

    // The special stores as their panels' store buttons open them (no arguments): the snapshot's goods sorted, the
    // balance and price icon of their own currency, and its own notice when it is short.
    [Fact]
    public void SpecialStoresArePaidInTheirOwnCurrency()
    {
        Global.CreateNovice();
        CheckStore<AbysmStorePanel>("AbysmStorePanel", "200", "icon_syb", "蓝色符文x1", "深渊币不足");
        CheckStore<ColosseumStorePanel>("ColosseumStorePanel", "120", "icon_ldb", "弓手之魂x5", "竞技场币不足");
        CheckStore<StrongestKingStorePanel>("StrongestKingStorePanel", "120", "icon_zqwz", "紫色符文x1", "地苑币不足");
    }

    // Each special store's refresh asks its own consumption type's price (reference 2701, 3101, 3201); the abysm store
    // refreshes as many times a day as that type has rows.
    [Fact]
    public void SpecialStoreRefreshesAskTheirOwnPrice()
    {
        int abysmTimes = AbysmSys.StoreResetTimes;
        try
        {
            AbysmSys.StoreResetTimes = 0;
            Refresh<AbysmStorePanel>("AbysmStorePanel", "是否花费30钻石重置商店？");
            Refresh<ColosseumStorePanel>("ColosseumStorePanel", "是否花费30钻石刷新商店？");
            Refresh<StrongestKingStorePanel>("StrongestKingStorePanel", "是否花费30钻石刷新商店？");
            AbysmSys.StoreResetTimes = 1;
            UIManager.ShowPanel<AbysmStorePanel>();
            BootedGame.Run(0.3f);
            Click("MainUI/AbysmStorePanel/EventReceiver/Panel/RefreshButton");
            Assert.EndsWith("今日深渊商店刷新次数已用完", BootedGame.Label("Global/NoticeBar"));
            Click("MainUI/AbysmStorePanel/EventReceiver/Panel/CloseButton");
        }
        finally
        {
            AbysmSys.StoreResetTimes = abysmTimes;
        }
    }

    static void Refresh<T>(string name, string ask) where T : UIPanelBehaviour
    {
        UIManager.ShowPanel<T>();
        BootedGame.Run(0.3f);
        Click("MainUI/" + name + "/EventReceiver/Panel/RefreshButton");
        Assert.EndsWith(ask, BootedGame.Label("Global/Anchor/UINotice/Label"));
        Click("Global/Anchor/UINotice/Cancel");
        Click("MainUI/" + name + "/EventReceiver/Panel/CloseButton");
    }

    static void CheckStore<T>(string name, string balance, string icon, string dearest, string notice) where T : UIPanelBehaviour
    {
        string root = "MainUI/" + name + "/EventReceiver/";
        UIManager.ShowPanel<T>();
        BootedGame.Run(0.3f);
        try
        {
            Assert.Equal(balance, BootedGame.Label(root + "Title/Balance"));
            Assert.Equal(icon, Sprite(root + "Title/Balance/PriceIcon"));
            Assert.Matches(@"^\d\d:\d\d:\d\d$", BootedGame.Label(root + "Panel/Time"));   // till midnight
            // shelf 0 holds the higher item table id: the dearest good comes first
            Assert.Equal(dearest, BootedGame.Label(root + "List/Grid/0/Title"));
            Assert.Equal(icon, Sprite(root + "List/Grid/1/PriceIcon"));
            Click(root + "List/Grid/0");
            Click(Notice + "BuyButton");
            Assert.EndsWith(notice, BootedGame.Label("Global/Anchor/UINotice/Label"));
            Click("Global/Anchor/UINotice/Ok");
            Click(Notice + "CloseButton");
        }
        finally
        {
            Click(root + "Panel/CloseButton");
        }
    }
}
