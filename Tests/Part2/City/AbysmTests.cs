using System;
using UnityEngine;
using Xunit;
using static BootedGame;

// The abysm from the city (tap FuncBuilding 3): AbysmPanel's layers (UIRoleInAbysmSelect), a layer's holds and their
// difficulties (UIRoleInAbysmMain), locking a layer by its first fight (AbysmSys, requests 226/227, whose handlers
// HttpGameNetwork now registers), the abysm team with its saved HP and rage in FormationPanel and in its fight, and a
// passed layer's first award. It opens at level 20 (NoviceGuideDef's Abyss rule), so the tests lift the sample player's
// level. Data: the abysm rows of reference.txt, the snapshot's abysm part (login.txt), replies/sample/abysm.txt.
[Collection("city")]
public class AbysmTests
{
    const string Panel = "MainUI/AbysmPanel/EventReceiver/";

    static void TapAbysm()
    {
        BootedGame.Run(1f);
        PlayerLoop.PointAt("FuncBuilding", ((int)FuncBuildType.E_Build_Abysm).ToString());
        UICamera.Click(null);
        BootedGame.Run(1f);
    }

    static float Bar(string path)
    {
        return NGUIScreen.Find(path).GetComponent<UISlider>().value;
    }

    // Plays the abysm at level 20; then the city, the layers and the lock as they were.
    static void AtLevel20(Action play)
    {
        int level = PlayerSys.GetLevel(), before = PlayerSys.GetBeforeLevel();
        PlayerInfo.Instance.Level = PlayerInfo.Instance.before_level = 20;
        try
        {
            Global.CreateNovice();
            TapAbysm();
            play();
        }
        finally
        {
            UIManager.ClosePanel<FormationPanel>();
            UIManager.ClosePanel<AbysmPanel>();
            BootedGame.Run(0.3f);
            PlayerInfo.Instance.Level = level;
            PlayerInfo.Instance.before_level = before;
            AbysmSys.LockSectionId = -1;
            AbysmSys.SectionStateList[51].state = 1;
            AbysmSys.SectionStateList[50].firstaward = false;
        }
    }

    // The fight's head bar of the hero of that name: its HP and rage (null while it is not shown).
    static float[] Head(string name)
    {
        foreach (Transform head in NGUIScreen.Find("DungeonUI").transform)
        {
            if (head.name.StartsWith("HeadUI_") && NGUIText.StripSymbols(head.Find("Name").GetComponent<UILabel>().text) == name)
            {
                return new[] { head.Find("PlayerHp").GetComponent<UISlider>().value, head.Find("RageBar").GetComponent<UISlider>().value };
            }
        }
        return null;
    }

    [Fact]
    public void TheAbysmWaitsForLevel20()
    {
        TapAbysm();
        Assert.Equal("深渊回廊20级开放", NGUIText.StripSymbols(BootedGame.Label("Global/NoticeBar")));
        Assert.Null(NGUIScreen.Find(Panel + "Select/CloseButton"));
    }

    [Fact]
    public void TheFirstFightOfALayerLocksItAndTheAbysmTeamFightsWithItsSavedHpAndRage()
    {
        AtLevel20(() =>
        {
            // the layers: two reached (their boss), the third not yet
            Assert.Equal("第二层", BootedGame.Label(Panel + "Select/Layers/2/Name"));
            Assert.Equal("head_204", NGUIScreen.Find(Panel + "Select/Layers/2/Icon").GetComponent<UISprite>().spriteName);
            Click(Panel + "Select/Layers/3");
            Assert.Equal("通关上一层后开放", NGUIText.StripSymbols(BootedGame.Label("Global/Anchor/UINotice/Label")));
            Click("Global/Anchor/UINotice/Ok");

            // the second layer: its first hold offers the difficulties, the next holds wait for it
            Click(Panel + "Select/Layers/2");
            Assert.Equal("请选择难度", BootedGame.Label(Panel + "Main/Holds/0/NoticeLabel"));
            Assert.Null(NGUIScreen.Find(Panel + "Main/Holds/1/Difficult/0"));
            Click(Panel + "Main/Holds/0/Difficult/1");
            Assert.Equal("毒沼入口·困难", BootedGame.Label(Panel + "Tips/Name"));
            Assert.Equal("推荐战力：3200", BootedGame.Label(Panel + "Tips/Power"));

            // the first fight locks the layer (the server's Op_Choose), then the abysm team lines up
            Click(Panel + "Tips/FightButton");
            Assert.Equal("挑战后将锁定这一层，直到通关为止，确定挑战吗？", NGUIText.StripSymbols(BootedGame.Label("Global/Anchor/UINotice/Label")));
            Click("Global/Anchor/UINotice/Ok");
            BootedGame.RunUntil(() => NGUIScreen.Find("MainUI/FormationPanel/EventReceiver/Formation/Fight") != null);
            Assert.Equal(51, AbysmSys.LockSectionId);
            const string Formation = "MainUI/FormationPanel/EventReceiver/";
            Assert.Equal(1f, Bar(Formation + "Formation/Player/1/HpBar"));
            Assert.Equal(0.4f, Bar(Formation + "Formation/Player/2/HpBar"), 3);
            Assert.Equal(50f / 300f, Bar(Formation + "Formation/Player/2/RageBar"), 3);
            Assert.Equal(0f, Bar(Formation + "Role/List/Grid/103/HpBar"));          // the mage fell: he sits out
            Assert.True(AbysmSys.Roles[103].IsDead());

            // the fight starts with them (BattleSys.OnMapInfo), then the abysm again
            Click(Formation + "Formation/Fight");
            RunUntil(() => Shown("DungeonUI/FpsLabel") && Head("弓手") != null);
            float[] archer = Head("弓手");
            Assert.Equal(0.4f, archer[0], 2);
            Assert.Equal(50f / 300f, archer[1], 2);
            FightToTheEnd("DungeonUI/LevelAccomplishReward/SpecialAward/ConfirmButton");
            Click("DungeonUI/LevelAccomplishReward/SpecialAward/ConfirmButton");
            RunUntil(() => Shown(Panel + "Main/BackButton"));
        });
    }

    [Fact]
    public void APassedLayerGivesItsFirstAwardOnce()
    {
        AtLevel20(() =>
        {
            Click(Panel + "Select/Layers/1");
            Assert.Equal("icon_nd_2", NGUIScreen.Find(Panel + "Main/Holds/1/Difficult/1/Background").GetComponent<UISprite>().spriteName);
            Click(Panel + "Main/FirstAwardButton");
            BootedGame.RunUntil(() => NGUIScreen.Find(Panel + "Main/FirstAwardButton") == null);
            Assert.True(AbysmSys.SectionStateList[50].firstaward);
            Click(Panel + "Main/BackButton");
            Click(Panel + "Select/Layers/1");
            Assert.Null(NGUIScreen.Find(Panel + "Main/FirstAwardButton"));
        });
    }
}
