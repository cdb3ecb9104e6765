using proto;
using Xunit;

// Paid actions: Global.Consumption checks the price of the reference data against the player's currency before it
// asks the server (PlayerSys.Consumption), and shows the server's refusal with its failure event
// (replies/sample/paid.txt: clearing the rune forge's wait, ForgeCd, is refused).
[Collection("city")]
public class PaidActionTests
{
    [Fact]
    public void TooFewDiamondsShowTheNoticeAndAskNothing()
    {
        int failed = 0;
        System.Action<int> onFail = type => failed++;
        PlayerSys.EventOnConsumptionFail += onFail;
        try
        {
            // the HUD's energy price (UICityManager reads consumption 3) is the one Global.Consumption checks
            Assert.Equal(50, GlobalConfig.GetConsumptionReference((int)C2SConsumption.MainType.Energy, 1).amount);

            // the second clearing costs 5000 diamonds; the player has 880
            Assert.False(Global.CheckConsumption(C2SConsumption.MainType.ForgeCd, 2, 1, 0, 0, 0, false));
            Global.Consumption(C2SConsumption.MainType.ForgeCd, true, 2);
            BootedGame.Run(1f);
            Assert.EndsWith("钻石不足，是否前往充值？", BootedGame.Label("Global/NoticeBar"));
            Assert.Equal(0, failed);
        }
        finally
        {
            PlayerSys.EventOnConsumptionFail -= onFail;
        }
    }

    [Fact]
    public void TheServersRefusalShowsItsReasonAndRaisesTheFailure()
    {
        int failedType = 0;
        System.Action<int> onFail = type => failedType = type;
        PlayerSys.EventOnConsumptionFail += onFail;
        try
        {
            // the first clearing costs 10 diamonds: the request goes out
            Assert.True(Global.CheckConsumption(C2SConsumption.MainType.ForgeCd, 1, 1, 0, 0, 0, false));
            Global.Consumption(C2SConsumption.MainType.ForgeCd, true, 1);
            BootedGame.RunUntil(() => failedType != 0, 10f);
            Assert.Equal((int)C2SConsumption.MainType.ForgeCd, failedType);
            Assert.EndsWith("符文熔炉没有在冷却", BootedGame.Label("Global/NoticeBar"));
        }
        finally
        {
            PlayerSys.EventOnConsumptionFail -= onFail;
        }
    }
}
