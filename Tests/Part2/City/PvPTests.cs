using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static BootedGame;

// The colosseum and online PvP from the city: ColosseumPanel and ColosseumSys (team from the snapshot and the roles of
// handler 204, joined in HttpGameNetwork.Start), Play -> PVPManager.EnterPvP -> PvPNetworkService over
// NetworkProcessor/TcpSocket to the PvP port (login 2000), the match asked on the main server, CombatLoadingPanel's
// countdown and VS screen, the fight fed by the server's results and commands, pvp chat (UIDialogInDungeon) and the
// evaluation (OnlinePVPEvaluation). The colosseum opens at level 18: the tests open it to the level-12 sample player
// for their time. The server's replies are stubs/GameServer/replies/sample/pvp.txt; its error paths are set off by a
// PvP login with another player number (sn) or a chat line, which only these tests send.
[Collection("city")]
public class PvPTests
{
    const string Panel = "MainUI/ColosseumPanel/EventReceiver/";
    const string Loading = "Global/CombatLoadingPanel/";

    // Runs the test with the colosseum open to the player (its level 18 lowered to the player's own) and its team
    // of five; puts everything back after.
    static void InColosseum(Action test)
    {
        NewFeaturesInfo open = Global.NewFeaturesInfoList[NoviceGuideDef.GuideType.RandomFightting];
        int needLevel = open.NeedLevel;
        int[] counters = { ColosseumSys.ColosseumScore, ColosseumSys.ColosseumTimes, ColosseumSys.FightTimes, ColosseumSys.WinTimes };
        ClientRole fifth = ColosseumSys.Roles[4];
        open.NeedLevel = PlayerSys.GetLevel();
        try
        {
            ArenaTests.OpenChooser();
            Click("MainUI/ChoiceBetweenArenaAndColosseumPanel/EventReceiver/Colosseum/OkButton");
            if (ColosseumSys.Roles[4] == null)
            {
                Click(Panel + "Main/RandHeros/4");
                BootedGame.RunUntil(() => ColosseumSys.Roles[4] != null);
            }
            test();
        }
        finally
        {
            foreach (string exit in new[] { "DungeonUI/CombatEvaluation/Buttons/Exit", "DungeonUI/CombatFailed/Exit" })
            {
                if (Shown(exit))
                {
                    Click(exit);
                    BootedGame.RunUntil(() => Shown(Panel + "CloseButton"));
                }
            }
            foreach (string close in new[] { Panel + "CloseButton", "MainUI/ChoiceBetweenArenaAndColosseumPanel/EventReceiver/CloseButton" })
            {
                if (Shown(close))
                {
                    Click(close);
                }
            }
            open.NeedLevel = needLevel;
            ColosseumSys.ColosseumScore = counters[0];
            ColosseumSys.ColosseumTimes = counters[1];
            ColosseumSys.FightTimes = counters[2];
            ColosseumSys.WinTimes = counters[3];
            ColosseumSys.Roles[4] = fifth;
        }
    }

    [Fact]
    public void TheColosseumShowsItsTeamTakesAFifthHeroAndRefusesALevelTooLow()
    {
        ArenaTests.OpenChooser();
        Click("MainUI/ChoiceBetweenArenaAndColosseumPanel/EventReceiver/Colosseum/OkButton");
        Assert.Equal("随机乱斗18级开放", NGUIText.StripSymbols(BootedGame.Label("Global/NoticeBar")));
        Assert.False(Shown(Panel + "CloseButton"));
        Click("MainUI/ChoiceBetweenArenaAndColosseumPanel/EventReceiver/CloseButton");

        InColosseum(() =>
        {
            Assert.Equal(ColosseumSys.ColosseumScore.ToString(), BootedGame.Label(Panel + "Main/Score"));
            Assert.Equal((3 - ColosseumSys.ColosseumTimes) + "/3", BootedGame.Label(Panel + "Main/Times"));
            Assert.Equal("哥布林", BootedGame.Label(Panel + "Main/Player/3/Name"));
            Assert.Equal("哥布林首领", BootedGame.Label(Panel + "Main/RandHeros/5/Name"));

            // four heroes only: the panel's own notice, no match
            ColosseumSys.Roles[4] = null;
            Click(Panel + "Main/PlayButton");
            Assert.Equal("请先选满5名出战英雄", NGUIText.StripSymbols(BootedGame.Label("Global/NoticeBar")));
            Assert.False(PVPManager.Instance.IsMatching);

            Click(Panel + "Main/RandHeros/4");                 // the server sets it on the colosseum team (operation 3)
            BootedGame.RunUntil(() => BootedGame.Label(Panel + "Main/Player/4/Name") == "哥布林萨满");
            Assert.Equal(202, ColosseumSys.Roles[4].Id);
        });
    }

    [Fact]
    public void AMatchIsFoughtOnThePvPServerAndEvaluated()
    {
        InColosseum(() =>
        {
            int score = ColosseumSys.ColosseumScore;
            int wins = ColosseumSys.WinTimes;
            Click(Panel + "Main/PlayButton");

            // matching: my team and the countdown, then the opponent found (VS)
            BootedGame.RunUntil(() => BootedGame.Label(Loading + "VS/MatchTime").StartsWith("00:5"));
            Assert.Equal("胜：" + wins, BootedGame.Label(Loading + "LeftPicture/WinsTimes"));
            Assert.Equal("哥布林萨满", BootedGame.Label(Loading + "LeftPicture/Heros/4/Name"));
            BootedGame.RunUntil(() => BootedGame.Label(Loading + "RightPicture/Player/Name") == "影刃");
            Assert.Equal("胜：9", BootedGame.Label(Loading + "RightPicture/WinsTimes"));
            Assert.Equal("哥布林", BootedGame.Label(Loading + "RightPicture/Heros/0/Name"));

            // the fight: the server gives the turn to 剑士; a chat line and its answer
            BootedGame.RunUntil(() => Shown("DungeonUI/BasePanel/Bottom_Anchor/Action/Skills/1"));
            Assert.True(BattleSys.IsOnLinePVP());
            Click("DungeonUI/BasePanel/Bottom_Anchor/DialogButton");
            Click("DungeonUI/BasePanel/Center_Anchor/Dialog/2");
            BootedGame.RunUntil(() => BootedGame.Label("DungeonUI/BasePanel/RightDialog") == "打得漂亮！");

            UICamera.Drag(NGUIScreen.Find("DungeonUI/BasePanel/Bottom_Anchor/Action/Skills/1"), new Vector2(0, 200), null);
            BootedGame.RunUntil(() => Shown("DungeonUI/CombatEvaluation/Buttons/Exit"));
            Assert.Equal(proto.S2CFightResult.Result.Win, BattleSys.LastFightResult);
            Assert.False(PvPNetworkService.Instance.Connected);                         // logged out of the PvP server
            BootedGame.RunUntil(() => BootedGame.Label("DungeonUI/CombatEvaluation/Normal/Awards/1/Num") == "+2000", 5f);
            Assert.Equal("+20", BootedGame.Label("DungeonUI/CombatEvaluation/Normal/Awards/0/Num"));
            Assert.Equal(wins + 1, ColosseumSys.WinTimes);                              // OnlinePVPEvaluation

            Click("DungeonUI/CombatEvaluation/Buttons/Exit");
            BootedGame.RunUntil(() => BootedGame.Label(Panel + "Main/Score") == (score + 20).ToString());
        });
    }

    [Fact]
    public void ACancelledMatchOpensTheDoorsAndNoFightFollows()
    {
        InColosseum(() =>
        {
            Click(Panel + "Main/PlayButton");
            BootedGame.RunUntil(() => Shown(Loading + "Close"));
            Click(Loading + "Close");
            BootedGame.RunUntil(() => !Shown(Loading + "Close"));
            Assert.False(PVPManager.Instance.IsMatching);
            BootedGame.Run(4f);                                // the match the server had found is dropped
            Assert.False(Shown("DungeonUI/FpsLabel"));
            Assert.True(PvPNetworkService.Instance.Connected);
            Click(Panel + "CloseButton");
            Assert.False(PvPNetworkService.Instance.Connected);
        });
    }

    [Fact]
    public void WithItsThreeFightsUsedPlayAsksForAResetThatGivesThemBack()
    {
        int gold = PackageSys.GetGold();
        int coins = PackageSys.GetCoins();
        InColosseum(() =>
        {
            ColosseumSys.ColosseumTimes = 3;
            Click(Panel + "Main/PlayButton");
            Assert.Equal("今日角斗场次数已用完，是否花费50钻石重置？", NGUIText.StripSymbols(BootedGame.Label("Global/Anchor/UINotice/Label")));
            Assert.False(PVPManager.Instance.IsMatching);
            Click("Global/Anchor/UINotice/Ok");
            BootedGame.RunUntil(() => BootedGame.Label(Panel + "Main/Times") == "3/3");
            Assert.Equal(830, PackageSys.GetCoins());                 // the server's count after the 50 of the reset
        });
        PackageSys.SetMoney(gold, coins);
    }

    [Fact]
    public void AnUnreachablePvPServerShowsTheNotice()
    {
        int port = RuntimeSetting.PVPServerPort;
        InColosseum(() =>
        {
            RuntimeSetting.PVPServerPort = 1;
            try
            {
                Click(Panel + "Main/PlayButton");
                BootedGame.RunUntil(() => BootedGame.Label("Global/Anchor/UINotice/Label") == "与对战服务器的连接已断开");
                Assert.False(PvPNetworkService.Instance.Connected);
                Click("Global/Anchor/UINotice/Ok");
            }
            finally
            {
                RuntimeSetting.PVPServerPort = port;
            }
        });
    }

    // The colosseum as player number sn (what the PvP login sends).
    static void AsPlayer(int sn, Action test)
    {
        int own = PlayerInfo.Instance.Sn;
        PlayerInfo.Instance.Sn = sn;
        try
        {
            InColosseum(test);
        }
        finally
        {
            PlayerInfo.Instance.Sn = own;
        }
    }

    [Fact]
    public void ThePvPServerClosingTheConnectionDuringTheMatchShowsTheNoticeAndOpensTheDoors()
    {
        AsPlayer(10091, () =>
        {
            Click(Panel + "Main/PlayButton");
            BootedGame.RunUntil(() => Shown(Loading + "Close"));
            BootedGame.RunUntil(() => BootedGame.Label("Global/Anchor/UINotice/Label") == "与对战服务器的连接已断开");
            Assert.False(PvPNetworkService.Instance.Connected);
            Assert.False(Shown(Loading + "Close"));                 // back at the colosseum
            Click("Global/Anchor/UINotice/Ok");
            BootedGame.Run(3f);
            Assert.False(Shown("DungeonUI/FpsLabel"));
        });
    }

    [Fact]
    public void AFailedMatchOpensTheDoorsAndNoFightFollows()
    {
        AsPlayer(10092, () =>
        {
            Click(Panel + "Main/PlayButton");
            BootedGame.RunUntil(() => Shown(Loading + "Close"));
            BootedGame.RunUntil(() => !Shown(Loading + "Close"), 5f);     // S2CMatchResult { success: false }: an empty body
            Assert.False(PVPManager.Instance.IsMatching);
            BootedGame.Run(3f);
            Assert.False(Shown("DungeonUI/FpsLabel"));
            Assert.True(PvPNetworkService.Instance.Connected);
        });
    }

    [Fact]
    public void AnOpponentGivingUpIsAWinWithItsNotice()
    {
        InColosseum(() =>
        {
            int wins = ColosseumSys.WinTimes;
            Click(Panel + "Main/PlayButton");
            BootedGame.RunUntil(() => Shown("DungeonUI/BasePanel/Bottom_Anchor/Action/Skills/1"));
            Click("DungeonUI/BasePanel/Bottom_Anchor/DialogButton");
            Click("DungeonUI/BasePanel/Center_Anchor/Dialog/4");             // 哈哈哈！: the opponent gives up
            BootedGame.RunUntil(() => NGUIText.StripSymbols(BootedGame.Label("Global/NoticeBar")) == "对手已认输");
            BootedGame.RunUntil(() => Shown("DungeonUI/CombatEvaluation/Buttons/Exit"));
            Assert.Equal(proto.S2CFightResult.Result.Win, BattleSys.LastFightResult);
            Assert.False(PvPNetworkService.Instance.Connected);
            BootedGame.RunUntil(() => ColosseumSys.WinTimes == wins + 1, 5f);
        });
    }

    [Fact]
    public void TheColosseumIsClosedFromMidnightToTwoByTheServerClock()
    {
        NewFeaturesInfo open = Global.NewFeaturesInfoList[NoviceGuideDef.GuideType.RandomFightting];
        int needLevel = open.NeedLevel;
        DateTime time = Global.GetServerTime();
        DateTime night = time.Date.AddHours(1);
        open.NeedLevel = PlayerSys.GetLevel();
        Global.SetServerTime(night);
        try
        {
            ArenaTests.OpenChooser();
            Click("MainUI/ChoiceBetweenArenaAndColosseumPanel/EventReceiver/Colosseum/OkButton");
            Assert.Equal("角斗场每日0点至2点休战", NGUIText.StripSymbols(BootedGame.Label("Global/NoticeBar")));
            Assert.False(Shown(Panel + "CloseButton"));
            Click("MainUI/ChoiceBetweenArenaAndColosseumPanel/EventReceiver/CloseButton");
        }
        finally
        {
            Global.SetServerTime(time + (Global.GetServerTime() - night));
            open.NeedLevel = needLevel;
        }
    }

    // NetworkProcessor's framing: [int32 size with the 8-byte header][int32 id][body], packets split or joined by
    // the socket's reads are put back together.
    [Fact]
    public void PvPPacketsAreReassembledAcrossReads()
    {
        var got = new List<string>();
        NetworkProcessor.Instance.RegisterMessageHandler(2999, (pid, session, data, size) => got.Add(size + ":" + data[0] + "," + data[size - 1]));
        byte[] one = Packet(2999, 1, 2, 3);
        byte[] two = Packet(2999, 7, 8);
        var joined = new byte[one.Length - 5 + two.Length];
        Buffer.BlockCopy(one, 5, joined, 0, one.Length - 5);
        Buffer.BlockCopy(two, 0, joined, one.Length - 5, two.Length);

        NetworkProcessor.Instance.OnReceiveMsg(one, 5);                 // a read ending inside the header
        NetworkProcessor.Instance.Update();
        Assert.Empty(got);
        NetworkProcessor.Instance.OnReceiveMsg(joined, joined.Length);  // the rest and a whole second packet
        NetworkProcessor.Instance.Update();
        Assert.Equal(new[] { "3:1,3", "2:7,8" }, got);
    }

    static byte[] Packet(int id, params byte[] body)
    {
        byte[] packet = new byte[8 + body.Length];
        Buffer.BlockCopy(BitConverter.GetBytes(packet.Length), 0, packet, 0, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(id), 0, packet, 4, 4);
        Buffer.BlockCopy(body, 0, packet, 8, body.Length);
        return packet;
    }
}
