/*
 * Shows one consumption-rebate activity chosen by mIndex in six fixed reward rows. SetContent
 * reads PlayerSys's activity list and activity state at the same index. It fills the title,
 * description, days left and running total, then sorts the activity's awards by amount and its
 * state details by parm0. Row i and state i are paired by sorted position, which is why both
 * comparers order ascending. SetContent runs on enable, on SetIndex while the panel is active, and
 * on activity-state events while ActivityPanel is shown. A row's receive button sends the activity
 * id and the award amount for that row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using proto;
using UIElements;

public class AwardRefsCompare : IComparer<AwardRefs>
{
    public int Compare(AwardRefs awardRefs1, AwardRefs awardRefs2)
    {
        // Whenever either argument is null, the result is -1.
        if (awardRefs1 == null)
        {
            return -1;
        }
        if (awardRefs2 == null)
        {
            return -1;
        }
        // Ascending by amount: 100 against 300 gives -1.
        if (awardRefs1.amount == awardRefs2.amount)
        {
            return 0;
        }
        else if (awardRefs1.amount > awardRefs2.amount)
        {
            return 1;
        }
        return -1;
    }
}

public class StateDetailCompare : IComparer<StateDetail>
{
    public int Compare(StateDetail stateDetail1, StateDetail stateDetail2)
    {
        if (stateDetail1 == null)
        {
            return -1;
        }
        if (stateDetail2 == null)
        {
            return -1;
        }
        // Ascending by parm0, so state details line up with awards sorted by amount.
        if (stateDetail1.parm0 == stateDetail2.parm0)
        {
            return 0;
        }
        else if (stateDetail1.parm0 > stateDetail2.parm0)
        {
            return 1;
        }
        return -1;
    }
}

/// <summary>
/// 消费返利界面
/// </summary>
public class RebateShopPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static RebateShopPanel mInstance { get; private set; }

    private UILabel mTitleLabel;            //标题
    private UILabel mExplainLabel;          //说明
    private UILabel mDayLabel;              //活动剩余天数
    private UILabel mDiamondLabel;          //钻石总数

    /// <summary>
    /// Indexes both the activity list and the activity state list, so the two are read as parallel
    /// lists.
    /// </summary>
    private int mIndex = 0;
    private List<GameObject> mAwardList = new List<GameObject>();
    /// <summary>
    /// Holds the sorted awards from the last SetContent. OnReceiveButtonClick reads it by row
    /// index, so it must match the rows on screen.
    /// </summary>
    private List<AwardRefs> mAwardRefsList = new List<AwardRefs>();

    void Awake()
    {
        mInstance = this;
        mTitleLabel = transform.FindChild("Title/TitleLabel").GetComponent<UILabel>();
        mExplainLabel = transform.FindChild("Title/ExplainLabel").GetComponent<UILabel>();
        mDayLabel = transform.FindChild("Title/DayLabel").GetComponent<UILabel>();
        mDiamondLabel = transform.FindChild("Title/DiamondLabel").GetComponent<UILabel>();
        for (int i = 0; i < 6; i++)
        {
            // The rows are named "0" to "5", and OnReceiveButtonClick parses the clicked button's
            // parent name back into this index.
            mAwardList.Add(transform.FindChild("Content/" + i).gameObject);
            UIEventListener.Get(mAwardList[i].transform.FindChild("ReceiveButton").gameObject).onClick = OnReceiveButtonClick;
        }

        PlayerSys.EventOnActivityState += AccountSys_EventOnActivityState;
    }

    void AccountSys_EventOnActivityState(S2CActivityState obj)
    {
        // Events that arrive while ActivityPanel is missing or hidden are dropped. OnEnable
        // refreshes the panel later.
        if (ActivityPanel.Instance == null || !ActivityPanel.Instance.gameObject.activeSelf)
        {
            return;
        }

        SetContent();
    }

    void OnDestroy()
    {
        mInstance = null;

        PlayerSys.EventOnActivityState -= AccountSys_EventOnActivityState;
    }

    void OnEnable()
    {
        SetContent();
    }

    /// <summary>
    /// 设置索引，活动的序列
    /// </summary>
    /// <param name="index"></param>
    public void SetIndex(int index)
    {
        mIndex = index;

        // When the panel is inactive, only mIndex is stored, and OnEnable applies it.
        if (gameObject.activeSelf)
        {
            SetContent();
        }
    }

    /// <summary>
    /// 界面显示内容
    /// </summary>
    public void SetContent()
    {
        List<M2SActivity> mActivityList = PlayerSys.GetActivityList();

        // A null or empty list returns early and leaves every label and row as it was.
        if (mActivityList == null || mActivityList.Count <= 0)
        {
            return;
        }

        mTitleLabel.text = mActivityList[mIndex].name;
        mExplainLabel.text = mActivityList[mIndex].desc;
        // endtime counts seconds since 1970-01-01, so 86400 gives 1970-01-02. Days truncates: 2
        // days 23 hours shows 2.
        DateTime dueDate = new DateTime(1970, 1, 1).AddSeconds(mActivityList[mIndex].endtime);
        TimeSpan dueTimeSpan = dueDate - Global.GetServerTime();
        mDayLabel.text = dueTimeSpan.Days + Global.GetSysNotice(500081);

        List<ActivityState> mActivityStateList = PlayerSys.GetActivityState();
        // parm0 is shown multiplied by 10: a parm0 of 12 shows 120.
        mDiamondLabel.text = mActivityStateList[mIndex].parm0 * 10 + Global.GetSysNotice(5013);

        mAwardRefsList.Clear();
        for (int i = 0; i < mActivityList[mIndex].awards_size(); i++)
        {
            mAwardRefsList.Add(mActivityList[mIndex].awards(i));
        }
        mAwardRefsList.Sort(new AwardRefsCompare());   //对钻石按从少到多排序

        List<ActivityState> activityStateList = PlayerSys.GetActivityState();
        List<StateDetail> stateDetailList = new List<StateDetail>();

        for (int i = 0; i < activityStateList[mIndex].states_size(); i++)
        {
            stateDetailList.Add(activityStateList[mIndex].states(i));
        }

        stateDetailList.Sort(new StateDetailCompare());     //对stateDetailList按从少到多排序

        for (int i = 0; i < mAwardList.Count; i++)
        {
            if (i < mAwardRefsList.Count)
            {
                ShowAwardList(mAwardRefsList[i], i, mActivityStateList[mIndex].parm0);
            }
            // Rows beyond the number of awards are hidden.
            mAwardList[i].SetActive(i < mAwardRefsList.Count);
        }

        // Awards are matched to state details by sorted position. An award with no matching state
        // gets a disabled button.
        for (int i = 0; i < mAwardRefsList.Count; i++)
        {
            if (i < stateDetailList.Count)
            {
                SetButtonState(stateDetailList[i], i);
            }
            else
            {
                SetButtonCantReceive(i);
            }
        }
    }

    /// <summary>
    /// 显示奖励列表的内容
    /// </summary>
    /// <param name="awardRefs"></param>
    /// <param name="index"></param>
    /// <param name="parm0"></param>
    void ShowAwardList(AwardRefs awardRefs, int index, int parm0)
    {
        GameObject awardObject = mAwardList[index];
        UILabel amountLabel = awardObject.transform.FindChild("Icon0/Label").GetComponent<UILabel>();
        UISprite backgroundSprite = awardObject.transform.FindChild("Icon1/Background").GetComponent<UISprite>();
        UISprite iconSprite = awardObject.transform.FindChild("Icon1/Icon").GetComponent<UISprite>();
        UILabel numLabel = awardObject.transform.FindChild("NumLabel").GetComponent<UILabel>();
        UILabel explainLabel = awardObject.transform.FindChild("ExplainLabel").GetComponent<UILabel>();

        amountLabel.text = Global.GetSysNotice(500083) + "\n" + awardRefs.amount;
        // The hint appears only while the award's amount is above parm0, and shows the difference
        // times 10. For example, amount 50 and parm0 30 shows 200. Once the amount is reached, the
        // hint is empty.
        explainLabel.text = (awardRefs.amount > parm0 ?
            string.Format(Global.GetSysNotice(500082), (awardRefs.amount - parm0) * 10) :
            string.Empty);

        // atype selects the frame, icon and name. A type not listed here leaves the row's previous
        // sprites and text in place.
        switch (awardRefs.atype)
        {
            case (int)AwardRefs.ChangeType.jinbi:
                Global.SetSprite(backgroundSprite, "kuang_lan", false);
                Global.SetSprite(iconSprite, "ico_jq",false);
                numLabel.text = FontColor.BlueItem + Global.GetSysNotice(5012) + "[-]x" + awardRefs.count;
                break;
            case (int)AwardRefs.ChangeType.zhuanshi:
                Global.SetSprite(backgroundSprite, "kuang_cheng", false);
                Global.SetSprite(iconSprite, "ico_zs", false);
                numLabel.text = FontColor.OrangeItem + Global.GetSysNotice(5013) + "[-]x" + awardRefs.count;
                break;
            case (int)AwardRefs.ChangeType.myth:
                Global.SetSprite(backgroundSprite, "kuang_zi", false);
                Global.SetSprite(iconSprite, "ico_yxd", false);
                numLabel.text = FontColor.PurpleItem + Global.GetSysNotice(5015) + "[-]x" + awardRefs.count;
                break;
            case (int)AwardRefs.ChangeType.gold:
                Global.SetSprite(backgroundSprite, "kuang_tongyong", false);
                Global.SetSprite(iconSprite, "ico_tl", false);
                numLabel.text = Global.GetSysNotice(5016) + "x" + awardRefs.count;
                break;
            case (int)AwardRefs.ChangeType.charge:
                Global.SetSprite(backgroundSprite, "kuang_tongyong", false);
                Global.SetSprite(iconSprite, "icon_exp", false);
                numLabel.text = Global.GetSysNotice(5017) + "x" + awardRefs.count;
                break;
            case (int)AwardRefs.ChangeType.item:
                ItemReference itemReference = GlobalConfig.GetItemReference(awardRefs.refid);
                Global.SetSprite(backgroundSprite, Global.GetItemColorSpriteName(itemReference), false);
                Global.SetSprite(iconSprite, itemReference.icon_res, false);
                numLabel.text = Global.GetItemName(itemReference) + "x" + awardRefs.count;
                break;
            case (int)AwardRefs.ChangeType.tp:
                RoleReference roleReference = GlobalConfig.GetRoleReference(awardRefs.refid);
                Global.SetSprite(backgroundSprite, Global.GetRoleColorSpriteName(roleReference, 0), false);
                Global.SetSprite(iconSprite, roleReference.icon_res, false);
                numLabel.text = Global.GetRoleName(roleReference) + "x" + awardRefs.count;
                break;
        }
    }


    /// <summary>
    /// 设置领取按钮状态
    /// </summary>
    /// <param name="stateDetail"></param>
    /// <param name="index"></param>
    void SetButtonState(StateDetail stateDetail, int index)
    {
        GameObject awardObject = mAwardList[index];
        UIImageButton button = awardObject.transform.FindChild("ReceiveButton").GetComponent<UIImageButton>();

        // A parm1 of 1 disables the button with text 500071 and sprite an6. Any other value
        // enables it with text 500070.
        if (stateDetail.parm1 == 1)
        {
            button.isEnabled = false;
            button.GetComponentInChildren<UILabel>().color = FontColor.Click.Inactive;
            button.GetComponentInChildren<UILabel>().text = Global.GetSysNotice(500071);
            Global.SetSprite(button.GetComponentInChildren<UISprite>(), "an6", false);
        }
        else
        {
            button.isEnabled = true;
            button.GetComponentInChildren<UILabel>().color = FontColor.Click.Active;
            button.GetComponentInChildren<UILabel>().text = Global.GetSysNotice(500070);
            Global.SetSprite(button.GetComponentInChildren<UISprite>(), "an1_1", false);
        }
    }

    /// <summary>
    /// 设置按钮状态为无法领取的状态
    /// </summary>
    /// <param name="index"></param>
    void SetButtonCantReceive(int index)
    {
        // Disables the button but keeps text 500070, unlike the parm1 == 1 branch of
        // SetButtonState.
        GameObject awardObject = mAwardList[index];
        UIImageButton button = awardObject.transform.FindChild("ReceiveButton").GetComponent<UIImageButton>();
        button.isEnabled = false;
        button.GetComponentInChildren<UILabel>().color = FontColor.Click.Inactive;
        button.GetComponentInChildren<UILabel>().text = Global.GetSysNotice(500070);
        Global.SetSprite(button.GetComponentInChildren<UISprite>(), "an6", false);
    }

    /// <summary>
    /// 领取按钮
    /// </summary>
    /// <param name="go"></param>
    void OnReceiveButtonClick(GameObject go)
    {
        // amount holds the row index parsed from the row object's name, not an award amount.
        int amount = int.Parse(go.transform.parent.name);        //索引
        List<M2SActivity> mActivityList = PlayerSys.GetActivityList();
        // The same activity id and award amount are also passed to Global.SetActivityAward.
        PlayerSys.SendActivityAward(mActivityList[mIndex].id, mAwardRefsList[amount].amount);
        Global.SetActivityAward(mActivityList[mIndex].id, mAwardRefsList[amount].amount);
    }
}
