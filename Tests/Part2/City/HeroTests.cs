using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Heroes: the hero list (DragRolePanel) from the HUD's hero button, and the hero details (HeroDetailsPanel) with its
// property sheet, exp potions, skill level-up, star-up and grade advance; each request answered by the stand-in
// server (replies/sample/heroes.txt) and shown.
[Collection("city")]
public class HeroTests
{
    const string List = "MainUI/DragRolePanel/EventReceiver/List/Grid/";
    const string Role = "MainUI/HeroDetailsPanel/EventReceiver/Role/";
    const string Main = "MainUI/HeroDetailsPanel/EventReceiver/MainProperty/";

    static void Click(string path)
    {
        Assert.True(UICamera.Click(NGUIScreen.Find(path)), path);
        BootedGame.Run(0.5f);
    }

    // The hero list's join: a row's click shows the hero of that role index.
    static void OpenHero(int roleIndex, int tab)
    {
        UICityManager.Instance.ShowHeroDetailsPanel(roleIndex);
        BootedGame.Run(0.5f);
        Click(Main + "PackageTable/" + tab);
    }

    static void CloseHero()
    {
        Click(Main + "CloseButton");
        Assert.Null(NGUIScreen.Find(Role + "Name/NameLabel"));
    }

    [Fact]
    public void HeroListSortsByLevelAndARowOpensItsHero()
    {
        Click("MainUI/BasePanel/Bottom_Anchor/Tweener/Buttons/ButtonsPosition/HeroButton");
        Assert.Equal("剑士", BootedGame.Label(List + "0/Name"));
        Assert.Equal("Lv 12", BootedGame.Label(List + "0/RoleIcon/Level"));
        Assert.Equal("弓手", BootedGame.Label(List + "1/Name"));
        Assert.Equal("战斗力    1180", BootedGame.Label(List + "1/Fighting/Label"));
        Assert.Equal("法师", BootedGame.Label(List + "2/Name"));

        Click(List + "1");
        Assert.Equal("弓手", BootedGame.Label(Role + "Name/NameLabel"));
        Assert.Equal("10", BootedGame.Label(Role + "LvBar/LvLabel"));
        Assert.Equal("1180", BootedGame.Label(Role + "FightCapacity/NumLabel"));

        CloseHero();
        Click("MainUI/DragRolePanel/EventReceiver/CloseButton");
        Assert.Null(NGUIScreen.Find(List + "0"));
    }

    [Fact]
    public void ListOrderIsLevelThenStarAndRedDotIsSoulStonesForTheNextStar()
    {
        ClientRole knight = new ClientRole();
        knight.ReadFromReference(GlobalConfig.GetRoleReference(101));
        ClientRole archer = new ClientRole();
        archer.ReadFromReference(GlobalConfig.GetRoleReference(102));
        archer.Star = 2;
        List<ClientRole> roles = new List<ClientRole> { knight, archer };
        roles.Sort(new RoleListCompare());
        Assert.Same(archer, roles[0]);
        knight.Level = 2;
        roles.Sort(new RoleListCompare());
        Assert.Same(knight, roles[0]);

        // the bag holds the knight's soul stones (10 make his second star), none of the archer's
        knight.Star = 1;
        Assert.True(Global.CheckHintSoulStone(knight));
        archer.Star = 1;
        Assert.False(Global.CheckHintSoulStone(archer));
    }

    [Fact]
    public void PropertySheetShowsStatsAndAnExpPotionLevelsTheHeroUp()
    {
        OpenHero(2, 1);
        Assert.Equal("小经验药水", BootedGame.Label(Main + "HeroLevelUp/Potions/0/Name"));

        Click(Main + "HeroLevelUp/Potions/0");
        BootedGame.Run(1f);
        Assert.Equal("9", BootedGame.Label(Role + "LvBar/LvLabel"));
        Assert.Equal("20 / 1800", BootedGame.Label(Role + "LvBar/Exp"));
        Assert.Equal("1040", BootedGame.Label(Role + "FightCapacity/NumLabel"));
        Assert.Equal("4", BootedGame.Label(Main + "HeroLevelUp/Potions/0/Num"));

        // level 9, two stars: (800 + 8 * 80) * (10000 + 1000) / 10000
        Click(Main + "PackageTable/4");
        Assert.StartsWith("1584", BootedGame.Label(Main + "DetailProperty/List/Grid/Content/BaseProperty/Hp/Property"));
        Assert.Equal("法术输出，群体伤害", BootedGame.Label(Main + "DetailProperty/Comment"));
        CloseHero();
    }

    [Fact]
    public void SkillLevelUpShowsTheNewLevelAndNotPastTheHeroLevel()
    {
        OpenHero(0, 0);
        Assert.Equal("旋风斩", BootedGame.Label(Main + "SkillLevelUp/SkillInfo/NameLabel"));
        Assert.Equal("400", BootedGame.Label(Main + "SkillLevelUp/GoldIcon/PriceLabel"));
        PackageSys.SetMoney(400, PackageSys.GetCoins());    // exactly the price is enough
        Click(Main + "SkillLevelUp/SkillLevelupButton");
        Assert.Equal("Lv.4", BootedGame.Label(Main + "SkillLevelUp/SkillInfo/LevelLabel"));
        Assert.Equal("500", BootedGame.Label(Main + "SkillLevelUp/GoldIcon/PriceLabel"));
        CloseHero();

        // the archer's first skill is at his level (10) already
        OpenHero(1, 0);
        Click(Main + "SkillLevelUp/SkillLevelupButton");
        Assert.EndsWith("技能等级不能超过英雄等级", BootedGame.Label("Global/NoticeBar"));
        Assert.Equal("Lv.10", BootedGame.Label(Main + "SkillLevelUp/SkillInfo/LevelLabel"));
        CloseHero();
    }

    [Fact]
    public void StarUpUsesSoulStonesAndWithoutThemSaysSo()
    {
        OpenHero(0, 3);
        Click(Main + "HeroStarUp/StarupButton");
        BootedGame.Run(2.5f);
        Assert.Equal("icon_x", NGUIScreen.Find(Role + "Stars/1").GetComponent<UISprite>().spriteName);
        Assert.Equal("22/30", BootedGame.Label(Main + "HeroStarUp/NumLabel"));
        Assert.Equal("哥布林首领", BootedGame.Label(Main + "HeroStarUp/MapInfo/0/NameLabel"));
        // 12 souls left of the 20 that the third star takes
        Click(Main + "HeroStarUp/StarupButton");
        Assert.EndsWith("灵魂石不足，无法升星", BootedGame.Label("Global/Anchor/UINotice/Label"));
        Click("Global/Anchor/UINotice/Ok");
        CloseHero();

        OpenHero(1, 3);
        Assert.Equal("0/10", BootedGame.Label(Main + "HeroStarUp/NumLabel"));
        Click(Main + "HeroStarUp/StarupButton");
        Assert.EndsWith("灵魂石不足，无法升星", BootedGame.Label("Global/Anchor/UINotice/Label"));
        Click("Global/Anchor/UINotice/Ok");
        CloseHero();
    }

    [Fact]
    public void AdvanceUsesTheRunesAndWithoutThemSaysSo()
    {
        OpenHero(0, 2);
        Click(Main + "HeroAdvance/HeroUpgradeButton");
        BootedGame.Run(1f);
        Assert.Equal("1800", BootedGame.Label(Role + "FightCapacity/NumLabel"));
        Assert.Equal("rune_gj_0", NGUIScreen.Find(Role + "Runes/0/Icon").GetComponent<UISprite>().spriteName);
        CloseHero();

        // the mage's rune slot is empty
        OpenHero(2, 2);
        Click(Main + "HeroAdvance/HeroUpgradeButton");
        Assert.EndsWith("镶嵌全部符文后才能进阶", BootedGame.Label("Global/NoticeBar"));
        CloseHero();
    }
}
