/*
 * Builds the scrolling quest list for main and daily quests and routes each row's buttons to
 * navigation or quest submission. DragQuestPanel.OnShow picks the quest type, fetches and sorts
 * the quests with QuestCompare, and ShowQuests creates a fresh grid of DragQuestListItem rows,
 * with an extra VIP daily-gift row at the top of the daily list when it is due. A row's button
 * click first stores the row in the static DragQuestListItem.Current, then runs the panel's
 * delegates, which read Current.Quest. Submit and VIP events rebuild the whole list. The remaining
 * classes fill hero and hero-fragment rows and order heroes and fragments for sorting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UIElements;
/// <summary>
/// One row of the quest list: a quest icon, name and progress label, an enter and a receive button,
/// and three award slots whose tips show while pressed.
/// </summary>
public class DragQuestListItem : MonoBehaviour {

    private UILabel Name_;
    private UILabel Time_;
    private UIBase EnterBtn_;
    private UIBase ReceiveBtn_;
    private UIItem Item_;
    private List<UIItem> Items_ = new List<UIItem>();

    // for event register
    public List<EventDelegate> OnReceiveClick = new List<EventDelegate>();
    public List<EventDelegate> OnEnterClick = new List<EventDelegate>();

    /// <summary>
    /// Set by OnClick just before the delegates run, so panel handlers can tell which row was
    /// clicked; it keeps pointing at the last clicked row afterwards.
    /// </summary>
    public static DragQuestListItem Current { get; set; }
    public ClientQuest Quest { get; set; }

    /// <summary>
    /// When true, the receive button claims the VIP daily prize directly instead of running
    /// OnReceiveClick; only SetVipDailyGiftContent sets it, and both quest setters clear it.
    /// </summary>
    private bool VIPDailyItem = false;

    /// <summary>
    /// Finds child controls by fixed names, so the row template must contain Icon, Name, Time,
    /// EnterButton, ReceiveButton and Awards/0 to Awards/2.
    /// </summary>
    private void Awake()
    {
        //Register any clicked event ...
        Item_ = new UIItem(transform.FindChild("Icon"));
        Name_ = transform.FindChild("Name").GetComponent<UILabel>();
        Time_ = transform.FindChild("Time").GetComponent<UILabel>();
        EnterBtn_ = new UIBase(transform.FindChild("EnterButton"));
        ReceiveBtn_ = new UIBase(transform.FindChild("ReceiveButton"));
        // Both buttons share one handler; OnClick asks each button whether it raised the current
        // event to tell them apart.
        EnterBtn_.SetClickTrigger(OnClick);
        ReceiveBtn_.SetClickTrigger(OnClick);

        //3个道具控件
        for (int i = 0; i < 3; i++)
        {
            // The award children are named by their index, which ShowTips relies on when it parses
            // the pressed object's name back into an Items_ index.
            UIItem item = new UIItem(transform.FindChild(string.Format("Awards/{0}", i)));
            Items_.Add(item);
            item.SetPressTrigger(ShowTips);
            item.SetReleaseTrigger(HideTips);
        }
    }

    /// <summary>
    /// Current is assigned before any delegate runs, because the panel's OnEnterClick and
    /// OnReceiveClick read DragQuestListItem.Current.Quest rather than taking an argument.
    /// </summary>
    private void OnClick()
    {
        Current = this;
        if (EnterBtn_.IsCurrentEventTrigger())
        {
            if (EventDelegate.IsValid(OnEnterClick))
            {
                EventDelegate.Execute(OnEnterClick);
            }
        }
        else if (ReceiveBtn_.IsCurrentEventTrigger())
        {
			// A VIP row takes this branch and never reaches OnReceiveClick, even though the panel
			// also registers a receive delegate on it.
			if(VIPDailyItem)
			{
				PlayerSys.GetVipGiftBag(proto.C2SVip.OperateType.GetDailyPrize,PlayerInfo.Instance.Level);
			}
            else if (EventDelegate.IsValid(OnReceiveClick))
            {
                EventDelegate.Execute(OnReceiveClick);
            }
        }
    }

    /// <summary>
    /// Fills the row from a quest and decides which buttons appear; Quest is stored last, so it is
    /// only valid after this call.
    /// </summary>
    public void SetQuest(ClientQuest quest, _QuestType type)
    {
        VIPDailyItem = false;
        //任务次数,大于0表示有
        Time_.text = quest.Reference.condition == 10 || quest.Reference.condition == 7 ? string.Empty : string.Format("{0} / {1}", quest.Progress, quest.Reference.param2);

        //是否完成
        bool isProcess = quest.Progress >= quest.Reference.param2;
        // Progress counts as reached once Progress is at least param2, e.g. 5 / 5 or 6 / 5 shows
        // green and 4 / 5 shows red; conditions 7 and 10 still use this colour although their text
        // is empty.
        Time_.color = isProcess ? FontColor.Green : FontColor.Red;

        //任务的名称
        string[] temps = quest.Reference.description.Split('|');
        // A description with three or more '|' parts shows only the first three, each prefixed
        // with the same colour; for "a|b|c|d" the row shows a, b and c and drops d. Fewer parts
        // show the whole description.
        Name_.text = temps.Length >= 3 ? FontColor.BlackBrownHex + temps[0] + FontColor.BlackBrownHex + temps[1] + FontColor.BlackBrownHex + temps[2]
                                                                        : FontColor.BlackBrownHex + quest.Reference.description;

        // The frame switches when progress is reached or the quest is finished, the same test used
        // for the receive button styling below.
        Item_.SetFrame(isProcess || quest.Finish ? "top_2" : "top_3");
        Item_.SetIcon(quest.Reference.res_id, true);

        int condition = quest.Reference.condition;
        // goTo marks quests that have a place to go: these conditions, or any daily quest whatever
        // its condition.
        bool goTo = condition == 14
                 || condition == 13
                 || condition == 20
                 || condition == 21
                 || condition == 18
                 || condition == 19
                 || type == _QuestType.Everyday;

        // For a daily quest at 2 / 5, not finished, only Enter is shown; at 5 / 5 both Enter and
        // Receive are shown; once finished only Receive remains.
        EnterBtn_.SetActive(goTo && !quest.Finish);
        // Quests without a destination always show Receive, even before progress is reached, but
        // styled with button_6 and the cannot-receive colours.
        ReceiveBtn_.SetActive(!goTo || isProcess || quest.Finish);
        ReceiveBtn_.SetSprite(isProcess || quest.Finish ? "button_4" : "button_6");
        ReceiveBtn_.SetLabelColor(isProcess || quest.Finish ? FontColor.ReceiveLabelColor.CanReceive : FontColor.ReceiveLabelColor.CannotReceive);
        ReceiveBtn_.SetLabelEffectColor(isProcess || quest.Finish ? FontColor.ReceiveLabelColor.CanReceiveEffect : FontColor.ReceiveLabelColor.CannotReceiveEffect);
        ReceiveBtn_.SetLabel(isProcess || quest.Finish ? Global.GetSysNotice(500196) : Global.GetSysNotice(500197)); //领取

        // 设置道具
        Global.SetQuestAward(Items_, quest, 8, 3, null);
        // Stored last so OnClick, ShowTips and the panel handlers see the quest this row now
        // shows.
        Quest = quest;
    }

    /// <summary>
    /// Variant of SetQuest that always shows the progress count, colours the middle description
    /// part differently, and hides Enter. It does not change the receive button's visibility or
    /// label text, so those keep their earlier state.
    /// </summary>
    public void SetStrongestKingQuest(ClientQuest quest)
    {
        VIPDailyItem = false;
        //任务次数,大于0表示有
        Time_.text = string.Format("{0} / {1}", quest.Progress, quest.Reference.param2);

        //是否完成
        bool isProcess = quest.Progress >= quest.Reference.param2;
        Time_.color = isProcess ? FontColor.Green : FontColor.Red;

        //任务的名称
        string[] temps = quest.Reference.description.Split('|');
        Name_.text = temps.Length >= 3 ? FontColor.BlackBrownHex + temps[0] + FontColor.BlackGreenHex + temps[1] + FontColor.BlackBrownHex + temps[2]
                                                                        : FontColor.BlackBrownHex + quest.Reference.description;

        // Enter is hidden unconditionally here, unlike SetQuest where it depends on the condition
        // and quest type.
        EnterBtn_.SetActive(false);
        Item_.SetFrame(isProcess || quest.Finish ? "top_2" : "top_3");
        Item_.SetIcon(quest.Reference.res_id, false);

        ReceiveBtn_.SetSprite(isProcess || quest.Finish ? "button_4" : "button_6");
        ReceiveBtn_.SetLabelColor(isProcess || quest.Finish ? FontColor.ReceiveLabelColor.CanReceive : FontColor.ReceiveLabelColor.CannotReceive);
        ReceiveBtn_.SetLabelEffectColor(isProcess || quest.Finish ? FontColor.ReceiveLabelColor.CanReceiveEffect : FontColor.ReceiveLabelColor.CannotReceiveEffect);

        // 设置道具
        Global.SetQuestAward(Items_, quest, 8, 3, null);
        Quest = quest;
    }
    
    /// <summary>
    /// Turns the row into the VIP daily-gift entry: the name comes from notice 500261 formatted
    /// with the VIP level, progress is fixed at 1/1, and the award slots show the gifts configured
    /// for the current VIP level. Quest is not set here.
    /// </summary>
    public void SetVipDailyGiftContent()
    {
        // Makes the receive button call PlayerSys.GetVipGiftBag for the daily prize in OnClick.
        VIPDailyItem = true;
        Name_.text = string.Format(Global.GetSysNotice(500261),PlayerInfo.Instance.VipLevel);
        Time_.text = "1/1";
        Item_.SetIcon("icon_ptgk",true);
        ReceiveBtn_.SetLabel(Global.GetSysNotice(77));
        EnterBtn_.SetActive(false);

        List<proto.GiftReference> itemList = GlobalConfig.GetVipDailyByVipLevel(PlayerInfo.Instance.VipLevel);
        // Slots and gifts are paired by index: with two configured gifts the third slot is hidden,
        // and gifts beyond the three slots are not shown.
        for (int index = 0; index < Items_.Count; index++)
        {
            if(index >= itemList.Count)
            {
                Items_[index].SetActive(false);
                continue;
            }

            proto.GiftReference config = itemList[index];
            // Item rewards use the item's own icon with a frame and fragment marker; role rewards
            // show a frame but no fragment marker; every other listed gift type uses a fixed icon,
            // icon size and name notice with frame and fragment hidden. Gift types not listed
            // leave the slot unchanged.
            switch (config.gift_type)
            {
                // The item is looked up by refid and passed to both SetItem and SetFragment.
                case proto.GiftReference._GiftType.R_ITEM:
                    {
                        proto.ItemReference item = GlobalConfig.GetItemReference(config.refid);
                        Items_[index].SetItem(item,true,false);
                        Items_[index].SetItemNum(config.amount);
                        Items_[index].SetIconSize(45, 45);
                        Items_[index].SetFrameActive(true);
                        Items_[index].SetFragment(item);
                        Items_[index].SetFragmentActive(true);
                    }
                    break;
                case proto.GiftReference._GiftType.R_GOLD:
                    {
                        Items_[index].SetIcon("icon_jb", true);
                        Items_[index].SetIconSize(54, 68);
                        Items_[index].SetItemNum(config.amount);
                        Items_[index].SetName(Global.GetSysNotice(5012));
                        Items_[index].SetFrameActive(false);
                        Items_[index].SetFragmentActive(false);
                    }
                    break;
                case proto.GiftReference._GiftType.R_DIAMOND:
                    {
                        Items_[index].SetIcon("icon_zs", true);
                        Items_[index].SetIconSize(54, 68);
                        Items_[index].SetItemNum(config.amount);
                        Items_[index].SetName(Global.GetSysNotice(5013));
                        Items_[index].SetFrameActive(false);
                        Items_[index].SetFragmentActive(false);

                    }
                    break;
                case proto.GiftReference._GiftType.R_COIN:
                    {
                        Items_[index].SetIcon("icon_ldb", true);
                        Items_[index].SetIconSize(56, 60);
                        Items_[index].SetItemNum(config.amount);
                        Items_[index].SetName(Global.GetSysNotice(5012));
                        Items_[index].SetFrameActive(false);
                        Items_[index].SetFragmentActive(false);

                    }
                    break;
                case proto.GiftReference._GiftType.R_PRESTIGE:
                    {
                        Items_[index].SetIcon("icon_tl", true);
                        Items_[index].SetIconSize(54, 68);
                        Items_[index].SetItemNum(config.amount);
                        Items_[index].SetName(Global.GetSysNotice(5016));
                        Items_[index].SetFrameActive(false);
                        Items_[index].SetFragmentActive(false);

                    }
                    break;
                case proto.GiftReference._GiftType.R_EXP:
                    {
                        Items_[index].SetIcon("icon_exp", true);
                        Items_[index].SetIconSize(46, 44);
                        Items_[index].SetItemNum(config.amount);
                        Items_[index].SetName(Global.GetSysNotice(5017));
                        Items_[index].SetFrameActive(false);
                        Items_[index].SetFragmentActive(false);
                    }
                    break;
                // Roles are looked up by refid in the role table rather than the item table.
                case proto.GiftReference._GiftType.R_ROLE:
                    {

                        proto.RoleReference item = GlobalConfig.GetRoleReference(config.refid);
                        Items_[index].SetRole(item, true, false);
                        Items_[index].SetItemNum(config.amount);
                        Items_[index].SetIconSize(68, 68);
                        Items_[index].SetFrameActive(true);
                        Items_[index].SetFragmentActive(false);
                    }
                    break;
                case proto.GiftReference._GiftType.R_GUILD_CONTRIB:
                    {
                        Items_[index].SetIcon("icon_jb", true);
                        Items_[index].SetIconSize(54, 68);
                        Items_[index].SetItemNum(config.amount);
                        Items_[index].SetName(Global.GetSysNotice(5020));
                        Items_[index].SetFrameActive(false);
                        Items_[index].SetFragmentActive(false);
                    }
                    break;
                case proto.GiftReference._GiftType.R_CRYSTAL:
                    {
                        Items_[index].SetIcon("icon_zqwz", true);
                        Items_[index].SetIconSize(52, 52);
                        Items_[index].SetItemNum(config.amount);
                        Items_[index].SetName(Global.GetSysNotice(5020));
                        Items_[index].SetFrameActive(false);
                        Items_[index].SetFragmentActive(false);
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Runs while an award slot is pressed. The pressed object's name is parsed as an int to pick
    /// the Items_ entry, so a non-numeric name makes int.Parse throw.
    /// </summary>
    private void ShowTips()
    {

        int index = int.Parse(UIEventTrigger.current.gameObject.name);
        proto.ItemReference reference = new proto.ItemReference();
        // The slot's Index decides which of the quest's item fields is shown: 4 to 7 map to item1
        // to item4, and 0 to 3 or any other value show no tip.
        switch (Items_[index].Index)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                reference = GlobalConfig.GetItemReference(Quest.Reference.item1);
                SetItemTips(reference);
                break;
            case 5:
                reference = GlobalConfig.GetItemReference(Quest.Reference.item2);
                SetItemTips(reference);
                break;
            case 6:
                reference = GlobalConfig.GetItemReference(Quest.Reference.item3);
                SetItemTips(reference);
                break;
            case 7:
                reference = GlobalConfig.GetItemReference(Quest.Reference.item4);
                SetItemTips(reference);
                break;
        }
    }
    /// <summary>
    /// Fills the shared tip window in the city UI, places it relative to the pressed slot and shows
    /// it; HideTips hides the same window on release.
    /// </summary>
    private void SetItemTips(proto.ItemReference itemReference)
    {
        UICityManager.Instance.TipNotice.SetItem(itemReference);
        UICityManager.Instance.TipNotice.SetBackground();
        // The tip is raised by 0.4 plus 0.06 for every 22 units of printed size beyond the first
        // 22; a printed size of 66 gives (66 / 22 - 1) * 0.06 + 0.4 = 0.52 above the slot.
        UICityManager.Instance.TipNotice.SetPosition(new Vector3(
            UIEventTrigger.current.transform.position.x, UIEventTrigger.current.transform.position.y + ((UICityManager.Instance.TipNotice.CommentPrintedSize() / 22f) - 1f) * 0.06f + 0.4f, 0));
        UICityManager.Instance.TipNotice.SetActive(true);
    }
    private void HideTips()
    {
        UICityManager.Instance.TipNotice.SetActive(false);
    }

}

/// <summary>
/// Orders quests with finished ones first and, within the finished and unfinished groups, by
/// ascending Id.
/// </summary>
public class QuestCompare : IComparer<ClientQuest>
{
    public int Compare(ClientQuest q1, ClientQuest q2)
    {
        if (q1 == null)
            return -1;

        if (q2 == null)
            return -1;

        // 两个都完成
        if (q1.Finish && q2.Finish)
        {
            // Equal ids compare equal, so sorting only reorders quests with distinct ids.
            if (q1.Id == q2.Id)
                return 0;

            if (q1.Id > q2.Id)
                return 1;
            
            return -1;
        }
        else if (!q1.Finish && !q2.Finish)
        {
            if (q1.Id == q2.Id)
                return 0;

            if (q1.Id > q2.Id)
                return 1;

            return -1;
        }
        else if (!q1.Finish && q2.Finish)
        {
            // An unfinished q1 against a finished q2 returns 1, placing the finished quest first;
            // the final else covers the reverse case.
            return 1;
        }
        else
        {
            return -1;
        }
    }
}

// 包含主线任务、日常目标
public class DragQuestPanel : UIPanelBehaviour
{

    private UIScrollView View_;
    private UIGrid Grid_;
    private UILabel Title_;
    /// <summary>
    /// Survives between shows: OnShow only replaces it when an argument is passed, so a reshow
    /// keeps the last type.
    /// </summary>
    private _QuestType Type_;
    /// <summary>
    /// Replaced on every OnShow by the list QuestSys returns, then sorted in place.
    /// </summary>
    private List<ClientQuest> Quests_ = new List<ClientQuest>();

    public static DragQuestPanel Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Only the title and scroll view are looked up here; the grid is created anew by each
    /// ShowQuests call.
    /// </summary>
    protected override void OnAwake()
    {
        Instance = this;
        // 获取控件
        Transform trans = EventReceiver_.transform;
        Title_ = trans.FindChild("Title/Label").GetComponent<UILabel>();
        View_ = trans.FindChild("Items/List").GetComponent<UIScrollView>();

        // 关闭按钮
        UIBase close = new UIBase(CloseBtn_.transform);
        close.SetClickTrigger(OnCloseClick);
    }

    protected override void OnUpdate()
    {

    }

    protected override IEnumerator OnStart()
    {
        yield break;
    }

    protected override void OnBeginDestroy()
    {
    }

    /// <summary>
    /// Reports which panel has opened to the novice guide, using the main-quest name for Main and
    /// the daily-award name for any other type.
    /// </summary>
    protected override void OnActiveAnimationFinished()
    {
        if (Instance.GetNowType() == _QuestType.Main)
        {
            NoviceGuide.Instance.CheckNoviceGuide("Open", "MainQuestPanel");
        }
        else
        {
            NoviceGuide.Instance.CheckNoviceGuide("Open", "DailyAwardPanel");
        }
    }

    /// <summary>
    /// Rebuilds the list from scratch: resets the scroll position, destroys the previous grid,
    /// picks the type and title, then loads, sorts and shows the quests.
    /// </summary>
    protected override void OnShow(params object[] args)
    {
        // 归位到起始位置，默认显示第一个元素
        View_.ResetPosition();

        // to re-show, release the last window.
        if (Grid_ != null)
            Destroy(Grid_.gameObject);

        // With no arguments, as from OnReShow and the event handlers, the previous Type_ is kept.
        if (args.Length != 0)
        {
            Type_ = (_QuestType)args[0];
        }
        
        // Notice 500185 titles the main list; any other type uses 500186.
        Title_.text = Global.GetSysNotice(Type_ == _QuestType.Main ? 500185 : 500186);

        // 获取任务数据，显示
        Quests_.Clear();
        // Main quests come from GetMainQuests; every other type is treated as daily.
        Quests_ = Type_ == _QuestType.Main ? QuestSys.GetMainQuests() : QuestSys.GetEverydayQuests();

        // 根据完成状态排序为完成的任务放在最上面
        Quests_.Sort(new QuestCompare());

        ShowQuests();

    }
    /// <summary>
    /// Rebuilds with no arguments, so the current quest type is kept.
    /// </summary>
    protected override void OnReShow()
    {
        OnShow();
    }

    protected override void OnClose()
    {
        Destroy(Grid_.gameObject);
    }

    protected override void OnRegEvent()
    {
        QuestSys.EventSubmitQuest += QuestSys_EventSubmitQuest;
        PlayerSys.EventUpdateVip += PlayerSys_EventUpdateVip;
    }

    protected override void OnUnregEvent()
    {
        QuestSys.EventSubmitQuest -= QuestSys_EventSubmitQuest;
        PlayerSys.EventUpdateVip -= PlayerSys_EventUpdateVip;
    }
    /// <summary>
    /// Any submit result rebuilds the list while the panel is active; a failure also shows notice
    /// 500178 first.
    /// </summary>
    private void QuestSys_EventSubmitQuest(proto.S2CSubmitQuest msg)
    {
        if (!gameObject.activeSelf)
            return;

        if (!msg.success)
            UINotice.Instance.ShowNotice(Global.GetSysNotice(500178), true);
        // 刷新全部
        OnShow();

        //检测是不是升级了
        if (PlayerSys.GetLevel() > PlayerSys.GetBeforeLevel())
        {
            // Opened when the player's level is now above the level recorded before, after the
            // list has been rebuilt.
            UIManager.ShowPanel<LevelUpPanel>();
        }

        
    }

    /// <summary>
    /// Only a claimed daily VIP prize triggers a rebuild, which lets ShowQuests re-check whether
    /// the VIP row should still appear.
    /// </summary>
    private void PlayerSys_EventUpdateVip(proto.S2CVip.OperateType opType)
    {
        if (!gameObject.activeSelf)
            return;

        if (opType == proto.S2CVip.OperateType.GetDailyPrize)
            OnReShow();
    }

    /// <summary>
    /// Adds the VIP daily-gift row to the daily list only; the main list returns early.
    /// </summary>
    private void SetVipDailyGift(UIGrid grid, GameObject uiTemplate)
    {
        if (Instance.GetNowType() == _QuestType.Main)
            return;

		// Called before the quest rows are added, so the VIP row is the first child of the grid.
		GameObject go = NGUITools.AddChild(grid.gameObject, uiTemplate);
		DragQuestListItem item = go.AddComponent<DragQuestListItem>();
		item.SetVipDailyGiftContent();
		EventDelegate.Add(item.OnReceiveClick,OnReceiveClick);
    }

    /// <summary>
    /// Creates a new grid under the scroll view, adds the optional VIP row and one row per sorted
    /// quest, wires each row's delegates to this panel, then lays the grid out.
    /// </summary>
    private void ShowQuests()
    {
        // 插入克隆物体，动态创建
        GameObject cloneObj = Global.GetUITemplate("Grid");
        GameObject grid = NGUITools.AddChild(View_.gameObject, cloneObj);
        Grid_ = grid.GetComponent<UIGrid>();

        // Each row cell is 1000 wide and 150 high, and the grid starts 150 units up in the scroll
        // view.
        Grid_.transform.localPosition = new Vector3(0,150,0);
        Grid_.cellWidth = 1000;
        Grid_.cellHeight = 150;

        // 插入克隆物体，动态创建
        cloneObj = Global.GetUITemplate("DragQuestListItem");

        // The VIP row appears only for VIP level above zero once the next daily-prize tick is
        // earlier than the server time.
        if(PlayerInfo.Instance.VipLevel > 0 && PlayerInfo.Instance.next_vip_daily_prize_tick < Global.GetServerTime())
        {
            SetVipDailyGift(Grid_,cloneObj);
        }

        // An empty quest list still produces a grid, holding at most the VIP row.
        for (int i = 0; i < Quests_.Count; i++)
        {
            // The component is added at runtime, so the row's Awake must have found its child
            // controls before SetQuest uses them.
            grid = NGUITools.AddChild(Grid_.gameObject, cloneObj);
            DragQuestListItem item = grid.AddComponent<DragQuestListItem>();
            item.SetQuest(Quests_[i], Type_);
            EventDelegate.Add(item.OnEnterClick, OnEnterClick);
            EventDelegate.Add(item.OnReceiveClick, OnReceiveClick);
        }

        // Reposition lays the rows out after all are added, and the scroll view is reset again to
        // fit the new content.
        Grid_.Reposition();

        View_.ResetPosition();
    }
    /// <summary>
    /// The novice guide can block closing, in which case the click is ignored.
    /// </summary>
    private void OnCloseClick()
    {
        if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.DragQuestCloseClick, string.Empty))
            return;

        UIManager.ClosePanel<DragQuestPanel>(true);
    }

    /// <summary>
    /// Opens the panel that matches the clicked quest's condition; conditions not listed do
    /// nothing, and this panel stays open.
    /// </summary>
    private void OnEnterClick()
    {
        // 引导不允许操作，则不关闭
        if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.DragQuest, string.Empty))
            return;

        // Works only after a row's OnClick has set Current.
        ClientQuest quest = DragQuestListItem.Current.Quest;

        proto.MapReference map = new global::proto.MapReference();
        proto.SectionReference section = new global::proto.SectionReference();

        // Conditions 1 and 2 open the dungeon panel at sections 0 and 3; condition 3 chooses a
        // panel by the type of the map in param1; 18 to 21 open the dungeon at that map's section.
        switch (quest.Reference.condition)
        {
            case 1:
                section = Global.GetSection(0);
                UIManager.ShowPanel<DungeonPanel>(new object[]{section});
                break;
            case 2:
                section = Global.GetSection(3);
                UIManager.ShowPanel<DungeonPanel>(new object[] { section });
                break;
            // The map type picks the panel: COLOSSEUM opens AbysmPanel, ARENA opens ColosseumPanel
            // and MARS opens ArenaPanel; other map types open nothing.
            case 3:
                map = GlobalConfig.GetMapReference(quest.Reference.param1);
                switch (map.map_type)
                {
                    case proto.MapReference._MapType.COLOSSEUM: UIManager.ShowPanel<AbysmPanel>(); break;
                    case proto.MapReference._MapType.ARENA: UIManager.ShowPanel<ColosseumPanel>(); break;
                    case proto.MapReference._MapType.MARS: UIManager.ShowPanel<ArenaPanel>(); break;
                }
                break;
            case 6:
                UIManager.ShowPanel<DragRolePanel>();
                break;
            case 9:
                UIManager.ShowPanel<FogForestPanel>();
                break;
            case 8:
            case 14:
                UIManager.ShowPanel<AltarPanel>();
                break;
            case 13:
                UIManager.ShowPanel<ActivityPanel>(new object[]{ ActivityPanel.ActivityPanelType.Activity_Treasure });
                break;
            case 18:
            case 19:
            case 20:
            case 21:
                // Both the section and the map are passed so the dungeon panel receives the
                // quest's map as well as its section.
                map = GlobalConfig.GetMapReference(quest.Reference.param1);
                section = GlobalConfig.GetSectionReference(map.section);
                UIManager.ShowPanel<DungeonPanel>(new object[] { section, map });
                break;
            case 12:
                UIManager.ShowPanel<ActivityPanel>(new object[] { ActivityPanel.ActivityPanelType.Activity_BuyGold});
                break;
            case 25:
                UIManager.ShowPanel<AbysmPanel>();
                break;
        }
    }

    /// <summary>
    /// Submits the clicked quest when allowed; the panel is refreshed later by
    /// QuestSys_EventSubmitQuest, not here.
    /// </summary>
    private void OnReceiveClick()
    {
        // 引导不允许操作，则不关闭
        if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.DragQuest, string.Empty))
            return;

        // Current must be set, which OnClick does just before running this delegate.
        ClientQuest quest = DragQuestListItem.Current.Quest;
        // 这两个任务类型，不管是完成或者未完成，都可以直接领取。
        if (quest.Reference.condition == 10 || quest.Reference.condition == 7)
        {
            QuestSys.SubmitQuest(quest.Id);

            NoviceGuide.Instance.CheckNoviceGuide("Receive", string.Empty);
        }
        else
        {
            // Other conditions submit only when Finish is set; a quest whose progress has reached
            // param2 but is not marked finished is not submitted here.
            if (!quest.Finish)
                return;

            QuestSys.SubmitQuest(quest.Id);
        }
    }

    /// <summary>
    /// Read through Instance by OnActiveAnimationFinished and SetVipDailyGift to branch on the list
    /// type.
    /// </summary>
    public _QuestType GetNowType()
    {
        return Type_;
    }
}
/// <summary>
/// Fills a hero row, either for an owned hero or for one the player only has fragments of.
/// </summary>
public class DragRoleListItem : MonoBehaviour
{
    /// <summary>
    /// Shows level, power, runes and grade for an owned hero; the occupation argument is not read,
    /// since the occupation comes from the hero's reference.
    /// </summary>
    public void SetConent(ClientRole r, int occupation)
    {
        UIRole role = new UIRole(transform.FindChild("RoleIcon"));
        UIHero hero = new UIHero(transform);
        role.SetRole(r);
        role.SetStarPosition(r, -50, 10.5f);

        hero.SetHidden(true);
        hero.SetActive(true);
        hero.SetLevelActive(true);
        hero.SetFightActive(true);
        hero.SetShadeActive(false);
        hero.SetRunesActive(true);
        hero.SetFight(r.Power);
        hero.SetOccupation(r.Reference.occupation);
        hero.SetOccupationLocalPositon(new Vector3(-97,10,0));
        List<proto.GradeReference> gradeConfigs = GlobalConfig.GetGradeReference(r.Grade);
        // With no grade config for the hero's grade, only a log is written and the name and grade
        // are not set.
        if (gradeConfigs.Count == 0)
            Debug.Log("你的老英雄品阶超过了新配置!!!!");
        else
        {
            // Only a grade name with exactly one '+' shows a suffix: "X+2" splits into two parts
            // and becomes the quality colour followed by "+2"; any other name clears the grade
            // text.
            string[] grades = gradeConfigs[0].name.Split('+');
            hero.SetName(r.Name);
            hero.SetGrade(grades.Length == 2 ? Global.SetTextColorHex(gradeConfigs[0].quality) + "+" + grades[1] : string.Empty);
        }
        hero.SetLevel(r.Level);
        hero.CheckHeroHint(r);
        hero.SetRunes(r);
        hero.SetEnabled(true);
        
    }

    /// <summary>
    /// Shows a fragment-only hero with name, occupation and a progress bar of fragments collected
    /// against the amount required.
    /// </summary>
    public void SetNotHaveContent(ClientRoleFragment h)
    {
        UIRole role = new UIRole(transform.FindChild("RoleIcon"));
        role.SetRole(h);
        role.SetStarPosition(h.Reference, -50, 10.5f);
        UIHero hero = new UIHero(transform);
        hero.SetActive(false);
        hero.SetHidden(true);
        hero.SetLevelActive(false);
        hero.SetEnabled(true);
        hero.SetFightActive(false);
        hero.SetRunesActive(false);
        hero.SetGrade(string.Empty);
        hero.SetName(h.Reference.name);

        hero.SetOccupation(h.Reference.occupation);
        hero.SetOccupationLocalPositon(new Vector3(-97, 17, 0));
        // effect2_value of the fragment item is the required count: the bar compares Count with
        // it, the hint shows once Count reaches it, and the shade stays while Count is below it.
        proto.ItemReference fragRef = GlobalConfig.GetRoleFragment(h.Id);
        hero.SetBar(h.Count, fragRef.effect2_value);
        hero.CheckHeroSoulHint(h.Count >= fragRef.effect2_value);
        hero.SetShadeActive(h.Count < fragRef.effect2_value);

    }
}
/// <summary>
/// Orders heroes by higher level, then higher power, higher star and higher grade, and finally by
/// ascending Id; nulls sort after all heroes.
/// </summary>
public class RoleOperateCompare : IComparer<ClientRole>
{
    public int Compare(ClientRole role1, ClientRole role2)
    {
        if (role1 == null)
            return 1;

        if (role2 == null)
            return -1;

        // Each stage returns 1 when role1 is lower, so larger values come first.
        if (role1.Level == role2.Level)
        {
            if (role1.Power == role2.Power)
            {
                if (role1.Star == role2.Star)
                {
                    if (role1.Grade == role2.Grade)
                    {
                        if (role1.Id == role2.Id)
                        {
                            return 0;
                        }
                        else if (role1.Id > role2.Id)
                        {
                            return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else if (role1.Grade < role2.Grade)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else if (role1.Star < role2.Star)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else if (role1.Power < role2.Power)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
        else if (role1.Level < role2.Level)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }
}

/// <summary>
/// Same ordering as RoleOperateCompare, except that until the RuneUpgrade guide is complete heroes
/// whose reference id is 4 come first and those with id 1 come next.
/// </summary>
public class RoleListCompare : IComparer<ClientRole>
{
    public int Compare(ClientRole role1, ClientRole role2)
    {
        if (role1 == null)
            return 1;

        if (role2 == null)
            return -1;

        // 新手引导强制第一个是马卓
        if (!PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.RuneUpgrade))
        {
            // The id 4 check runs first, so a hero with id 4 sorts ahead of one with id 1.
            if (role1.Reference.id == 4 && role2.Reference.id == 4)
                return 0;
            else if (role1.Reference.id == 4)
                return -1;
            else if (role2.Reference.id == 4)
                return 1;

            if (role1.Reference.id == 1 && role2.Reference.id == 1)
                return 0;
            else if (role1.Reference.id == 1)
                return -1;
            else if (role2.Reference.id == 1)
                return 1;
        }

        // Once the guide is complete, or when neither hero has a pinned id, ordering falls through
        // to level, power, star, grade and Id.
        if (role1.Level == role2.Level)
        {
            if (role1.Power == role2.Power)
            {
                if (role1.Star == role2.Star)
                {
                    if (role1.Grade == role2.Grade)
                    {
                        if (role1.Id == role2.Id)
                        {
                            return 0;
                        }
                        else if (role1.Id > role2.Id)
                        {
                            return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else if (role1.Grade < role2.Grade)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else if (role1.Star < role2.Star)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else if (role1.Power < role2.Power)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
        else if (role1.Level < role2.Level)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }
}

/// <summary>
/// Orders hero fragments so those with enough fragments come first, then by higher fraction of the
/// required amount, then by ascending Id; nulls sort last.
/// </summary>
public class HeroSoulCompare : IComparer<ClientRoleFragment>
{
    public int Compare(ClientRoleFragment soul1, ClientRoleFragment soul2)
    {
        if (soul1 == null)
            return 1;

        if (soul2 == null)
            return -1;

        // Each fragment's required count is effect2_value of its fragment item, looked up on every
        // comparison.
        proto.ItemReference fragRef1 = GlobalConfig.GetRoleFragment(soul1.Id);
        proto.ItemReference fragRef2 = GlobalConfig.GetRoleFragment(soul2.Id);

        // A complete fragment against an incomplete one decides the order at once, before any
        // ratio is computed.
        if (soul1.Count >= fragRef1.effect2_value && soul2.Count < fragRef2.effect2_value)
            return -1;

        if (soul1.Count < fragRef1.effect2_value && soul2.Count >= fragRef2.effect2_value)
            return 1;

        // Within the same completeness group the fraction decides: 30 of 60 is 0.5 and 10 of 40 is
        // 0.25, so the first sorts ahead; equal fractions fall back to Id.
        if ((float)soul1.Count / (float)fragRef1.effect2_value == (float)soul2.Count / (float)fragRef2.effect2_value)
        {
            if (soul1.Id == soul2.Id)
                return 0;
            else if (soul1.Id > soul2.Id)
                return 1;
            else
                return -1;
        }
        else if ((float)soul1.Count / (float)fragRef1.effect2_value < (float)soul2.Count / (float)fragRef2.effect2_value)
            return 1;
        else
            return -1;
    }
}
