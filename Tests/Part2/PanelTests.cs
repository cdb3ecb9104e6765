using UnityEngine;
using Xunit;

// A first-commit panel in the running city, opened through UIManager.ShowPanel<T>: its data on the screen dump,
// a click reaching its handler, and its close.
[Collection("city")]
public class PanelTests
{
    const string Main = "MainUI/OptionPanel/EventReceiver/Main";

    [Fact]
    public void OptionPanelShowsThePlayerTakesAClickAndCloses()
    {
        UIManager.ShowPanel<OptionPanel>();
        BootedGame.Run(0.2f);
        Assert.Equal("艾莉娅", BootedGame.Label(Main + "/Name"));
        Assert.Equal(PlayerSys.GetExp() + " / 2600", BootedGame.Label(Main + "/Property/Exp"));   // 350 at login, more after a won fight
        Assert.Null(NGUIScreen.Find("MainUI/OptionPanel/EventReceiver/ChangeHeadIcon"));

        UICamera.Click(NGUIScreen.Find(Main + "/ChangePhoto"));
        BootedGame.Run(0.2f);
        Assert.NotNull(NGUIScreen.Find("MainUI/OptionPanel/EventReceiver/ChangeHeadIcon"));

        UIManager.ClosePanel<OptionPanel>();
        BootedGame.Run(0.2f);
        Assert.Null(NGUIScreen.Find(Main + "/Name"));
        Assert.Equal("艾莉娅", BootedGame.Label("MainUI/BasePanel/Top_Anchor/Tweener/PlayerInfo/Name"));
    }
}
