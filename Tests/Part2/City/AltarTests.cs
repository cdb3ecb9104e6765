using UnityEngine;
using Xunit;
using static BootedGame;

// The altar (AltarPanel, UIAltar) reached by the altar building of the city: the hero calls through
// Global.Consumption (main types 22-25, stubs/GameServer/replies/sample/altar.txt), their result in DrawHeroNotice,
// the hero list sorted by AltarListItemCompare (a hero whose souls are enough first) and the hero made of souls in
// WinAHeroNotice. The sample player has 剑士, 弓手 and 法师; 牧师 (10 souls) and 骑士 (30) are still to call.
[Collection("city")]
public class AltarTests
{
    const string Altar = "MainUI/AltarPanel/EventReceiver/";
    const string Draw = "MainUI/TopPanel/DrawHeroNotice/";

    static string Text(string path)
    {
        return NGUIText.StripSymbols(BootedGame.Label(path));
    }

    static void OpenAltar()
    {
        Global.CreateNovice();
        BootedGame.RunUntil(() =>
        {
            if (AltarPanel.Instance == null || !AltarPanel.Instance.GetActiveSelf())
            {
                PlayerLoop.PointAt("FuncBuilding", "6");   // the city takes touches once its opening is over
                UICamera.Click(null);
            }
            return NGUIScreen.Find(Altar + "Main/Right/CloseButton") != null;
        });
        BootedGame.Run(0.3f);
    }

    static void CloseAltar()
    {
        BootedGame.RunUntil(() => NGUIScreen.Find(Altar + "Main/Right/CloseButton") != null, 3f);
        Click(Altar + "Main/Right/CloseButton");
        Assert.Null(NGUIScreen.Find(Altar + "Main/Right/CloseButton"));
    }

    [Fact]
    public void AFreeCallGivesSoulsAndEnoughSoulsMakeTheHero()
    {
        PlayerInfo player = PlayerInfo.Instance;
        int coinCalls = player.HeroCallTimes_Coin;
        OpenAltar();
        try
        {
            Assert.Equal("牧师", Text(Altar + "Main/Mid/List/Grid/3/Name"));
            Assert.Equal("0/10", BootedGame.Label(Altar + "Main/Mid/List/Grid/3/Bar/Count"));
            Click(Altar + "Main/Right/WorshipButton");
            Assert.Equal("免费", BootedGame.Label(Altar + "Worship/One/OneLabel/Label"));
            Click(Altar + "Worship/One/BuyButton");
            BootedGame.RunUntil(() => NGUIScreen.Find(Draw + "ConfirmButton") != null, 10f);
            Assert.Equal("膜拜·钻石召唤1次的收获", BootedGame.Label(Draw + "Title"));
            Assert.Equal("牧师之魂X10", BootedGame.Label(Draw + "DrawOneHeroContent/Item/Name"));
            Click(Draw + "ConfirmButton");

            // the next call is paid; 牧师 has his souls and goes first
            Assert.EndsWith("后免费", BootedGame.Label(Altar + "Worship/FreeTime"));
            Assert.Equal("300", BootedGame.Label(Altar + "Worship/One/OneLabel/Label"));
            Assert.Equal("牧师", Text(Altar + "Main/Mid/List/Grid/0/Name"));
            Assert.Equal("10/10", BootedGame.Label(Altar + "Main/Mid/List/Grid/0/Bar/Count"));
            Click(Altar + "Worship/Black");

            Click(Altar + "Main/Mid/List/Grid/0");
            BootedGame.RunUntil(() => Text("MainUI/TopPanel/WinAHeroNotice/Title/HeroName") == "牧师", 5f);
            Assert.Equal(104, PlayerSys.GetRole(3).Id);
            Assert.Equal("牧师", Text(Altar + "Main/Mid/List/Grid/3/Name"));
            Assert.Null(NGUIScreen.Find(Altar + "Main/Mid/List/Grid/3/Bar/Count"));
            Click("MainUI/TopPanel/WinAHeroNotice/Skip");
            Assert.Equal("牧师", Text("MainUI/TopPanel/PrizeNotice/Awards/0/Name"));
            Click("MainUI/TopPanel/PrizeNotice/ConfirmButton");
        }
        finally
        {
            player.Roles[3] = null;
            PackageSys.Items[7] = null;
            player.tickList.Remove(17);
            player.HeroCallTimes_Coin = coinCalls;
            CloseAltar();
        }
    }

    // a hero without enough souls: the preview (AltarHeroPanel) of his skills, souls for the star and stats
    [Fact]
    public void AHeroNotOwnedShowsItsSkillsSoulsAndStats()
    {
        const string Hero = "MainUI/AltarHeroPanel/EventReceiver/MainProperty/";
        OpenAltar();
        try
        {
            Assert.Equal("骑士", Text(Altar + "Main/Mid/List/Grid/4/Name"));
            Click(Altar + "Main/Mid/List/Grid/4");
            Assert.Equal("骑士", BootedGame.Label("MainUI/AltarHeroPanel/EventReceiver/Role/Name/NameLabel"));
            Assert.Equal("icon_x", NGUIScreen.Find("MainUI/AltarHeroPanel/EventReceiver/Role/Stars/1").GetComponent<UISprite>().spriteName);
            Assert.Equal("旋风斩", BootedGame.Label(Hero + "SkillLevelUp/SkillInfo/NameLabel"));
            Click(Hero + "PackageTable/1");
            Assert.Equal("0/30", BootedGame.Label(Hero + "HeroStarUp/NumLabel"));
            Assert.Equal("哥布林首领", BootedGame.Label(Hero + "HeroStarUp/MapInfo/0/NameLabel"));
            Click(Hero + "HeroStarUp/MapInfo/0");                // where his souls drop: the chapter map at that map
            Assert.Equal("第一章", BootedGame.Label("MainUI/DungeonPanel/EventReceiver/Main/Titletext"));
            Assert.True(NGUIScreen.Find("MainUI/DungeonPanel/EventReceiver/Main/Monsterlist/2").transform.FindChild("Arrows").gameObject.activeSelf);
            Click("MainUI/DungeonPanel/EventReceiver/Main/Close");
            Click(Hero + "PackageTable/2");
            Assert.Equal("1500", BootedGame.Label(Hero + "DetailProperty/List/Grid/Content/BaseProperty/Hp/Property"));
            Click(Hero + "CloseButton");
            Assert.Null(NGUIScreen.Find(Hero + "CloseButton"));
            BootedGame.Run(1.2f);                                // back on the altar, which takes clicks again
            Click(Altar + "Main/Right/WorshipButton");
            Assert.Equal("2700", BootedGame.Label(Altar + "Worship/Ten/TenLabel/Label"));
            Click(Altar + "Worship/Black");
        }
        finally
        {
            UIManager.ClosePanel<AltarHeroPanel>();
            CloseAltar();
        }
    }

    [Fact]
    public void TenGoldCallsAskForTheGoldAndForCallsLeftToday()
    {
        int paidCalls = PlayerInfo.Instance.Herocalltimes_Gold_Nofree, gold = PackageSys.GetGold(), coins = PackageSys.GetCoins();
        OpenAltar();
        try
        {
            Click(Altar + "Main/Left/PrayButton");
            Assert.Equal("今日剩余次数： 10/10", BootedGame.Label(Altar + "Pray/PrayTime"));
            Click(Altar + "Pray/Ten/BuyButton");                 // 90000 gold
            Assert.Equal("金币不足，是否购买金币？", Text("Global/Anchor/UINotice/Label"));
            Click("Global/Anchor/UINotice/Cancel");

            // with the gold: the ten slots show ten of the eleven prizes, then the confirmation
            PackageSys.SetMoney(90000, coins);
            Click(Altar + "Pray/Ten/BuyButton");
            BootedGame.RunUntil(() => NGUIScreen.Find(Draw + "ConfirmButton") != null, 20f);
            Assert.Equal("骑士之魂X1", BootedGame.Label(Draw + "DrawTenHeroContent/9/Name"));
            Click(Draw + "ConfirmButton");

            PlayerInfo.Instance.Herocalltimes_Gold_Nofree = 1;    // ten more than the 10 of VIP 0
            BootedGame.Run(0.1f);
            Click(Altar + "Pray/Ten/BuyButton");
            Assert.Equal("今日祈祷次数已用完", Text("Global/NoticeBar"));
            Click(Altar + "Pray/Black");
        }
        finally
        {
            PlayerInfo.Instance.Herocalltimes_Gold_Nofree = paidCalls;
            PackageSys.SetMoney(gold, coins);
            CloseAltar();
        }
    }
}
