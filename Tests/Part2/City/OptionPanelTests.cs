using proto;
using UnityEngine;
using Xunit;
using static BootedGame;

// The option panel (OptionPanel) from the HUD's player button: the head icon picked and confirmed by the server
// (207/208), music and sound kept as server custom settings (59), rename for VIP 1 and up with its checks and its
// consumption (45, ChangeName), CD-keys (213/214). Server answers: stubs/GameServer/replies/sample/options.txt.
[Collection("city")]
public class OptionPanelTests
{
    const string Panel = "MainUI/OptionPanel/EventReceiver";
    const string Main = Panel + "/Main";
    const string Rename = Panel + "/ChangeName";
    const string HudIcon = "MainUI/BasePanel/Top_Anchor/Tweener/PlayerInfo/PlayerButton/Icon";

    static void Open()
    {
        UICamera.Click(NGUIScreen.Find("MainUI/BasePanel/Top_Anchor/Tweener/PlayerInfo/PlayerButton"));
        BootedGame.RunUntil(() => NGUIScreen.Find(Main + "/CloseButton") != null);
    }

    static void Close()
    {
        UICamera.Click(NGUIScreen.Find(Main + "/CloseButton"));
        BootedGame.RunUntil(() => NGUIScreen.Find(Main + "/CloseButton") == null);
    }

    static void Click(string path)
    {
        Assert.True(UICamera.Click(NGUIScreen.Find(path)), path);
        BootedGame.Run(0.1f);
    }

    static string Notice()
    {
        return NGUIText.StripSymbols(BootedGame.Label("Global/NoticeBar"));
    }

    static void ServerSetsDeposit(int deposit)
    {
        S2CPlayerProperty msg = new S2CPlayerProperty();
        msg.add_property_type(S2CPlayerProperty.Property.Deposit);
        msg.add_current_value(deposit);
        msg.add_change_value(deposit - PlayerSys.GetTotalDeposit());
        msg.add_parm("");
        ServerSends(18, msg);
    }

    [Fact]
    public void PickedHeadIconComesBackFromTheServer()
    {
        Open();
        Click(Main + "/ChangePhoto");
        for (int id = 605000; id <= 605003; id++)
        {
            Assert.Equal("head_" + id, Sprite(Panel + "/ChangeHeadIcon/NormalHeadIcon/" + id + "/Icon"));
        }
        Click(Panel + "/ChangeHeadIcon/NormalHeadIcon/605001");
        BootedGame.RunUntil(() => Sprite(Main + "/Icon/Icon") == "head_605001");
        Assert.Null(NGUIScreen.Find(Panel + "/ChangeHeadIcon"));
        Close();

        S2CChangePlayerIcon back = new S2CChangePlayerIcon();   // the hero's head icon of the login again
        back.success = true;
        back.iconid = 101;
        ServerSends(208, back);
        Open();
        Assert.Equal("head_101", Sprite(Main + "/Icon/Icon"));
        Close();
        Assert.Equal("head_101", Sprite(HudIcon));
    }

    [Fact]
    public void MusicButtonTurnsMusicAndSoundOffAndOnAsCustomSettings()
    {
        Open();
        Assert.Equal("icon_sy-k", Sprite(Main + "/Music/Icon"));
        Click(Main + "/Music");
        Assert.Equal("icon_sy-g", Sprite(Main + "/Music/Icon"));
        Assert.Equal("0", PlayerSys.GetCustomSettingList()["Music"]);
        Assert.Equal("0", PlayerSys.GetCustomSettingList()["Sound"]);
        Assert.False(Global.Instance.mPlaySound);

        Click(Main + "/Music");
        Assert.Equal("icon_sy-k", Sprite(Main + "/Music/Icon"));
        Assert.True(Global.Instance.mPlayMusic && Global.Instance.mPlaySound);
        Close();
    }

    [Fact]
    public void RenameIsForVip1AndUp()
    {
        Open();
        Click(Main + "/ChangeName");
        Assert.NotNull(NGUIScreen.Find(Rename + "/NotVip/OK"));
        Assert.Null(NGUIScreen.Find(Rename + "/Vip"));
        Click(Rename + "/NotVip/OK");
        Assert.Null(NGUIScreen.Find(Rename));

        ServerSetsDeposit(60);   // VIP 1
        try
        {
            Click(Main + "/ChangeName");
            Assert.Null(NGUIScreen.Find(Rename + "/NotVip"));
            Assert.NotNull(NGUIScreen.Find(Rename + "/Vip/Input"));
            Click(Rename + "/CloseButton");
        }
        finally
        {
            ServerSetsDeposit(0);
            Close();
        }
    }

    [Fact]
    public void RenameChecksTheNameThenTheServerRenames()
    {
        Open();
        ServerSetsDeposit(60);
        try
        {
            Click(Main + "/ChangeName");
            Assert.NotNull(NGUIScreen.Find(Rename + "/Vip/Free"));   // the first rename is free
            Assert.Null(NGUIScreen.Find(Rename + "/Vip/Consume"));
            string[][] refused =
            {
                new[] { " ", "请输入新名字" },
                new[] { "GM艾莉娅", "名字中含有不允许使用的字" },
                new[] { "艾莉娅二世", "名字太长了" },          // more than 14 bytes
                new[] { "艾莉娅", "新名字与现在的名字相同" },
            };
            foreach (string[] name in refused)
            {
                UICamera.Type(NGUIScreen.Find(Rename + "/Vip/Input"), name[0]);
                Click(Rename + "/Vip/OK");
                Assert.Equal(name[1], Notice());
                Assert.Equal("艾莉娅", PlayerSys.GetName());
            }

            UICamera.Type(NGUIScreen.Find(Rename + "/Vip/Input"), "艾莉丝");
            Click(Rename + "/Vip/OK");
            BootedGame.RunUntil(() => PlayerSys.GetName() == "艾莉丝");
            Assert.Equal("艾莉丝", BootedGame.Label(Main + "/Name"));
            Assert.Equal("改名成功", Notice());
            Assert.NotNull(NGUIScreen.Find(Rename + "/Vip/Consume"));   // the next one costs diamonds

            UICamera.Type(NGUIScreen.Find(Rename + "/Vip/Input"), "艾莉娅");
            Click(Rename + "/Vip/OK");
            BootedGame.RunUntil(() => PlayerSys.GetName() == "艾莉娅");
            Click(Rename + "/CloseButton");
        }
        finally
        {
            ServerSetsDeposit(0);
            Close();
        }
    }

    [Fact]
    public void CDKeyEmptyOrRefusedShowsItsNotice()
    {
        Open();
        Click(Main + "/CDKey");
        Click(Panel + "/CDKey/OK");
        Assert.Equal("请输入兑换码", Notice());
        Assert.NotNull(NGUIScreen.Find(Panel + "/CDKey/Input"));

        UICamera.Type(NGUIScreen.Find(Panel + "/CDKey/Input"), "USED0001");
        Click(Panel + "/CDKey/OK");
        Assert.Null(NGUIScreen.Find(Panel + "/CDKey"));
        BootedGame.RunUntil(() => Notice() == "兑换码已被使用");
        Assert.Null(NGUIScreen.Find("MainUI/TopPanel/PrizeNotice/ConfirmButton"));
        Close();
    }

    static string Sprite(string path)
    {
        GameObject go = NGUIScreen.Find(path);
        UISprite sprite = go != null ? go.GetComponent<UISprite>() : null;
        return sprite != null ? sprite.spriteName : "";
    }
}
