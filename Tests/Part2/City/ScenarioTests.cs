using UnityEngine;
using Xunit;
using static BootedGame;

// The scenario dialog of a story map (UIDungeonPanel.StartScenario, reference scenario_res/scenario_action_res):
// 精英·萨满祭坛 (3102) has one before its fight, a narrator's line then the strongest hero's, each kept until a
// touch; once seen, it is done (PlayerSys.DoneScenario, a custom setting) and the fight begins.
[Collection("city")]
public class ScenarioTests
{
    const string Main = "MainUI/DungeonPanel/EventReceiver/Main/";

    [Fact]
    public void AStoryMapsDialogWaitsForATouchLineByLineBeforeTheFight()
    {
        PlayerSys.SetCustomSetting("3102_0", "0");          // not seen yet, whatever another test did
        try
        {
            Global.CreateNovice();
            UIManager.ShowPanel<DungeonPanel>(Global.GetSection(0));
            BootedGame.RunUntil(() => BootedGame.Label(Main + "Titletext") != "");
            Click(Main + "EliteStages");
            Click(Main + "Monsterlist/5");
            Click(Main + "Information/Monsterinformation/FightButton");
            Click("MainUI/FormationPanel/EventReceiver/Formation/Fight");

            const string narrator = "DungeonUI/BasePanel/Center_Anchor/TypeWriter/Node/Content";
            BootedGame.RunUntil(() => BootedGame.Label(narrator) == "祭坛深处传来了低沉的鼓声");
            BootedGame.Run(2f);
            Assert.NotNull(NGUIScreen.Find(narrator));        // kept until the touch
            PlayerLoop.PressKey(KeyCode.Mouse0);
            BootedGame.RunUntil(() => BootedGame.Label("DungeonUI/BasePanel/Bottom_Anchor/PlayerDialog/Content") == "是哥布林萨满，大家小心！");
            BootedGame.RunUntil(() => NGUIScreen.Find("DungeonUI/BasePanel/Bottom_Anchor/PlayerDialog/Notice") != null);
            BootedGame.Run(0.5f);
            Assert.False(PlayerSys.IsDoneScenario(3102, 0));
            PlayerLoop.PressKey(KeyCode.Mouse0);
            BootedGame.RunUntil(() => NGUIScreen.Find("DungeonUI/BasePanel/Top_Anchor/ActionBar/Player/1/Icon") != null);
            Assert.True(PlayerSys.IsDoneScenario(3102, 0));
            Assert.Null(NGUIScreen.Find("DungeonUI/BasePanel/Bottom_Anchor/PlayerDialog/Content"));

            // the fight goes on to its end, then back to town
            BootedGame.FightToTheEnd("DungeonUI/CombatEvaluation/Buttons/Exit");
        }
        finally
        {
            if (NGUIScreen.Find("DungeonUI/CombatEvaluation/Buttons/Exit") != null)
            {
                Click("DungeonUI/CombatEvaluation/Buttons/Exit");
                BootedGame.RunUntil(() => BootedGame.Label(Main + "Titletext") != "");
            }
            if (NGUIScreen.Find(Main + "Close") != null)
            {
                Click(Main + "NormalStages");
                Click(Main + "Close");
            }
        }
    }
}
