using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// QQ platform: the web player build (UNITY_PLATFORM=WindowsWebPlayer) buys a recharge row and asks the yellow-diamond
// daily prize through PlatformSys (C2SPlatform 91 -> S2CPlatform 92, stubs/GameServer/replies/sample/platform.txt),
// which hands the server's order to the QQ page's scripts (WebScriptInvoker); a refusal only logs the server's reason.
[Collection("city")]
public class PlatformTests
{
    const string Panel = "MainUI/RechargePanel/EventReceiver/";

    // Runs the test as the web player, keeping the log.
    static void AsWebPlayer(Action<List<string>> test)
    {
        List<string> log = new List<string>();
        Action<LogType, string> keep = (type, text) => log.Add(text);
        string platform = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", "WindowsWebPlayer");
        PlayerLoop.Logged += keep;
        try
        {
            test(log);
        }
        finally
        {
            PlayerLoop.Logged -= keep;
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
        }
    }

    [Fact]
    public void RechargeRowOnTheWebPlayerHandsTheServersOrderToTheQQPage()
    {
        List<proto.RechargeItem> products = PlayerInfo.Instance.AllProductList;
        PlayerInfo.Instance.AllProductList = new List<proto.RechargeItem>
        {
            new proto.RechargeItem { id = "1", coins = 60, cost = 6 },
            new proto.RechargeItem { id = "2", coins = 300, cost = 30 },
        };
        AsWebPlayer(log =>
        {
            try
            {
                UIManager.ShowPanel<RechargePanel>();
                BootedGame.RunUntil(() => BootedGame.Label(Panel + "List/Grid/1/Num") == "300");

                UICamera.Click(NGUIScreen.Find(Panel + "List/Grid/0"));
                BootedGame.RunUntil(() => log.Exists(l => l.StartsWith("WebScriptInvoker.Buy")));
                Assert.Contains("WebScriptInvoker.Buy(/v3/r/mpay/buy_goods_m?token_id=T6001&appid=1101, , , ): QQ web platform not available", log);
                Assert.Null(NGUIScreen.Find(Panel + "Loading"));       // no channel bill is waited for

                log.Clear();
                UICamera.Click(NGUIScreen.Find(Panel + "List/Grid/1"));
                BootedGame.RunUntil(() => log.Contains("该商品已下架"));
                BootedGame.Run(0.3f);
                Assert.False(log.Exists(l => l.StartsWith("WebScriptInvoker")));
            }
            finally
            {
                UIManager.ClosePanel<RechargePanel>();
                PlayerInfo.Instance.AllProductList = products;
                BootedGame.Run(0.3f);
            }
        });
    }

    [Fact]
    public void YellowDiamondDailyPrizeHandsTheServersTicketToTheQQPage()
    {
        AsWebPlayer(log =>
        {
            PlatformSys.SendGetYellowDailyPrize();
            BootedGame.RunUntil(() => log.Exists(l => l.StartsWith("WebScriptInvoker.QQYellowDailyPrize")));
            Assert.Contains("WebScriptInvoker.QQYellowDailyPrize(5001, YT77, 3, ): QQ web platform not available", log);
        });
    }
}
