using System.IO;
using UnityEngine;
using Xunit;

// Server activities (DynamicActivityPanel, the HUD's activity button): the activities of the login snapshot, their
// banners downloaded from the HTTP side by Global.DownloadTexture and kept in persistentDataPath/Image, the time range
// in UTC+8, the reward tiers grouped by amount with the progress; the seven-day gift (SevenDayGiftPanel): the
// claimable day first, then the days to come, then the days claimed; a claim (replies/sample/recharge.txt).
[Collection("city")]
public class ServerActivityTests
{
    const string Panel = "MainUI/DynamicActivityPanel/EventReceiver/";
    const string Seven = "MainUI/SevenDayGiftPanel/EventReceiver/List/";

    [Fact]
    public void ActivitiesShowTheirBannerTimesAndTiers()
    {
        try
        {
            UICamera.Click(NGUIScreen.Find("MainUI/BasePanel/Bottom_Anchor/Tweener/Buttons/ButtonsPosition/ActivityButton"));
            BootedGame.RunUntil(() =>
            {
                GameObject banner = NGUIScreen.Find(Panel + "Activities/List/Grid/0");
                return banner != null && banner.GetComponentInChildren<UITexture>().mainTexture != null;
            }, 10f);
            Assert.Equal("act_1", NGUIScreen.Find(Panel + "Activities/List/Grid/0").GetComponentInChildren<UITexture>().mainTexture.name);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Image/act_1.png")));
            Assert.Equal("活动时间：2025.12.5 23:53:20 - 2025.12.13 12:26:40", BootedGame.Label(Panel + "Content/List/Table/Title/Time"));
            Assert.Equal("累计充值60钻石", BootedGame.Label(Panel + "Content/List/Table/0/Notice"));
            Assert.Equal("小经验药水", BootedGame.Label(Panel + "Content/List/Table/0/1/Name"));
            Assert.Equal("30/300", BootedGame.Label(Panel + "Content/List/Table/1/Num"));
            Assert.Equal(0.1f, NGUIScreen.Find(Panel + "Content/List/Table/1/Slider").GetComponent<UISlider>().value, 3);

            UICamera.Click(NGUIScreen.Find(Panel + "LastButton"));
            Assert.EndsWith(Global.GetSysNotice(8003), BootedGame.Label("Global/NoticeBar"));
            UICamera.Click(NGUIScreen.Find(Panel + "RechargeButton"));
            BootedGame.Run(0.3f);
            Assert.NotNull(NGUIScreen.Find("MainUI/RechargePanel/EventReceiver/List/Grid/0"));
            UIManager.ClosePanel<RechargePanel>();

            UICamera.Click(NGUIScreen.Find(Panel + "Activities/List/Grid/1"));       // the spending activity
            Assert.Equal("累计消费10钻石", BootedGame.Label(Panel + "Content/List/Table/0/Notice"));
        }
        finally
        {
            UIManager.ClosePanel<RechargePanel>();
            UIManager.ClosePanel<DynamicActivityPanel>();
            BootedGame.Run(0.3f);
        }
    }

    // A banner already kept is read from the disk, not downloaded; one that the HTTP side lacks stays blank.
    [Fact]
    public void BannersComeFromTheCacheFirst()
    {
        string cached = Path.Combine(Application.persistentDataPath, "Image/kept_only.png");
        Directory.CreateDirectory(Path.GetDirectoryName(cached));
        File.Copy(Path.Combine(BootedGame.Root, "002_Assets/src/ServerData/activity/act_1.png"), cached, true);
        GameObject go = new GameObject("banners");
        try
        {
            UITexture kept = go.AddComponent<UITexture>(), missing = go.AddComponent<UITexture>();
            Global.Instance.StartCoroutine(Global.Instance.DownloadTexture(kept, "http://download.example/activity/kept_only.png"));
            Global.Instance.StartCoroutine(Global.Instance.DownloadTexture(missing, "http://download.example/activity/missing.png"));
            BootedGame.RunUntil(() => kept.mainTexture != null, 10f);
            BootedGame.Run(1f);
            Assert.Equal("kept_only", kept.mainTexture.name);
            Assert.Null(missing.mainTexture);
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "Image/missing.png")));
        }
        finally
        {
            Object.DestroyImmediate(go);
            File.Delete(cached);
        }
    }

    [Fact]
    public void SevenDayGiftClaimsTodayOnly()
    {
        proto.NGSActivity before = PlayerSys.GetNGSActivityList().Find(a => a.id == 1);
        try
        {
            UICamera.Click(NGUIScreen.Find("MainUI/BasePanel/Top_Anchor/Tweener/SevenDayGiftPanel"));
            BootedGame.Run(0.3f);
            Assert.Equal("第二天", BootedGame.Label(Seven + "0/DayLabel"));
            Assert.Equal("领取", BootedGame.Label(Seven + "0/GetLabel"));
            Assert.Equal("50", BootedGame.Label(Seven + "0/Item/0/Num"));
            Assert.Equal("第三天", BootedGame.Label(Seven + "1/DayLabel"));
            Assert.Equal("未到时间", BootedGame.Label(Seven + "1/GetLabel"));
            Assert.False(UICamera.Click(NGUIScreen.Find(Seven + "1/GetButton")));       // a day to come can't be taken
            Assert.Equal("第一天", BootedGame.Label(Seven + "6/DayLabel"));
            Assert.Equal("已领取", BootedGame.Label(Seven + "6/GetLabel"));
            Assert.Null(NGUIScreen.Find(Seven + "6/GetButton"));

            UICamera.Click(NGUIScreen.Find(Seven + "0/GetButton"));
            BootedGame.RunUntil(() => BootedGame.Label(Seven + "0/DayLabel") == "第三天", 10f);
            Assert.Equal("未到时间", BootedGame.Label(Seven + "0/GetLabel"));
            Assert.Equal("第一天", BootedGame.Label(Seven + "5/DayLabel"));
            Assert.Equal("第二天", BootedGame.Label(Seven + "6/DayLabel"));
            Assert.Equal("已领取", BootedGame.Label(Seven + "6/GetLabel"));
        }
        finally
        {
            PlayerSys.UpdateNGSActivityList(before);
            UIManager.ClosePanel<SevenDayGiftPanel>();
            BootedGame.Run(0.3f);
        }
    }
}
