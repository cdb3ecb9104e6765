/*
 * Builds a grid of MAX_DAYS login reward items from a UI template and lets the player claim the
 * one day that the login prize history and server time allow. Each item is set up from the award
 * reference for its 1-based day number. All items share one click handler and one press handler,
 * which identify the item through UIRewardItem.CurrentIndex. A click may send a claim request. The
 * server's answer, raised as PlayerSys.EventLoginDailyPrize, refreshes the count label and that
 * day's item. Pressing an item-type reward shows a shared tooltip, which hides again on release or
 * when the list is dragged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto;
using UIElements;

/// <summary>
/// 登陆奖励界面
/// </summary>
public class LoginRewardPanel : MonoBehaviour
{
    /// <summary>
    /// 可领取奖励界面、奖励明细界面
    /// </summary>
    GameObject Reward_;
    /// <summary>
    /// 30个奖励对象的父节点
    /// </summary>
    GameObject Grid_;
    /// <summary>
    /// 奖励明细面板
    /// </summary>
    LoginRewardInfoPanel RewardInfoPanel_;
    /// <summary>
    /// VIP等级不足提示
    /// </summary>
    GameObject VIPclasstoolow_;
    /// <summary>
    /// 生成30个奖励对象的源模板
    /// </summary>
    GameObject templateObj_;
    /// <summary>
    /// 登陆次数
    /// </summary>
    int LoginTimes_;
    /// <summary>
    /// 主界面滑动框
    /// </summary>
    UIScrollView List_;
    /// <summary>
    /// 活动规则面板
    /// </summary>
    UIBase Rule_;
    /// <summary>
    /// 规则详细界面和按钮
    /// </summary>
    GameObject RulePanel_;
    /// <summary>
    /// 活动规则详细背景墙
    /// </summary>
    UIBase RuleBackground_;
    /// <summary>
    /// 活动规则详细OK按钮
    /// </summary>
    UIBase RuleOk_;

    /// <summary>
    /// 已登陆次数
    /// </summary>
    UILabel LoginNum_;

    /// <summary>
    /// Sizes RewardItems_ and bounds the creation loop. Award lookups use day numbers 1..MAX_DAYS.
    /// </summary>
    static readonly int MAX_DAYS = 30;
    /// <summary>
    /// 30个登陆奖励对象数组
    /// </summary>
    UIRewardItem[] RewardItems_ = new UIRewardItem[MAX_DAYS];

    /// <summary>
    /// The child lookups must come before InitAllRewardItem, which uses RulePanel_, Reward_,
    /// VIPclasstoolow_, LoginNum_, Grid_ and templateObj_. The event subscribed here is removed in
    /// OnDestroy.
    /// </summary>
    void Awake()
    {
        Reward_ = transform.FindChild("Reward").gameObject;
        VIPclasstoolow_ = transform.FindChild("Reward/VIPclasstoolow").gameObject;
        List_ = transform.FindChild("Login/List").GetComponent<UIScrollView>();
        Grid_ = transform.FindChild("Login/List/Grid").gameObject;
        LoginNum_ = transform.FindChild("Login/LoginNum").GetComponent<UILabel>();
        RulePanel_ = transform.FindChild("Rule").gameObject;
        RuleBackground_ = new UIBase(RulePanel_.transform.FindChild("Background"));
        // The background and the OK button both close the rule panel through the same handler.
        RuleBackground_.SetClickTrigger(OnRuleBackgroundClick);
        RuleOk_ = new UIBase(RulePanel_.transform.FindChild("OK"));
        RuleOk_.SetClickTrigger(OnRuleBackgroundClick);
        Rule_ = new UIBase(transform.FindChild("Login/Rule"));
        Rule_.SetClickTrigger(OnRuleClick);
        templateObj_ = Global.GetUITemplate("LoginRewardListItem");
        InitAllRewardItem();

        PlayerSys.EventLoginDailyPrize += PlayerSys_EventLoginDailyPrize;
    }
    /// <summary>
    /// 得到登陆奖励的相应处理
    /// </summary>
    /// <param name="msg"></param>
    void PlayerSys_EventLoginDailyPrize(S2CLoginDailyPrize msg)
    {
        // Failed responses are ignored: no sound plays and nothing is refreshed.
        if (!msg.success)
            return;
        Global.PlayUISound("receive", Vector3.zero, false);
        // msg.level is used as the 1-based day number of the claimed reward.
        UpdateList(msg.level);
    }

    /// <summary>
    /// 初始化30条登陆奖励数据
    /// </summary>
    void InitAllRewardItem()
    {
        RulePanel_.SetActive(false);
        Reward_.SetActive(false);
        VIPclasstoolow_.SetActive(false);
        LoginNum_.text = string.Format(Global.GetSysNotice(500221), PlayerSys.GetLoginPrizeHistory());
        for (int i = 0; i < MAX_DAYS; i++)
        {
            GameObject reward = NGUITools.AddChild(Grid_, templateObj_);
            UIRewardItem rewardItem = new UIRewardItem(reward.transform);
            // Index is zero-based and the config is 1-based, so item i=0 shows award reference 1.
            rewardItem.Index = i;
            AwardReference ar = GlobalConfig.GetAwardReference(i + 1);
            // These delegates carry no item argument, so the handlers read
            // UIRewardItem.CurrentIndex instead.
            EventDelegate.Add(rewardItem.OnItemClick, OnRewardClick);
            EventDelegate.Add(rewardItem.OnItemPress, OnPressButtonClick);
            rewardItem.SetContent(ar);
            rewardItem.SetReleaseTrigger(OnReleaseButtonClick);
            RewardItems_[i] = rewardItem;
        }
    }

    /// <summary>
    /// 领取完登陆奖励后，刷新登陆奖励列表
    /// </summary>
    /// <param name="today"></param>
    void UpdateList(int today)
    {
        // RewardInfoPanel_ is only assigned in GiveTheRewards, so this step depends on a claim
        // having been sent from this panel first.
        RewardInfoPanel_.SetActive(true);
        LoginNum_.text = string.Format(Global.GetSysNotice(500221), today);
        // today is 1-based: today=1 refreshes RewardItems_[0]. A value outside 1..30 indexes out
        // of range.
        RewardItems_[today - 1].SetContent(GlobalConfig.GetAwardReference(today));
    }

    void OnRewardClick()
    {
        DateTime nowTime = Global.GetServerTime();
        DateTime nextTime = PlayerSys.GetNextTime(1);
        // A positive span means the server time has passed the next claim time, which is treated
        // as a new day.
        TimeSpan subTime = nowTime - nextTime;
        AwardReference ar = GlobalConfig.GetAwardReference(UIRewardItem.CurrentIndex + 1);

        LoginTimes_ = PlayerSys.GetLoginPrizeHistory();

        // After all 30 days, a new day restarts the cycle at index 0.
        if (LoginTimes_ == 30 && subTime.TotalDays > 0) //如果当时登陆次数等于30，而且已跨天，次数归0
            LoginTimes_ = 0;

        if (subTime.TotalDays > 0)
        {
            // On a new day, only the next unclaimed day can be claimed. For example, a history of
            // 4 allows index 4, which is day 5.
            if (UIRewardItem.CurrentIndex == LoginTimes_)
                GiveTheRewards();
        }
        else
        {
            // On the same day, only the last claimed item reacts. Its ar.probability is compared
            // as the VIP level required for an extra claim. If the VIP level is enough but
            // login_vipprize_history has already reached that value, nothing happens.
            if(UIRewardItem.CurrentIndex == LoginTimes_ - 1)
            {
                if (PlayerInfo.Instance.login_vipprize_history < ar.probability && PlayerSys.GetVipLevel() >= ar.probability)
                    GiveTheRewards();
                else if (PlayerSys.GetVipLevel() < ar.probability)
                {
                    UINotice.Instance.Recharge(string.Format(Global.GetSysNotice(500305), ar.probability), UIWidget.Pivot.Left);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// 领取30天登陆奖励
    /// </summary>
    void GiveTheRewards()
    {
        // Recreated for each claim so that UpdateList can show it when the response arrives.
        RewardInfoPanel_ = new LoginRewardInfoPanel(transform.FindChild("Reward"));
        PlayerSys.LoginDailyPrize(C2SLoginDailyPrize.OperateType.GetDailyPrize, UIRewardItem.CurrentIndex + 1);
    }

    void OnDestroy()
    {
        PlayerSys.EventLoginDailyPrize -= PlayerSys_EventLoginDailyPrize;
    }
    /// <summary>
    /// 道具长按消息
    /// </summary>
    void OnPressButtonClick()
    {
        // Only item-type prizes show a tooltip. Other prize types do nothing on press.
        AwardReference ar = GlobalConfig.GetLoginDailyPrize(UIRewardItem.CurrentIndex + 1);
        switch (ar.prize_type) 
        {
            case (int)proto.AwardRefs.ChangeType.item:
                ItemReference item = GlobalConfig.GetItemReference(ar.refid);
                UICityManager.Instance.TipNotice.SetItem(item);
                UICityManager.Instance.TipNotice.SetFrameActive(true);
                UICityManager.Instance.TipNotice.SetGoldActive(true);
                UICityManager.Instance.TipNotice.SetBackground();
                // The height offset grows with the tooltip's printed size. A size of 44 gives
                // (2-1)*0.06+0.4 = 0.46 above the pressed item.
                UICityManager.Instance.TipNotice.
                    SetPosition(new Vector3(UIEventTrigger.current.transform.position.x, 
                    UIEventTrigger.current.transform.position.y + (UICityManager.Instance.TipNotice.CommentPrintedSize() / 22f - 1f) * 0.06f +0.4f, 0));
                UICityManager.Instance.TipNotice.SetActive(true);
                break;
        }
    }
    void Update()
    {
        // Dragging the list hides the tooltip, so it does not stay open while the items scroll.
        if (List_.isDragging && UICityManager.Instance.TipNotice.GetActiveSelf())
            UICityManager.Instance.TipNotice.SetActive(false);
    }

    void OnReleaseButtonClick()
    {
        UICityManager.Instance.TipNotice.SetActive(false);
    }

    void OnRuleClick()
    {
        RulePanel_.SetActive(true);
    }

    void OnRuleBackgroundClick()
    {
        RulePanel_.SetActive(false);
    }
}
