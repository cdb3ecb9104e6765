using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ZalbeVik.Moblie;
using static BootedGame;

// The dungeon from the city, as a person plays it: the chapter map (DungeonPanel, DragDungeonInfo cells,
// Monsterinformation), entering a map (S2CMapInfo -> BattleSys -> loading -> DungeonSceneDisplay and its HUD), the
// local fight with the player's skill choices, its end (C2SVerifyFightResult -> CombatEvaluation / CombatFailed) and
// the sweep (WipeOut). The sample player has chapter 1 done (boss 哥布林首领 3004 with 3 stars, 2 of 3 entries used),
// chapter 2 waiting for level 13 and the elite chapter at 精英·萨满祭坛 (3102); the server's replies are
// stubs/GameServer/replies/sample/dungeon.txt.
[Collection("city")]
public class DungeonTests
{
    const string Main = "MainUI/DungeonPanel/EventReceiver/Main/";
    const string Info = Main + "Information/Monsterinformation/";

    static string Sprite(string path)
    {
        GameObject go = NGUIScreen.Find(path);
        UISprite sprite = go != null ? go.GetComponent<UISprite>() : null;
        return sprite != null ? sprite.spriteName : null;
    }

    static List<string> Labels(string path)
    {
        return NGUIScreen.Dump().Split('\n').Where(l => l.StartsWith(path + "  label ")).Select(l => l.Substring(path.Length + 9).Trim('"')).ToList();
    }

    // The chapter map as the daily quest's Enter button opens it: the player's latest chapter.
    static void OpenDungeonMap()
    {
        Global.CreateNovice();
        UIManager.ShowPanel<DungeonPanel>(Global.GetSection(0));
        BootedGame.RunUntil(() => BootedGame.Label(Main + "Titletext") != "");
    }

    static void CloseDungeonMap()
    {
        Click(Main + "Close");
        Assert.False(Shown(Main + "Titletext"));
    }

    // Enters the map whose Monsterinformation is shown, through the line-up's Fight button, and waits for the
    // battle scene.
    static void EnterShownMap()
    {
        Click(Info + "FightButton");
        Click("MainUI/FormationPanel/EventReceiver/Formation/Fight");
        BootedGame.RunUntil(() => { PlayerLoop.PressKey(KeyCode.Mouse0); return Shown("DungeonUI/BasePanel/Top_Anchor/ActionBar/Player/1/Icon"); });   // touches through a scenario dialog
    }

    static void BackToTown(string exitButton)
    {
        Click(exitButton);
        BootedGame.RunUntil(() => BootedGame.Label(Main + "Titletext") != "");
    }

    // The city as the tests found it, whatever a failed fight test left: out of the battle, the map closed.
    static void LeaveFight()
    {
        foreach (string exit in new[] { "DungeonUI/CombatEvaluation/Buttons/Exit", "DungeonUI/CombatFailed/Exit" })
        {
            if (Shown(exit))
            {
                BackToTown(exit);
            }
        }
        if (Shown(Main + "Close"))
        {
            CloseDungeonMap();
        }
    }

    [Fact]
    public void TheChapterMapShowsMapsStarsLocksAndRefusesALevelTooLow()
    {
        OpenDungeonMap();
        Assert.Equal("第一章", BootedGame.Label(Main + "Titletext"));
        Assert.Equal("icon_gk_1", Sprite(Main + "Monsterlist/0"));                  // 新手试炼, done
        Assert.Equal("head_203", Sprite(Main + "Monsterlist/2/Icon"));              // the boss cell (DragDungeonInfo)
        Assert.Equal(new[] { "icon_x", "icon_x", "icon_x" }, Enumerable.Range(0, 3).Select(i => Sprite(Main + "Monsterlist/2/Star/" + i)).ToArray());
        Assert.Equal("3/15", BootedGame.Label(Main + "Information/StrongHoldInformation/Star"));

        // chapter 2 waits for level 13; its boss asks for level 15: the panel's own notice
        Click(Main + "RightButton");
        Assert.Equal("第二章", BootedGame.Label(Main + "Titletext"));
        Assert.False(Shown(Main + "Monsterlist/2/Star/0"));
        Click(Main + "Monsterlist/2");
        Assert.Equal("15级开放此关", NGUIText.StripSymbols(BootedGame.Label("Global/NoticeBar")));
        Assert.False(Shown(Info + "Name"));

        // the elite chapter: 3101 done with 3 stars, 3104 locked (level 14)
        Click(Main + "LeftButton");
        Click(Main + "EliteStages");
        Assert.Equal("第一章·精英", BootedGame.Label(Main + "Titletext"));
        Assert.Equal("icon_jydb", Sprite(Main + "Monsterlist/2/Seat"));
        Assert.Equal("icon_x", Sprite(Main + "Monsterlist/2/Star/2"));
        Assert.True(NGUIScreen.Find(Main + "Monsterlist/11").transform.FindChild("Lock").gameObject.activeSelf);

        Click(Main + "Monsterlist/5");
        Assert.Equal("精英·萨满祭坛", BootedGame.Label(Info + "Name"));
        Assert.Equal("消耗体力：12", BootedGame.Label(Info + "Energy"));
        Assert.Equal(new[] { "哥布林", "哥布林", "哥布林萨满" }, new[] { 0, 1, 3 }.Select(i => BootedGame.Label(Info + "Monsters/" + i + "/Name")).ToArray());

        Click(Main + "NormalStages");
        CloseDungeonMap();
    }

    [Fact]
    public void TooLittleEnergyAsksToBuyEnergyInsteadOfTheLineUp()
    {
        OpenDungeonMap();
        Click(Main + "Monsterlist/2");
        int energy = PlayerInfo.Instance.Energy;
        PlayerInfo.Instance.Energy = 11;                   // the boss takes 12
        try
        {
            Click(Info + "FightButton");
            Assert.Equal("是否花费50钻石购买50点体力？", NGUIText.StripSymbols(BootedGame.Label("Global/Anchor/UINotice/Label")));
            Assert.False(Shown("MainUI/FormationPanel/EventReceiver/Formation/Fight"));
            Click("Global/Anchor/UINotice/Cancel");
        }
        finally
        {
            PlayerInfo.Instance.Energy = energy;
        }
        CloseDungeonMap();
    }

    [Fact]
    public void AWonFightEndsInTheEvaluationAndBackOnTheMapWithItsStars()
    {
        try
        {
            OpenDungeonMap();
            Click(Main + "EliteStages");
            Click(Main + "Monsterlist/5");
            EnterShownMap();

            // the battle scene: both teams placed, on the HUD's action bar and with their head bars
            Assert.Equal(new[] { "head_101", "head_102" }, new[] { 1, 2 }.Select(i => Sprite("DungeonUI/BasePanel/Top_Anchor/ActionBar/Player/" + i + "/Icon")).ToArray());
            Assert.Equal(new[] { "head_201", "head_201", "head_202" }, new[] { 0, 1, 3 }.Select(i => Sprite("DungeonUI/BasePanel/Top_Anchor/ActionBar/Enemy/" + i + "/Icon")).ToArray());
            Assert.Equal(new[] { "法师", "剑士", "弓手", "哥布林", "哥布林", "哥布林萨满" }, Labels("DungeonUI/HeadUI_(Clone)/Name").ToArray());
            Assert.Equal(202, DungeonSceneDisplay.Instance.GetEnemyByIndex(3).Role.Id);
            Assert.Equal(BattleGrid.GetRightPosition(4).x, DungeonSceneDisplay.Instance.GetEnemyByIndex(3).OriginPosition.x);

            FightToTheEnd("DungeonUI/CombatEvaluation/Buttons/Exit");
            BootedGame.RunUntil(() => BootedGame.Label("DungeonUI/CombatEvaluation/Normal/Awards/1/Num") == "+1200", 5f);   // rolling up
            Assert.Equal("+60", BootedGame.Label("DungeonUI/CombatEvaluation/Normal/Awards/0/Num"));
            Assert.Equal("+1200", BootedGame.Label("DungeonUI/CombatEvaluation/Normal/Awards/1/Num"));
            Assert.Equal("小经验药水", BootedGame.Label("DungeonUI/CombatEvaluation/Normal/Items/0/Name"));
            Assert.Equal("+80 EXP", BootedGame.Label("DungeonUI/CombatEvaluation/Normal/Heros/0/Exp"));
            Click("DungeonUI/CombatEvaluation/Buttons/Statistics");
            Assert.Equal("icon_win", Sprite("DungeonUI/CombatEvaluation/Statistics/Player/Win"));
            string knightDamage = FightRecorder.Instance.GetDamageByFightID(BattleSys.MyTeamPrefix + 1).ToString("##,###");
            BootedGame.RunUntil(() => BootedGame.Label("DungeonUI/CombatEvaluation/Statistics/Player/1/DamageLabel") == knightDamage, 5f);

            BackToTown("DungeonUI/CombatEvaluation/Buttons/Exit");
            Assert.Equal("第一章·精英", BootedGame.Label(Main + "Titletext"));
            Assert.Equal("icon_x", Sprite(Main + "Monsterlist/5/Star/2"));
            Assert.True(PlayerSys.GetMap(3102).Finished);
            Click(Main + "NormalStages");
        }
        finally
        {
            LeaveFight();
        }
    }

    [Fact]
    public void ALostFightEndsInCombatFailed()
    {
        try
        {
            OpenDungeonMap();
            Click(Main + "Monsterlist/2");                      // 哥布林首领 again: its goblins have grown
            EnterShownMap();
            FightToTheEnd("DungeonUI/CombatFailed/Exit");
            Assert.Equal(proto.S2CFightResult.Result.Fail, BattleSys.LastFightResult);
            Assert.True(Shown("DungeonUI/CombatFailed/Retry"));
            Click("DungeonUI/CombatFailed/StatisticsButton");
            Assert.Equal("icon_LOST", Sprite("DungeonUI/CombatFailed/Statistics/Player/Win"));
            Assert.Equal("哥布林首领", BootedGame.Label("DungeonUI/CombatFailed/Statistics/Enemy/2/Name"));

            BackToTown("DungeonUI/CombatFailed/Normal/SkillupHero");   // a way to grow stronger: to the town
            Assert.Equal(3, PlayerSys.GetMap(3004).Score);      // a loss keeps the stars
        }
        finally
        {
            LeaveFight();
        }
    }

    [Fact]
    public void SweepingAThreeStarMapGivesItsAwardUntilItsEntriesAreUsedThenBoughtBack()
    {
        OpenDungeonMap();
        Click(Main + "Monsterlist/2");
        Click(Info + "WipeOutButton");
        Assert.Equal("扫荡：哥布林首领", BootedGame.Label("MainUI/WipeOut/Main/Content/Name"));
        Assert.Equal("今日剩余次数：1/3", NGUIText.StripSymbols(BootedGame.Label("MainUI/WipeOut/Main/Content/Time")));

        Click("MainUI/WipeOut/Main/OnceButton");
        BootedGame.RunUntil(() => Shown("MainUI/WipeOut/ExAward/Reward/Items/0"));
        BootedGame.Run(1f);                                  // the award labels roll up
        Assert.Equal("今日剩余次数：0/3", NGUIText.StripSymbols(BootedGame.Label("MainUI/WipeOut/Main/Content/Time")));
        Assert.Equal("+60", BootedGame.Label("MainUI/WipeOut/Main/WipeOutListItem/Exp/Num"));
        Assert.Equal("+1500", BootedGame.Label("MainUI/WipeOut/Main/WipeOutListItem/Gold/Num"));
        Click("MainUI/WipeOut/ExAward/Background");

        // no entry left: the panel's own notice, and no sweep
        Click("MainUI/WipeOut/Main/OnceButton");
        Assert.Equal("今日挑战次数已用完", NGUIText.StripSymbols(BootedGame.Label("Global/Anchor/UINotice/Label")));
        Click("Global/Anchor/UINotice/Ok");

        // the entries bought back: the day's first reset of a map (vip_type 11, consumption maintype 30)
        int coins = PackageSys.GetCoins();
        Click("MainUI/WipeOut/Main/BuyButton");
        Assert.Equal("是否花费50钻石重置挑战次数？（今日已重置0次）", NGUIText.StripSymbols(BootedGame.Label("Global/Anchor/UINotice/Label")));
        Click("Global/Anchor/UINotice/Ok");
        BootedGame.RunUntil(() => NGUIText.StripSymbols(BootedGame.Label("MainUI/WipeOut/Main/Content/Time")) == "今日剩余次数：3/3");
        Assert.Equal(1, PlayerSys.GetMap(3004).ResetTimes);
        PackageSys.SetMoney(PackageSys.GetGold(), coins);

        Click("MainUI/WipeOut/Main/CloseButton");
        CloseDungeonMap();
    }

    // The fight's controls: Auto lets the AI play the player's heroes (from level 5); Pause -> GiveUp asks, then
    // leaves the fight for the chapter map (from level 10, function 14).
    [Fact]
    public void AutoPlaysTheFightAndPauseGivesItUp()
    {
        try
        {
            OpenDungeonMap();
            Click(Main + "Monsterlist/2");
            EnterShownMap();
            Click("DungeonUI/BasePanel/Bottom_Anchor/Controler/AutoButton");
            Assert.True(DungeonSceneDisplay.Instance.AutoFight);

            Click("DungeonUI/BasePanel/Bottom_Anchor/Controler/PauseButton");
            Click("DungeonUI/BasePanel/Center_Anchor/Explain/GiveUp");
            Assert.Equal("确定放弃本场战斗吗？", NGUIText.StripSymbols(BootedGame.Label("Global/Anchor/UINotice/Label")));
            BackToTown("Global/Anchor/UINotice/Ok");
            Assert.Equal("第一章", BootedGame.Label(Main + "Titletext"));
        }
        finally
        {
            LeaveFight();
        }
    }
}
