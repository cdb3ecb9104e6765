using System;
using System.IO;
using UnityEngine;
using Xunit;

// The city scene and its UI manager (UICityManager): the HUD's buttons routed to their panels, the map's clicks on
// sections and buildings, the intro of a first login.
[Collection("city")]
public class CityTests
{
    const string Hud = "MainUI/BasePanel/";
    const string Menu = Hud + "Bottom_Anchor/Tweener/Buttons/ButtonsPosition/";

    static void Opens<T>(string button) where T : UIPanelBehaviour
    {
        string panel = "MainUI/" + typeof(T).Name + "/EventReceiver";
        Assert.True(UICamera.Click(NGUIScreen.Find(Hud + button)), button);
        BootedGame.Run(0.3f);
        Assert.True(NGUIScreen.Find(panel) != null, button + " opens " + typeof(T).Name);
        Assert.True((NGUIScreen.Find(Hud + button) != null) == (typeof(T) == typeof(ChatPanel)), "the HUD under " + panel);   // the chat leaves it
        UIManager.ClosePanel<T>();
        BootedGame.Run(0.3f);
        Assert.Null(NGUIScreen.Find(panel));
    }

    [Fact]
    public void CityButtonsOpenTheirPanels()
    {
        Opens<OptionPanel>("Top_Anchor/Tweener/PlayerInfo/PlayerButton");
        Opens<DragRolePanel>("Bottom_Anchor/Tweener/Buttons/ButtonsPosition/HeroButton");
        Opens<DragPackagePanel>("Bottom_Anchor/Tweener/Buttons/ButtonsPosition/PackageButton");
        Opens<DragQuestPanel>("Bottom_Anchor/Tweener/Buttons/ButtonsPosition/TaskButton");
        Opens<MailPanel>("Bottom_Anchor/Tweener/Buttons/ButtonsPosition/MailButton");
        Opens<ChatPanel>("BottomLeft_Anchor/Tweener/ChatButton");
        Opens<ActivityPanel>("TopRight_Anchor/SigninButton");
        Opens<FirstRechargePanel>("TopRight_Anchor/RechargeButton");
        Assert.Equal(PlayerSys.GetName(), BootedGame.Label(Hud + "Top_Anchor/Tweener/PlayerInfo/Name"));
    }

    // A touch on a scene model reaches CameraCtrl (NGUI's fallThrough), whose ray hands it to OnMapModelClick.
    static void Tap(string tag, object name)
    {
        PlayerLoop.PointAt(tag, name.ToString());
        Assert.True(UICamera.Click(null));
        BootedGame.Run(0.3f);
    }

    [Fact]
    public void MapClicksFollowTheSectionAndBuildingRules()
    {
        BootedGame.Run(1f);
        try
        {
            Tap("Level", 2);
            Assert.EndsWith(Global.GetSysNotice(100014), BootedGame.Label("Global/NoticeBar"));

            Tap("FuncBuilding", (int)FuncBuildType.E_Build_Guild);
            Assert.EndsWith(Global.GetSysNotice(500351), BootedGame.Label("Global/NoticeBar"));

            Tap("FuncBuilding", (int)FuncBuildType.E_Build_Colosseum);
            Assert.NotNull(NGUIScreen.Find("MainUI/ChoiceBetweenArenaAndColosseumPanel/EventReceiver/Colosseum/OkButton"));
        }
        finally
        {
            UIManager.ClosePanel<ChoiceBetweenArenaAndColosseumPanel>();
            BootedGame.Run(2.5f);
        }
    }

    // A first login (PlayerSys.GetPlayCG) plays the intro instead of the HUD: the info bar goes, the lines are typed,
    // Skip comes after 4.5 s. (Its end, and Skip, enter map 3001: the sample server answers that with a battle, which
    // would leave the city, so the test turns the city UI off and on again as a scene change does, without the intro.)
    [Fact]
    public void FirstLoginPlaysTheIntroWithSkip()
    {
        GameObject city = UICityManager.Instance.gameObject;
        PlayerInfo.Instance.PlayCG = true;
        try
        {
            city.SetActive(false);
            city.SetActive(true);
            BootedGame.RunUntil(() => NGUIScreen.Find(Hud + "CG_Anchor/Top_Anchor/SkipButton") != null, 8f);
            Assert.Null(NGUIScreen.Find("MainUI/InfoPanel/Top_Anchor/Tweener/EnergyInfo/Energy"));
            BootedGame.RunUntil(() => BootedGame.Label(Hud + "CG_Anchor/Bottom_Anchor/Label") == Global.GetSysNotice(1999999997), 4f);
        }
        finally
        {
            PlayerInfo.Instance.PlayCG = false;
            city.SetActive(false);
            city.SetActive(true);
            BootedGame.RunUntil(() => NGUIScreen.Find("MainUI/InfoPanel/Top_Anchor/Tweener/EnergyInfo/Energy") != null, 5f);
        }
        Assert.Null(NGUIScreen.Find(Hud + "CG_Anchor/Top_Anchor/SkipButton"));
    }

    // The game server not answering (a port nobody listens on): the login says so and stays on the login screen.
    [Fact]
    public void ALoginWithNoGameServerSaysSo()
    {
        BootedGame.BackToLogin();
        try
        {
            RuntimeSetting.GameServerPort = 9;
            BootedGame.Click("LoginUI/login/Enter");
            BootedGame.RunUntil(() => BootedGame.Label("Global/NoticeBar").EndsWith("无法连接服务器，请检查网络"), 10f);
            Assert.True(BootedGame.Shown("LoginUI/login/Enter"));
        }
        finally
        {
            RuntimeSetting.GameServerPort = 9100;
            BootedGame.LogIn("aria");
        }
    }
}

// The city HUD (UICityPanel) kept up to date by the server's property sync (handler 18): the energy bought with
// diamonds (sample/city.txt answers the purchase with the new energy, diamonds and purchases of the day).
[Collection("city")]
public class CityHudTests
{
    const string Info = "MainUI/InfoPanel/Top_Anchor/Tweener/";

    static void Restore(int energy, int coins, int times)
    {
        PlayerInfo.Instance.Energy = energy;
        PlayerInfo.Instance.buy_energy_times = times;
        PackageSys.SetMoney(PackageSys.GetGold(), coins);
        BootedGame.Run(0.2f);
    }

    [Fact]
    public void PropertySyncRefreshesEnergyAndDiamonds()
    {
        int energy = PlayerSys.GetEnergy(), coins = PackageSys.GetCoins(), times = PlayerSys.GetBuyEnergyTimes();
        Assert.Equal("0", BootedGame.Label("MainUI/BasePanel/Top_Anchor/Tweener/PlayerInfo/Vip"));
        Assert.Equal("head_101", NGUIScreen.Find("MainUI/BasePanel/Top_Anchor/Tweener/PlayerInfo/PlayerButton/Icon").GetComponent<UISprite>().spriteName);
        try
        {
            UICamera.Click(NGUIScreen.Find(Info + "EnergyInfo/RestoreEnergyButton"));
            BootedGame.Run(0.2f);
            Assert.EndsWith(string.Format(Global.GetSysNotice(500013), 50, 50), BootedGame.Label("Global/Anchor/UINotice/Label"));
            UICamera.Click(NGUIScreen.Find("Global/Anchor/UINotice/Ok"));
            BootedGame.RunUntil(() => BootedGame.Label(Info + "CoinsInfo/Coins") == "830", 10f);
            Assert.Equal("125 / " + PlayerSys.GetMaxEnergy(), BootedGame.Label(Info + "EnergyInfo/Energy"));
        }
        finally
        {
            Restore(energy, coins, times);
        }
    }

    [Fact]
    public void NoMoreEnergyPurchasesTodayAsksForVip()
    {
        int times = PlayerSys.GetBuyEnergyTimes();
        PlayerInfo.Instance.buy_energy_times = Global.GetVIPValueByType(4);
        try
        {
            UICamera.Click(NGUIScreen.Find(Info + "EnergyInfo/RestoreEnergyButton"));
            BootedGame.Run(0.2f);
            Assert.EndsWith(Global.GetSysNotice(500018), BootedGame.Label("Global/Anchor/UINotice/Label"));
            UICamera.Click(NGUIScreen.Find("Global/Anchor/UINotice/Cancel"));
            BootedGame.Run(0.2f);
            Assert.Null(NGUIScreen.Find("Global/Anchor/UINotice/Label"));
        }
        finally
        {
            PlayerInfo.Instance.buy_energy_times = times;
        }
    }
}

// After the login Global sends C2SHeartBeat every 4 s (InvokeRepeating "SendHeartBeat"); the server stand-in logs each
// request it gets on standard output. Going back to login stops it, so a new login starts one heartbeat again.
[Collection("city")]
public class HeartbeatTests
{
    const string Beat = "request 87:\nC2SHeartBeat {";

    // What the server stand-in logs while the game runs until the condition holds (given what was logged so far).
    static string ServerLog(Func<string, bool> until, float seconds)
    {
        StringWriter log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        try
        {
            BootedGame.RunUntil(() =>
            {
                lock (Console.Out)
                {
                    return until(log.ToString());
                }
            }, seconds);
        }
        finally
        {
            Console.SetOut(stdout);
        }
        return log.ToString();
    }

    [Fact]
    public void TheServerSeesTheHeartbeat()
    {
        ServerLog(log => log.Contains(Beat), 10f);
    }

    [Fact]
    public void BackToLoginStopsTheHeartbeat()
    {
        BootedGame.BackToLogin();
        DateTime end = DateTime.Now.AddSeconds(6);
        Assert.DoesNotContain(Beat, ServerLog(log => DateTime.Now > end, 10f));

        BootedGame.LogIn("aria");
    }
}
