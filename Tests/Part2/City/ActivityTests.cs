using System;
using System.Collections.Generic;
using proto;
using UnityEngine;
using Xunit;
using static BootedGame;

// The activity hub (ActivityPanel) from the city HUD, with its pages: daily sign-in (LoginRewardPanel,
// LoginRewardInfoPanel), buy gold (BuyGoldPanel), treasury (TreasuryPanel), rebate shop (RebateShopPanel, the server's
// M2SActivity 1018) and limited shop (RestrictionShopPanel, item mall). The server's replies are
// stubs/GameServer/replies/sample/rewards.txt; the data the reference rows after "Activity hub" in reference.txt.
[Collection("city")]
public class ActivityTests
{
    const string Panel = "MainUI/ActivityPanel/EventReceiver/";
    const string Cells = Panel + "List/Grid(Clone)/";
    const string SignIn = Panel + "LoginRewardPanel/";
    const string Day1 = SignIn + "Login/List/Grid/LoginRewardListItem(Clone)";
    const string BuyGold = Panel + "BuyGoldPanel/";
    const string Treasury = Panel + "TreasuryPanel/";
    const string Notice = "Global/Anchor/UINotice/";

    static string Label(string path)
    {
        return BootedGame.Label(path);
    }

    static void Open(string hudButton)
    {
        Click(hudButton);
        BootedGame.RunUntil(() => NGUIScreen.Find(Panel + "CloseButton") != null, 10f);
    }

    static void Close()
    {
        if (NGUIScreen.Find(Notice + "Label") != null)
        {
            UICamera.Click(NGUIScreen.Find(Notice + (NGUIScreen.Find(Notice + "Cancel") != null ? "Cancel" : "Ok")));
        }
        if (NGUIScreen.Find(Panel + "CloseButton") != null)
        {
            Click(Panel + "CloseButton");
        }
        Assert.Null(NGUIScreen.Find(Panel + "CloseButton"));
    }

    [Fact]
    public void SignInFromTheHudClaimsTodaysPrizeAndAsksVipForTheDouble()
    {
        PlayerInfo p = PlayerInfo.Instance;
        int history = p.login_prize_history, vipHistory = p.login_vipprize_history;
        DateTime next = PlayerSys.GetNextTime(DailyTimeType.LoginReward);
        try
        {
            Open("MainUI/BasePanel/TopRight_Anchor/SigninButton");
            Assert.Equal("act_icon_1", NGUIScreen.Find(Cells + "Activity_SignIn/Icon").GetComponent<UISprite>().spriteName);
            Assert.NotNull(NGUIScreen.Find(Cells + "Activity_RebateShop|0"));   // one cell per rebate activity
            Assert.NotNull(NGUIScreen.Find(Cells + "Activity_Restriction"));
            Assert.Equal("已累计签到0天", Label(SignIn + "Login/LoginNum"));
            Assert.Equal("第1天", Label(Day1 + "/Day"));
            Assert.Equal("V1", Label(Day1 + "/Double/VIPClass"));

            Click(Day1);
            BootedGame.RunUntil(() => Label(SignIn + "Login/LoginNum") == "已累计签到1天", 10f);
            Assert.Equal("金币*2000", Label(SignIn + "Reward/0/Num"));
            Assert.Equal("VIP1可领取双倍奖励", Label(SignIn + "Reward/VIPreward"));
            Click(SignIn + "Reward/OkButton");
            Assert.Null(NGUIScreen.Find(SignIn + "Reward/OkButton"));

            // today's double asks for VIP 1; the player is VIP 0
            Click(Day1);
            Assert.EndsWith("VIP1才能领取双倍奖励，是否前往充值？", Label(Notice + "Label"));
        }
        finally
        {
            p.login_prize_history = history;
            p.login_vipprize_history = vipHistory;
            p.tickList[DailyTimeType.LoginReward] = next;
            Close();
        }
    }

    [Fact]
    public void BuyGoldCountsTheBuysLeftKeepsTheHistoryAndStopsAtTheVipLimit()
    {
        PlayerInfo p = PlayerInfo.Instance;
        int gold = PackageSys.GetGold(), coins = PackageSys.GetCoins(), times = p.buy_gold_times;
        List<BuyGoldHistory> histories = new List<BuyGoldHistory>(p.BuyGoldHistories);
        try
        {
            Open("MainUI/InfoPanel/Top_Anchor/Tweener/GoldInfo/RestoreGoldButton");
            Assert.Equal("2", Label(BuyGold + "Time"));        // VIP 0 buys twice a day
            Assert.Equal("10", Label(BuyGold + "Coin/Num"));   // the first buy's diamonds
            Assert.Equal("2100", Label(BuyGold + "Gold/Num")); // LevelupReference.buy_gold of level 12

            Click(BuyGold + "BuyGoldButton");
            BootedGame.RunUntil(() => Label(BuyGold + "Time") == "1", 10f);
            Assert.Equal("20", Label(BuyGold + "Coin/Num"));
            Click(BuyGold + "BuyGoldButton");
            BootedGame.RunUntil(() => Label(BuyGold + "BuyGoldHistory/1/Num") == "2100", 10f);
            Assert.Equal("0", Label(BuyGold + "Time"));
            Assert.Equal("4200", Label(BuyGold + "BuyGoldHistory/0/Num"));   // the latest first: a double
            Assert.Equal("暴击x2", Label(BuyGold + "BuyGoldHistory/0/Multiple"));
            Assert.Equal("获得金币4200", Label(BuyGold + "StoneToGold/GetGoldPanel/GetGold/GetGold"));
            Assert.Equal("58300", Label("MainUI/InfoPanel/Top_Anchor/Tweener/GoldInfo/Gold"));

            Click(BuyGold + "BuyGoldButton");
            Assert.EndsWith(Global.GetSysNotice(500067), Label(Notice + "Label"));
        }
        finally
        {
            p.buy_gold_times = times;
            p.BuyGoldHistories.Clear();
            p.BuyGoldHistories.AddRange(histories);
            PackageSys.SetMoney(gold, coins);
            Close();
        }
    }

    [Fact]
    public void TreasuryDealsShufflesAndOpensOneCardADayAtVip0()
    {
        PlayerInfo p = PlayerInfo.Instance;
        int opened = p.OpenMagicTimes;
        try
        {
            Open("MainUI/BasePanel/TopRight_Anchor/SigninButton");
            Click(Cells + "Activity_Treasure");
            BootedGame.RunUntil(() => Label(Treasury + "Poker/0/Num") == "x5000", 10f);   // a new hand, face up
            Assert.Equal("洗牌", Label(Treasury + "OperateButton/Label"));
            Assert.Equal("2000", Label(Treasury + "RefreshGold/Num"));
            Assert.Equal("20", Label(Treasury + "Consume/1/Num"));   // no wand: the first card costs 20 diamonds

            Click(Treasury + "OperateButton");
            BootedGame.RunUntil(() => Label(Treasury + "OperateButton/Label") == "全部翻开", 10f);
            BootedGame.Run(2f);
            Assert.Equal("icon_kb", NGUIScreen.Find(Treasury + "Poker/0/Poker").GetComponent<UISprite>().spriteName);
            Assert.Null(NGUIScreen.Find(Treasury + "Poker/0/Num"));

            Click(Treasury + "Poker/0");
            BootedGame.RunUntil(() => Label(Treasury + "Poker/0/Num") == "x20000", 10f);
            Assert.Equal("重新洗牌", Label(Treasury + "OperateButton/Label"));
            Assert.Equal("40", Label(Treasury + "Consume/1/Num"));

            Click(Treasury + "Poker/1");
            Assert.EndsWith(string.Format(Global.GetSysNotice(500337), 1), Label(Notice + "Label"));
        }
        finally
        {
            p.treasuryList.Clear();
            p.OpenMagicTimes = opened;
            Close();
        }
    }

    [Fact]
    public void RebateShopShowsTheStepsAndClaimsAReachedOne()
    {
        const string Rebate = Panel + "RebateShopPanel/";
        PlayerInfo p = PlayerInfo.Instance;
        List<ActivityState> states = new List<ActivityState>(p.activityStateList), all = new List<ActivityState>(p.ActivityList);
        List<M2SActivity> rebates = new List<M2SActivity>(p.activityList);
        try
        {
            // a second rebate activity, known (as after the login) before the panel builds its list: a cell of its
            // own, framed when chosen
            p.activityList.Add(p.activityList[0]);
            UnityEngine.Object.DestroyImmediate(UICityManager.Instance.transform.FindChild("ActivityPanel").gameObject);
            Open("MainUI/BasePanel/TopRight_Anchor/SigninButton");
            Click(Cells + "Activity_RebateShop|1");
            Assert.NotNull(NGUIScreen.Find(Cells + "Activity_RebateShop|1/Frame"));
            Assert.Null(NGUIScreen.Find(Cells + "Activity_RebateShop|0/Frame"));
            Click(Cells + "Activity_RebateShop|0");
            Assert.Equal("消费返利", Label(Rebate + "Title/TitleLabel"));
            Assert.Equal("150钻石", Label(Rebate + "Title/DiamondLabel"));
            Assert.Equal("[1e8cff]金币[-]x5000", Label(Rebate + "Content/0/NumLabel"));
            Assert.Equal("还需消费350钻石", Label(Rebate + "Content/1/ExplainLabel"));
            Assert.False(NGUIScreen.Find(Rebate + "Content/1/ReceiveButton").GetComponent<UIImageButton>().isEnabled);

            Click(Rebate + "Content/0/ReceiveButton");
            BootedGame.RunUntil(() => Label(Rebate + "Content/0/ReceiveButton") == "已领取", 10f);
            Assert.False(NGUIScreen.Find(Rebate + "Content/0/ReceiveButton").GetComponent<UIImageButton>().isEnabled);
        }
        finally
        {
            p.activityStateList.Clear();
            p.activityStateList.AddRange(states);
            p.ActivityList.Clear();
            p.ActivityList.AddRange(all);
            p.activityList.Clear();
            p.activityList.AddRange(rebates);
            Close();
        }
    }

    [Fact]
    public void LimitedShopBuysWithinTheLimitAndRefusesWhatTheGoldDoesNotCover()
    {
        const string Shop = Panel + "RestrictionShopPanel/Content/";
        PlayerInfo p = PlayerInfo.Instance;
        List<BuyHistory> bought = new List<BuyHistory>(p.buyHistoryList);
        try
        {
            Open("MainUI/BasePanel/TopRight_Anchor/SigninButton");
            Click(Cells + "Activity_Restriction");
            BootedGame.RunUntil(() => Label(Shop + "0/TimeLabel") == "5/5", 10f);
            Assert.Equal("100", Label(Shop + "0/NumLabel"));

            Click(Shop + "0/BuyButton");
            BootedGame.RunUntil(() => Label(Shop + "0/TimeLabel") == "4/5", 10f);

            Assert.True(PackageSys.GetGold() < 100000);
            Click(Shop + "1/BuyButton");
            Assert.EndsWith("金币不足", Label(Notice + "Label"));
        }
        finally
        {
            p.buyHistoryList.Clear();
            p.buyHistoryList.AddRange(bought);
            Close();
        }
    }
}
