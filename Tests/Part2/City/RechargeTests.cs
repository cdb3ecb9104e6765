using UnityEngine;
using Xunit;

// Recharge and VIP: the HUD's recharge button opens the first-deposit award (FirstRechargePanel) until it is taken,
// whose recharge button opens RechargePanel: the products the server lists after the login (RechargeListItem rows),
// the VIP level and what the next one needs, and the VIP gift bags (UIVipListItem rows). A product asks the server
// for a bill that goes to the channel's payment, which answers unpaid (stubs/SDK); a paid answer is verified by the
// server (replies/sample/recharge.txt), which raises the deposit.
[Collection("city")]
public class RechargeTests
{
    const string First = "MainUI/FirstRechargePanel/EventReceiver/";
    const string Panel = "MainUI/RechargePanel/EventReceiver/";
    const string Notice = "Global/Anchor/UINotice/";

    static void Close()
    {
        UIManager.ClosePanel<RechargePanel>();
        UIManager.ClosePanel<FirstRechargePanel>();
        BootedGame.Run(0.3f);
    }

    [Fact]
    public void AnUnpaidBillGrantsNothing()
    {
        int deposit = PlayerSys.GetTotalDeposit();
        try
        {
            UICamera.Click(NGUIScreen.Find("MainUI/BasePanel/TopRight_Anchor/RechargeButton"));
            BootedGame.Run(0.3f);
            Assert.Equal("60元", BootedGame.Label(First + "Price"));
            Assert.Equal("法师", BootedGame.Label(First + "Name"));
            Assert.Equal("20000", BootedGame.Label(First + "Items/0/Num"));

            // nothing deposited yet: the award asks for a recharge first
            UICamera.Click(NGUIScreen.Find(First + "GetButton"));
            BootedGame.Run(0.2f);
            Assert.EndsWith(Global.GetSysNotice(400155), BootedGame.Label(Notice + "Label"));
            UICamera.Click(NGUIScreen.Find(Notice + "Cancel"));

            UICamera.Click(NGUIScreen.Find(First + "RechargeButton"));
            BootedGame.Run(0.3f);
            Assert.Equal("月卡", BootedGame.Label(Panel + "List/Grid/0/Name"));      // the month card first, then by price
            Assert.Equal("60", BootedGame.Label(Panel + "List/Grid/1/Num"));
            Assert.Equal("6元", BootedGame.Label(Panel + "List/Grid/1/Price"));
            Assert.Equal("额外赠送30钻石", BootedGame.Label(Panel + "List/Grid/2/Explain"));
            Assert.Equal("0", BootedGame.Label(Panel + "Vip/Level"));
            Assert.Equal((60 - deposit).ToString(), BootedGame.Label(Panel + "Vip/Need"));

            UICamera.Click(NGUIScreen.Find(Panel + "List/Grid/1"));
            Assert.NotNull(NGUIScreen.Find(Panel + "Loading"));                      // waits for the bill
            BootedGame.RunUntil(() => NGUIScreen.Find(Panel + "Loading") == null, 10f);
            BootedGame.Run(0.5f);
            Assert.Equal(deposit, PlayerSys.GetTotalDeposit());
            Assert.Equal("0", BootedGame.Label(Panel + "Vip/Level"));
        }
        finally
        {
            Close();
        }
    }

    [Fact]
    public void AVipGiftBagWaitsForItsLevel()
    {
        try
        {
            UIManager.ShowPanel<RechargePanel>();
            BootedGame.Run(0.3f);
            UICamera.Click(NGUIScreen.Find(Panel + "PrivilegeButton"));
            BootedGame.Run(0.2f);
            Assert.Null(NGUIScreen.Find(Panel + "List"));
            Assert.Equal("累计充值600钻石可领取", BootedGame.Label(Panel + "VipList/Grid/1/Title"));
            Assert.Equal("100钻石", BootedGame.Label(Panel + "VipList/Grid/1/Right/Title/Price"));
            Assert.Equal("体力药剂", BootedGame.Label(Panel + "VipList/Grid/1/Right/Items/0/Name"));
            Assert.Equal("icon_zs", NGUIScreen.Find(Panel + "VipList/Grid/2/Right/Items/1/Icon").GetComponent<UISprite>().spriteName);

            UICamera.Click(NGUIScreen.Find(Panel + "VipList/Grid/1/Right/Button"));
            BootedGame.Run(0.5f);
            Assert.EndsWith(Global.GetSysNotice(700005), BootedGame.Label(Notice + "Label"));
            Assert.Equal("领取", BootedGame.Label(Panel + "VipList/Grid/1/Right/Button/Label"));
            UICamera.Click(NGUIScreen.Find(Notice + "Cancel"));
        }
        finally
        {
            Close();
        }
    }

    [Fact]
    public void APaidRechargeRaisesTheVipAndUnlocksTheGifts()
    {
        PlayerInfo player = PlayerInfo.Instance;
        int deposit = player.total_deposit, vip = player.VipLevel;
        SDKBilling.AnswerPaid = true;
        try
        {
            UIManager.ShowPanel<RechargePanel>();
            BootedGame.Run(0.3f);
            UICamera.Click(NGUIScreen.Find(Panel + "List/Grid/1"));
            BootedGame.RunUntil(() => BootedGame.Label(Panel + "Vip/Level") == "1", 10f);
            Assert.Equal(60, PlayerSys.GetTotalDeposit());
            Assert.Equal("240", BootedGame.Label(Panel + "Vip/Need"));
            Assert.EndsWith("充值成功，获得60钻石", BootedGame.Label(Notice + "Label"));
            UICamera.Click(NGUIScreen.Find(Notice + "Ok"));

            UICamera.Click(NGUIScreen.Find(Panel + "PrivilegeButton"));
            UICamera.Click(NGUIScreen.Find(Panel + "VipList/Grid/1/Right/Button"));
            BootedGame.RunUntil(() => BootedGame.Label(Panel + "VipList/Grid/1/Right/Button/Label") == "已领取", 10f);
            Assert.False(UICamera.Click(NGUIScreen.Find(Panel + "VipList/Grid/1/Right/Button")));
            UIManager.ClosePanel<RechargePanel>();

            UIManager.ShowPanel<FirstRechargePanel>();
            BootedGame.Run(0.3f);
            Assert.NotNull(NGUIScreen.Find(First + "GetButton/Hint"));
            UICamera.Click(NGUIScreen.Find(First + "GetButton"));
            BootedGame.RunUntil(() => NGUIScreen.Find(First + "GetButton") == null, 10f);
            Assert.EndsWith("首充奖励领取成功", BootedGame.Label("Global/NoticeBar"));
            Assert.True(PlayerSys.IsGetFirstDepositAward());
        }
        finally
        {
            SDKBilling.AnswerPaid = false;
            player.total_deposit = deposit;
            player.VipLevel = vip;
            player.vip_levelup_prize_history.Remove(1);
            player.isGetFirstDepositaward = false;
            Close();
            UICityPanel.Instance.UpdateAll();
        }
    }
}
