using System.Collections.Generic;
using proto;
using UnityEngine;
using Xunit;

// The prize handlers the activity and recharge pages rest on: the server's message -> PlayerSys's handler -> what the
// player keeps and sees (month card 158, VIP energy of the day 155, level-up prize 118, first deposit award 160,
// seven-day NGS activity prize 223). The requests go out through PlayerSys's own senders; the server's replies are
// stubs/GameServer/replies/sample/rewards.txt.
[Collection("city")]
public class PrizeTests
{
    const string Notice = "Global/Anchor/UINotice/";

    [Fact]
    public void MonthCardAwardIsKeptAndShowsItsNotice()
    {
        try
        {
            PlayerSys.SendMonthlyCardMsg(1);
            BootedGame.RunUntil(() => PlayerSys.IsGetMonthCardGift(), 10f);
            BootedGame.Run(0.2f);
            Assert.EndsWith("月卡领取成功", BootedGame.Label(Notice + "Label"));
            UICamera.Click(NGUIScreen.Find(Notice + "Ok"));
        }
        finally
        {
            PlayerInfo.Instance.isGetMonthlycardaward = false;
        }
    }

    [Fact]
    public void FirstDepositAwardIsKeptAndShowsItsNotice()
    {
        try
        {
            PlayerSys.GetFirstDepositAward();
            BootedGame.RunUntil(() => PlayerSys.IsGetFirstDepositAward(), 10f);
            Assert.EndsWith(Global.GetSysNotice(500384), BootedGame.Label("Global/NoticeBar"));
        }
        finally
        {
            PlayerInfo.Instance.isGetFirstDepositaward = false;
        }
    }

    [Fact]
    public void LevelUpPrizeRefusalShowsTheReasonAndKeepsTheClaimedLevels()
    {
        try
        {
            PlayerSys.LevelUpPrize((C2SLevelUpPrize.OperateType)1, 10);
            BootedGame.RunUntil(() => PlayerSys.GetLevelUpPrizeHistory().Contains(10), 10f);

            PlayerSys.LevelUpPrize((C2SLevelUpPrize.OperateType)1, 20);
            BootedGame.RunUntil(() => BootedGame.Label("Global/NoticeBar").EndsWith("等级不足，无法领取"), 10f);
            Assert.Equal(new List<int> { 10 }, PlayerSys.GetLevelUpPrizeHistory());
        }
        finally
        {
            PlayerInfo.Instance.levelup_prize_history.Clear();
        }
    }

    [Fact]
    public void EnergyDailyPrizeTimesAreKeptOnce()
    {
        List<int> times = PlayerInfo.Instance.energy_daily_prize_time;
        int count = times.Count;
        try
        {
            PlayerSys.SendEnergyDailyPrizeMsg();
            BootedGame.RunUntil(() => times.Contains(12), 10f);
            PlayerSys.SendEnergyDailyPrizeMsg();
            BootedGame.Run(1f);
            Assert.Equal(count + 1, times.Count);
        }
        finally
        {
            times.Remove(12);
        }
    }

    [Fact]
    public void NgsActivityPrizeUpdatesTheActivityAndShowsThePrize()
    {
        const string Prize = "MainUI/TopPanel/PrizeNotice/";
        try
        {
            C2SNGSActivityPrize msg = new C2SNGSActivityPrize();
            msg.op = 1;
            msg.id = 90;
            msg.parm1 = 1;
            HttpGameNetwork.SendMsg((ushort)StanderProtoType.C2S_NGS_ACTIVITY_PRIZE, msg);
            BootedGame.RunUntil(() => PlayerSys.GetNGSActivityList().Exists(a => a.id == 90 && a.level_size() == 1), 10f);
            BootedGame.Run(0.2f);
            Assert.Equal("icon_jb", NGUIScreen.Find(Prize + "Awards/0/Icon").GetComponent<UISprite>().spriteName);
            Assert.Equal("8888", BootedGame.Label(Prize + "Awards/0/Num"));
        }
        finally
        {
            PlayerSys.GetNGSActivityList().RemoveAll(a => a.id == 90);
            if (NGUIScreen.Find(Prize + "ConfirmButton") != null)
            {
                UICamera.Click(NGUIScreen.Find(Prize + "ConfirmButton"));
                BootedGame.Run(0.3f);
            }
        }
    }
}
