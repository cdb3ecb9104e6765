/*
 * Runs one altar purchase popup, used for both gold "pray" and coin "worship" depending on the
 * type passed to Open. Open reads the next free time, prices, and free and paid call counts, then
 * fills the countdown, price and hint. Update calls Open again every frame while the popup is
 * active, which keeps the text and the cached Span_, FreeTimes_ and Times_ current; the click
 * handlers decide from those cached values. The buttons check the guide state, call limits and
 * currency, then send a Global.Consumption request carrying the next call number. A background
 * click hides the popup and asks AltarPanel to restart its effects.
 */
using proto;
using UnityEngine;
using System;
using UIElements;

public class UIAltar : MonoBehaviour
{
    /// <summary>
    /// For both types, a single call is free only while the timer has run out and FreeTimes_ is
    /// below this.
    /// </summary>
    private const int MAX_FREE_TIMES = 5;//拜访每天免费五
    private int Type_ = (int)AltarType.PRAY;
    private Transform Root_;
    private UILabel FreeTimeLabel_;
    private UIBase OneButton_;
    private UILabel OneLabel_;
    private GameObject Hint_;
    private UIBase TenButton_;
    private UILabel TenLabel_;
    private UIBase Background_;
    
    private UILabel PrayTime_;
    private GameObject FirstBuy_;

    /// <summary>
    /// Dt_ is the next free time, Time_ the server time and Span_ the time left; all three are
    /// refreshed by Open.
    /// </summary>
    private DateTime Dt_;
    private DateTime Time_;
    private TimeSpan Span_;
    private ConsumptionReference OnceConsumption_;
    private ConsumptionReference TenthConsumption_;

    private int FreeTimes_;

    /// <summary>
    /// Times_ counts paid gold calls used; TimesByVip_ is the VIP cap on them.
    /// </summary>
    private int Times_;
    private int TimesByVip_;

    public void Awake()
    {
        Root_ = transform;
        // Starts hidden; AltarPanel shows it through Open.
        gameObject.SetActive(false);
        FreeTimeLabel_ = Root_.FindChild("FreeTime").GetComponent<UILabel>();
        OneButton_ = new UIBase(Root_.FindChild("One/BuyButton"));
        OneButton_.SetClickTrigger(OnOneButtonClick);
        OneLabel_ = Root_.FindChild("One/OneLabel/Label").GetComponent<UILabel>();
        Hint_ = Root_.FindChild("One/BuyButton/Hint").gameObject;
        TenButton_ = new UIBase(Root_.FindChild("Ten/BuyButton"));
        TenButton_.SetClickTrigger(OnTenButtonClick);
        TenLabel_ = Root_.FindChild("Ten/TenLabel/Label").GetComponent<UILabel>();
        Background_ = new UIBase(Root_.FindChild("Black"));
        Background_.SetClickTrigger(OnBackgroundClick);
    }

    public void Open(int type)
    {
        Type_ = type;
        if (type == (int)AltarType.PRAY)
        {
            // Only the child for the chosen type is looked up, so PrayTime_ and FirstBuy_ exist
            // only after Open has run with the matching type.
            PrayTime_ = Root_.FindChild("PrayTime").GetComponent<UILabel>();
        }
        else
        {
            FirstBuy_ = Root_.FindChild("FirstBuy").gameObject;
        }
        SetActive(true);

        switch (Type_)
        {
            case (int)AltarType.PRAY:
                {
                    Dt_ = PlayerSys.GetNextTime(20);
                    OnceConsumption_ = GlobalConfig.GetConsumptionReference((int)C2SConsumption.MainType.HeroCallOne_Gold, 0);
                    TenthConsumption_ = GlobalConfig.GetConsumptionReference((int)C2SConsumption.MainType.HeroCallTen_Gold, 0);
                    FreeTimes_ = PlayerSys.GetHeroCallTimesGoldFree();
                    TimesByVip_ = Global.GetVIPValueByType((int)VIPValueDefine.EVV_DEGREECALL_GOLD);
                    Times_ = PlayerSys.GetHeroCallTimesGoldNoFree();

                    // Shows the paid calls left; for example, a cap of 50 with 12 used shows
                    // "38/50" after the notice text.
                    PrayTime_.text = Global.GetSysNotice(500201) + " " + (TimesByVip_ - Times_) + "/" + TimesByVip_;
                }
                break;
            case (int)AltarType.WORSHIP:
                {
                    Dt_ = PlayerSys.GetNextTime(17);
                    OnceConsumption_ = GlobalConfig.GetConsumptionReference((int)C2SConsumption.MainType.HeroCallOne_Coin, 0);
                    TenthConsumption_ = GlobalConfig.GetConsumptionReference((int)C2SConsumption.MainType.HeroCallTen_Coin, 0);
                    FreeTimes_ = PlayerSys.GetHeroCallTimesCoinFree();
                    FirstBuy_.SetActive(false);
                }
                break;
            default:
                {
                    Debug.Log("Can't Find AltarType");
                }
                // An unknown type returns before any label is updated.
                return;
        }

        Time_ = Global.GetServerTime();
        Span_ = Dt_ - Time_;

        // While the timer runs, shows a countdown whose hours include whole days (1 day 2 h 5 min
        // 9 s shows "26:05:09") and the paid price.
        if (Span_.TotalSeconds > 1)
        {
            FreeTimeLabel_.gameObject.SetActive(true);
            FreeTimeLabel_.text = (Span_.Days * 24 + Span_.Hours).ToString("00") + ":" +
                                        Span_.Minutes.ToString("00") + ":" +
                                        Span_.Seconds.ToString("00") + Global.GetSysNotice(500159);
            OneLabel_.text = OnceConsumption_.amount.ToString();
            Hint_.SetActive(false);
        }
        else
        {
            FreeTimeLabel_.gameObject.SetActive(false);

            // Once the timer has expired and free uses are exhausted, the price is shown;
            // otherwise pray shows the free calls left (3 used shows "2/5") and worship shows only
            // the free text. The hint appears only at level 10 or higher.
            if (FreeTimes_ >= MAX_FREE_TIMES)
            {
                OneLabel_.text = OnceConsumption_.amount.ToString();
                Hint_.SetActive(false);
            }
            else
            {
                switch(Type_)
                {
                    case (int)AltarType.PRAY:
                        OneLabel_.text = Global.GetSysNotice(500160) + (MAX_FREE_TIMES - FreeTimes_) + "/" + MAX_FREE_TIMES;
                        Hint_.SetActive(PlayerSys.GetLevel() >= 10);
                        break;
                    case (int)AltarType.WORSHIP:
                        OneLabel_.text = Global.GetSysNotice(500160);
                        Hint_.SetActive(PlayerSys.GetLevel() >= 10);
                        break;
                }
                
            }
        }

        TenLabel_.text = TenthConsumption_.amount.ToString();
    }

    public void Update()
    {
        if (gameObject.activeSelf)
        {
            // Re-running Open each frame keeps the countdown and the cached counters current.
            Open(Type_);
        }
    }

    private void OnOneButtonClick()
    {
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon7))
        {
            return;
        }
        if (Type_ == (int)AltarType.PRAY)
        {
            if (NoviceGuide.Instance.IsAltar())
            {
                return;
            }
            // Paid path, taken while the timer runs or free uses are exhausted: the VIP cap is
            // checked first, then gold.
            if (Span_.TotalSeconds > 1 || FreeTimes_ >= MAX_FREE_TIMES)
            {
                if (Times_ >= TimesByVip_)
                {
                    Global.Instance.SetNotice(Global.GetSysNotice(500202));
                    return;
                }

                if (PackageSys.GetGold() < OnceConsumption_.amount)
                {
                    UINotice.Instance.ShowBugGoldNotice(Global.GetSysNotice(500190));
                    return;
                }
                // The paid request sends the next paid count; the free request below sends the
                // next free count.
                Global.Consumption(C2SConsumption.MainType.HeroCallOne_Gold, true, PlayerSys.GetHeroCallTimesGoldNoFree() + 1);
            }
            else
            {
                Global.Consumption(C2SConsumption.MainType.HeroCallOne_Gold, true, PlayerSys.GetHeroCallTimesGoldFree() + 1);
            }
        }
        else if (Type_ == (int)AltarType.WORSHIP)
        {
            // Worship checks coins only on the paid path, then sends the request with the next
            // free-coin count either way.
            if (Span_.TotalSeconds > 1 || FreeTimes_ >= MAX_FREE_TIMES)
            {
                if (PackageSys.GetCoins() < OnceConsumption_.amount)
                {
                    UINotice.Instance.Recharge(Global.GetSysNotice(500176), UIWidget.Pivot.Center);
                    return;
                }
            }
            NoviceGuide.Instance.CheckNoviceGuide("Click", "CoinBuyOnce");
            Global.Consumption(C2SConsumption.MainType.HeroCallOne_Coin, true, PlayerSys.GetHeroCallTimesCoinFree() + 1);
        }
        else
        {
            Debug.Log("Can't Find AltarType");
        }
    }

    private void OnTenButtonClick()
    {
        if (NoviceGuide.Instance.IsAltar())
        {
            return;
        }
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon7))
        {
            return;
        }
        if (Type_ == (int)AltarType.PRAY)
        {
            // A ten-call needs ten paid calls left under the cap; for example, a cap of 50 with 45
            // used is blocked.
            if (Times_ + 10 > TimesByVip_)
            {
                Global.Instance.SetNotice(Global.GetSysNotice(500202));
                return;
            }
            if (PackageSys.GetGold() < TenthConsumption_.amount)
            {
                UINotice.Instance.ShowBugGoldNotice(Global.GetSysNotice(500190));
                return;
            }
            Global.Consumption(C2SConsumption.MainType.HeroCallTen_Gold, true, PlayerSys.GetHeroCallTimesGoldNoFree() + 1);
        }
        else if (Type_ == (int)AltarType.WORSHIP)
        {
            if (PackageSys.GetCoins() < TenthConsumption_.amount)
            {
                UINotice.Instance.Recharge(Global.GetSysNotice(500176), UIWidget.Pivot.Center);
                return;
            }
            // The ten-coin request sends 0 as its count.
            Global.Consumption(C2SConsumption.MainType.HeroCallTen_Coin, true, 0);
        }
    }

    public void SetActive(bool active)
    {
        Root_.gameObject.SetActive(active);
    }

    public bool GetSelfActive()
    {
        // Root_ is set in Awake, so this returns false before Awake runs.
        if (Root_ == null)
        {
            return false;
        }

        if (Root_.gameObject.activeSelf)
        {
            return true;
        }
        return false;
    }

    private void OnBackgroundClick()
    {
        if (NoviceGuide.Instance.IsAltar())
        {
            return;
        }
        SetActive(false);
        // The effects restart only if the altar panel exists and is active.
        if (AltarPanel.Instance != null && AltarPanel.Instance.GetActiveSelf())
        {
            AltarPanel.Instance.StartShowEffect();
        }
        // Advances the guide that is running when the popup closes.
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon7))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Close", "UIAltar");
        }
        else if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.HeroSynthesis2))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Reshow", "AltarPanel4");
        }
    }

}
