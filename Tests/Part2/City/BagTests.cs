using UnityEngine;
using Xunit;

// The bag (DragPackagePanel) from the HUD's bag button: items by type, an item's details, opening a gift bag and
// selling several of an item, each answered by the stand-in server (replies/sample/bag.txt) and shown.
[Collection("city")]
public class BagTests
{
    const string Bag = "MainUI/DragPackagePanel/EventReceiver/";
    const string Grid = Bag + "Items/List/Grid(Clone)/";
    const string Info = Bag + "Property/Content/Information/";

    static void Click(string path)
    {
        Assert.True(UICamera.Click(NGUIScreen.Find(path)), path);
        BootedGame.Run(0.5f);
    }

    static void OpenBag(int tab)
    {
        Click("MainUI/BasePanel/Bottom_Anchor/Tweener/Buttons/ButtonsPosition/PackageButton");
        Click(Bag + "Items/PackageTable/" + tab);
    }

    static void CloseBag()
    {
        Click(Bag + "CloseButton");
        Assert.Null(NGUIScreen.Find(Info + "NameLabel"));
    }

    // Clicks the cell that shows the item of that name and checks the details show it.
    static void Select(string name)
    {
        for (int i = 0; i < 16; i++)
        {
            if (BootedGame.Label(Grid + i + "/Name") == name)
            {
                Click(Grid + i);
                Assert.Equal(name, BootedGame.Label(Info + "NameLabel"));
                return;
            }
        }
        Assert.True(false, name + " is not in the bag");
    }

    [Fact]
    public void TabsShowTheirTypesAndAGiftBagOpens()
    {
        OpenBag(1);
        Assert.Equal("剑士之魂", BootedGame.Label(Grid + "0/Name"));
        Assert.Null(NGUIScreen.Find(Grid + "1/Name"));

        Click(Bag + "Items/PackageTable/3");
        Select("金币袋");
        Assert.Equal("打开获得1000金币", BootedGame.Label(Info + "IntroductionContent"));
        Assert.Equal("使用", BootedGame.Label(Info + "SaleButton/Label"));
        Click(Info + "SaleButton");
        BootedGame.Run(0.5f);
        Assert.Equal("1", BootedGame.Label(Info + "NumLabel"));
        Assert.Equal("53000", BootedGame.Label("MainUI/InfoPanel/Top_Anchor/Tweener/GoldInfo/Gold"));

        // the big chest opens from level 20 (the player is 12)
        Select("勇者宝箱");
        Click(Info + "SaleButton");
        Assert.EndsWith("等级不足，无法使用", BootedGame.Label("Global/NoticeBar"));
        Assert.Equal("1", BootedGame.Label(Info + "NumLabel"));
        CloseBag();
    }

    [Fact]
    public void SellingSeveralCountsTheirPriceAndTakesThemAway()
    {
        OpenBag(3);
        Select("体力药剂");
        Assert.Equal("出售", BootedGame.Label(Info + "SaleButton/Label"));
        Click(Info + "SaleButton");
        Assert.Equal("1/2", BootedGame.Label(Bag + "Secondsell/SellNum"));
        Assert.Equal("20", BootedGame.Label(Bag + "Secondsell/Allsellprize"));
        Click(Bag + "Secondsell/AddButton");
        Click(Bag + "Secondsell/AddButton");
        Assert.Equal("2/2", BootedGame.Label(Bag + "Secondsell/SellNum"));
        Assert.Equal("40", BootedGame.Label(Bag + "Secondsell/Allsellprize"));

        Click(Bag + "Secondsell/SureButton");
        BootedGame.Run(0.5f);
        Assert.Null(NGUIScreen.Find(Bag + "Secondsell/SellNum"));
        for (int i = 0; i < 16; i++)
        {
            Assert.NotEqual("体力药剂", BootedGame.Label(Grid + i + "/Name"));
        }
        Assert.Equal("52040", BootedGame.Label("MainUI/InfoPanel/Top_Anchor/Tweener/GoldInfo/Gold"));
        CloseBag();
    }
}
