using UnityEngine;
using Xunit;

// Strongholds: a chapter's stronghold box in DungeonPanel (StrongHoldInformation: what it yields, the time to the
// next harvest, the gold gathered so far, the 15-star chest) for the sample's chapter 1, whose stronghold 3009 yields
// gold (map_reward_res awardtype 5) every hour (cdtime) and is harvested next at the snapshot's tick (30 minutes on).
// The city's stronghold markers (UIStrongHold) and the harvest by touching a chapter need the scene's "stage"
// children, which the missing scene art does not give.
[Collection("city")]
public class StrongHoldTests
{
    const string Box = "MainUI/DungeonPanel/EventReceiver/Main/Information/StrongHoldInformation/";

    [Fact]
    public void AChapterStrongholdShowsItsYieldItsNextHarvestAndItsStarChest()
    {
        Global.CreateNovice();
        UIManager.ShowPanel<DungeonPanel>(GlobalConfig.GetSectionReference(10));
        try
        {
            BootedGame.RunUntil(() => BootedGame.Label(Box + "Title") != "");
            Assert.Equal("据点每小时产出金币", BootedGame.Label(Box + "Title"));
            Assert.Equal("icon_jb", NGUIScreen.Find(Box + "Hid/Coin/ProductionIcon").GetComponent<UISprite>().spriteName);
            Assert.Matches(@"^00:[0-3]\d:\d\d$", BootedGame.Label(Box + "Hid/Coin/Time"));
            Assert.False(StrongHoldSys.CanReceive(10));
            int gathered = int.Parse(BootedGame.Label(Box + "Hid/Coin/CoinLabel"));
            Assert.InRange(gathered, 1, StrongHoldSys.GetAllAwardNum(GlobalConfig.GetSectionReference(10), 1) - 1);

            // 3 of 15 stars: the chest stays shut
            Assert.True(UICamera.Click(NGUIScreen.Find(Box + "Box")));
            BootedGame.Run(0.3f);
            Assert.Equal("本章获得15星可领取宝箱", NGUIText.StripSymbols(BootedGame.Label("Global/NoticeBar")));
        }
        finally
        {
            UIManager.ClosePanel<DungeonPanel>();
            BootedGame.Run(0.3f);
        }
    }
}
