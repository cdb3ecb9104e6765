using UnityEngine;
using Xunit;
using static BootedGame;

// Global messages (Global, UINotice, TipsNotice, PublicNotice, HttpGameNetwork): the notice bar, the marquee that
// system chat feeds, the quit dialog of the Escape key, the message box of the energy button, the item tips of a
// press, the public notice again from the option panel, and the server's S2CSystem handler.
[Collection("city")]
public class GlobalMessagesTests
{
    const string Box = "Global/Anchor/UINotice";
    const string Quit = "Global/WindowNotice";
    const string Marquee = "Global/ScrollingPanel/ScrollingMessage";

    static string Text(string path)
    {
        return NGUIText.StripSymbols(BootedGame.Label(path));
    }

    [Fact]
    public void NoticeBarShowsTheNoticeInGoldAndFadesOutInTwoSeconds()
    {
        Global.Instance.SetSysNotice(10);
        BootedGame.Run(0.1f);
        Assert.Equal("[f1c32e]连接已失效，请重新登录", NGUIScreen.Find("Global/NoticeBar").GetComponent<UILabel>().text);
        Assert.Contains("Global/NoticeBar  label \"连接已失效，请重新登录\"", NGUIScreen.Dump());

        BootedGame.Run(2.1f);
        Assert.DoesNotContain("连接已失效", NGUIScreen.Dump());

        Global.Instance.SetSysNotice(123456789);   // a notice with no text: the bar stays as it is
        BootedGame.Run(0.1f);
        Assert.DoesNotContain("Global/NoticeBar  label", NGUIScreen.Dump());
    }

    [Fact]
    public void MarqueeRunsItsMessagesOneAfterAnotherThenHides()
    {
        Global.Instance.SetScrollMsg("系统：第一条");
        Global.Instance.SetScrollMsg("系统：第二条");
        BootedGame.RunUntil(() => BootedGame.Label(Marquee) == "系统：第一条", 5f);
        BootedGame.RunUntil(() => BootedGame.Label(Marquee) == "系统：第二条", 5f);
        BootedGame.RunUntil(() => !Shown("Global/ScrollingPanel"), 5f);
    }

    [Fact]
    public void QuitDialogCancelClosesItAndOkQuits()
    {
        PlayerLoop.PressKey(KeyCode.Escape);        // the phone's back button (Global.Update)
        BootedGame.Run(0.1f);
        Assert.True(Shown(Quit + "/Ok") && Shown(Quit + "/Cancel"));

        UICamera.Click(NGUIScreen.Find(Quit + "/Cancel"));
        BootedGame.Run(0.1f);
        Assert.False(Shown(Quit));
        Assert.False(PlayerLoop.QuitRequested);

        PlayerLoop.PressKey(KeyCode.Escape);
        BootedGame.Run(0.1f);
        UICamera.Click(NGUIScreen.Find(Quit + "/Ok"));
        Assert.True(PlayerLoop.QuitRequested);   // Application.Quit (the stand-in only records it)
        UICamera.Click(NGUIScreen.Find(Quit + "/Cancel"));
        BootedGame.Run(0.1f);
    }

    [Fact]
    public void EnergyButtonAsksInTheMessageBoxAndCancelClosesIt()
    {
        string energy = BootedGame.Label("MainUI/InfoPanel/Top_Anchor/Tweener/EnergyInfo/Energy");
        UICamera.Click(NGUIScreen.Find("MainUI/InfoPanel/Top_Anchor/Tweener/EnergyInfo/RestoreEnergyButton"));
        BootedGame.Run(0.1f);
        // the price of the next purchase, or (none left today) the way to recharge
        Assert.Contains(Text(Box + "/Label"), new[] { "是否花费50钻石购买50点体力？", "是否花费100钻石购买50点体力？",
            "今日购买体力的次数已用完，提升VIP等级可以增加次数，是否前往充值？" });
        Assert.Contains(Text(Box + "/Ok/Label"), new[] { "购买", "充值" });
        Assert.Equal("取消", Text(Box + "/Cancel/Label"));

        UICamera.Click(NGUIScreen.Find(Box + "/Cancel"));
        BootedGame.Run(0.5f);
        Assert.False(Shown(Box));
        Assert.Equal(energy, BootedGame.Label("MainUI/InfoPanel/Top_Anchor/Tweener/EnergyInfo/Energy"));
    }

    [Fact]
    public void PressingAnAwardShowsItsTipsUntilReleased()
    {
        const string Tips = "MainUI/TopPanel/TipsNotice";
        Assert.False(Shown(Tips));
        UICamera.Click(NGUIScreen.Find("MainUI/BasePanel/Bottom_Anchor/Tweener/Buttons/ButtonsPosition/TaskButton"));
        BootedGame.RunUntil(() => Row("拥有5名英雄") != null);
        GameObject potion = Row("拥有5名英雄").Find("Awards/1").gameObject;

        UICamera.Press(potion, true);
        BootedGame.Run(0.1f);
        Assert.Equal("小经验药水", Text(Tips + "/Name"));
        Assert.Equal("10", BootedGame.Label(Tips + "/Gold/Num"));
        UICamera.Press(potion, false);
        BootedGame.Run(0.1f);
        Assert.False(Shown(Tips));

        UICamera.Click(NGUIScreen.Find("MainUI/DragQuestPanel/EventReceiver/CloseButton"));
        BootedGame.RunUntil(() => !Shown("MainUI/DragQuestPanel/EventReceiver/CloseButton"));
    }

    [Fact]
    public void OptionPanelShowsThePublicNoticeAgain()
    {
        const string Notice = "MainUI/TopPanel/PublicNotice";
        UICamera.Click(NGUIScreen.Find("MainUI/BasePanel/Top_Anchor/Tweener/PlayerInfo/PlayerButton"));
        BootedGame.RunUntil(() => Shown("MainUI/OptionPanel/EventReceiver/Main/PublicNotice"));
        UICamera.Click(NGUIScreen.Find("MainUI/OptionPanel/EventReceiver/Main/PublicNotice"));
        BootedGame.Run(0.1f);
        Assert.Equal("公告", BootedGame.Label(Notice + "/Head"));
        Assert.Equal("欢迎来到本地服！", BootedGame.Label(Notice + "/Content/List/Label"));

        UICamera.Click(NGUIScreen.Find(Notice + "/Ok"));   // not signed in today: the sign-in panel follows
        BootedGame.Run(0.5f);
        Assert.False(Shown(Notice));
        UIManager.ClosePanel<ActivityPanel>();
        UIManager.ClosePanel<OptionPanel>();
        BootedGame.Run(0.5f);
    }

    [Fact]
    public void ServerSystemMessageHasItsHandler()
    {
        // S2CSystem (93 in game.proto) goes to HttpGameNetwork's own handler: notice 10 and back to login
        Assert.Equal(93, (int)proto.Pid.PID_S2C_SYSTEM);
        Assert.False(HttpGameNetwork.Register((int)proto.Pid.PID_S2C_SYSTEM, (pid, session, data, size) => { }));
    }

    static Transform Row(string name)
    {
        GameObject list = NGUIScreen.Find("MainUI/DragQuestPanel/EventReceiver/Items/List/Grid(Clone)");
        if (list != null)
        {
            foreach (Transform row in list.transform)
            {
                if (row.gameObject.activeSelf && NGUIText.StripSymbols(row.Find("Name").GetComponent<UILabel>().text) == name)
                {
                    return row;
                }
            }
        }
        return null;
    }
}
