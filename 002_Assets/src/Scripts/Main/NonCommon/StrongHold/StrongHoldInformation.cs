/*
 * Shows one section's stronghold summary: the reward title and icon, the time until collection,
 * the amount built up so far, star progress out of 15 and the 15-star chest. ExchangeSection has
 * to run first, because it sets Section_, MapId_, CoolingTime_ and AllawardNum_, which
 * SetStrongHoldInformation and its helpers then read. While enabled, the component listens for
 * section-award events so the chest redraws after a claim goes through.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using proto;

public class StrongHoldInformation : MonoBehaviour 
{
    private UILabel Star_;
    private UILabel CoinLabel_;
    private UILabel Time_;
    private UISprite ProductionIcon_;
    private UILabel Title_;
    private SectionReference Section_;
    private MapReference[] MapReference_;
    private int MapId_;
    /// <summary>
    /// Seconds still left until the reward can be collected; SetCoinLabel clamps it to the range 0
    /// to CoolingTime_.
    /// </summary>
    private float CanReceiveTime_;
    private GameObject Hid_;
    /// <summary>
    /// Full production period in seconds, the denominator of the amount built up so far.
    /// </summary>
    private float CoolingTime_;
    /// <summary>
    /// Total reward for one full period, spread evenly over CoolingTime_.
    /// </summary>
    private float AllawardNum_;
    private UISlider StarSlider_;
    private UIElements.UIBase Box_;
    private TweenScale BoxScale_;
    private TweenRotation BoxRotation_;
    private UISprite Box_Sprite;


    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means only an enabled panel reacts to award
    /// events.
    /// </summary>
    public void OnEnable()
    {
        PlayerSys.EventGetSectionAward += OnEventGetSectionAward;
    }

    public void OnDisable()
    {
        PlayerSys.EventGetSectionAward -= OnEventGetSectionAward;
    }

    private void Awake()
    {
        Hid_ = transform.FindChild("Hid").gameObject;
        Star_ = transform.FindChild("Star").GetComponent<UILabel>();
        StarSlider_ = transform.FindChild("Slider").GetComponent<UISlider>();
        CoinLabel_ = transform.FindChild("Hid/Coin/CoinLabel").GetComponent<UILabel>();
        Time_ = transform.FindChild("Hid/Coin/Time").GetComponent<UILabel>();
        Title_ = transform.FindChild("Title").GetComponent<UILabel>();
        ProductionIcon_ = transform.FindChild("Hid/Coin/ProductionIcon").GetComponent<UISprite>();
        Box_ = new UIElements.UIBase(transform.FindChild("Box"));
        Box_.SetClickTrigger(OnBoxClick);
        BoxScale_ = transform.FindChild("Box").GetComponent<TweenScale>();
        BoxRotation_ = transform.FindChild("Box").GetComponent<TweenRotation>();
        Box_Sprite = transform.Find("Box").GetComponent<UISprite>();
    }

    #region 公共方法
    public void SetActive(bool active)
    {
        transform.gameObject.SetActive(active);
    }

    public void ExchangeSection(SectionReference section)
    {
        Section_ = section;
        MapId_ = 0;
        if (Section_ != null)
        {
            MapReference_ = GlobalConfig.GetMapReferencesBySectionId(Section_.id);
            foreach (MapReference temp in MapReference_)
            {

                // Keeps the last stronghold map whose level is strictly below the player's level;
                // MapId_ stays 0 when none qualifies.
                if (temp.map_type == (int)MapType.S_STRONGHOLD && PlayerSys.GetLevel() > temp.level)
                {
                    MapId_ = temp.id;
                }
            }
        }

        // A null section leaves MapId_ at 0 and the cooldown and award fields as they were.
        if (Section_ == null)
        {
            return;
        }

        if (Section_.sh_boss)
        {
            if (StrongHoldSys.GetBossStrongHoldStatus(section.id) != null)
            {
                // Boss strongholds take their period from the status hours, for example 8 h gives
                // 28800 s; 0 hours gives no award. When there is no status, both fields keep their
                // previous values, and SetTime and SetCoinLabel check the status themselves.
                CoolingTime_ = StrongHoldSys.GetBossStrongHoldStatus(section.id).hour * 60 * 60;
                if (StrongHoldSys.GetBossStrongHoldStatus(section.id).hour == 0)
                {
                    AllawardNum_ = 0;
                }
                else
                {
                    AllawardNum_ = StrongHoldSys.GetAllAwardNum(Section_, StrongHoldSys.GetBossStrongHoldStatus(section.id).hour);
                }
            }
        }else{
            // Ordinary strongholds use the 1-hour award amount and the map's cdtime, which
            // SetCoinLabel treats as seconds.
            AllawardNum_ = StrongHoldSys.GetAllAwardNum(Section_, 1);
            CoolingTime_ = GlobalConfig.GetMapReference(MapId_).cdtime;
        }
    }

    public void SetStrongHoldInformation(bool isFinished)
    {
         // The map's HONOR reward picks the title text and the icon; coin and gold share a 32x41
         // icon size, while items use 54x54 and the item's name.
         MapRewardReference temp = FindStrongHoldRewardReference();
         ItemReference itemRef;
        
        switch(temp.prize_type)
        {
            case (int)PrizeType.COIN:
                if (isFinished)
                {
                    Title_.text = string.Format(Global.GetSysNotice(Section_.sh_boss ? 400159 : 400158), Global.GetSysNotice(3001));
                }
                else
                {
                    Title_.text = string.Format(Global.GetSysNotice(Section_.sh_boss ? 400161 : 400160), Section_.name, Global.GetSysNotice(3001));
                }
                Global.SetSprite(ProductionIcon_, "icon_jb");
                ProductionIcon_.width = 32;
                ProductionIcon_.height = 41;
                break;
                
            case (int)PrizeType.GOLD:
                if (isFinished)
                {
                    Title_.text = string.Format(Global.GetSysNotice(Section_.sh_boss ? 400159 : 400158), Global.GetSysNotice(3002));
                }
                else
                {
                    Title_.text = string.Format(Global.GetSysNotice(Section_.sh_boss ? 400161 : 400160), Section_.name, Global.GetSysNotice(3002));
                }
                
                Global.SetSprite(ProductionIcon_, "icon_zs");
                ProductionIcon_.width = 32;
                ProductionIcon_.height = 41;
                break;
            case (int)PrizeType.ITEM:
                itemRef = GlobalConfig.GetItemReference(temp.refid);
                if (isFinished)
                {
                    Title_.text = string.Format(Global.GetSysNotice(Section_.sh_boss ? 400159 : 400158), itemRef.name);
                }
                else
                {
                    Title_.text = string.Format(Global.GetSysNotice(Section_.sh_boss ? 400161 : 400160), Section_.name, itemRef.name);
                }
                Global.SetSprite(ProductionIcon_, "res_ico_exp2");
                ProductionIcon_.width = 54;
                ProductionIcon_.height = 54;
                break;
        }

        if (isFinished)
        {
            // A boss stronghold with no status or no garrisoned roles shows zero time and zero
            // amount instead of a countdown.
            if (Section_.sh_boss && (StrongHoldSys.GetBossStrongHoldStatus(Section_.id) == null || StrongHoldSys.GetBossStrongHoldStatus(Section_.id).roles_size() == 0))
            {
                Time_.text = "00:00:00";
                CoinLabel_.text = 0.ToString();
                Hid_.SetActive(true);
                Title_.transform.localPosition = new Vector3(89, -242, 0);
            }
            else
            {
                Hid_.SetActive(true);
                Title_.transform.localPosition = new Vector3(89, -242, 0);
                TimeSpan canTime = StrongHoldSys.CanReceiveTime(Section_);
                // Only the hours, minutes and seconds parts are turned into seconds here.
                CanReceiveTime_ = canTime.Hours * 60 * 60 + canTime.Minutes * 60 + canTime.Seconds;
                SetTime();
                SetCoinLabel();
            }
        }
        else
        {
            Hid_.SetActive(false);
        }
        SetStar();
    }

    private MapRewardReference FindStrongHoldRewardReference()
    {
        List<MapRewardReference> mapreward = GlobalConfig.GetMapRewardReferenceByMapID(MapId_);
        foreach (MapRewardReference temp in mapreward)
        {
            if (temp.awardtype == (int)MapRewardType.HONOR)
            {
                return temp;
            }
        }
        return null;

    }

    /// <summary>
    /// Fifteen stars fill the section; for example, 9 stars shows "9/15" and sets the slider to
    /// 0.6.
    /// </summary>
    private void SetStar()
    {
        int starNum = StrongHoldSys.GetAllStarNum(Section_);
        Star_.text = starNum + "/15";
        StarSlider_.value = starNum / 15.0f;
        SetBox(starNum);
    }

    /// <summary>
    /// At 15 stars, an unclaimed chest plays its scale and rotation tweens and a claimed one shows
    /// the opened sprite with the tweens off; below 15, the closed sprite is shown with no tweens.
    /// </summary>
    private void SetBox(int starNum)
    {
        if (starNum >= 15)
        {
            if (AlreadyGetTheAward())
            {
                Global.SetSprite(Box_Sprite, "icon_mxbx01");
                BoxScale_.enabled = false;
                BoxRotation_.enabled = false;

            }else{
                Global.SetSprite(Box_Sprite, "icon_mxbx");
                BoxScale_.enabled = true;
                BoxScale_.PlayForward();

                BoxRotation_.enabled = true;
                BoxRotation_.PlayForward();
            }
        }else
        {
            Global.SetSprite(Box_Sprite, "icon_mxbx");
            BoxScale_.enabled = false;
            BoxRotation_.enabled = false;
        }
    }

    private bool AlreadyGetTheAward()
    {

        // The award counts as claimed when the section id is in the player's list of claimed
        // sections.
        List<int> list = PlayerSys.GetSectionAwardStateList();
        bool result = false;
        foreach (int temp in list)
        {
            if (Section_.id == temp)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    private void SetTime()
    {
        if (Section_.sh_boss)
        {
            if (StrongHoldSys.GetBossStrongHoldStatus(Section_.id) == null)
            {
                SetTimeActive(false);
                return;
            }
        }
        SetTimeActive(true);
        TimeSpan canTime = StrongHoldSys.CanReceiveTime(Section_);
        // A negative remaining time is shown as 00:00:00 instead of a negative clock.
        if (canTime.TotalSeconds < 0)
        {
            Time_.text = "00:00:00";
        }
        else
        {
            Time_.text = canTime.Hours.ToString("00") + ":" + canTime.Minutes.ToString("00") + ":" + canTime.Seconds.ToString("00");
        }
    }

    private void SetCoinLabel()
    {
        if (Section_.sh_boss)
        {
            if (StrongHoldSys.GetBossStrongHoldStatus(Section_.id) == null)
            {
                CoinLabel_.text = 0.ToString();
            }
            else
            {
                if (CanReceiveTime_ > CoolingTime_)
                {
                    CanReceiveTime_ = CoolingTime_;
                }
                else if (CanReceiveTime_ <= 0)
                {
                    CanReceiveTime_ = 0;
                }

                // Amount built up = elapsed seconds * award per second. With CoolingTime_ 28800,
                // 7200 s left and AllawardNum_ 400, it is 21600 * (400 / 28800) = 300. Clamping
                // first keeps the result between 0 and AllawardNum_.
                CoinLabel_.text = CoolingTime_ == 0 ? 0.ToString() : ((int)((CoolingTime_ - CanReceiveTime_) * (AllawardNum_ / CoolingTime_))).ToString();
            }
        }
        else
        {
            if (CanReceiveTime_ > CoolingTime_)
            {
                CanReceiveTime_ = CoolingTime_;
            }
            else if (CanReceiveTime_ <= 0)
            {
                CanReceiveTime_ = 0;
            }
            CoinLabel_.text = ((int)((CoolingTime_ - CanReceiveTime_) * (AllawardNum_ / CoolingTime_))).ToString();
        }

    }

    #endregion

    #region 事件响应

    private void OnBoxClick()
    {
        if (StrongHoldSys.GetAllStarNum(Section_) >= 15)
        {
            if (!AlreadyGetTheAward())
            {
                // The opened sprite is set at once, and the tweens stop when the award event
                // reaches OnEventGetSectionAward and SetBox runs again.
                PlayerSys.SectionAward(Section_.id);
                Global.SetSprite(Box_Sprite, "icon_mxbx01");
            }else{
                Global.Instance.SetNotice(Global.GetSysNotice(400157));
            }
        }
        else
        {
            Global.Instance.SetNotice(Global.GetSysNotice(400162));
            return;
        }
    }
    #endregion


    private void OnEventGetSectionAward(int id)
    {
        // Events for other sections are ignored, so only this section's chest is redrawn.
        if(id == Section_.id)
        {
            SetBox(StrongHoldSys.GetAllStarNum(Section_));
        }
    }

    private void SetTimeActive(bool active)
    {
        Time_.gameObject.SetActive(active);
    }
}
