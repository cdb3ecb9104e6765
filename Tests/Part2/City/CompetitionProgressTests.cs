using UnityEngine;
using Xunit;
using static BootedGame;

// The strongest-king tournament's progress (CompetitionProgress inside StrongestKingPanel, the city's strongest-king
// building, level 25): on Sundays the panel asks for this week's groups (C2SSKingRank op 4) and the bracket shows the
// player's group, who won each fight and the round (replies/sample/competition.txt: two rounds played, process 3).
[Collection("city")]
public class CompetitionProgressTests
{
    const string Progress = "MainUI/StrongestKingPanel/EventReceiver/CompetitionProgress/";

    static bool Line(string path)
    {
        return NGUIScreen.Find(Progress + "8Players").transform.Find(path).gameObject.activeSelf;
    }

    [Fact]
    public void OnSundayTheBracketShowsThePlayersGroupAndWhoWentOn()
    {
        int level = PlayerSys.GetLevel();
        Global.SetServerTime(Global.GetServerTime().AddDays(1));    // the sample's Saturday -> Sunday
        PlayerInfo.Instance.Level = 25;
        try
        {
            StoreTests.TapBuilding("1", "MainUI/StrongestKingPanel/EventReceiver/Main/CloseButton");
            BootedGame.RunUntil(() => BootedGame.Label(Progress + "8Players/7/Hero/Name") != "", 10f);

            // she is in group A, whose tab is chosen
            Assert.Equal("小组决赛", BootedGame.Label(Progress + "Progress"));
            Assert.Equal("button_1_1", NGUIScreen.Find(Progress + "Table/0/Background").GetComponent<UISprite>().spriteName);
            Assert.Equal("button_1_2", NGUIScreen.Find(Progress + "Table/1/Background").GetComponent<UISprite>().spriteName);
            string[] groupA = { "艾莉娅", "贝蒂", "卡尔", "黛娜", "艾文", "菲奥", "格林", "海伦" };
            for (int i = 0; i < groupA.Length; i++)
            {
                Assert.Equal(groupA[i], BootedGame.Label(Progress + "8Players/" + i + "/Hero/Name"));
            }
            Assert.Equal("head_101", NGUIScreen.Find(Progress + "8Players/0/Hero/Icon").GetComponent<UISprite>().spriteName);
            // first round: 艾莉娅, 黛娜, 艾文, 海伦 won; second round: 艾莉娅 and 海伦; the group final is to come
            Assert.True(Line("0/Line") && Line("3/Line") && Line("4/Line") && Line("7/Line"));
            Assert.False(Line("1/Line") || Line("2/Line") || Line("5/Line") || Line("6/Line"));
            Assert.True(Line("01") && Line("67"));
            Assert.False(Line("23") || Line("45") || Line("Final1") || Line("Final2"));

            Click(Progress + "Table/1");
            Assert.Equal("伊恩", BootedGame.Label(Progress + "8Players/0/Hero/Name"));
            Assert.False(Line("0/Line"));
            Assert.True(Line("1/Line"));

            // the final four are not drawn before process 4
            Click(Progress + "Table/4");
            Assert.EndsWith("四强赛尚未开始", BootedGame.Label("Global/NoticeBar"));
            Assert.Equal("伊恩", BootedGame.Label(Progress + "8Players/0/Hero/Name"));
            Assert.Null(NGUIScreen.Find(Progress + "4Players/0/Hero/Name"));
            // nor do the 10-second refreshes bring the notice back: she stays on group B
            Run(2.1f);
            for (int i = 0; i < 110; i++)
            {
                Run(0.1f);
                Assert.DoesNotContain("四强赛尚未开始", NGUIScreen.Dump());
            }
        }
        finally
        {
            if (NGUIScreen.Find("MainUI/StrongestKingPanel/EventReceiver/Main/CloseButton") != null)
            {
                Click("MainUI/StrongestKingPanel/EventReceiver/Main/CloseButton");
            }
            PlayerInfo.Instance.Level = level;
            Global.SetServerTime(Global.GetServerTime().AddDays(-1));
        }
    }
}
