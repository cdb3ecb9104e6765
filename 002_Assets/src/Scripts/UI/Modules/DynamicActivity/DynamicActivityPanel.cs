/*
 * Shows the player's current activities as a list of image entries and the selected activity's
 * details beside it. On show, UpdateActivities rebuilds ActivityDataList from PlayerSys. It reuses
 * or creates one grid entry per activity, named by its index, and loads that entry's image.
 * Clicking an entry parses that name back to select the activity. UpdateActivityContent then
 * writes a title block and one award row per distinct award amount, hiding blocks left from an
 * earlier selection. The action button appears only for recharge activities and opens the recharge
 * panel.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class DynamicActivityPanel : UIPanelBehaviour
{
    private UIGrid Grid_;
    private UITable Table_;
    private GameObject ActivityItemTemplate_;
    private GameObject ActivityContent1Template_;
    private GameObject ActivityContent2Template_;
    private GameObject Button_;

    /// <summary>
    /// Keyed by display index 0..n-1, the same numbers used as grid entry names; being sorted, key
    /// order matches display order.
    /// </summary>
    private SortedDictionary<int, proto.ActivityState> ActivityDataList = new SortedDictionary<int, proto.ActivityState>();
    /// <summary>
    /// Pooled grid entries: element i is the entry named i. Entries are reused and surplus ones
    /// hidden rather than destroyed.
    /// </summary>
    private List<GameObject> ActivityList_ = new List<GameObject>();

    public enum ActivityType
    {
        TYPE_RECHARGE = 1,
        TYPE_COSTCOIN = 16,
        TYPE_DOUBLE = 256
    }
    /// <summary>
    /// Type of the activity currently shown; it decides whether the action button is visible and
    /// what it does.
    /// </summary>
    private ActivityType NowType_;
    private class ActivityContent
    {
        public GameObject Go;
        public List<UIElements.UIItem> ItemList = new List<UIElements.UIItem>();
    }
    /// <summary>
    /// Pool of content blocks: element 0 is the title block and element k+1 holds award row k.
    /// </summary>
    private List<ActivityContent> ActivityContentList_ = new List<ActivityContent>();

    protected override void OnAwake()
    {
        Grid_ = EventReceiver_.transform.FindChild("Activities/List/Grid").GetComponent<UIGrid>();
        Table_ = EventReceiver_.transform.FindChild("Content/List/Table").GetComponent<UITable>();
        // baseClipRegion is center x, center y, width, height; only the height is replaced, with
        // 460.
        Vector4 tempVector = Table_.GetComponentInParent<UIPanel>().baseClipRegion;
        Table_.GetComponentInParent<UIPanel>().baseClipRegion = new Vector4(tempVector.x, tempVector.y, tempVector.z, 460f);
        ActivityItemTemplate_ = Global.GetUITemplate("DynamicActivityItem");
        ActivityContent1Template_ = Global.GetUITemplate("DynamicActivityContent1");
        ActivityContent2Template_ = Global.GetUITemplate("DynamicActivityContent2");

        UIElements.UIBase eventTrigger = new UIElements.UIBase(CloseBtn_.transform);
        eventTrigger.SetClickTrigger(OnCloseClick);
        eventTrigger = new UIElements.UIBase(EventReceiver_.transform.FindChild("NowButton"));
        eventTrigger.SetClickTrigger(OnNowClick);
        eventTrigger = new UIElements.UIBase(EventReceiver_.transform.FindChild("LastButton"));
        eventTrigger.SetClickTrigger(OnLastClick);
        Button_ = EventReceiver_.transform.FindChild("RechargeButton").gameObject;
        eventTrigger = new UIElements.UIBase(Button_.transform);
        eventTrigger.SetClickTrigger(OnButtonClick);

        // Default until UpdateActivityContent sets the type from the selected activity.
        NowType_ = ActivityType.TYPE_RECHARGE;
    }
    private void OnCloseClick()
    {
        UIManager.ClosePanel<DynamicActivityPanel>();
    }
    private void OnNowClick()
    {
    }
    private void OnLastClick()
    {
        Global.Instance.SetSysNotice(8003);
    }
    private void OnButtonClick()
    {
        if(NowType_ == ActivityType.TYPE_RECHARGE)
        {
            UIManager.ShowPanel<RechargePanel>();
        }
    }
    private void OnActivityClick()
    {
        // Grid entries are named by their index in CheckActivity, so the name maps straight to an
        // ActivityDataList key.
        int index = int.Parse(UIEventTrigger.current.name);
        UpdateActivityContent(index);
    }
    /// <summary>
    /// The clicked slot is named "0" to "4", and its parent award row is named by its row index;
    /// both names are set in SetActivityContentAward.
    /// </summary>
    private void OnActivityAwardClick()
    {
        int actIndex = int.Parse(UIEventTrigger.current.transform.parent.name);
        int awardIndex = int.Parse(UIEventTrigger.current.name);
    }
    /// <summary>
    /// Rebuilds the list and selects index 0. With no activities, UpdateActivityContent finds no
    /// state, so the button stays hidden and the content blocks are left as they were.
    /// </summary>
    protected override void OnShow(params object[] args)
    {
        UpdateActivities();
        UpdateActivityContent(0);
    }
    protected override void OnReShow()
    {
        // A re-show rebuilds everything the same way as a first show, with no arguments.
        OnShow();
    }
    private void UpdateActivities()
    {
        // Keys are reassigned from 0 on each rebuild, so stale entries must go first, or Add would
        // throw on a duplicate key.
        ActivityDataList.Clear();
        int index = 0;
        for (int i = 0; i < PlayerSys.GetActivitiesNum(); ++i)
        {
            proto.ActivityState state = PlayerSys.GetActivity(i);
            proto.M2SActivity data = state.activityitem;
            CheckActivity(index, data.imageurl);
            ActivityDataList.Add(index, state);
            index++;
        }
        // Hides pooled entries beyond this rebuild's count, e.g. 3 activities with 5 pooled hides
        // entries 3 and 4.
        HideActivities(index);
        Grid_.Reposition();
        Grid_.GetComponentInParent<UIScrollView>().ResetPosition();
    }
    private void CheckActivity(int index, string url)
    {
        GameObject itemGo = null;
        // An entry is created, named and given its click handler only when the pool is short, so
        // handlers are attached once per entry.
        if (index >= ActivityList_.Count)
        {
            itemGo = NGUITools.AddChild(Grid_.gameObject, ActivityItemTemplate_);
            itemGo.name = index.ToString();

            UIElements.UIBase eventTrigger = new UIElements.UIBase(itemGo.transform);
            eventTrigger.SetClickTrigger(OnActivityClick);
            ActivityList_.Add(itemGo);
        }
        else
        {
            itemGo = ActivityList_[index];
        }
        // Turning the entry off then on re-runs its OnDisable and OnEnable handlers even when it
        // was already active.
        itemGo.SetActive(false);
        itemGo.SetActive(true);
        UITexture title = itemGo.GetComponentInChildren<UITexture>();
        title.height = 126;
        // The image loads asynchronously in a coroutine owned by this panel.
        StartCoroutine(Global.Instance.DownloadTexture(title, url));
    }
    private void HideActivities(int index)
    {
        for (; index < ActivityList_.Count; index++)
        {
            ActivityList_[index].SetActive(false);
        }
    }
    private void UpdateActivityContent(int index)
    {
        // Hidden first; only CheckButtonState shows it again, so on a missing state it stays
        // hidden.
        Button_.SetActive(false);
        proto.ActivityState state;
        // state stays null when no activity has this index, e.g. index 0 with an empty list.
        ActivityDataList.TryGetValue(index, out state);
        if (state == null)
            return;
        // atype is cast as is, so values other than the three enum members pass through; only
        // TYPE_RECHARGE later shows the button.
        NowType_ = (ActivityType)state.activityitem.atype;
        // Seconds since 1970-01-01 plus 8 * 3600 = 28800 seconds, a fixed eight-hour shift;
        // starttime 3600 gives 1970-01-01 09:00:00.
        System.DateTime startTime = new System.DateTime(1970, 1, 1).AddSeconds((state.activityitem.starttime + 8 * 3600));
        System.DateTime endTime = new System.DateTime(1970, 1, 1).AddSeconds((state.activityitem.endtime + 8 * 3600));
        // Fields are not zero-padded, so starttime 3600 renders as "1970.1.1 9:0:0".
        SetActivityContentTitle("" + startTime.Year + "." + startTime.Month + "." + startTime.Day + " " + startTime.Hour + ":" + startTime.Minute + ":" + startTime.Second +
            " - " + endTime.Year + "." + endTime.Month + "." + endTime.Day + " " + endTime.Hour + ":" + endTime.Minute + ":" + endTime.Second, state.activityitem.desc, (state.activityitem.awards_size() > 0));
        // Groups awards by amount, ascending: awards with amounts 100, 100 and 500 give two rows,
        // one holding two awards for 100 and one holding one award for 500.
        SortedDictionary<int, List<proto.AwardRefs>> awardList = new SortedDictionary<int, List<proto.AwardRefs>>();
        for (int i = 0; i < state.activityitem.awards_size(); ++i)
        {
            proto.AwardRefs tempAward = state.activityitem.awards(i);
            if (!awardList.ContainsKey(tempAward.amount))
            {
                awardList.Add(tempAward.amount, new List<proto.AwardRefs>());
            }
            awardList[tempAward.amount].Add(tempAward);
        }
        int i2 = 0;
        foreach (KeyValuePair<int, List<proto.AwardRefs>> kv in awardList)
        {
            SetActivityContentAward(i2, state, kv.Value);
            i2++;
        }
        // Block 0 is the title and blocks 1..i2 the rows just filled, so hiding starts at i2 + 1;
        // with 2 groups, blocks 3 and later are hidden.
        HideActivityContents(i2 + 1);
        UILabel buttonLabel = Button_.transform.FindChild("Label").GetComponent<UILabel>();
        // The button text is system notice 100999 + atype, so each activity type has its own
        // label.
        buttonLabel.text = Global.GetSysNotice((uint)(100999 + state.activityitem.atype));

        CheckButtonState();
        Table_.Reposition();
        Table_.GetComponentInParent<UIScrollView>().ResetPosition();
    }
    /// <summary>
    /// Reuses block 0 when it exists. Its third child is shown only when the activity has awards,
    /// which relies on that child order in the template.
    /// </summary>
    private void SetActivityContentTitle(string time, string content, bool bHaveAward)
    {
        GameObject itemGo = null;
        if (ActivityContentList_.Count <= 0)
        {
            itemGo = NGUITools.AddChild(Table_.gameObject, ActivityContent1Template_);
            itemGo.name = "Title";
            ActivityContent activityContent = new ActivityContent();
            activityContent.Go = itemGo;
            ActivityContentList_.Add(activityContent);
        }
        else
        {
            itemGo = ActivityContentList_[0].Go;
        }
        itemGo.transform.FindChild("Time").GetComponent<UILabel>().text = Global.GetSysNotice((uint)100018) + time;
        itemGo.transform.FindChild("Content").GetComponent<UILabel>().text = Global.GetSysNotice((uint)100019) + content;
        itemGo.transform.GetChild(2).gameObject.SetActive(bHaveAward);
    }
    private void SetActivityContentAward(int index, proto.ActivityState state, List<proto.AwardRefs> awardList)
    {
        GameObject itemGo = null;
        // Row index maps to list element index + 1; with only the title pooled (Count 1), index 0
        // creates element 1.
        if (index >= ActivityContentList_.Count - 1)
        {
            itemGo = NGUITools.AddChild(Table_.gameObject, ActivityContent2Template_);
            itemGo.name = index.ToString();
            UILabel notice = itemGo.transform.FindChild("Notice").GetComponent<UILabel>();
            notice.width = 330;

            ActivityContent activityContent = new ActivityContent();
            activityContent.Go = itemGo;
            // Each new row has five slots named "0" to "4"; its count label is renamed "Num", and
            // the click handler is attached once. A group with more than five awards shows only
            // the first five.
            for (int i = 0; i < 5; ++i)
            {
                Transform itemTransform = itemGo.transform.FindChild(i.ToString());
                UILabel num = itemTransform.FindChild("Label").GetComponent<UILabel>();
                num.name = "Num";
                num.width = 100;
                UIElements.UIItem itemObj = new UIElements.UIItem(itemTransform);
                itemObj.SetClickTrigger(OnActivityAwardClick);
                activityContent.ItemList.Add(itemObj);
            }
            ActivityContentList_.Add(activityContent);
        }
        else
        {
            itemGo = ActivityContentList_[index + 1].Go;
        }
        float tempSliderValue = 1;
        ActivityContent ac = ActivityContentList_[index + 1];
        {
            for (int i = 0; i < ac.ItemList.Count; ++i)
            {
                UIElements.UIItem ui = ac.ItemList[i];
                // Slots past the group's size are hidden and skipped.
                ui.Root.SetActive(i < awardList.Count);
                if (i >= awardList.Count)
                    continue;
                int type = awardList[i].atype;
                // Types without a case set no frame or icon, only the count below.
                switch (type)
                {
                    case (int)proto.common.AWARD_TYPE.AWARD_TYPE_JADE:
                        ui.SetFrame("frame_0");
                        ui.SetIcon("ico_jq");
                        break;
                    case (int)proto.common.AWARD_TYPE.AWARD_TYPE_DIAMOND:
                        ui.SetFrame("frame_0");
                        ui.SetIcon("ico_zs");
                        break;
                    case (int)proto.common.AWARD_TYPE.AWARD_TYPE_FATE:
                        ui.SetFrame("frame_0");
                        ui.SetIcon("ico_yxd");
                        break;
                    case (int)proto.common.AWARD_TYPE.AWARD_TYPE_STRENGTH:
                        ui.SetFrame("frame_0");
                        ui.SetIcon("ico_tl");
                        break;
                    case (int)proto.common.AWARD_TYPE.AWARD_TYPE_EXP:
                        ui.SetFrame("frame_0");
                        ui.SetIcon("icon_exp");
                        break;
                    case (int)proto.common.AWARD_TYPE.AWARD_TYPE_ITEM:
                        ui.SetItem(GlobalConfig.GetItemReference(awardList[i].refid));
                        break;
                    case (int)proto.common.AWARD_TYPE.AWARD_TYPE_ROLE:
                        proto.RoleReference roleRef = GlobalConfig.GetRoleReference(awardList[i].refid);
                        ui.SetFrame(Global.GetRoleColorSpriteName(roleRef, 0));
                        ui.SetIcon(roleRef.icon_res);
                        break;
                }
                int count = 0;
                count = awardList[i].count;
                string str = count.ToString();
                // Counts are abbreviated by integer division: 250000 gives 2 and "20W", 15000
                // gives "1W", 2500 gives "2K", 1000 stays "1000", and 0 or less shows nothing.
                if (count > 100000)
                {
                    int tempCount = count / 100000;
                    str = tempCount.ToString() + "0W";
                }
                else if (count > 10000)
                {
                    str = (count / 10000).ToString() + "W";
                }
                else if (count > 1000)
                {
                    str = (count / 1000).ToString() + "K";
                }
                else if (count <= 0)
                {
                    str = string.Empty;
                }
                ac.ItemList[i].SetItemNum(str);
            }
            int type2 = state.activityitem.atype;
            // Every award in a group shares this amount, so the first one gives the row's target.
            int awardAmount = awardList[0].amount;
            // System notice 100019 + atype is a format string taking the target as {0}; an empty
            // notice leaves the description empty.
            string curentTargetDescription = Global.GetSysNotice((uint)(100019 + type2));
            string finaldescription = string.Empty;
            if (!string.IsNullOrEmpty(curentTargetDescription))
            {
                finaldescription = string.Format(curentTargetDescription, awardAmount);
            }
            itemGo.transform.FindChild("Notice").GetComponent<UILabel>().text = finaldescription;
            // Progress is capped at the target: parm0 200 against 100 shows "100/100" and a full
            // slider; 30 against 100 gives 0.3.
            float parm0 = state.parm0 > awardAmount ? awardAmount : state.parm0;
            float atype = awardAmount;
            itemGo.transform.FindChild("Num").GetComponent<UILabel>().text = parm0 + "/" + atype;
            itemGo.transform.FindChild("Slider").GetComponent<UISlider>().value = parm0 / atype;
        }
        // Toggling re-activates the row, which shows rows that an earlier selection had hidden.
        itemGo.SetActive(false);
        itemGo.SetActive(true);
    }
    private void HideActivityContents(int index)
    {
        // Hides every pooled block from index on; earlier blocks keep their state.
        for (; index < ActivityContentList_.Count; index++)
        {
            ActivityContentList_[index].Go.SetActive(false);
        }
    }

    /// <summary>
    /// Only recharge activities show the button; for other types it stays hidden after
    /// UpdateActivityContent.
    /// </summary>
    private void CheckButtonState()
    {
        //设置按钮
        if (NowType_ == ActivityType.TYPE_RECHARGE)
        {
            Button_.SetActive(true);
        }
    }
}
