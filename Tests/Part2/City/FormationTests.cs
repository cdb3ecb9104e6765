using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using static BootedGame;

// The line-up (FormationPanel) as the dungeon opens it: Monsterinformation's FightButton, Monsterinformation as the
// IFormationPanel adapter (operate types 1 and 21 of request 8, stubs/GameServer/replies/sample/formation.txt). The
// sample player's line-up: 法师 0, 剑士 1, 弓手 2.
[Collection("city")]
public class FormationTests
{
    const string Main = "MainUI/DungeonPanel/EventReceiver/Main/";
    const string Formation = "MainUI/FormationPanel/EventReceiver/Formation/";

    static string[] LineUp()
    {
        return Enumerable.Range(0, 5).Select(i => BootedGame.Label(Formation + "Player/" + i + "/Hero/Name")).ToArray();
    }

    static void SetBattleIndex(int roleIndex, int battleIndex)
    {
        PlayerSys.SetBattleIndex(1, roleIndex, battleIndex);
        BootedGame.RunUntil(() => PlayerSys.GetRole(roleIndex).BattleIndex == battleIndex, 5f);
    }

    [Fact]
    public void HeroesArePlacedRemovedAndAutoPlacedAndAHeroLeftOutIsNoticed()
    {
        Global.CreateNovice();
        UIManager.ShowPanel<DungeonPanel>(Global.GetSection(0));
        BootedGame.RunUntil(() => BootedGame.Label(Main + "Titletext") != "");
        try
        {
            Click(Main + "Monsterlist/2");
            Click(Main + "Information/Monsterinformation/FightButton");
            Assert.Equal(new[] { "法师", "剑士", "弓手", "", "" }, LineUp());
            Assert.Equal("开始战斗", BootedGame.Label(Formation + "Fight/Label"));
            Click(Formation + "Enemy/2");                       // an enemy's card (HeroNotice)
            Assert.Equal(BootedGame.Label(Formation + "Enemy/2/Hero/Name"), BootedGame.Label("MainUI/TopPanel/HeroNotice/Name"));
            Assert.NotEqual("", BootedGame.Label("MainUI/TopPanel/HeroNotice/Name"));
            Click("MainUI/TopPanel/HeroNotice/CloseButton");

            // 剑士 taken off: a fight without him asks first
            Click(Formation + "Player/1");
            Assert.Equal(new[] { "法师", "", "弓手", "", "" }, LineUp());
            Assert.Equal(-1, PlayerSys.GetRole(0).BattleIndex);
            Click(Formation + "Fight");
            Assert.Equal(Global.GetSysNotice(500347), NGUIText.StripSymbols(BootedGame.Label("Global/Anchor/UINotice/Label")));
            Click("Global/Anchor/UINotice/Cancel");

            // put back from the list, in the first empty slot
            Click("MainUI/FormationPanel/EventReceiver/Role/List/Grid/0");
            Assert.Equal(new[] { "法师", "剑士", "弓手", "", "" }, LineUp());

            Click(Formation + "Recommend");
            Assert.Equal(new[] { "剑士", "", "", "弓手", "法师" }, LineUp());
            Assert.Equal(BootedGame.Label(Formation + "Player/Power"), "战斗力：" + PlayerSys.GetAllRoles().Where(r => r != null).Sum(r => r.Power));
        }
        finally
        {
            SetBattleIndex(2, 0);
            SetBattleIndex(0, 1);
            SetBattleIndex(1, 2);
            UIManager.ClosePanel<FormationPanel>(true);
            UICamera.Click(NGUIScreen.Find(Main + "Close"));
            BootedGame.Run(0.3f);
        }
    }

    // The auto formation of fewer than five heroes: the most hit points in front (0), then the strongest of the
    // preferred occupations at 3, 4 and 2.
    [Fact]
    public void AutoFormationPutsTheMostHitPointsInFrontAndTheStrongestBehind()
    {
        proto.C2SSetBattleIndex msg = new proto.C2SSetBattleIndex();
        typeof(PlayerSys).GetMethod("SetAllBattleRoles", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { msg, new List<ClientRole>(PlayerSys.GetAllRoles().Where(r => r != null)) });
        Assert.Equal(new[] { "0:101", "3:102", "4:103" }, Enumerable.Range(0, msg.roles_size()).Select(i => msg.roles(i).key + ":" + msg.roles(i).value).ToArray());
    }
}
