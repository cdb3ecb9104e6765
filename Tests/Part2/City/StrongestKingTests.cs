using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Strongest king: the city building opens StrongestKingPanel from level 25 (NoviceGuideDef KingOfTheWar); on a
// weekday it shows the player's record and asks the server (230 -> 231, stubs/GameServer/replies/sample/sking.txt) for
// last week's top four (StrongestKingPage, whose heads show a player's team), worship, the ranking
// (StrongestKingRanking), the award tabs (StrongestKingAward); Fight goes through FormationPanel to the match, within
// the opening hours (opentime f_type 9) and while challenges are left.
[Collection("city")]
public class StrongestKingTests
{
    const string Panel = "MainUI/StrongestKingPanel/EventReceiver/";
    const string Tip = "MainUI/TopPanel/DefenceRolesTip/";

    static void Click(string path)
    {
        UICamera.Click(NGUIScreen.Find(path));
        BootedGame.Run(0.2f);
    }

    // The labels at this path under each row of a list grid.
    static List<string> Rows(string grid, string label)
    {
        List<string> rows = new List<string>();
        foreach (Transform row in NGUIScreen.Find(Panel + grid).transform)
        {
            rows.Add(row.Find(label).GetComponent<UILabel>().text);
        }
        return rows;
    }

    // A touch on the strongest king's building (the city's camera takes touches a moment after the city shows).
    static void TapBuilding()
    {
        BootedGame.Run(1f);
        PlayerLoop.PointAt("FuncBuilding", "1");
        UICamera.Click(null);
    }

    static void OpenAtLevel25(Action test)
    {
        int level = PlayerInfo.Instance.Level, before = PlayerInfo.Instance.before_level;
        PlayerInfo.Instance.Level = PlayerInfo.Instance.before_level = 25;
        try
        {
            TapBuilding();
            BootedGame.RunUntil(() => BootedGame.Label(Panel + "StrongestKingPage/Players/0/Name") == "雷恩");
            test();
        }
        finally
        {
            PlayerInfo.Instance.Level = level;
            PlayerInfo.Instance.before_level = before;
            UIManager.ClosePanel<FormationPanel>();
            UIManager.ClosePanel<StrongestKingPanel>();
            BootedGame.Run(0.3f);
        }
    }

    [Fact]
    public void BuildingOpensThePlayersRecordAndLastWeeksKingsToWorship()
    {
        OpenAtLevel25(() =>
        {
            Assert.Equal("四强", BootedGame.Label(Panel + "Main/Information/BestDivision"));
            Assert.Equal("icon_Badge_2", NGUIScreen.Find(Panel + "Main/Information/Division").GetComponent<UISprite>().spriteName);
            Assert.Equal("15名", BootedGame.Label(Panel + "Main/Information/YesterdayRank"));
            Assert.Equal(StrongestKingSys.Points.ToString(), BootedGame.Label(Panel + "Main/Information/StrongKingPoint"));
            Assert.Equal(StrongestKingSys.WinTimes + "/" + StrongestKingSys.AllTimes, BootedGame.Label(Panel + "Main/Information/AllWinTimes"));
            Assert.Equal((3 - StrongestKingSys.Times) + "/3", BootedGame.Label(Panel + "Main/Information/ChallengeTimes"));
            Assert.EndsWith("秒后开始争霸", BootedGame.Label(Panel + "Main/Time"));   // counts down to Sunday's first round
            Assert.Equal("head_103", NGUIScreen.Find(Panel + "StrongestKingPage/Players/1/Icon").GetComponent<UISprite>().spriteName);

            Click(Panel + "StrongestKingPage/Players/1");        // a top-four head: that player's team
            BootedGame.RunUntil(() => BootedGame.Label(Tip + "Name") == "赛琳娜");
            Assert.Equal("30", BootedGame.Label(Tip + "Roles/0/Level"));
            Assert.Null(NGUIScreen.Find(Tip + "Roles/1"));
            Click(Tip + "Background");

            Click(Panel + "StrongestKingPage/Worship");
            BootedGame.RunUntil(() => BootedGame.Label("MainUI/TopPanel/PrizeNotice/Awards/0/Num") == "2000");
            Assert.Equal("icon_jb", NGUIScreen.Find("MainUI/TopPanel/PrizeNotice/Awards/0/Icon").GetComponent<UISprite>().spriteName);
            Assert.Null(NGUIScreen.Find(Panel + "StrongestKingPage/Worship"));
            Click("MainUI/TopPanel/PrizeNotice/ConfirmButton");

            Click(Panel + "Main/CloseButton");
            Assert.Null(NGUIScreen.Find(Panel + "Main/CloseButton"));
        });
    }

    [Fact]
    public void BelowLevel25TheBuildingShowsTheNotice()
    {
        TapBuilding();
        BootedGame.Run(0.2f);
        Assert.EndsWith("王者之战25级开放", BootedGame.Label("Global/NoticeBar"));
        Assert.Null(NGUIScreen.Find(Panel + "Main/CloseButton"));
    }

    [Fact]
    public void RankingRowsShowTheirPlayersTeam()
    {
        OpenAtLevel25(() =>
        {
            Click(Panel + "Main/UpButton");
            BootedGame.RunUntil(() => NGUIScreen.Find(Panel + "Ranking/CloseButton") != null && Rows("Ranking/List/Grid", "Name").Count == 3);
            Assert.Equal(new[] { "雷恩", "赛琳娜", "杜克" }, Rows("Ranking/List/Grid", "Name"));
            Assert.Equal(new[] { "2400", "2210", "1980" }, Rows("Ranking/List/Grid", "Point/Label"));

            UICamera.Click(NGUIScreen.Find(Panel + "Ranking/List/Grid").transform.GetChild(0).Find("Hero").gameObject);
            BootedGame.RunUntil(() => BootedGame.Label(Tip + "Name") == "雷恩");
            Assert.Equal("28", BootedGame.Label(Tip + "Roles/0/Level"));
            Assert.Equal("27", BootedGame.Label(Tip + "Roles/1/Level"));
            Click(Tip + "Background");
            Click(Panel + "Ranking/CloseButton");
            Assert.Null(NGUIScreen.Find(Panel + "Ranking/CloseButton"));
        });
    }

    [Fact]
    public void AwardTabsListTheScoreRanksAndTheFinalsDivisions()
    {
        OpenAtLevel25(() =>
        {
            Click(Panel + "Main/ExchangeButton");
            Assert.Equal(new[] { "积分第1名", "积分第2-10名", "积分第11-100名" }, Rows("Award/List/Grid", "Ranking"));
            Assert.Equal("50000", NGUIScreen.Find(Panel + "Award/List/Grid").transform.GetChild(0).Find("Items/1/Num").GetComponent<UILabel>().text);

            Click(Panel + "Award/PackageTable/1");
            Assert.Equal(new[] { "最强王者", "四强", "八强", "十六强", "二十四强", "三十二强" }, Rows("Award/List/Grid", "Ranking"));
            Transform king = NGUIScreen.Find(Panel + "Award/List/Grid").transform.GetChild(0);
            Assert.Equal("icon_zqwz", king.Find("Items/1/Icon").GetComponent<UISprite>().spriteName);
            Assert.Equal("item_2001", king.Find("Items/2/Icon").GetComponent<UISprite>().spriteName);
            Assert.Equal("button_2_1", NGUIScreen.Find(Panel + "Award/PackageTable/1/Background").GetComponent<UISprite>().spriteName);
            Click(Panel + "Award/Background");
            Assert.Null(NGUIScreen.Find(Panel + "Award/PackageTable/1"));
        });
    }

    [Fact]
    public void FightIsRefusedOutsideTheHoursAndWhenTheChallengesAreUsedElseTheMatchIsFoughtAndComesBackHere()
    {
        DateTime now = Global.GetServerTime();
        int times = StrongestKingSys.Times;
        OpenAtLevel25(() =>
        {
            try
            {
                Click(Panel + "Main/FightButton");
                // the strongest-king team of the login snapshot (skingroles)
                Assert.Equal("head_103", NGUIScreen.Find("MainUI/FormationPanel/EventReceiver/Formation/Player/2/Hero/Icon").GetComponent<UISprite>().spriteName);

                Global.SetServerTime(now.Date.AddHours(10));
                Click("MainUI/FormationPanel/EventReceiver/Formation/Fight");
                Assert.EndsWith("王者之战每天12点至14点、19点至21点开放", BootedGame.Label("Global/NoticeBar"));

                Global.SetServerTime(now.Date.AddHours(13));
                StrongestKingSys.Times = 3;
                Click("MainUI/FormationPanel/EventReceiver/Formation/Fight");
                Assert.EndsWith("今日挑战次数已用完", BootedGame.Label("Global/NoticeBar"));
                Assert.False(PVPManager.Instance.IsMatching);

                // within them, with a challenge left: the match (map 4201), the fight, and back to this panel
                StrongestKingSys.Times = 2;
                Click("MainUI/FormationPanel/EventReceiver/Formation/Fight");
                BootedGame.FightToTheEnd("DungeonUI/CombatEvaluation/Buttons/Exit");
                Assert.True(BattleSys.CurrentMap.IsStrongestKing());
                Click("DungeonUI/CombatEvaluation/Buttons/Exit");
                BootedGame.RunUntil(() => BootedGame.Shown(Panel + "Main/FightButton"));
            }
            finally
            {
                Global.SetServerTime(now);
                StrongestKingSys.Times = times;
                PVPManager.Instance.LoginOutPVP();
                PVPManager.Instance.IsMatching = false;
                Global.gLastWindType = LastWindowType.None;
            }
        });
    }
}
