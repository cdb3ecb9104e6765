using Xunit;

// Draug: the hero details' sixth tab (CastSoulPage) opens at player level 36; a hero from level 20 (function parm 12)
// wakes his draug, levels it and casts new attributes for diamonds (CastSoulPanel, CastSoulAgainPanel), each
// answered by the stand-in server (replies/sample/draug.txt) and shown.
[Collection("city")]
public class DraugTests
{
    const string Main = "MainUI/HeroDetailsPanel/EventReceiver/MainProperty/";
    const string Page = Main + "CastSoulPage/";
    const string Cast = "MainUI/HeroDetailsPanel/EventReceiver/";

    static void Click(string path)
    {
        Assert.NotNull(NGUIScreen.Find(path));
        Assert.True(UICamera.Click(NGUIScreen.Find(path)), path);
        BootedGame.Run(0.5f);
    }

    static void OpenDraug(int roleIndex)
    {
        UICityManager.Instance.ShowHeroDetailsPanel(roleIndex);
        BootedGame.Run(0.5f);
        Click(Main + "PackageTable/5");
    }

    [Fact]
    public void DraugWakesLevelsUpAndCastsAtLevel36AndNotBeforeItsLevels()
    {
        // the level-12 player: no draug tab, the level-12 knight is told the draug's level
        UICityManager.Instance.ShowHeroDetailsPanel(0);
        BootedGame.Run(0.5f);
        Assert.EndsWith(Global.NewFeaturesInfoList[NoviceGuideDef.GuideType.Draug].CantUseNoticeContent, BootedGame.Label("Global/NoticeBar"));
        Assert.Null(NGUIScreen.Find(Main + "PackageTable/5"));
        Click(Main + "CloseButton");

        int level = PlayerSys.GetLevel(), before = PlayerSys.GetBeforeLevel(), coins = PackageSys.GetCoins();
        ClientRole knight = PlayerSys.GetRole(0);
        int knightLevel = knight.Level;
        PlayerInfo.Instance.Level = PlayerInfo.Instance.before_level = 36;
        knight.Level = 36;
        try
        {
            OpenDraug(0);
            Click(Page + "Activate/Button");
            BootedGame.Run(0.5f);
            Assert.Equal("Lv.1", BootedGame.Label(Page + "Info/Level"));
            Assert.Equal("攻击 +30", BootedGame.Label(Page + "Info/Attrs/0"));
            Click(Page + "Info/LevelUpButton");
            BootedGame.Run(0.5f);
            Assert.Equal("Lv.2", BootedGame.Label(Page + "Info/Level"));
            Assert.Equal("生命 +250", BootedGame.Label(Page + "Info/Attrs/1"));

            // a cast for 20 diamonds draws defence for HP, which the knight keeps
            Click(Page + "Info/CastButton");
            Assert.Equal("20", BootedGame.Label(Cast + "CaseSoul/Cost"));
            Click(Cast + "CaseSoul/CastButton");
            BootedGame.Run(0.5f);
            Assert.Equal("防御 +25", BootedGame.Label(Cast + "CaseAgainSoul/Attrs/1"));
            Click(Cast + "CaseAgainSoul/SaveButton");
            Click("Global/Anchor/UINotice/Ok");
            BootedGame.Run(0.5f);
            Assert.Null(NGUIScreen.Find(Cast + "CaseAgainSoul/SaveButton"));
            Assert.Equal("防御 +25", BootedGame.Label(Page + "Info/Attrs/1"));
            Click(Main + "CloseButton");

            // the archer is level 10
            OpenDraug(1);
            Click(Page + "Activate/Button");
            Assert.EndsWith(string.Format(Global.GetSysNotice(500026), 20), BootedGame.Label("Global/NoticeBar"));
            Assert.Null(PlayerSys.GetRole(1).DraugData);
            Click(Main + "CloseButton");
        }
        finally
        {
            UIManager.ClosePanel<HeroDetailsPanel>();
            PlayerInfo.Instance.Level = level;
            PlayerInfo.Instance.before_level = before;
            knight.Level = knightLevel;
            knight.DraugData = null;
            PackageSys.SetMoney(PackageSys.GetGold(), coins);
        }
    }

    [Fact]
    public void ACastDearerThanTheDiamondsAsksForARecharge()
    {
        int coins = PackageSys.GetCoins();
        PackageSys.SetMoney(PackageSys.GetGold(), 40);
        try
        {
            // one locked attribute: 50 diamonds
            Global.Consumption(proto.C2SConsumption.MainType.DraugSuccinct, true, 1, 0, 101, 0, 0);
            BootedGame.Run(0.5f);
            Assert.EndsWith(Global.GetSysNotice(500176), BootedGame.Label("Global/Anchor/UINotice/Label"));
            Click("Global/Anchor/UINotice/Cancel");
            Assert.Equal(40, PackageSys.GetCoins());
        }
        finally
        {
            PackageSys.SetMoney(PackageSys.GetGold(), coins);
        }
    }
}
