/*
 * Seven-day login reward panel. On each show it finds the login-day activity in PlayerSys data,
 * counts the claimed days, checks whether today's reward is already taken, then fills the seven
 * rows in display order. Rows are created once in OnAwake. A successful prize reply for this
 * activity reruns OnShow, so the list reorders after a claim. The handler is added in OnRegEvent
 * and removed in OnUnregEvent.
 */
using System;
using System.Collections.Generic;
using proto;
using UIElements;
using UnityEngine;
//-----------------------------------------------------------------------------
// 7天签到面板
//-----------------------------------------------------------------------------
public class SevenDayGiftPanel : UIPanelBehaviour
{
    public enum Status
    {
        AlreadyGet = 0,        //已领取
        CanGet,                //可领取
        CanGetAfter,           //之后可领取
    }
    public const int MAX_GET_GIFT_DAY = 7;             //连续登录天数7天
    public const int MAX_AWARD_NUM = 4;                //每个条目最多显示的奖励数量
    private NGSActivity SevenDayGiftActivity_;          //活动信息
    private List<SevenDayGiftListItem> DayList_ = new List<SevenDayGiftListItem>();     //7日签到奖励表
    private int AlreadyGetDayNum_;              //已领取的天数
    private bool AlreadyGet;                    //当天是否已领取
    private UIBase CloseButton_;                //关闭按钮
    /// <summary>
    /// Id of the login-day activity, reloaded on each show and used to filter prize replies.
    /// </summary>
    private int NSGsActivityId_;

    private Transform Root_;

    public SevenDayGiftPanel()
    {
    }
    protected override void OnAwake()
    {
        Root_ = EventReceiver_.transform;
        CloseButton_ = new UIBase(EventReceiver_.transform.FindChild("CloseButton"));
        CloseButton_.SetClickTrigger(OnCloseButtonClick);

        // List children must be named List/0 to List/6.
        for (int i = 0; i < MAX_GET_GIFT_DAY; ++i)
        {
            SevenDayGiftListItem sevenDayGiftListItem = new SevenDayGiftListItem(EventReceiver_.transform.FindChild("List/" + i));
            DayList_.Add(sevenDayGiftListItem);
        }
    }
    protected override void OnRegEvent()
    {
        PlayerSys.EventOnNGSActivityPrize += OnS2CNGSActivityPrize;
    }
    protected override void OnShow(params object[] args)
    {
        SevenDayGiftActivity_ = null;        //获取数据
        AlreadyGetDayNum_ = 0;

        NSGsActivityId_ = GlobalConfig.GetNgsActivityReferenceByCondition(NGSActivityReference.NGSAType.LogInDay).id;

        List<proto.NGSActivity> activityList = PlayerSys.GetNGSActivityList();
        // If several activities share the id, the last one in the list is kept.
        foreach (NGSActivity activity in activityList)
        {
            if (activity.id == NSGsActivityId_)
            {
                SevenDayGiftActivity_ = activity;
            }
        }
            
        // The claimed day count is the largest value in the activity's level list; an empty list
        // leaves it at 0.
        for (int i = 0; i < SevenDayGiftActivity_.level_size(); ++i)
        {
            if (AlreadyGetDayNum_ <= SevenDayGiftActivity_.level(i))
            {
                AlreadyGetDayNum_ = SevenDayGiftActivity_.level(i);
            }
        }
        // nextdate is seconds since 1970, shifted by the zone offset. While server time is still
        // before it, today's reward counts as taken.
        DateTime ActivityCloseTime = new DateTime(1970, 1, 1).AddSeconds(SevenDayGiftActivity_.nextdate + GlobalValue.ZONE_TIME_SPAN);
        DateTime TodayTime = Global.GetServerTime();
        TimeSpan timeSpan = TodayTime - ActivityCloseTime;
        AlreadyGet = (timeSpan.Ticks < 0);
        
        int ListIndex = 0;
        // Rows are ordered as the claimable day (if any), then later days, then claimed days at
        // the bottom, so all seven rows are used. Example: with 3 claimed and today open, row 0 is
        // day index 3 CanGet, rows 1–3 are days 4–6 CanGetAfter, and rows 4–6 are days 0–2
        // AlreadyGet.
        if (AlreadyGet || AlreadyGetDayNum_ >= MAX_GET_GIFT_DAY)
        {
            for (int i = AlreadyGetDayNum_; i < MAX_GET_GIFT_DAY; ++i)
            {
                DayList_[ListIndex].SetInformation(i, SevenDayGiftPanel.Status.CanGetAfter);
                DayList_[ListIndex].SetIndex(i);
                ++ListIndex;
            }

            for (int i = 0; i < AlreadyGetDayNum_; ++i)
            {
                DayList_[ListIndex].SetInformation(i, SevenDayGiftPanel.Status.AlreadyGet);
                DayList_[ListIndex].SetIndex(i);
                ++ListIndex;
            }
        }
        else
        {
            DayList_[ListIndex].SetInformation(AlreadyGetDayNum_, SevenDayGiftPanel.Status.CanGet);
            DayList_[ListIndex].SetIndex(AlreadyGetDayNum_);
            ++ListIndex;

            for (int i = AlreadyGetDayNum_ + 1; i < MAX_GET_GIFT_DAY; ++i)
            {
                DayList_[ListIndex].SetInformation(i, SevenDayGiftPanel.Status.CanGetAfter);
                DayList_[ListIndex].SetIndex(i);
                ++ListIndex;
            }

            for (int i = 0; i < AlreadyGetDayNum_; ++i)
            {
                DayList_[ListIndex].SetInformation(i, SevenDayGiftPanel.Status.AlreadyGet);
                DayList_[ListIndex].SetIndex(i);
                ++ListIndex;
            }
        }
    }
    private void OnS2CNGSActivityPrize(proto.S2CNGSActivityPrize msg)
    {
        if (msg.id == NSGsActivityId_ && msg.sucess)
        {
            // Rebuilds every row so the newly claimed day moves to the claimed section.
            OnShow();
        }
    }
    private void OnCloseButtonClick()
    {
        UIManager.ClosePanel<SevenDayGiftPanel>();
    }
    protected override void OnUnregEvent()
    {
        PlayerSys.EventOnNGSActivityPrize -= OnS2CNGSActivityPrize;
    }
}
