using Xunit;

// Equipment and runes: a hero's equipment slot in HeroDetailsPanel opens EquipUpgradePanel with the next level's
// stats and materials, a rune slot opens RuneCompoundPanel (compose a rune from fragments, then set it); each
// request answered by the stand-in server (replies/sample/heroes.txt) and shown.
[Collection("city")]
public class EquipmentTests
{
    const string Role = "MainUI/HeroDetailsPanel/EventReceiver/Role/";
    const string Upgrade = "MainUI/HeroDetailsPanel/EventReceiver/OtherProperty/EquipUpgrade/";
    const string Rune = "MainUI/HeroDetailsPanel/EventReceiver/OtherProperty/RuneCompound/";

    static void Click(string path)
    {
        Assert.True(UICamera.Click(NGUIScreen.Find(path)), path);
        BootedGame.Run(0.5f);
    }

    [Fact]
    public void RefiningUsesTheMaterialsAndNotBeforeTheHeroLevel()
    {
        UICityManager.Instance.ShowHeroDetailsPanel(2);
        BootedGame.Run(0.5f);
        Click(Role + "Equips/0");
        Assert.Equal("橡木法杖", BootedGame.Label(Upgrade + "Equip/Name"));
        Assert.Equal("3/2", BootedGame.Label(Upgrade + "Material/0/Num"));
        Assert.Equal("50", BootedGame.Label(Upgrade + "NextProperty/0"));

        Click(Upgrade + "RefineButton");
        BootedGame.Run(0.5f);
        Assert.Equal("橡木法杖 +1", BootedGame.Label(Upgrade + "Equip/Name"));
        Assert.Equal("1/4", BootedGame.Label(Upgrade + "Material/0/Num"));
        Assert.Equal("60", BootedGame.Label(Upgrade + "NextProperty/0"));

        // the robe's next level asks for a level-10 hero
        Click(Role + "Equips/1");
        Click(Upgrade + "RefineButton");
        Assert.EndsWith("精炼需要英雄等级达到10", BootedGame.Label("Global/NoticeBar"));
        Assert.Equal("学徒法袍 +1", BootedGame.Label(Upgrade + "Equip/Name"));

        Click("MainUI/HeroDetailsPanel/EventReceiver/MainProperty/CloseButton");
        Assert.Null(NGUIScreen.Find(Upgrade + "Equip/Name"));
    }

    [Fact]
    public void EveryHeroComesWithHisEquipmentAndTheTopLevelSaysSo()
    {
        UICityManager.Instance.ShowHeroDetailsPanel(1);
        BootedGame.Run(0.5f);
        Click(Role + "Equips/1");                                   // the archer's robe, at its top level
        Assert.Equal("学徒法袍 +2", BootedGame.Label(Upgrade + "Equip/Name"));
        Click(Role + "Equips/3");                                   // and his boots, the fourth slot
        Assert.Equal("学徒布靴 +2", BootedGame.Label(Upgrade + "Equip/Name"));
        Click(Upgrade + "RefineButton");
        Assert.EndsWith("装备已精炼到最高等级", BootedGame.Label("Global/Anchor/UINotice/Label"));
        Click("Global/Anchor/UINotice/Ok");
        Click("MainUI/HeroDetailsPanel/EventReceiver/MainProperty/CloseButton");
    }

    [Fact]
    public void FragmentsMakeARuneThatTheHeroSetsAndTooFewSaySo()
    {
        UICityManager.Instance.ShowHeroDetailsPanel(1);
        BootedGame.Run(0.5f);
        Click(Role + "Runes/0");
        Assert.Equal("合成", BootedGame.Label(Rune + "Title"));
        Assert.Equal("6/5", BootedGame.Label(Rune + "Material/0/Num"));

        Click(Rune + "CompoundButton");
        BootedGame.Run(0.5f);
        Assert.Equal("镶嵌", BootedGame.Label(Rune + "Title"));
        Assert.Equal("绿色符文", BootedGame.Label(Rune + "Name"));

        Click(Rune + "CompoundButton");
        BootedGame.Run(0.5f);
        Assert.Equal("rune_6001", NGUIScreen.Find(Role + "Runes/0/Icon").GetComponent<UISprite>().spriteName);
        Assert.Equal(6001, PlayerSys.GetRole(1).Runes[0].Id);
        Click("MainUI/HeroDetailsPanel/EventReceiver/MainProperty/CloseButton");

        // one fragment is left: the mage's slot can't be composed
        UICityManager.Instance.ShowHeroDetailsPanel(2);
        BootedGame.Run(0.5f);
        Click(Role + "Runes/0");
        Assert.Equal("1/5", BootedGame.Label(Rune + "Material/0/Num"));
        Click(Rune + "CompoundButton");
        Assert.EndsWith("符文碎片不足，无法合成", BootedGame.Label("Global/Anchor/UINotice/Label"));
        Click("Global/Anchor/UINotice/Ok");
        Click("MainUI/HeroDetailsPanel/EventReceiver/MainProperty/CloseButton");
        Assert.Null(NGUIScreen.Find(Rune + "Title"));
    }
}
