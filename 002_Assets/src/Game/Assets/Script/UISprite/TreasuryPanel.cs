/*
 * Runs a five-card treasure panel whose cards mirror the first five entries of
 * PlayerSys.GetTreasuryList(). Button and card clicks send C2SMagic requests (NewMagic, Shuffle,
 * OpenOne). Replies come back through PlayerSys.EventOnMagic into AccountSys_EventOnMagic, which
 * updates labels, recomputes costs in CheckAllComsumption and starts tween chains. Each chain
 * reuses one TweenScale or TweenPosition per card and moves from step to step by naming the next
 * method in callWhenFinished. CurOperateStep_ decides what the operate button and card clicks may
 * do. Costs come from consumption tables 18 and 19, and VIP rows cap how many opens are allowed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using proto;
using UIElements;

public class TreasuryPanel : MonoBehaviour
{
    #region static variables
    /// <summary>
    /// Assigned in Awake to this panel, so outside code reaches the public handlers such as OnIcon
    /// through it.
    /// </summary>
    public static TreasuryPanel Instance { get; private set; }

    /// <summary>
    /// Card slot count; the treasury list is indexed 0..4 directly. Many loops below hardcode 5
    /// rather than using this constant, so a change here must be made there too.
    /// </summary>
    const int MAX_POKER = 5;
    const int MAX_CURRENCY = 2;

    /// <summary>
    /// Values of CurOperateStep_: Operate_Shuffle means the operate button sends Shuffle and card
    /// clicks are refused; Operate_OpenAll means cards can be opened and the button opens all.
    /// </summary>
    const int Operate_Shuffle = 1;		//洗牌
    const int Operate_OpenAll = 2;		//全翻

    //單次開啟房次上限
    const int MAX_MAGIC_COUNT = 50;
    #endregion
    #region these variables will be destroyed while close the window
    List<UIPoker> Pokers_ = new List<UIPoker>();
    /// <summary>
    /// Consume slots: index 0 shows the wand count and index 1 shows the coin amount.
    /// </summary>
    List<UISprite> Icons_ = new List<UISprite>();
    List<UILabel> Nums_ = new List<UILabel>();

    UILabel DrawDescLabel_;
    UILabel TotalPoker_;
    UILabel RefreshGold_;
    UILabel Explain_;
    Transform Consume_;
    GameObject Add_;
    UIBase Button_;

    /// <summary>
    /// Set to Operate_Shuffle on enable and after OpenOne, OpenAll or NewMagic replies, and set to
    /// Operate_OpenAll only after a Shuffle reply.
    /// </summary>
    int CurOperateStep_;
    int ItemWandID_;
    /// <summary>
    /// Wands needed for one open at the next open count, from table 19 in SetConsume.
    /// </summary>
    int OpenOneWandConsumeCount_;
    int ItemWandPrice_;
    int RefreshNeedMoney_;
    /// <summary>
    /// Wands held, clamped down to OpenOneWandConsumeCount_ by CheckAllComsumption; it is the
    /// number of wands one open would actually use.
    /// </summary>
    int NeedWandCount_;
    int OpenOneNeedCoins_;
    int OpenAllNeedCoins_;
    /// <summary>
    /// False means the next NewMagic reply must also rebuild every card with UpdateTreasureList;
    /// set false on first open with an empty list and by the refresh button.
    /// </summary>
    bool CanPlayRefreshAni_;
    #endregion

    /// <summary>
    /// Unopened-card count written by GetNotOpenPockerNum and read later by OnOpenAllButtonClick,
    /// so that method depends on the count having been refreshed first.
    /// </summary>
    int IAmount = 0;
    #region MonoBehaviour methods
    /// <summary>
    /// Looks up every widget by child path, wraps the cards and subscribes to the magic reply
    /// event; OnDestroy removes the subscription.
    /// </summary>
    void Awake()
    {
        Instance = this;
        for (int i = 0; i < MAX_POKER; i++)
        {
            UIPoker poker = new UIPoker(transform.FindChild("Poker/" + i));
            Pokers_.Add(poker);
            poker.SetIndex(i);
            // Every card routes to the same handler, which tells cards apart through the index set
            // just above.
            EventDelegate.Add(poker.OnPokerClick, OnPokerClick);
        }
        TotalPoker_ = transform.FindChild("TotalPoker/Num").GetComponent<UILabel>();
        RefreshGold_ = transform.FindChild("RefreshGold/Num").GetComponent<UILabel>();
        Explain_ = transform.FindChild("Label").GetComponent<UILabel>();
        Consume_ = transform.FindChild("Consume");
        // Consume slot children are named "0" and "1".
        for (int i = 0; i < 2; ++i)
        {
            Icons_.Add(Consume_.transform.FindChild(i + "/Icon").GetComponent<UISprite>());
            Nums_.Add(Consume_.transform.FindChild(i + "/Num").GetComponent<UILabel>());
        }
        Add_ = Consume_.FindChild("Add").gameObject;
        Coin_ = Consume_.FindChild("1").gameObject;
        DrawDescLabel_ = transform.FindChild("OperateButton/Label").GetComponent<UILabel>();
        UIBase refreshButton = new UIBase(transform.FindChild("RefreshButton"));
        refreshButton.SetClickTrigger(OnRefreshButtonClick);
        // Its click handler is bound in OnEnable and again after NewMagic replies, not here.
        Button_ = new UIBase(transform.FindChild("OperateButton"));

        PlayerSys.EventOnMagic += AccountSys_EventOnMagic;
    }

    /// <summary>
    /// Chooses between requesting a fresh treasury (empty list) or drawing the existing one, then
    /// sets the explanation and costs.
    /// </summary>
    void OnEnable()
    {
        //預設打開直接進入洗牌
        CurOperateStep_ = Operate_Shuffle;
        Button_.SetClickTrigger(OnContinueButtonClick);
        if (PlayerSys.GetTreasuryList().Count == 0)
        {
            // Cards are not drawn yet; the NewMagic reply fills them because CanPlayRefreshAni_ is
            // false.
            PlayerSys.SendTreasuryOperateMsg(C2SMagic.OperateType.NewMagic);
            DrawDescLabel_.text = Global.GetSysNotice(3112);//開啟第1次不需顯示再抽一次
            CanPlayRefreshAni_ = false;
        }
        else
        {
            DrawDescLabel_.text = Global.GetSysNotice(3100);
            UpdateTreasureList();
            CanPlayRefreshAni_ = true;
        }

        // When the list was still empty above, this block is skipped and the NewMagic reply's
        // CheckAllComsumption sets the costs instead.
        if (PlayerSys.GetTreasuryList().Count != 0)
        {
            Explain_.text = Global.GetSysNotice((IsAllOpen()) ? 3102 : 3111);
            CheckAllComsumption();
        }

        if (NoviceGuide.Instance != null)
        {
            NoviceGuide.Instance.CheckNoviceGuide("Open", "TreasuryPanel");
        }
    }

    /// <summary>
    /// Reads the refresh price from table 18 (row -1) and the per-open wand item, count and price
    /// from table 19 at row open count + 1. Example: 3 opens so far reads row 4; 60 opens clamps to
    /// 49 and reads row 50.
    /// </summary>
    void SetConsume()
    {
        ConsumptionReference reference = GlobalConfig.GetConsumptionReference(18, -1);
        RefreshNeedMoney_ = reference.amount;
        // Refresh shows "0" once all five are open, though RefreshNeedMoney_ still holds the table
        // price.
        RefreshGold_.text = IsAllOpen() ? "0" : reference.amount.ToString();
        int times = PlayerSys.GetOpenMagicTimes();
        if (times >= MAX_MAGIC_COUNT)
            times = 49;
        reference = GlobalConfig.GetConsumptionReference(19, times + 1);
        ItemWandID_ = reference.sub_item;
        ItemWandPrice_ = reference.amount;
        OpenOneWandConsumeCount_ = reference.sub_item_count;

    }

    void OnDestroy()
    {
        PlayerSys.EventOnMagic -= AccountSys_EventOnMagic;
    }
    #endregion

    #region private methods
    /// <summary>
    /// Sets open state, acquired mark and content on all five cards from the list, then picks
    /// description 3100 if any card is opened, else 3112.
    /// </summary>
    void UpdateTreasureList()
    {
        bool flag = false;
        for (int i = 0; i < MAX_POKER; i++)
        {
            Magic m = PlayerSys.GetTreasuryList()[i];
            AwardReference ar = GlobalConfig.GetAwardReference(m.refid);
            Pokers_[i].SetNum(ar.amount);
            if (m.opened)
            {
                Pokers_[i].Open = true;
                Pokers_[i].SetAcquired(true);
                flag = true;
            }
            else
            {
                Pokers_[i].Open = false;
                Pokers_[i].SetAcquired(false);
            }
            SetPokerContentByIndex(i);
            Pokers_[i].Show();
        }
        DrawDescLabel_.text = Global.GetSysNotice((flag) ? 3100 : 3112);
    }

    /// <summary>
    /// Maps an award to icon, frame and fragment sprites: prize type 1 uses the item's icon and
    /// quality frame, with a fragment overlay for item types 4 and 5; type 2 and type 3 use fixed
    /// sprites; any other type logs a warning and keeps the defaults (empty icon, "frame_p1",
    /// fragment "null").
    /// </summary>
    void SetPokerContentByIndex(int i)
    {
        Magic m = PlayerSys.GetTreasuryList()[i];
        AwardReference ar = GlobalConfig.GetAwardReference(m.refid);
        if (ar == null)
            Debug.LogWarning("can not fond AwardReference id = " + m.refid);
        string iconName = string.Empty;
        string frameName = "frame_p1";
        string fragmentName = "null";
        switch (ar.prize_type)
        {
            case 1:     //物品
                ItemReference item = GlobalConfig.GetItemReference(ar.refid);
                iconName = item.icon_res;
                frameName = Global.GetColorSpriteName(item.quality);
                switch (item.item_type)
                {
                    case 4:         //卷軸
                        fragmentName = "icon_sp";
                        break;
                    case 5:         //理魂
                        fragmentName = "icon_lh_01";
                        break;
                }
                break;
            case 2:     //金幣
                iconName = "ico_jq";
                frameName = "frame_p3_z";
                break;
            case 3:     //鑽石
                iconName = "ico_zs";
                frameName = "frame_p4_z";
                break;
            default:
                Debug.LogWarning("unknown prizetype in treasure!!!!!");
                break;
        }
        Pokers_[i].SetIcon(iconName, false);
        Pokers_[i].SetFrame(frameName, false);
        Pokers_[i].SetFragment(fragmentName);
        Pokers_[i].SetNum(ar.amount);
    }

    /// <summary>
    /// Starts the rotation chain, then sets text 3113 after a fixed 2 seconds, timed by the wait
    /// rather than by the tweens finishing.
    /// </summary>
    IEnumerator ShufflePoker()
    {
        PlayRotationAnimation();

        yield return new WaitForSeconds(2f);
        Explain_.text = Global.GetSysNotice(3113);
    }

    /// <summary>
    /// First step of the shuffle chain: squeezes each card's width from 1 to 0 in 0.25s. The
    /// TweenScale is created once per card and shared by every chain, so from, to and duration are
    /// set only on creation and each chain just replaces the finish callback.
    /// </summary>
    void PlayRotationAnimation()
    {
        for (int i = 0; i < 5; ++i)
        {
            Pokers_[i].SetAcquired(false);
            TweenScale scale = Pokers_[i].CardController.GetComponent<TweenScale>();
            if (scale == null)
            {
                scale = Pokers_[i].CardController.AddComponent<TweenScale>();
                scale.from = new Vector3(1f, 1f, 1f);
                scale.to = new Vector3(0f, 1f, 1f);
                scale.duration = 0.25f;
            }
            scale.PlayForward();
            scale.eventReceiver = this.gameObject;
            scale.callWhenFinished = "RotationAnimationCallBack";
        }
    }
    /// <summary>
    /// At zero width the matching card is hidden and marked closed, then scaled back; when that
    /// reverse finishes, PlayShufflePokerAnimation is called.
    /// </summary>
    void RotationAnimationCallBack(UITweener tween)
    {
        for (int i = 0; i < 5; i++)
        {
            if (Pokers_[i].CardController == tween.gameObject)
            {
                tween.PlayReverse();
                Pokers_[i].Hide();
                Pokers_[i].Open = false;
                tween.callWhenFinished = "PlayShufflePokerAnimation";
                break;
            }
        }
    }
    /// <summary>
    /// Flips only cards the server now marks opened while the UI still has them closed, which after
    /// an OpenOne reply is the newly opened card; all lights are turned off first.
    /// </summary>
    IEnumerator PlayFlipOnePokerAnimation()
    {
        for (int i = 0; i < MAX_POKER; i++)
        {
            Pokers_[i].SetLight(false);
            if (!Pokers_[i].Open && PlayerSys.GetTreasuryList()[i].opened)
            {
                TweenScale aniControler = Pokers_[i].CardController.GetComponent<TweenScale>();
                if (aniControler == null)
                {
                    aniControler = Pokers_[i].CardController.AddComponent<TweenScale>();
                    aniControler.from = new Vector3(1f, 1f, 1f);
                    aniControler.to = new Vector3(0f, 1f, 1f);
                    aniControler.duration = 0.25f;
                }
                aniControler.PlayForward();
                aniControler.eventReceiver = this.gameObject;
                aniControler.callWhenFinished = "PlayFlipOnePokerAnimationCallback";
            }
        }
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// At half-flip, loads the card's content and marks it open and acquired while scaling back;
    /// the next completion calls FlipOnePokerAnimationEnd.
    /// </summary>
    void PlayFlipOnePokerAnimationCallback(UITweener tweener)
    {
        for (int i = 0; i < 5; i++)
        {
            if (Pokers_[i].CardController == tweener.gameObject)
            {
                TweenScale aniControler = Pokers_[i].CardController.GetComponent<TweenScale>();
                if (aniControler == null)
                {
                    aniControler = Pokers_[i].CardController.AddComponent<TweenScale>();
                    aniControler.from = new Vector3(1f, 1f, 1f);
                    aniControler.to = new Vector3(0f, 1f, 1f);
                    aniControler.duration = 0.25f;
                }
                aniControler.PlayReverse();
                aniControler.eventReceiver = this.gameObject;
                aniControler.callWhenFinished = "FlipOnePokerAnimationEnd";

                SetPokerContentByIndex(i);
                Pokers_[i].Open = true;
                Pokers_[i].SetAcquired(true);
                Pokers_[i].Show();
                break;
            }
        }
    }

    /// <summary>
    /// After the opened card finishes, clears the finish callback of each card still closed and
    /// starts FlipOtherAllPokerAnimation to reveal the rest.
    /// </summary>
    void FlipOnePokerAnimationEnd(UITweener tweener)
    {
        for (int i = 0; i < 5; i++)
        {
            if (Pokers_[i].Open)
                continue;
            TweenScale aniControler = Pokers_[i].CardController.GetComponent<TweenScale>();
            if (aniControler == null)
            {
                aniControler = Pokers_[i].CardController.AddComponent<TweenScale>();
                aniControler.from = new Vector3(1f, 1f, 1f);
                aniControler.to = new Vector3(0f, 1f, 1f);
                aniControler.duration = 0.25f;
            }
            aniControler.eventReceiver = null;
            aniControler.callWhenFinished = string.Empty;
            FlipOtherAllPokerAnimation();
        }
    }

    /// <summary>
    /// Half-flips every card still closed; its callback shows their contents without marking them
    /// open.
    /// </summary>
    void FlipOtherAllPokerAnimation()
    {
        for (int i = 0; i < 5; i++)
        {
            if (Pokers_[i].Open)
                continue;
            TweenScale aniControler = Pokers_[i].CardController.GetComponent<TweenScale>();
            if (aniControler == null)
            {
                aniControler = Pokers_[i].CardController.AddComponent<TweenScale>();
                aniControler.from = new Vector3(1f, 1f, 1f);
                aniControler.to = new Vector3(0f, 1f, 1f);
                aniControler.duration = 0.25f;
            }
            aniControler.PlayForward();
            aniControler.eventReceiver = this.gameObject;
            aniControler.callWhenFinished = "FlipOtherAllPokerAnimationCallBack";
        }
    }
    /// <summary>
    /// Shows the prize with the "icon_kz" card sprite but leaves Open false, so these cards still
    /// count as closed for later flips. The callback is cleared so the reverse scale ends the
    /// chain.
    /// </summary>
    void FlipOtherAllPokerAnimationCallBack(UITweener tween)
    {
        for (int i = 0; i < 5; i++)
        {
            if (Pokers_[i].CardController == tween.gameObject)
            {
                tween.PlayReverse();
                tween.eventReceiver = null;
                tween.callWhenFinished = string.Empty;
                if (!Pokers_[i].Open)
                {
                    SetPokerContentByIndex(i);
                    Pokers_[i].SetPoker("icon_kz");
                    Pokers_[i].SetItemActive(true);
                    Magic m = PlayerSys.GetTreasuryList()[i];
                    AwardReference ar = GlobalConfig.GetAwardReference(m.refid);
                    Pokers_[i].SetNum(ar.amount);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// After an OpenAll reply, half-flips every card not yet open; the callback turns each one face
    /// up.
    /// </summary>
    void PlayFlipAllPokerAnimation()
    {
        for (int i = 0; i < 5; i++)
        {
            if (Pokers_[i].Open)
                continue;
            TweenScale aniControler = Pokers_[i].CardController.GetComponent<TweenScale>();
            if (aniControler == null)
            {
                aniControler = Pokers_[i].CardController.AddComponent<TweenScale>();
                aniControler.from = new Vector3(1f, 1f, 1f);
                aniControler.to = new Vector3(0f, 1f, 1f);
                aniControler.duration = 0.25f;
            }
            aniControler.PlayForward();
            aniControler.eventReceiver = this.gameObject;
            aniControler.callWhenFinished = "FlipAllPokerAnimationCallBackEnd";
        }
    }

    /// <summary>
    /// Marks the card shown, acquired and open while scaling back; clearing callWhenFinished ends
    /// the chain.
    /// </summary>
    void FlipAllPokerAnimationCallBackEnd(UITweener tween)
    {
        for (int i = 0; i < 5; i++)
        {
            if (Pokers_[i].CardController == tween.gameObject)
            {
                tween.PlayReverse();
                tween.callWhenFinished = string.Empty;
                Pokers_[i].Show();
                Pokers_[i].SetAcquired(true);
                Pokers_[i].Open = true;
                break;
            }
        }
    }
    /// <summary>
    /// Slides each card toward its parent's origin in 0.75s. The start point is recorded when the
    /// tween is first created, so reversing returns the card to its position at that time.
    /// </summary>
    void PlayShufflePokerAnimation()
    {
        for (int i = 0; i < 5; i++)
        {
            TweenPosition tweenPosition = Pokers_[i].CardController.GetComponent<TweenPosition>();
            if (tweenPosition == null)
            {
                tweenPosition = Pokers_[i].CardController.AddComponent<TweenPosition>();
                tweenPosition.from = Pokers_[i].CardController.transform.localPosition;
                tweenPosition.to = Vector3.zero;
                tweenPosition.duration = 0.75f;
            }
            tweenPosition.PlayForward();
            tweenPosition.eventReceiver = this.gameObject;
            tweenPosition.callWhenFinished = "PlayShufflePokerCallBack";
        }
    }
    /// <summary>
    /// When card 0 finishes, all five cards are reset from the list: opened ones shown, acquired
    /// and open, others hidden and closed. The finishing card's tween is then reversed with its
    /// callbacks cleared so the slide back ends the chain.
    /// </summary>
    IEnumerator PlayShufflePokerCallBack(UITweener tween)
    {
        for (int i = 0; i < 5; ++i)
        {
            if (tween.gameObject == Pokers_[0].CardController)
            {
                for (int j = 0; j < 5; ++j)
                {
                    SetPokerContentByIndex(j);
                    if (PlayerSys.GetTreasuryList()[j].opened)
                    {
                        Pokers_[j].Show();
                        Pokers_[j].SetAcquired(true);
                        Pokers_[j].Open = true;
                    }
                    else
                    {
                        Pokers_[j].Hide();
                        Pokers_[j].Open = false;
                    }
                }
            }
            if (Pokers_[i].CardController == tween.gameObject)
            {
                tween.PlayReverse();
                tween.callWhenFinished = string.Empty;
                tween.eventReceiver = null;
                break;
            }
        }
        yield return null;
    }

    /// <summary>
    /// After a NewMagic reply, half-flips all five cards; the callback loads each new prize.
    /// </summary>
    void PlayRefreshAnimation()
    {
        for (int i = 0; i < 5; ++i)
        {
            TweenScale scale = Pokers_[i].CardController.GetComponent<TweenScale>();
            if (scale == null)
            {
                scale = Pokers_[i].CardController.AddComponent<TweenScale>();
                scale.from = new Vector3(1f, 1f, 1f);
                scale.to = new Vector3(0f, 1f, 1f);
                scale.duration = 0.25f;
            }
            scale.PlayForward();
            scale.eventReceiver = this.gameObject;
            scale.callWhenFinished = "RefreshAnimationCallBack";
        }
    }

    /// <summary>
    /// Loads the card's new content, calls Show and marks it not acquired and closed, then clears
    /// callbacks so the reverse scale ends the chain.
    /// </summary>
    void RefreshAnimationCallBack(UITweener tween)
    {
        for (int i = 0; i < 5; i++)
        {
            if (Pokers_[i].CardController == tween.gameObject)
            {
                tween.PlayReverse();
                SetPokerContentByIndex(i);
                Pokers_[i].Show();
                Pokers_[i].SetAcquired(false);
                Pokers_[i].Open = false;
                tween.callWhenFinished = string.Empty;
                tween.eventReceiver = null;
                break;
            }
        }
    }

    /// <summary>
    /// Ignores failed replies. Every success except Shuffle returns to Operate_Shuffle; Shuffle
    /// moves to Operate_OpenAll so cards become clickable. Each branch calls CheckAllComsumption so
    /// costs follow the new open count.
    /// </summary>
    void AccountSys_EventOnMagic(S2CMagic msg)
    {
        if (msg.success == false)
            return;
        switch ((C2SMagic.OperateType)msg.operatetype)
        {
            case C2SMagic.OperateType.OpenOne:
                {
                    CurOperateStep_ = Operate_Shuffle;
                    DrawDescLabel_.text = Global.GetSysNotice(3100);
                    Explain_.text = Global.GetSysNotice(3103);
                    CheckAllComsumption();
                    StartCoroutine(PlayFlipOnePokerAnimation());
                    Global.PlayUISound("receive", Vector3.zero, false);
                }
                break;
            case C2SMagic.OperateType.OpenAll:
                {
                    CurOperateStep_ = Operate_Shuffle;
                    DrawDescLabel_.text = Global.GetSysNotice(3112);
                    Explain_.text = Global.GetSysNotice(3102);
                    CheckAllComsumption();
                    PlayFlipAllPokerAnimation();
                    Global.PlayUISound("receive", Vector3.zero, false);
                }
                break;
            case C2SMagic.OperateType.Shuffle:
                {
                    CurOperateStep_ = Operate_OpenAll;
                    DrawDescLabel_.text = Global.GetSysNotice(3101);
                    Explain_.text = string.Empty;
                    // StartCoroutine runs ShufflePoker up to its first yield, so the rotation
                    // starts before costs are recomputed on the next line.
                    StartCoroutine(ShufflePoker());
                    CheckAllComsumption();
                }
                break;
            case C2SMagic.OperateType.NewMagic:
                {
                    CurOperateStep_ = Operate_Shuffle;
                    DrawDescLabel_.text = Global.GetSysNotice(3112);
                    Explain_.text = Global.GetSysNotice(3111);
                    CheckAllComsumption();
                    // The refresh flip always plays; when CanPlayRefreshAni_ is false the cards
                    // are also rebuilt at once and the flag is set back.
                    PlayRefreshAnimation();
                    if (!CanPlayRefreshAni_)
                    {
                        UpdateTreasureList();
                        CanPlayRefreshAni_ = true;
                    }
                    Button_.SetClickTrigger(OnContinueButtonClick);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Computes what one open costs and lays out the consume slots. Example with per-open count 3
    /// and price 10: holding 7 wands shows 7 in total, clamps to 3, coins 0, and only the wand slot
    /// "3" appears; holding 1 gives coins (3-1)*10 = 20 and shows "1" + "20"; holding 0 shows only
    /// coins 30.
    /// </summary>
    void CheckAllComsumption()
    {
        SetConsume();
        NeedWandCount_ = PackageSys.GetCount(ItemWandID_);
        // The total label shows the unclamped wand count.
        TotalPoker_.text = NeedWandCount_.ToString();
        if (NeedWandCount_ > OpenOneWandConsumeCount_)
            NeedWandCount_ = OpenOneWandConsumeCount_;
        OpenOneNeedCoins_ = (OpenOneWandConsumeCount_ - NeedWandCount_) * ItemWandPrice_;
        if (NeedWandCount_ != 0)
        {
            // After the clamp above, this holds only when wands cover a whole open.
            if (NeedWandCount_ >= OpenOneWandConsumeCount_)
            {
                Icons_[0].gameObject.SetActive(true);
                Nums_[0].gameObject.SetActive(true);

                Icons_[1].gameObject.SetActive(false);
                Nums_[1].gameObject.SetActive(false);

                Add_.SetActive(false);

                Nums_[0].text = OpenOneWandConsumeCount_.ToString();

                Global.SetSprite(Icons_[0], "icon_mpq", true);
                // Slot positions differ between one-slot and two-slot layouts so the shown icons
                // stay centred.
                Consume_.localPosition = new Vector3(73f, 114f, 0);
                Coin_.transform.localPosition = new Vector3(80f, 0, 0);
            }
            else
            {
                Icons_[0].gameObject.SetActive(true);
                Nums_[0].gameObject.SetActive(true);

                Icons_[1].gameObject.SetActive(true);
                Nums_[1].gameObject.SetActive(true);

                Add_.SetActive(true);

                Nums_[0].text = NeedWandCount_.ToString();
                Nums_[1].text = OpenOneNeedCoins_.ToString();

                Global.SetSprite(Icons_[0], "icon_mpq", true);
                Global.SetSprite(Icons_[1], "icon_zs", false);
                Consume_.localPosition = new Vector3(22f, 114, 0);
                Coin_.transform.localPosition = new Vector3(80f, 0, 0);
            }
        }
        else
        {
            Icons_[0].gameObject.SetActive(false);
            Nums_[0].gameObject.SetActive(false);

            Icons_[1].gameObject.SetActive(true);
            Nums_[1].gameObject.SetActive(true);

            Add_.SetActive(false);

            Nums_[1].text = OpenOneNeedCoins_.ToString();

            Global.SetSprite(Icons_[1], "icon_zs", false);
            Consume_.localPosition = new Vector3(73f, 114, 0);
            Coin_.transform.localPosition = new Vector3(-25f, 0, 0);
        }
        // Open-all coin cost counts every unopened card at the current row's count and price and
        // ignores wands held; 4 unopened × 3 × 10 gives 120.
        OpenAllNeedCoins_ = GetNotOpenPockerNum() * OpenOneWandConsumeCount_ * ItemWandPrice_;
    }

    /// <summary>
    /// Counts unopened entries over the whole list, not only the first five, and stores the result
    /// in IAmount as a side effect.
    /// </summary>
    int GetNotOpenPockerNum()
    {
        IAmount = 0;
        foreach (Magic m in PlayerSys.GetTreasuryList())
        {
            if (!m.opened)
                IAmount++;

        }
        return IAmount;
    }

    /// <summary>
    /// Checks only the first five entries; an empty list would throw here.
    /// </summary>
    bool IsAllOpen()
    {
        bool flag = true;
        for (int i = 0; i < MAX_POKER; i++)
        {
            if (!PlayerSys.GetTreasuryList()[i].opened)
                flag = false;
        }
        return flag;
    }
    #endregion

    #region callback
    /// <summary>
    /// Once all are open, only shows text 3102. Otherwise the step decides: shuffle request, or the
    /// open-all confirmation flow. The guide check runs after either path.
    /// </summary>
    void OnContinueButtonClick()
    {
        if (IsAllOpen() == true)
        {
            Explain_.text = Global.GetSysNotice(3102);
            return;
        }

        if (CurOperateStep_ == Operate_Shuffle)
            PlayerSys.SendTreasuryOperateMsg(C2SMagic.OperateType.Shuffle);
        else
            OnOpenAllButtonClick();

        if (NoviceGuide.Instance != null)
        {
            NoviceGuide.Instance.CheckNoviceGuide("Open", "TreasuryPanel");
        }
    }

    /// <summary>
    /// Checks the VIP allowance, then coins, then builds the confirmation text. Example allowance:
    /// limit 20, 18 used, 3 unopened gives 2 &lt; 3, so a notice is shown; VIP 9 gets a plain
    /// notice, other levels a recharge prompt.
    /// </summary>
    void OnOpenAllButtonClick()
    {
        if (IsAllOpen())
        {
            //全部開啟完畢
            return;
        }

        int nMaxOpenTimes = GetMaxOpenMagicCount();
        if (nMaxOpenTimes - PlayerSys.GetOpenMagicTimes() < GetNotOpenPockerNum())
        {
            if (PlayerSys.GetVipLevel() == 9)
            {
                UINotice.Instance.ShowNotice(string.Format(Global.GetSysNotice(500340), nMaxOpenTimes), true, UIWidget.Pivot.Center);
            }

            else
            {
                UINotice.Instance.Recharge(string.Format(Global.GetSysNotice(500339), nMaxOpenTimes), UIWidget.Pivot.Left);
            }
            return;
        }
        // Coins are checked only when held wands don't cover a whole open, and against
        // OpenAllNeedCoins_ from the last CheckAllComsumption.
        if (NeedWandCount_ != OpenOneWandConsumeCount_)
        {
            if (OpenAllNeedCoins_ > PackageSys.GetCoins())
            {
                Global.Instance.SetSysNotice(3109);
                return;
            }
        }

        int total_item_count = 0;
        string str = string.Empty;

        /*魔法盒數量*/
        for (int i = 0; i < IAmount; i++)
        {
            int nCount = PlayerSys.GetOpenMagicTimes() + 1 + i;
            if (nCount >= MAX_MAGIC_COUNT)
                nCount = 49;
            ConsumptionReference reference = GlobalConfig.GetConsumptionReference(19, nCount);
            total_item_count += reference.sub_item_count;
        }
        // Text shows wands alone if enough are held, otherwise wands plus coins for the shortfall
        // at the current row's price. Example: total 9, held 4, price 10 gives 4 + 50.
        if (NeedWandCount_ > 0)
        {
            int wands = PackageSys.GetCount(ItemWandID_);
            if (wands >= total_item_count)
            {
                str = string.Format(Global.GetSysNotice(500156), Global.GetSysNotice(500157) + total_item_count);
            }
            else
            {
                str = string.Format(Global.GetSysNotice(500156), Global.GetSysNotice(500157) + wands +
                     " + " + Global.GetSysNotice(500158) + (total_item_count - wands) * ItemWandPrice_);
            }

        }
        else
        {
            str = string.Format(Global.GetSysNotice(500156), Global.GetSysNotice(500158) + (total_item_count * ItemWandPrice_));
        }      
        // No request is sent here; a confirmation notice of type openMagicAll is shown with the
        // built text.
        UINotice.Instance.OpenMagicAll(str, _OperateType.openMagicAll);
    }

    /// <summary>
    /// Compares gold with RefreshNeedMoney_ from the last SetConsume; on success the reply rebuilds
    /// every card because the flag is cleared first.
    /// </summary>
    void OnRefreshButtonClick()
    {
        if (PackageSys.GetGold() < RefreshNeedMoney_)
        {
            UINotice.Instance.ShowBugGoldNotice(Global.GetSysNotice(500190));
            return;
        }
        CanPlayRefreshAni_ = false;
        PlayerSys.SendTreasuryOperateMsg(C2SMagic.OperateType.NewMagic);
    }
    #endregion
    #region 單次開啟房次上限/隨VIP增加
    /// <summary>
    /// Reads the VIP row for the open limit at the player's level; levels outside 0..9 give a limit
    /// of 0.
    /// </summary>
    int GetMaxOpenMagicCount()
    {
        int nVip = PlayerSys.GetVipLevel();
        VipReference reference = GlobalConfig.GetVipConfig((int)VIPColumns.OpenMegic);
        int nMaxCount = 0;
        switch (nVip)
        {
            case 0:
                nMaxCount = reference.vip0;
                break;
            case 1:
                nMaxCount = reference.vip1;
                break;
            case 2:
                nMaxCount = reference.vip2;
                break;
            case 3:
                nMaxCount = reference.vip3;
                break;
            case 4:
                nMaxCount = reference.vip4;
                break;
            case 5:
                nMaxCount = reference.vip5;
                break;
            case 6:
                nMaxCount = reference.vip6;
                break;
            case 7:
                nMaxCount = reference.vip7;
                break;
            case 8:
                nMaxCount = reference.vip8;
                break;
            case 9:
                nMaxCount = reference.vip9;
                break;
            default:
                break;
        }

        return nMaxCount;
    }
    #endregion
    //vip開啟房間上限
    void OnPokerClick()
    {
        int nMaxOpenTimes = GetMaxOpenMagicCount();
        if (PlayerSys.GetOpenMagicTimes() >= nMaxOpenTimes)
        {
            if (PlayerSys.GetVipLevel() == 9)
            {
                UINotice.Instance.ShowNotice(string.Format(Global.GetSysNotice(500338), nMaxOpenTimes), true, UIWidget.Pivot.Center);
            }
            else
            {
                UINotice.Instance.Recharge(string.Format(Global.GetSysNotice(500337), nMaxOpenTimes), UIWidget.Pivot.Left);
            }
            return;
        }

        int index = UIPoker.Current.Index;
        if (CurOperateStep_ == Operate_Shuffle)
        {
            Global.Instance.SetSysNotice(3103);
            return;
        }
        if (OpenOneNeedCoins_ > PackageSys.GetCoins())
        {
            UINotice.Instance.Recharge(Global.GetSysNotice(500176), UIWidget.Pivot.Center);
            return;
        }
        Magic m = PlayerSys.GetTreasuryList()[index];
        if (m.opened == false)
            PlayerSys.SendTreasuryOperateMsg(C2SMagic.OperateType.OpenOne, index + 1, (PlayerSys.GetOpenMagicTimes() + 1));
    }

    /// <summary>
    /// Shows a tooltip only for item prizes (type 1), above the pressed widget; the height grows
    /// with the text size: printed size 22 gives +0.46 and 44 gives +0.52.
    /// </summary>
    public void OnIcon(int icon)
    {
        Magic m = PlayerSys.GetTreasuryList()[icon];
        AwardReference ar = GlobalConfig.GetAwardReference(m.refid);
        ItemReference reference;
        switch (ar.prize_type)
        {
            case 1:
                reference = GlobalConfig.GetItemReference(ar.refid);
                UICityManager.Instance.TipNotice.SetItem(reference);
                UICityManager.Instance.TipNotice.SetFrameActive(true);
                UICityManager.Instance.TipNotice.SetGoldActive(true);
                UICityManager.Instance.TipNotice.SetBackground();
                UICityManager.Instance.TipNotice.SetPosition(new Vector3(UIEventTrigger.current.transform.position.x, UIEventTrigger.current.transform.position.y +
                    (UICityManager.Instance.TipNotice.CommentPrintedSize() / 22f - 1f) * 0.06f + 0.46f, 0f
                    ));
                UICityManager.Instance.TipNotice.SetActive(true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Hides the tooltip opened by OnIcon.
    /// </summary>
    public void OnIconRelease()
    {
        UICityManager.Instance.TipNotice.SetActive(false);
    }

    /// <summary>
    /// Consume slot "1", found in Awake; CheckAllComsumption moves it between the one-slot and
    /// two-slot layouts.
    /// </summary>
    GameObject Coin_;
}
