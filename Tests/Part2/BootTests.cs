using Xunit;

// The program's start: UpdateResource -> Global -> loading -> login (reference data, login request, snapshot)
// -> loading -> city, through the game's own joins, on the stand-ins.
[Collection("city")]
public class BootTests
{
    [Fact]
    public void BootEndsInTheCityHudWithThePlayerFromTheServer()
    {
        Assert.Equal("艾莉娅", BootedGame.Label("MainUI/BasePanel/Top_Anchor/Tweener/PlayerInfo/Name"));
        Assert.Equal("12", BootedGame.Label("MainUI/BasePanel/Top_Anchor/Tweener/PlayerInfo/Lv"));
        Assert.Equal("52000", BootedGame.Label("MainUI/InfoPanel/Top_Anchor/Tweener/GoldInfo/Gold"));
        Assert.Equal("880", BootedGame.Label("MainUI/InfoPanel/Top_Anchor/Tweener/CoinsInfo/Coins"));
        Assert.Equal("75 / 82", BootedGame.Label("MainUI/InfoPanel/Top_Anchor/Tweener/EnergyInfo/Energy"));
        Assert.Equal(proto.MapReference.MainTown.res_id.ToString(), UnityEngine.Application.loadedLevelName);
    }
}
