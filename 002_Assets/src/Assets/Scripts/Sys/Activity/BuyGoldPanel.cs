/*
 * Lets the player trade coins for gold a limited number of times. It shows the purchases left, the
 * coin price, the gold per purchase, the recent purchases and an animation when gold arrives. A
 * click only sends the consumption request and rewinds the tweens. Results come back through
 * PlayerSys and PackageSys events, subscribed in Awake and removed in OnDestroy. The money event
 * plays the gain animation, the count event recomputes price and allowance, and the history event
 * redraws the rows. SetContent sets GetGold_ and UseCoin_, which the animation and the click
 * handler read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using proto;
using UIElements;

public class BuyGoldPanel : MonoBehaviour
{
    /// <summary>
    /// Number of history rows in the prefab, found as children "BuyGoldHistory/0" through
    /// "BuyGoldHistory/3".
    /// </summary>
    private const int HISTORY_COUNT = 4;

    public BuyGoldPanel Instance { get; private set; }

    private UILabel Time_;
    private UILabel Coin_;
    private UILabel Gold_;
    private TweenScale GetGoldScale_;
    private TweenPosition GetGoldPosition_;
    private GameObject GetGoldGo_;
    private UILabel GetGoldNum_;
    private UILabel GetGoldMultiple_;
    private TweenAlpha GetGoldNumAlpha_;
    private TweenAlpha GetGoldBackgroundAlpha_;
    private TweenAlpha GetGoldMultipleAlpha_;
    private TweenScale LightBuy_;

    private List<UIBuyGold> BuyGolds_ = new List<UIBuyGold>();
    private int GetGold_;
    private int UseCoin_;

    void Awake()
    {
        Instance = this;

        Time_ = transform.FindChild("Time").GetComponent<UILabel>();
        Coin_ = transform.FindChild("Coin/Num").GetComponent<UILabel>();
        Gold_ = transform.FindChild("Gold/Num").GetComponent<UILabel>();
        Transform tranStoneGold = transform.FindChild("StoneToGold");
        GetGoldGo_ = tranStoneGold.FindChild("GetGoldPanel/GetGold").gameObject;
        GetGoldScale_ = GetGoldGo_.GetComponent<TweenScale>();
        GetGoldPosition_ = GetGoldGo_.GetComponent<TweenPosition>();
        GetGoldNum_ = GetGoldGo_.transform.FindChild("GetGold").GetComponent<UILabel>();
        GetGoldNumAlpha_ = GetGoldNum_.GetComponent<TweenAlpha>();
        GetGoldMultiple_ = GetGoldGo_.transform.FindChild("Multiple").GetComponent<UILabel>();
        GetGoldMultipleAlpha_ = GetGoldMultiple_.GetComponent<TweenAlpha>();
        GetGoldBackgroundAlpha_ = GetGoldGo_.transform.FindChild("Background").GetComponent<TweenAlpha>();
        LightBuy_ = tranStoneGold.FindChild("LightBuy").GetComponent<TweenScale>();

        for (int i = 0; i < HISTORY_COUNT; i++)
        {
            UIBuyGold uiBuyGold = new UIBuyGold(transform.FindChild("BuyGoldHistory/" + i));
            BuyGolds_.Add(uiBuyGold);
        }

        UIElements.UIBase buyGoldButton = new UIElements.UIBase(transform.FindChild("BuyGoldButton"));
        buyGoldButton.SetClickTrigger(OnBuyGoldButtonClick);

        PlayerSys.EventUpdateBuyGoldTimes += PlayerSys_EventUpdateBuyGoldTimes;
        PackageSys.EventUpdateMoney += PackageSys_EventUpdateMoney;
        PlayerSys.EventOnBuyGoldHistory += PlayerSys_EventOnBuyGoldHistory;
    }

    void PlayerSys_EventOnBuyGoldHistory()
    {
        if (gameObject.activeInHierarchy == false)
        {
            return;
        }
        ShowBuyGoldHistory();
    }

    void PackageSys_EventUpdateMoney(int gold, int coins)
    {
        // Events arriving while the panel is hidden are ignored, as are money updates with no gold
        // gained.
        if (gameObject.activeInHierarchy == false)
        {
            return;
        }

        if (gold == 0)
        {
            return;
        }
        Global.PlayUISound("gold_shouge");
        StartCoroutine(ShowGetGold(gold));
    }

    void PlayerSys_EventUpdateBuyGoldTimes()
    {
        SetContent();
    }

    IEnumerator ShowGetGold(int gold)
    {
        GetGoldGo_.SetActive(true);
        LightBuy_.enabled = true;
        LightBuy_.PlayForward();
        GetGoldScale_.PlayForward();
        // The bonus multiple is integer division of gold received by the base gold per purchase.
        // For example, 2000 / 1000 gives 2 and 1500 / 1000 gives 1. When GetGold_ is 0 the
        // multiple stays 1.
        int multiple = 1;
        if (GetGold_ != 0)
        {
            multiple = gold / GetGold_;
        }
        GetGoldNum_.text = Global.GetSysNotice(500065) + gold;
        GetGoldMultiple_.text = string.Format(Global.GetSysNotice(500217), multiple);
        LightBuy_.PlayForward();
        GetGoldNumAlpha_.PlayForward();
        GetGoldBackgroundAlpha_.PlayForward();
        GetGoldMultipleAlpha_.PlayForward();
        // The fades use 0.5 s in this sequence; the click handler sets 0.3 s before rewinding
        // them.
        GetGoldNumAlpha_.duration = 0.5f;
        GetGoldBackgroundAlpha_.duration = 0.5f;
        GetGoldMultipleAlpha_.duration = 0.5f;
        // The popup stays visible for half a second, then fades out, shrinks the light and moves
        // away along its position tween.
        yield return new WaitForSeconds(0.5f);
        GetGoldNumAlpha_.PlayReverse();
        GetGoldBackgroundAlpha_.PlayReverse();
        GetGoldMultipleAlpha_.PlayReverse();
        LightBuy_.PlayReverse();
        GetGoldPosition_.PlayForward();
        yield return new WaitForSeconds(1f);

    }

    void OnEnable()
    {
        SetContent();
        Init();
        ShowBuyGoldHistory();
    }

    void SetContent()
    {
        int times = PlayerSys.GetBuyGoldTimes();
        // Looks up the price of the next purchase, number times + 1. If no entry exists for it
        // (past the last configured tier), the price of purchase number times is shown instead.
        ConsumptionReference consumption = GlobalConfig.GetConsumptionReference((int)ConsumptionMainType.BuyGold, times + 1);
        if (consumption == null)
        {
            consumption = GlobalConfig.GetConsumptionReference((int)ConsumptionMainType.BuyGold, times);
        }
        int buyGoldTimes = Global.GetVIPValueByType((int)FuncOpenType.BuyGold);
        // Remaining purchases equal the VIP allowance minus purchases already made.
        Time_.text = (buyGoldTimes - times).ToString();
        UseCoin_ = consumption.amount * consumption.sub_item_count;
        Coin_.text = UseCoin_.ToString();
        LevelupReference levelUp = GlobalConfig.GetLevelUpReference(PlayerSys.GetLevel());
        // Without a level entry, GetGold_ keeps its previous value, which is 0 at first.
        if (levelUp != null)
        {
            GetGold_ = levelUp.buy_gold;
        }
        Gold_.text = GetGold_.ToString();
    }

    private void Init()
    {
        // Hides the gain animation and the light until a purchase rewinds and shows them.
        GetGoldScale_.enabled = false;
        GetGoldPosition_.enabled = false;
        GetGoldGo_.SetActive(false);
        LightBuy_.enabled = false;
        LightBuy_.gameObject.SetActive(false);
    }

    private void ShowBuyGoldHistory()
    {
        List<BuyGoldHistory> bghs = PlayerSys.GetBuyGoldHistories();
        // Orders the entries by times, highest first.
        bghs.Sort(delegate(BuyGoldHistory bgh1, BuyGoldHistory bgh2)
        {
            if (bgh1.times == bgh2.times)
            {
                return 0;
            }
            else if (bgh1.times < bgh2.times)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        });

        // Fills the four rows from the start of the sorted list; rows beyond the number of entries
        // are hidden.
        for (int i = 0; i < BuyGolds_.Count; i++)
        {
            UIBuyGold uiBuyGold = BuyGolds_[i];
            if (i < bghs.Count)
            {
                uiBuyGold.SetContent(bghs[i].cost, bghs[i].num);
                uiBuyGold.SetMultiple(bghs[i].critical);
                uiBuyGold.SetActive(true);
            }
            else
            {
                uiBuyGold.SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
        Instance = null;
        PlayerSys.EventUpdateBuyGoldTimes -= PlayerSys_EventUpdateBuyGoldTimes;
        PackageSys.EventUpdateMoney -= PackageSys_EventUpdateMoney;
        PlayerSys.EventOnBuyGoldHistory -= PlayerSys_EventOnBuyGoldHistory;
    }

    private void OnBuyGoldButtonClick()
    {
        // Stops any running gain animation so that rewinding the tweens below does not race with
        // it.
        StopAllCoroutines();
        int times = PlayerSys.GetBuyGoldTimes();
        int buyGoldTimes = Global.GetVIPValueByType((int)FuncOpenType.BuyGold);
        if (times >= buyGoldTimes)
        {
            // At the allowance, the player sees a plain notice when their VIP level equals the
            // number of VIP config entries, and a recharge prompt otherwise.
            if (PlayerSys.GetVipLevel() == GlobalConfig.GetVipLevelConfig().Count)
            {
                UINotice.Instance.ShowNotice(Global.GetSysNotice(500096));
            }
            else
            {
                UINotice.Instance.Recharge(Global.GetSysNotice(500067));
            }
        }
        else
        {
            // Checked against the UseCoin_ computed by the last SetContent.
            if (PackageSys.GetCoins() >= UseCoin_)
            {
                // The request carries the purchase number, purchases made plus one.
                Global.Consumption(C2SConsumption.MainType.BuyGold, true, PlayerSys.GetBuyGoldTimes() + 1);
                // Only rewinds the tweens and shows the light; the animation itself starts when
                // the money update event arrives.
                LightBuy_.ResetToBeginning();
                LightBuy_.gameObject.SetActive(true);
                GetGoldScale_.ResetToBeginning();
                GetGoldPosition_.ResetToBeginning();
                GetGoldNumAlpha_.duration = 0.3f;
                GetGoldBackgroundAlpha_.duration = 0.3f;
                GetGoldMultipleAlpha_.duration = 0.3f;
                GetGoldNumAlpha_.ResetToBeginning();
                GetGoldBackgroundAlpha_.ResetToBeginning();
                GetGoldMultipleAlpha_.ResetToBeginning();
            }
            else
            {
                UINotice.Instance.BuyThings(Global.GetSysNotice(500068), _OperateType.vipRecharge, true);
                LightBuy_.gameObject.SetActive(false);
            }
        }
    }
}
