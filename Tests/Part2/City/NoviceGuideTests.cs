using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The novice guide in the running city: the steps of Config/NoviceGuide (guide 2900: menu -> hero list -> a big
// dialog -> the first hero) with their arrow, dialogs and click gate, the end saved as the "NoviceGuide" custom
// setting; and the unlock rules of NoviceGuideDef (a guide's precondition, feature levels, new features announced
// by LevelUpPanel).
[Collection("city")]
public class NoviceGuideTests
{
    const string Guide = "Global/NoviceGuide/EventReceiver";
    const string Buttons = "MainUI/BasePanel/Bottom_Anchor/Tweener/Buttons/ButtonsPosition";
    const string HeroList = "MainUI/DragRolePanel/EventReceiver";

    static void Click(string path)
    {
        GameObject go = NGUIScreen.Find(path);
        Assert.True(go != null, "not on the screen: " + path);
        UICamera.Click(go);
        BootedGame.Run(0.5f);
    }

    // However a test ends, no guide is left waiting (its gate would stop the city's buttons).
    static void EndGuide()
    {
        NoviceGuide.Instance.CloseGuide();
        NoviceGuide.Instance.Reset();
        BootedGame.Run(0.2f);
    }

    // Runs a test with the player's custom setting 'key' set to 'value' (null: not set), then puts it back.
    static void WithSetting(string key, string value, System.Action test)
    {
        Dictionary<string, string> settings = PlayerSys.GetCustomSettingList();
        string saved;
        bool had = settings.TryGetValue(key, out saved);
        if (value == null)
            settings.Remove(key);
        else
            settings[key] = value;
        try
        {
            test();
        }
        finally
        {
            if (had)
                settings[key] = saved;
            else
                settings.Remove(key);
        }
    }

    [Fact]
    public void GuideLeadsFromTheMenuToTheHeroListAndSavesItsEnd()
    {
        WithSetting("NoviceGuide", "1250", () =>
        {
            try
            {
                // what closing the public notice does on a day the sign-in is done
                UICityManager.Instance.CheckNovice();
                BootedGame.RunUntil(() => BootedGame.Label(Guide + "/Dialog/Content") == "点击英雄，打开英雄列表。");
                Assert.NotNull(NGUIScreen.Find(Guide + "/Arrow"));
                Assert.True(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial));

                // the gate: other buttons of the city do nothing while the guide waits for the hero button
                Click(Buttons + "/PackageButton");
                Assert.Null(NGUIScreen.Find("MainUI/DragPackagePanel/EventReceiver"));
                Assert.Equal("点击英雄，打开英雄列表。", BootedGame.Label(Guide + "/Dialog/Content"));

                Click(Buttons + "/HeroButton");
                string big = "这里是你的英雄列表。材料能让英雄变得更强，每件材料都能在英雄详情里查到用处和来源。";
                BootedGame.RunUntil(() => BootedGame.Label(Guide + "/Bottom_Anchor/Content") == big);
                Assert.Equal("剑士", BootedGame.Label(HeroList + "/List/Grid/0/Name"));
                Click(HeroList + "/CloseButton");
                Assert.NotNull(NGUIScreen.Find(HeroList + "/List/Grid/0"));

                Click(Guide + "/Bottom_Anchor/BlackBackground");
                BootedGame.RunUntil(() => BootedGame.Label(Guide + "/Dialog/Content") == "点击英雄，看看材料的用处吧！");
                Assert.NotNull(NGUIScreen.Find(Guide + "/Arrow"));
                Assert.False(NoviceGuide.Instance.IsInGuide());
                Assert.True(PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.LookForMaterial));
                Assert.Equal("1250,2900", PlayerSys.GetCustomSettingList()["NoviceGuide"]);

                Click(HeroList + "/CloseButton");
                Assert.Null(NGUIScreen.Find(HeroList));
            }
            finally
            {
                UIManager.ClosePanel<DragRolePanel>();
                EndGuide();
            }
        });
    }

    [Fact]
    public void GuideWaitsForTheGuideBeforeItAndDoesNotComeBack()
    {
        Global.CreateNovice();
        try
        {
            WithSetting("NoviceGuide", null, () =>
            {
                Assert.False(NoviceGuide.Instance.CheckNoviceGuide("Clear", string.Empty));
                Assert.False(NoviceGuide.Instance.IsInGuide());
            });
            WithSetting("NoviceGuide", "1250,2900", () =>
            {
                Assert.False(NoviceGuide.Instance.CheckNoviceGuide("Clear", string.Empty));
                Assert.Null(NGUIScreen.Find(Guide + "/Dialog"));
            });
        }
        finally
        {
            EndGuide();
        }
    }

    [Fact]
    public void SkippingTheGuideSavesItAsDone()
    {
        WithSetting("NoviceGuide", "1250", () =>
        {
            try
            {
                UICityManager.Instance.CheckNovice();
                BootedGame.Run(0.2f);
                Click(Guide + "/Right_Anchor/ExitButton");
                Assert.Null(NGUIScreen.Find(Guide + "/Dialog"));
                Assert.False(NoviceGuide.Instance.IsInGuide());
                Assert.Equal("1250,2900", PlayerSys.GetCustomSettingList()["NoviceGuide"]);
            }
            finally
            {
                EndGuide();
            }
        });
    }

    [Fact]
    public void FeatureAboveThePlayersLevelIsRefusedWithItsNotice()
    {
        Assert.True(NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.Store));
        Assert.False(NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.Forest));
        Assert.Equal("[f1c32e]迷雾森林15级开放", GameObject.Find("NoticeBar").GetComponent<UILabel>().text);
    }

    [Fact]
    public void LevelUpPanelAnnouncesEachNewFeatureOnce()
    {
        int level = PlayerSys.GetLevel();
        int before = PlayerSys.GetBeforeLevel();
        Assert.Equal(12, level);
        WithSetting("NewFeatures", "900,1100,1200,1500,1800", () =>
        {
            try
            {
                // the server's property sync (handler 18) brings level 13; LevelUpPanel shows it
                Receive(18, Level(13));
                Assert.Equal("13", BootedGame.Label("MainUI/BasePanel/Top_Anchor/Tweener/PlayerInfo/Lv"));
                UIManager.ShowPanel<LevelUpPanel>();
                BootedGame.Run(0.2f);
                Assert.Equal("12", BootedGame.Label("MainUI/LevelUpPanel/LevelUp/Level/From"));
                Assert.Equal("13", BootedGame.Label("MainUI/LevelUpPanel/LevelUp/Level/To"));

                Click("MainUI/LevelUpPanel/Background");
                Assert.Equal("英雄经验开放了：用经验药水让英雄升级", BootedGame.Label("MainUI/LevelUpPanel/NewFeatures/Label"));
                Assert.Null(NGUIScreen.Find("MainUI/LevelUpPanel/LevelUp"));
                Assert.Equal("900,1100,1200,1500,1800,1900", PlayerSys.GetCustomSettingList()["NewFeatures"]);
                Click("MainUI/LevelUpPanel/NewFeatures/Button");
                Assert.Null(NGUIScreen.Find("MainUI/LevelUpPanel"));

                // announced already: the next level-up panel goes on to the store (2000, past GuideType.All = 1971)
                PlayerSys.SetBeforeLevel(12);
                UIManager.ShowPanel<LevelUpPanel>();
                BootedGame.Run(0.2f);
                Click("MainUI/LevelUpPanel/Background");
                Assert.Equal("商店开放了", BootedGame.Label("MainUI/LevelUpPanel/NewFeatures/Label"));
            }
            finally
            {
                UIManager.ClosePanel<LevelUpPanel>();
                Receive(18, Level(level));
                PlayerSys.SetBeforeLevel(before);
            }
        });
    }

    static proto.S2CPlayerProperty Level(int level)
    {
        proto.S2CPlayerProperty msg = new proto.S2CPlayerProperty();
        msg.add_property_type(proto.S2CPlayerProperty.Property.LEVEL);
        msg.add_current_value(level);
        msg.add_change_value(level - PlayerSys.GetLevel());
        return msg;
    }

    // A message from the server, handed to the handler the game registered for it (as NetBase does).
    static void Receive(int id, ProtoMessage msg)
    {
        byte[] data = new byte[msg.ByteSize()];
        msg.Serialize(data, 0);
        NetMsg.ProHead head = new NetMsg.ProHead();
        head.Pid = id;
        HttpGameNetwork.OnReceivePack(new ClientEvent(null, ClientEventID.ReceivePack, head, data, data.Length));
        BootedGame.Run(0.2f);
    }
}
