/*
 * Fills a reward detail popup for one daily login prize: the base reward, the VIP bonus and the
 * VIP level it needs. The constructor caches the child widgets, reads the VIP level once and calls
 * SetContent. SetContent picks the prize from the login history and from whether a reward can be
 * claimed now. SetVIPClass, IconAndSetFrame and SetNum then fill both reward slots from it.
 * Closing hides the popup and raises EventOnOkButtonClick, which ActivityPanel uses to rebuild its
 * list.
 */
using System;
using UnityEngine;
using UIElements;
using proto;

public class LoginRewardInfoPanel
{
    private GameObject Root_;
    private UIItem Reward_;
    private UIItem VipReward_;
    private UIElements.UIBase BtnClose_;
    /// <summary>
    /// Static, so subscribers hear the OK click of every instance.
    /// </summary>
    public static event System.Action EventOnOkButtonClick;
    /// <summary>
    /// Read once at construction, so a VIP change is not reflected until a new panel is built.
    /// </summary>
    private int VIPLevel_;
    private GameObject VIPclasstoolow_;
    private GameObject VipRewardLabel_;
    private UILabel VipRewardLabelText_;
    private UILabel AllrewardLabel_;
    private UISprite Show_;
    private GameObject OkButton_;

    public LoginRewardInfoPanel(Transform root)
    {
        Root_ = root.gameObject;
        Reward_ = new UIItem(root.FindChild("0"));
        VipReward_ = new UIItem(root.FindChild("1"));
        VIPclasstoolow_ = root.FindChild("VIPclasstoolow").gameObject;
        BtnClose_ = new UIElements.UIBase(root.FindChild("OkButton"));
        OkButton_ = root.FindChild("OkButton").gameObject;
        VipRewardLabel_ = root.FindChild("VIPreward").gameObject;
        VipRewardLabelText_ = VipRewardLabel_.transform.GetComponent<UILabel>();
        AllrewardLabel_ = root.FindChild("Allreward").GetComponent<UILabel>();
        Show_ = root.FindChild("Show").GetComponent<UISprite>();
        BtnClose_.SetClickTrigger(OnCloseClick);
        VIPLevel_ = PlayerSys.GetVipLevel();
        SetContent();
    }
    AwardReference prize;

    private void SetContent()
    {
        DateTime dt = PlayerSys.GetNextTime(DailyTimeType.LoginReward);
        // A positive difference means the next reward time has passed and a new prize can be
        // claimed.
        TimeSpan ts = Global.GetServerTime() - dt;
        int loginTimes = PlayerSys.GetLoginPrizeHistory();
        // After 30 claimed days with a claim pending, counting restarts so that day 1's prize
        // comes next.
        if (loginTimes == 30 && ts.TotalDays > 0f)
        {
            loginTimes = 0;
        }
        if (ts.TotalDays > 0f)
        {
            // A claim is pending, so the next day's prize is shown. With loginTimes at 5 that is
            // prize 6, and the VIP layout changes only when CurrentIndex is 5.
            prize = GlobalConfig.GetLoginDailyPrize(loginTimes + 1);
            SetVIPClass(prize);
            IconAndSetFrame(prize);
            SetNum(prize);
            if (UIRewardItem.CurrentIndex == loginTimes)
            {
                // probability holds the VIP level required for the bonus, and 0 means there is no
                // bonus. The VIP parts are then hidden, Show_ is shortened to 204 and the button
                // raised by 0.25 world units.
                if (prize.probability == 0)
                {
                    OkButton_.transform.position = new Vector3(OkButton_.transform.position.x, OkButton_.transform.position.y + 0.25f, OkButton_.transform.position.z);
                    Show_.pivot = UIWidget.Pivot.TopLeft;
                    Show_.height = 204;
                    VipRewardLabel_.SetActive(false);
                    VipReward_.SetActive(false);
                    VIPclasstoolow_.SetActive(false);
                }
                else if (VIPLevel_ < prize.probability && prize.probability != 0)
                {
                    VipRewardLabel_.SetActive(true);
                    VipReward_.SetActive(false);
                    VIPclasstoolow_.SetActive(true);
                }
                else if (VIPLevel_ >= prize.probability && prize.probability != 0)
                {
                    VipRewardLabel_.SetActive(true);
                    VipReward_.SetActive(true);
                    VIPclasstoolow_.SetActive(false);
                }
            }                                  
        }
        else
        {
            // No claim is pending, so the last claimed prize is shown. Its layout is adjusted only
            // when CurrentIndex is loginTimes - 1.
            prize = GlobalConfig.GetLoginDailyPrize(loginTimes);
            SetVIPClass(prize);
            IconAndSetFrame(prize);
            SetNum(prize);
            if (UIRewardItem.CurrentIndex == (loginTimes - 1))
            {
                // Collapses the layout when the player meets the VIP requirement but
                // login_vipprize_history is below it. The summary text then states the required
                // level.
                if (prize.probability != 0 && VIPLevel_ >= prize.probability && PlayerInfo.Instance.login_vipprize_history < prize.probability)
                {
                    Show_.pivot = UIWidget.Pivot.TopLeft;
                    OkButton_.transform.position = new Vector3(OkButton_.transform.position.x, OkButton_.transform.position.y + 0.25f, OkButton_.transform.position.z);
                    Show_.height = 204;
                    AllrewardLabel_.text = string.Format(Global.GetSysNotice(500184), prize.probability);
                    VipRewardLabel_.SetActive(false);
                    VipReward_.SetActive(false);
                    VIPclasstoolow_.SetActive(false);
                }
            }
            
        }
    }

    private void IconAndSetFrame(AwardReference prize)
    {
        switch (prize.prize_type)
        {
            case (int)AwardType.Gold:
                Reward_.SetIcon("icon_jb");
                Reward_.SetFrameActive(false);
                VipReward_.SetIcon("icon_jb");
                VipReward_.SetFrameActive(false);
                break;
            case (int)AwardType.Coins:
                Reward_.SetIcon("icon_zs");
                Reward_.SetFrameActive(false);
                VipReward_.SetIcon("icon_zs");
                VipReward_.SetFrameActive(false);
                break;
            case (int)AwardType.Item:
                ItemReference equip = GlobalConfig.GetItemReference(prize.refid);
                Reward_.SetItem(equip);
                VipReward_.SetItem(equip);
                break;
            default:
                break;
        }
    }

    private void SetNum(AwardReference prize)
    {
        // The labels are looked up by path on every call, under the same children that back
        // Reward_ and VipReward_. Both labels get the same "name*amount" text.
        UILabel label = Root_.transform.FindChild("0/Num").GetComponent<UILabel>();
        UILabel labelVIP = Root_.transform.FindChild("1/Num").GetComponent<UILabel>();
        switch (prize.prize_type)
        {
            case (int)AwardType.Gold:
                label.text = Global.GetSysNotice(5012) + "*" + prize.amount;
                labelVIP.text = Global.GetSysNotice(5012) + "*" + prize.amount;
                break;
            case (int)AwardType.Coins:
                label.text = Global.GetSysNotice(5013) + "*" + prize.amount;
                labelVIP.text = Global.GetSysNotice(5013) + "*" + prize.amount;
                break;
            case (int)AwardType.Item:
                ItemReference equip = GlobalConfig.GetItemReference(prize.refid);
                label.text = equip.name + "*" + prize.amount;
                labelVIP.text = equip.name + "*" + prize.amount;
                break;
            default:
                break;
        }
    }

    private void SetVIPClass(AwardReference prize)
    {
        // The required VIP level is inserted into the notice format.
        VipRewardLabelText_.text = string.Format(Global.GetSysNotice(500184), prize.probability);
    }

    public void SetActive(bool active)
    {
        Root_.SetActive(active);
    }

    private void OnCloseClick()
    {
        // Hides the popup before notifying subscribers, so anything rebuilt in response sees it
        // closed.
        Root_.SetActive(false);
        if (EventOnOkButtonClick != null)
        {
            EventOnOkButtonClick();
        }
    }

}
