/*
 * Lists the strongest king quests in a scroll view and lets the player turn in finished ones. Each
 * show destroys the previous grid, refetches quests from QuestSys, sorts them with QuestCompare
 * and builds a new grid with one DragQuestListItem per quest. A receive click submits the clicked
 * quest only when it is finished. The submit reply rebuilds the list while the panel is active.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using proto;
using G9;

public class StrongestKingQuestPanel : UIPanelBehaviour
{
    private UIScrollView View_;
    private UIGrid Grid_;
    private List<ClientQuest> Quests_ = new List<ClientQuest>();

    public static StrongestKingQuestPanel Instance
    {
        get;
        private set;
    }

    protected override void OnAwake()
    {

        Instance = this;

        Transform t = EventReceiver_.transform;

        // Grid_ is not looked up here; ShowQuests creates it under the scroll view on every show.
        View_ = t.FindChild("Items/List").GetComponent<UIScrollView>();

        UIElements.UIBase closeButton_ = new UIElements.UIBase(CloseBtn_.transform);
        closeButton_.SetClickTrigger(OnCloseClick);
    }

    #region override method  
    protected override void OnUpdate()
    {

    }

    protected override IEnumerator OnStart()
    {
        yield return null;
    }

    protected override void OnBeginDestroy()
    {

    }

    protected override void OnShow(params object[] args)
    {
        View_.ResetPosition();
        // Null only on the first show. Later shows destroy the old grid along with its items, and
        // Unity applies Destroy at the end of the frame.
        if (Grid_ != null)
            Destroy(Grid_.gameObject);
        Quests_.Clear();
        Quests_ = QuestSys.GetStrongestKingQuests();

        Quests_.Sort(new QuestCompare());
        ShowQuests();
    }

    protected override void OnReShow()
    {
        OnShow();
    }

    protected override void OnClose()
    {

    }
    #endregion

    protected override void OnRegEvent()
    {
        QuestSys.EventSubmitQuest += QuestSys_EventSubmitQuest;
    }
    protected override void OnUnregEvent()
    {
        QuestSys.EventSubmitQuest -= QuestSys_EventSubmitQuest;
    }

    private void QuestSys_EventSubmitQuest(S2CSubmitQuest msg)
    {
        if (!gameObject.activeSelf)
            return;

        // A failed submit shows a notice, but the list is still rebuilt from current quest state.
        if (!msg.success)
            UINotice.Instance.ShowNotice(Global.GetSysNotice(500178));
        OnShow();
    }

    private void ShowQuests()
    {
        GameObject gridTemplate = Global.GetUITemplate("Grid");
        GameObject obj = NGUITools.AddChild(View_.gameObject, gridTemplate);
        Grid_ = obj.GetComponent<UIGrid>();
        // Places the new grid 150 units up, with cells 1000 wide and 150 high.
        Grid_.transform.localPosition = new Vector3(0, 150, 0);
        Grid_.cellWidth = 1000;
        Grid_.cellHeight = 150;

        GameObject itemTemplate = Global.GetUITemplate("DragQuestListItem");
        GameObject itemObj;
        for (int i = 0; i < Quests_.Count; i++)
        {
            // 添加一条记录
            itemObj = NGUITools.AddChild(Grid_.gameObject, itemTemplate);
            DragQuestListItem item = itemObj.AddComponent<DragQuestListItem>();
            item.SetStrongestKingQuest(Quests_[i]);
            // Every item's receive event calls the same handler, which finds the clicked item
            // through DragQuestListItem.Current.
            EventDelegate.Add(item.OnReceiveClick, OnReceiveClick);
        }

        Grid_.Reposition();
        View_.ResetPosition();
    }
    #region 按钮回调
    private void OnReceiveClick()
    {
        ClientQuest quest = DragQuestListItem.Current.Quest;
        if (!quest.Finish)
            return;
        QuestSys.SubmitQuest(quest.Id);
    }

    private void OnCloseClick()
    {
        // Clears the static instance before closing, so code that checks Instance sees the panel
        // as gone.
        Instance = null;
        UIManager.ClosePanel<StrongestKingQuestPanel>();
    }

    #endregion
}
