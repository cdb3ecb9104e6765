using System;
using UnityEngine;
using Xunit;
using static BootedGame;

// The fog forest from the city (tap FuncBuilding 4): FogForestPanel's chapters (UISection), a chapter's
// difficulties (UIFogForest), its team (FogForestSys) in FormationPanel, the fight through BattleSys, the sweep
// (WipeOut) and the reset of a chapter's entries. It opens at level 15 (NoviceGuideDef's Forest rule): the sample
// player is level 12, so the tests lift the level while they play. Reference data: the fog forest rows of
// reference.txt; the server's replies: stubs/GameServer/replies/sample/fogforest.txt.
[Collection("city")]
public class FogForestTests
{
    const string Main = "MainUI/FogForestPanel/EventReceiver/Main/";
    const string Section = "MainUI/FogForestPanel/EventReceiver/Section/";

    static string Sprite(string path)
    {
        GameObject go = NGUIScreen.Find(path);
        return go != null && go.GetComponent<UISprite>() != null ? go.GetComponent<UISprite>().spriteName : null;
    }

    static void TapForest()
    {
        BootedGame.Run(1f);
        PlayerLoop.PointAt("FuncBuilding", ((int)FuncBuildType.E_Build_FogForest).ToString());
        UICamera.Click(null);
        BootedGame.Run(1f);
    }

    // Plays the fog forest at level 20 with 迷雾林地's entries and resets as the snapshot gave them; then the city as
    // it was.
    static void AtLevel20(Action play)
    {
        int level = PlayerSys.GetLevel(), before = PlayerSys.GetBeforeLevel();
        uint times = FogForestSys.FogForestTimes[40], resets = FogForestSys.FogForestResetTimes[40];
        PlayerInfo.Instance.Level = PlayerInfo.Instance.before_level = 20;
        FogForestSys.FogForestTimes[40] = 0;
        FogForestSys.FogForestResetTimes[40] = 0;
        try
        {
            Global.CreateNovice();
            TapForest();
            play();
        }
        finally
        {
            foreach (string exit in new[] { "DungeonUI/CombatEvaluation/Buttons/Exit", "DungeonUI/CombatFailed/Exit" })
            {
                if (NGUIScreen.Find(exit) != null)
                {
                    Click(exit);
                    BootedGame.RunUntil(() => NGUIScreen.Find(Main + "CloseButton") != null || NGUIScreen.Find(Section + "CloseButton") != null);
                }
            }
            UIManager.ClosePanel<WipeOut>();
            UIManager.ClosePanel<FormationPanel>();
            if (NGUIScreen.Find(Section + "CloseButton") != null)
            {
                Click(Section + "CloseButton");
            }
            if (NGUIScreen.Find(Main + "CloseButton") != null)
            {
                Click(Main + "CloseButton");
            }
            PlayerInfo.Instance.Level = level;
            PlayerInfo.Instance.before_level = before;
            FogForestSys.FogForestTimes[40] = times;
            FogForestSys.FogForestResetTimes[40] = resets;
        }
    }

    [Fact]
    public void TheForestWaitsForLevel15()
    {
        TapForest();
        Assert.Equal("迷雾森林15级开放", NGUIText.StripSymbols(BootedGame.Label("Global/NoticeBar")));
        Assert.Null(NGUIScreen.Find(Main + "CloseButton"));
    }

    [Fact]
    public void AChapterEntersItsFightWithItsTeamAndCountsTheEntry()
    {
        AtLevel20(() =>
        {
            // the chapters: entries left, a chapter waiting for its tick, chapters above the player's level
            Assert.Equal("迷雾林地", BootedGame.Label(Main + "Section/0/Title"));
            Assert.Equal("剩余次数 2", BootedGame.Label(Main + "Section/0/Residue"));
            Assert.Matches(@"^[0-5]\d:\d\d$", BootedGame.Label(Main + "Section/1/Time"));
            Assert.Equal("开放等级 30", BootedGame.Label(Main + "Section/3/Residue"));
            Assert.Equal("stretch_t40", Sprite(Main + "Section/3/Title/Image"));

            // 毒雾沼泽 waits for its tick: no fight
            Click(Main + "Section/1");
            Assert.Equal("button_6", Sprite(Section + "FightButton/Background"));
            Click(Section + "FightButton");
            Assert.Null(NGUIScreen.Find("MainUI/FormationPanel/EventReceiver/Formation/Fight"));
            Click(Section + "CloseButton");

            // 迷雾林地 opens at the highest difficulty of the player's level; 22 is above it
            Click(Main + "Section/0");
            Assert.Equal("今日剩余次数：2", BootedGame.Label(Section + "Labels/Residue"));
            Assert.Equal("消耗体力：8", BootedGame.Label(Section + "Labels/Energy"));
            Assert.Equal("弓手之魂", BootedGame.Label(Section + "Reward/Items/0/Name"));
            Click(Section + "Difficult/2");
            Assert.Equal("22级开放此难度", NGUIText.StripSymbols(BootedGame.Label("Global/NoticeBar")));
            Click(Section + "Difficult/0");
            Assert.Equal("icon_x", Sprite(Section + "Difficult/0/Star/2"));
            Assert.Equal("小经验药水", BootedGame.Label(Section + "Reward/Items/0/Name"));
            Assert.Equal("体力药剂", BootedGame.Label(Section + "Reward/Items/1/Name"));

            // the chapter's own team (the snapshot's), then the fight
            Click(Section + "FightButton");
            Assert.Equal("head_101", Sprite("MainUI/FormationPanel/EventReceiver/Formation/Player/1/Hero/Icon"));
            Assert.Equal("head_102", Sprite("MainUI/FormationPanel/EventReceiver/Formation/Player/2/Hero/Icon"));
            Click("MainUI/FormationPanel/EventReceiver/Formation/Fight");
            Assert.Equal(Global.GetSysNotice(500347), NGUIText.StripSymbols(BootedGame.Label("Global/Anchor/UINotice/Label")));
            Click("Global/Anchor/UINotice/Ok");
            BootedGame.RunUntil(() => NGUIScreen.Find("DungeonUI/BasePanel/Top_Anchor/ActionBar/Player/1/Icon") != null);
            Assert.Equal(BattleType.FogForest, BattleSys.CurBattleType);
            Assert.Equal((uint)1, FogForestSys.FogForestTimes[40]);

            // the gold of a thief among the awards counts in the gold shown
            BootedGame.FightToTheEnd("DungeonUI/CombatEvaluation/TitleBackground");
            PlayerSys.GetMapAward().add_thiefawards(new proto.PrizeReference { prize_type = 2, amount = 300 });
            BootedGame.RunUntil(() => BootedGame.Label("DungeonUI/CombatEvaluation/Normal/Awards/1/Num") == "+1500", 5f);
            BootedGame.RunUntil(() => Shown("DungeonUI/CombatEvaluation/Buttons/Exit"));
            Click("DungeonUI/CombatEvaluation/Buttons/Exit");

            // back in the city on the chapter: one entry left
            BootedGame.RunUntil(() => BootedGame.Label(Section + "Labels/Residue") == "今日剩余次数：1");
        });
    }

    [Fact]
    public void SweepingUsesTheEntriesWhichAResetGivesBackOnceAChapterIndex()
    {
        AtLevel20(() =>
        {
            Click(Main + "Section/0");
            Click(Section + "Difficult/0");
            Assert.Equal("button_4", Sprite(Section + "WipeOut/Background"));       // 3 stars
            Click(Section + "WipeOut");
            Assert.Equal("今日剩余次数：2/2", NGUIText.StripSymbols(BootedGame.Label("MainUI/WipeOut/Main/Content/Time")));
            Click("MainUI/WipeOut/Main/OnceButton");
            BootedGame.RunUntil(() => NGUIScreen.Find("MainUI/WipeOut/ExAward/Reward/Items/0") != null);
            BootedGame.Run(1f);
            Assert.Equal("+800", BootedGame.Label("MainUI/WipeOut/Main/WipeOutListItem/Gold/Num"));
            Assert.Equal((uint)2, FogForestSys.FogForestTimes[40]);
            Click("MainUI/WipeOut/ExAward/Background");
            Click("MainUI/WipeOut/Main/CloseButton");

            // no entry left: the reset, paid in diamonds without 符石
            Assert.Equal("今日剩余次数：0", BootedGame.Label(Section + "Labels/Residue"));
            Click(Section + "BuyTimes");
            Assert.Equal("是否花费20钻石重置挑战次数？（今日已重置0次）", NGUIText.StripSymbols(BootedGame.Label("Global/Anchor/UINotice/Label")));
            Click("Global/Anchor/UINotice/Ok");
            BootedGame.RunUntil(() => BootedGame.Label(Section + "Labels/Residue") == "今日剩余次数：2");
            Assert.Equal((uint)1, FogForestSys.FogForestResetTimes[40]);

            // the first chapter allows one reset a day
            FogForestSys.FogForestTimes[40] = 2;
            Click(Main + "Section/0");
            Click(Section + "BuyTimes");
            Assert.Equal("今日重置次数已用完", NGUIText.StripSymbols(BootedGame.Label("Global/Anchor/UINotice/Label")));
            Click("Global/Anchor/UINotice/Ok");
        });
    }
}
