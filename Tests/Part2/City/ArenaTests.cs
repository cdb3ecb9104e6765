using System.Linq;
using UnityEngine;
using Xunit;
using static BootedGame;

// The arena from the city, as a person plays it: the colosseum building's chooser (ChoiceBetweenArenaAndColosseumPanel),
// the arena panel with the player's rank, records and defence team (ArenaSys, handlers 81, 79, 71 joined in
// HttpGameNetwork.Start), the opponents (ArenaListItem) and the rank list, and an attack through FormationPanel into
// the arena map. The server's replies are stubs/GameServer/replies/sample/arena.txt.
[Collection("city")]
public class ArenaTests
{
    const string Main = "MainUI/ArenaPanel/EventReceiver/Main/";
    const string Chooser = "MainUI/ChoiceBetweenArenaAndColosseumPanel/EventReceiver/";

    // A touch on the colosseum building opens the chooser (once the city takes touches: its opening is over).
    public static void OpenChooser()
    {
        Global.CreateNovice();
        BootedGame.RunUntil(() =>
        {
            PlayerLoop.PointAt("FuncBuilding", "2");
            UICamera.Click(null);
            BootedGame.Run(0.2f);
            return Shown(Chooser + "CloseButton");
        });
    }

    static void OpenArena()
    {
        OpenChooser();
        Click(Chooser + "Arena/OkButton");
        BootedGame.RunUntil(() => BootedGame.Label(Main + "Challengers/0/Name") != "" && BootedGame.Label(Main + "Rank") == "128");
    }

    static void CloseArena()
    {
        Click(Main + "CloseButton");
        Click(Chooser + "CloseButton");
        Assert.False(Shown(Chooser + "CloseButton"));
    }

    [Fact]
    public void TheArenaShowsRankOpponentsAndRankListAndAnAttackEntersTheArenaMap()
    {
        int times = ArenaSys.Time;
        try
        {
            OpenArena();
            Assert.Equal("96", BootedGame.Label(Main + "HistoryRank"));
            Assert.Equal(times + "/5", BootedGame.Label(Main + "Times"));
            Assert.Equal(new[] { "霜月", "铁壁", "风行者" }, new[] { 0, 1, 2 }.Select(i => BootedGame.Label(Main + "Challengers/" + i + "/Name")));
            Assert.Equal("11300", BootedGame.Label(Main + "Challengers/1/Point/Label"));   // the sum of its defenders' power
            Assert.Equal("120", BootedGame.Label(Main + "Challengers/1/Ranking/Label"));

            // the rank list, and the defence team of the first
            Click(Main + "RankButton");
            BootedGame.RunUntil(() => BootedGame.Label("MainUI/ArenaPanel/EventReceiver/RankList/List/2/Name") == "霜月");
            Click("MainUI/ArenaPanel/EventReceiver/RankList/List/0");
            BootedGame.RunUntil(() => BootedGame.Label("MainUI/TopPanel/DefenceRolesTip/Name") == "天下第一");
            Assert.Equal("沼泽巨怪", BootedGame.Label("MainUI/TopPanel/DefenceRolesTip/Roles/1/Name"));
            Click("MainUI/TopPanel/DefenceRolesTip/Background");
            Click("MainUI/ArenaPanel/EventReceiver/RankList/CloseButton");
            Click(Main + "RecordButton");
            Assert.Equal("140 -> 128", BootedGame.Label("MainUI/ArenaPanel/EventReceiver/Record/List/1"));
            Click("MainUI/ArenaPanel/EventReceiver/Record/CloseButton");

            // attacking 铁壁: the line-up with the attack team against its defenders, then the arena map
            Click(Main + "Challengers/1/OkButton");
            Assert.Equal("战斗力11300", BootedGame.Label("MainUI/FormationPanel/EventReceiver/Formation/Enemy/Power"));
            Assert.Equal("沼泽巨怪", BootedGame.Label("MainUI/FormationPanel/EventReceiver/Formation/Enemy/1/Hero/Name"));
            Click("MainUI/FormationPanel/EventReceiver/Formation/Fight");
            BootedGame.RunUntil(() => Shown("DungeonUI/BasePanel/Top_Anchor/ActionBar/Enemy/1/Icon"));
            Assert.Equal(BattleType.Arena, BattleSys.CurBattleType);
            Assert.Equal("铁壁", ArenaSys.EnermyName);
            Assert.Equal(2, ArenaSys.Time);                                          // a challenge used
            BootedGame.RunUntil(() => Shown("DungeonUI/CombatFailed/Exit"), 150f);   // both sides played by the AI
            Click("DungeonUI/CombatFailed/Exit");
            BootedGame.RunUntil(() => Shown(Main + "CloseButton"));                  // back in town, the arena again
            Click(Main + "CloseButton");
        }
        finally
        {
            ArenaSys.Time = times;
            foreach (string exit in new[] { "DungeonUI/CombatFailed/Exit", Main + "CloseButton", Chooser + "CloseButton" })
            {
                if (Shown(exit))
                {
                    Click(exit);
                    BootedGame.Run(2f);
                }
            }
        }
    }

    [Fact]
    public void ADefenderRaisesTheDefencePower()
    {
        OpenArena();
        BootedGame.RunUntil(() => BootedGame.Label(Main + "Power") == "1520");       // the server's defence team
        Click(Main + "DefenceButton");
        Click("MainUI/FormationPanel/EventReceiver/Role/List/Grid/102");
        BootedGame.RunUntil(() => ArenaSys.DefenceRoles[1] != null);                 // the server's answer
        Click("MainUI/FormationPanel/EventReceiver/CloseButton");
        Assert.Equal((1520 + PlayerSys.GetRoleByRefid(102).Power).ToString(), BootedGame.Label(Main + "Power"));
        CloseArena();
    }

    [Fact]
    public void NoChallengeLeftOrALevelTooLowShowTheNotices()
    {
        int times = ArenaSys.Time;
        int level = PlayerInfo.Instance.Level;
        try
        {
            OpenArena();
            ArenaSys.Time = 0;
            Click(Main + "Challengers/1/OkButton");
            Assert.Equal("今日竞技场挑战次数已用完", NGUIText.StripSymbols(BootedGame.Label("Global/NoticeBar")));
            Assert.False(Shown("MainUI/FormationPanel/EventReceiver/Formation/Fight"));
            Click(Main + "CloseButton");

            PlayerInfo.Instance.Level = 9;
            Click(Chooser + "Arena/OkButton");
            Assert.Equal("竞技场10级开放", NGUIText.StripSymbols(BootedGame.Label("Global/NoticeBar")));
            Assert.False(Shown(Main + "CloseButton"));
            Click(Chooser + "CloseButton");
        }
        finally
        {
            ArenaSys.Time = times;
            PlayerInfo.Instance.Level = level;
        }
    }

    // No challenge left: Reset asks for the first reset's price (consumption maintype 1) before anything is sent;
    // confirmed, the server gives the 5 challenges back.
    [Fact]
    public void ResetAsksThePriceFirstThenGivesTheChallengesBack()
    {
        int times = ArenaSys.Time;
        int resets = ArenaSys.ResetTimes, coins = PackageSys.GetCoins();
        try
        {
            OpenArena();
            ArenaSys.Time = 0;
            Click(Main + "ResetButton");
            Assert.Equal("是否花费50钻石重置竞技场挑战次数？", BootedGame.Label("Global/Anchor/UINotice/Label"));
            Click("Global/Anchor/UINotice/Ok");
            BootedGame.RunUntil(() => BootedGame.Label(Main + "Times") == "5/5");
            Assert.Equal(1, ArenaSys.ResetTimes);
            CloseArena();
        }
        finally
        {
            ArenaSys.Time = times;
            ArenaSys.ResetTimes = resets;
            PackageSys.SetMoney(PackageSys.GetGold(), coins);
        }
    }
}
