using UnityEngine;
using Xunit;

// Quests: the quests of the login snapshot in the city's task (main) and reward (everyday) lists, progress computed
// from the player (level, heroes, equipment) or sent by the server (map passes); a finished quest submitted (52,
// stubs/GameServer/replies/sample/quests.txt) shows its award in PrizeNotice and leaves the list; a refused one shows
// the notice and stays; an unfinished one is not sent; the go-to button; the strongest-king quests, opened from the
// strongest-king panel.
[Collection("city")]
public class QuestTests
{
    const string Buttons = "MainUI/BasePanel/Bottom_Anchor/Tweener/Buttons/ButtonsPosition/";
    const string Prize = "MainUI/TopPanel/PrizeNotice";

    // The row of the quest list under this panel that shows the quest of this name (null when there is none).
    static Transform Row(string panel, string name)
    {
        GameObject list = NGUIScreen.Find("MainUI/" + panel + "/EventReceiver/Items/List/Grid(Clone)");
        if (list != null)
        {
            foreach (Transform row in list.transform)
            {
                if (row.gameObject.activeSelf && NGUIText.StripSymbols(row.Find("Name").GetComponent<UILabel>().text) == name)
                {
                    return row;
                }
            }
        }
        return null;
    }

    static string Text(Transform row, string path)
    {
        return NGUIText.StripSymbols(row.Find(path).GetComponent<UILabel>().text);
    }

    static void Click(Transform t)
    {
        UICamera.Click(t.gameObject);
        BootedGame.Run(0.1f);
    }

    static void CloseQuests(string panel)
    {
        UICamera.Click(NGUIScreen.Find("MainUI/" + panel + "/EventReceiver/CloseButton"));
        BootedGame.RunUntil(() => NGUIScreen.Find("MainUI/" + panel + "/EventReceiver/CloseButton") == null);
    }

    static void OpenTasks()
    {
        UICamera.Click(NGUIScreen.Find(Buttons + "TaskButton"));
        BootedGame.RunUntil(() => Row("DragQuestPanel", "拥有5名英雄") != null);
    }

    [Fact]
    public void SubmittedMainQuestShowsItsAwardAndLeavesTheList()
    {
        OpenTasks();
        Assert.Equal("主线任务", BootedGame.Label("MainUI/DragQuestPanel/EventReceiver/Title/Label"));
        Transform row = Row("DragQuestPanel", "等级达到10级");
        Assert.Equal("12 / 10", Text(row, "Time"));
        Assert.Equal("领取", Text(row, "ReceiveButton/Label"));

        Click(row.Find("ReceiveButton"));
        BootedGame.RunUntil(() => NGUIScreen.Find(Prize + "/Content") != null);
        string screen = NGUIScreen.Dump();
        Assert.Contains(Prize + "/Content  label \"等级达到10级\"", screen);
        Assert.Contains(Prize + "/Awards/0/Num  label \"200\"", screen);
        Assert.Contains(Prize + "/Awards/1/Num  label \"3000\"", screen);
        Assert.Contains(Prize + "/Awards/2/Num  label \"20\"", screen);
        Assert.Null(Row("DragQuestPanel", "等级达到10级"));

        UICamera.Click(NGUIScreen.Find(Prize + "/ConfirmButton"));
        BootedGame.Run(0.1f);
        Assert.Null(NGUIScreen.Find(Prize + "/Content"));
        CloseQuests("DragQuestPanel");
    }

    [Fact]
    public void UnfinishedQuestIsNotSubmitted()
    {
        OpenTasks();
        Transform row = Row("DragQuestPanel", "拥有5名英雄");
        Assert.Equal("3 / 5", Text(row, "Time"));
        Assert.Equal("未完成", Text(row, "ReceiveButton/Label"));

        Click(row.Find("ReceiveButton"));
        BootedGame.Run(1f);
        Assert.Null(NGUIScreen.Find(Prize + "/Content"));
        Assert.NotNull(Row("DragQuestPanel", "拥有5名英雄"));
        CloseQuests("DragQuestPanel");
    }

    [Fact]
    public void RefusedSubmissionShowsTheNoticeAndKeepsTheQuest()
    {
        OpenTasks();
        BootedGame.ServerSends(53, new proto.S2CSubmitQuest { quest_id = 2, success = false });
        Assert.Equal("领取失败", NGUIText.StripSymbols(BootedGame.Label("Global/Anchor/UINotice/Label")));
        Assert.NotNull(Row("DragQuestPanel", "拥有5名英雄"));
        Assert.False(QuestSys.CheckQuestComplete(2));

        UICamera.Click(NGUIScreen.Find("Global/Anchor/UINotice/Ok"));
        CloseQuests("DragQuestPanel");
    }

    [Fact]
    public void EverydayQuestsShowProgressAndGoWhereTheyAreDone()
    {
        UICamera.Click(NGUIScreen.Find(Buttons + "RewardButton"));
        BootedGame.RunUntil(() => Row("DragQuestPanel", "强化3件装备") != null);
        Assert.Equal("日常任务", BootedGame.Label("MainUI/DragQuestPanel/EventReceiver/Title/Label"));
        int upgraded = PlayerSys.GetEquipUpgradeCount(GlobalConfig.GetQuestReference(4));
        Assert.Equal(upgraded + " / 3", Text(Row("DragQuestPanel", "强化3件装备"), "Time"));
        Transform row = Row("DragQuestPanel", "通关新手试炼3次");
        Assert.Equal("1 / 3", Text(row, "Time"));

        Click(row.Find("EnterButton"));
        BootedGame.RunUntil(() => DungeonPanel.Instance != null && DungeonPanel.Instance.gameObject.activeSelf);
        UIManager.ClosePanel<DungeonPanel>();
        BootedGame.Run(0.5f);
        CloseQuests("DragQuestPanel");
    }

    [Fact]
    public void StrongestKingQuestsCountThePlayersPoints()
    {
        UIManager.ShowPanel<StrongestKingPanel>();
        BootedGame.Run(0.2f);
        UICamera.Click(NGUIScreen.Find("MainUI/StrongestKingPanel/EventReceiver/Main/QuestButton"));
        BootedGame.RunUntil(() => Row("StrongestKingQuestPanel", "王者积分达到300分") != null);
        Assert.Equal("120 / 300", Text(Row("StrongestKingQuestPanel", "王者积分达到300分"), "Time"));
        Transform row = Row("StrongestKingQuestPanel", "王者积分达到100分");
        Assert.Equal("120 / 100", Text(row, "Time"));

        Click(row.Find("ReceiveButton"));
        BootedGame.RunUntil(() => NGUIScreen.Find(Prize + "/Content") != null);
        Assert.Contains(Prize + "/Content  label \"王者积分达到100分\"", NGUIScreen.Dump());
        Assert.Null(Row("StrongestKingQuestPanel", "王者积分达到100分"));

        UICamera.Click(NGUIScreen.Find(Prize + "/ConfirmButton"));
        CloseQuests("StrongestKingQuestPanel");
        UIManager.ClosePanel<StrongestKingPanel>();
        BootedGame.Run(0.5f);
    }
}
