using System;
using proto;
using UnityEngine;
using Xunit;
using static BootedGame;

// A chapter's boss stronghold garrisoned (DungeonPanel's stronghold Monsterlist/15 -> MyselfHeroInvite -> UINotice ->
// StrongHoldSys.SendGarrison, request 8 operate type 6 -> S2CResetTickTime, S2CSetBattleIndex, S2CStrongHold ->
// GarrisonInformation), then harvested at once (FastButton -> UINotice -> StrongHoldSys.SendHarvest, request 45
// FastHarvest_SH -> gold, S2CPrizeList 9, S2CConsumption). 第四章 (14: 15 maps, then its stronghold 3216) is the replies/garrison player's; here the
// server hands the sample player the same chapter as done (map states, 42) and takes it back at the end.
// Server answers: stubs/GameServer/replies/sample/stronghold.txt.
[Collection("city")]
public class GarrisonTests
{
    const string Main = "MainUI/DungeonPanel/EventReceiver/Main/";
    const string Invite = Main + "MyselfHeroInvite/";
    const int Stronghold = 3216;

    static string Notice()
    {
        return NGUIText.StripSymbols(BootedGame.Label("Global/NoticeBar"));
    }

    // 第四章 done (14 of its 15 boss stars) or taken back (operation Remove)
    static void FourthChapter(bool done)
    {
        S2CMapState msg = new S2CMapState();
        for (int id = 3201; id <= Stronghold; id++)
        {
            msg.add_map_state(new MapState { map_id = id, finished = true, high_score = id == Stronghold ? 0 : id == 3212 ? 2 : 3 });
            msg.add_operation(done ? (S2CMapState.Operation)0 : S2CMapState.Operation.Remove);
        }
        ServerSends(42, msg);
    }

    [Fact]
    public void HeroesChosenForTheBossStrongholdGarrisonIt()
    {
        int gold = PackageSys.GetGold(), coins = PackageSys.GetCoins(), fast = PlayerSys.GetFastHarvest(), resets = ArenaSys.ResetTimes;
        int waits = PlayerInfo.Instance.WaitOpenMaps.Count;
        FourthChapter(true);
        try
        {
            Global.CreateNovice();
            UIManager.ShowPanel<DungeonPanel>(Global.GetSection(0));
            BootedGame.RunUntil(() => BootedGame.Label(Main + "Titletext") == "第四章");
            Click(Main + "Monsterlist/15");
            Assert.Equal("VIP3开放", BootedGame.Label(Invite + "GarrisonTime/2/OpenLevel"));

            // no hero chosen; eight hours before VIP 3
            Click(Invite + "Button");
            Assert.Equal(Global.GetSysNotice(500242), Notice());
            Click(Invite + "GarrisonTime/2");
            Assert.Equal("VIP3开放8小时镇守", Notice());

            // 剑士 and 弓手 for an hour: (1000 gold + 14 stars x 30) x (1 + 1% a level + 5% a star)
            Click(Invite + "MyHeroList/List/Grid/101");
            Click(Invite + "MyHeroList/List/Grid/102");
            ClientRole a = PlayerSys.GetRoleByRefid(101), b = PlayerSys.GetRoleByRefid(102);
            Assert.Equal("弓手", BootedGame.Label(Invite + "MyHero/1/Front/Name"));
            Assert.Equal((a.Power + b.Power).ToString(), BootedGame.Label(Invite + "FightAbilityLabel"));
            Assert.Equal((1420 * (10000 + 100 * (a.Level + b.Level) + 500 * (a.Star + b.Star)) / 10000).ToString(), BootedGame.Label(Invite + "Multiple"));
            Click(Invite + "Button");
            Assert.Equal(Global.GetSysNotice(500248), NGUIText.StripSymbols(BootedGame.Label("Global/Anchor/UINotice/Label")));
            Click("Global/Anchor/UINotice/Ok");

            // the server's garrison: the heroes on guard, an hour to the harvest, the gold gathered so far
            BootedGame.RunUntil(() => NGUIScreen.Find(Main + "GarrisonShow/Roles/1/Name") != null);
            Assert.Null(NGUIScreen.Find(Invite + "Button"));
            Assert.Equal("剑士", BootedGame.Label(Main + "GarrisonShow/Roles/0/Name"));
            Assert.Null(NGUIScreen.Find(Main + "GarrisonShow/Roles/2/Name"));
            Assert.Matches(@"^(00:[0-5]\d:\d\d|01:00:00)$", BootedGame.Label(Main + "GarrisonShow/Time"));
            Assert.InRange(int.Parse(BootedGame.Label(Main + "GarrisonShow/Num")), 0, StrongHoldSys.GetAllAwardNum(GlobalConfig.GetSectionReference(14), 1) - 1);
            Assert.False(StrongHoldSys.CanReceive(14));

            // the hour's gold at once, for diamonds: the garrison's box closes, the day's fast harvests count one more;
            // the arena's resets of the day, all used, are no limit of it
            PlayerInfo.Instance.FastHarvest = 0;
            ArenaSys.ResetTimes = Global.GetVIPValueByType(35);
            Click(Main + "GarrisonShow/FastButton");
            Assert.Equal("花费20钻石立即收获镇守所得？", NGUIText.StripSymbols(BootedGame.Label("Global/Anchor/UINotice/Label")));
            Click("Global/Anchor/UINotice/Ok");
            BootedGame.RunUntil(() => NGUIScreen.Find(Main + "GarrisonShow/FastButton") == null);
            Assert.Equal(1, PlayerSys.GetFastHarvest());
            Assert.Equal("53420", BootedGame.Label("MainUI/InfoPanel/Top_Anchor/Tweener/GoldInfo/Gold"));
        }
        finally
        {
            if (NGUIScreen.Find(Main + "Close") != null)
            {
                Click(Main + "Close");
            }
            StrongHoldSys.BossStrongHoldList_.RemoveAll(s => s.id == Stronghold);
            StrongHoldSys.HarvestTick.Remove(Stronghold);
            FourthChapter(false);
            PackageSys.SetMoney(gold, coins);
            PlayerInfo.Instance.FastHarvest = fast;
            ArenaSys.ResetTimes = resets;
            // DungeonPanel's prize handler waits for the map after the last one clicked (Global.CheckWaitOpenMap)
            PlayerInfo.Instance.WaitOpenMaps.RemoveRange(waits, PlayerInfo.Instance.WaitOpenMaps.Count - waits);
            BootedGame.Run(0.3f);
        }
    }
}
