using Xunit;

// Hero details, star-up (HeroStarUpPanel): a map that drops the hero's soul stones opens the dungeon's chapter map
// with an arrow at that map.
[Collection("city")]
public class HeroDropMapTests
{
    const string Main = "MainUI/HeroDetailsPanel/EventReceiver/MainProperty/";
    const string Dungeon = "MainUI/DungeonPanel/EventReceiver/Main/";

    static void Click(string path)
    {
        Assert.True(UICamera.Click(NGUIScreen.Find(path)), path);
        BootedGame.Run(0.5f);
    }

    [Fact]
    public void ADropMapOpensTheChapterAtThatMap()
    {
        Global.CreateNovice();
        UICityManager.Instance.ShowHeroDetailsPanel(0);
        BootedGame.Run(0.5f);
        Click(Main + "PackageTable/3");
        try
        {
            Assert.Equal("哥布林首领", BootedGame.Label(Main + "HeroStarUp/MapInfo/0/NameLabel"));
            Click(Main + "HeroStarUp/MapInfo/0");
            BootedGame.RunUntil(() => BootedGame.Label(Dungeon + "Titletext") != "", 5f);
            Assert.Equal("第一章", BootedGame.Label(Dungeon + "Titletext"));
            Assert.True(NGUIScreen.Find(Dungeon + "Monsterlist/2").transform.FindChild("Arrows").gameObject.activeSelf);   // 哥布林首领
        }
        finally
        {
            UIManager.ClosePanel<DungeonPanel>();
            UIManager.ClosePanel<HeroDetailsPanel>();
            BootedGame.Run(0.5f);
        }
    }
}
