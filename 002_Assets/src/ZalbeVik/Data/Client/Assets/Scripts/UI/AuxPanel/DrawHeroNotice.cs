/*
 * A singleton result panel for hero draws, driven by static PlayerSys events it subscribes to in
 * Awake and removes in OnDestroy. A successful draw consumption sets the title and stores a custom
 * setting tag. A failed one clears the draw type. A prize list then starts the reveal.
 * SetDrawHeroType must run before the prize list arrives, because most prize lists are ignored
 * while DrawHeroType_ is -1. The ShowEffect coroutine reveals prizes into one slot or ten slots
 * and pauses at each hero until SetSkip clears ShowRoleEffect_. It then shows the Confirm and
 * Again buttons, and Again sends another Consumption request.
 */
using UnityEngine;
using System;
using System.Collections;
using proto;
using ZalbeVik.Moblie;
using System.Collections.Generic;

public class DrawHeroNotice : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake and set back to null in OnDestroy, so it is null before the panel wakes
    /// and after it is destroyed.
    /// </summary>
    public static DrawHeroNotice Instance { get; private set; }
    private UILabel Title_;
    private GameObject DrawOneHeroGameObject_;
    /// <summary>
    /// Single-draw slot. It is reused for every prize of a single draw, so each later prize
    /// overwrites the one before it.
    /// </summary>
    private UIElements.UIItem Item_;
    private GameObject DrawTenHeroContent_;
    /// <summary>
    /// Items_ and ItemsGameObjects_ are parallel lists with the same index. Awake fills them from
    /// the children "0" to "9" of DrawTenHeroContent_.
    /// </summary>
    private List<UIElements.UIItem> Items_ = new List<UIElements.UIItem>();
    private List<GameObject> ItemsGameObjects_ = new List<GameObject>();

    private UIElements.UIBase ConfirmButton_;
    private UIElements.UIBase AgainButton_;
    private UIElements.UIItem AgainConsumption_;

    //定义当前抽卡的类型；1-单抽，10-十连抽；
    private int DrawHeroType_ = -1;

    /// <summary>
    /// Roles_ is built in Awake from illustrate config 1, one role per entry in the same order.
    /// CheckHero searches it to turn a fragment item id back into a role.
    /// </summary>
    private List<IllustrateReference> AllRoles_;
    private List<RoleReference> Roles_;
    private List<S2CAddRole> AddRoleList_ = new List<S2CAddRole>();
    /// <summary>
    /// CheckHero sets this to true, and ShowEffect waits while it stays true. Inside this class
    /// only Awake and SetSkip set it to false, so the reveal does not go on until SetSkip is
    /// called.
    /// </summary>
    private bool ShowRoleEffect_ = false;
    /// <summary>
    /// Set only by the H5Login prize path. SetSkip then closes the panel through
    /// OnConfirmButtonClick and clears the flag.
    /// </summary>
    private bool BCompose_;

    //抽卡类型；
    private int ConsumptionType = -1;
    void Awake()
    {
        Instance = this;
        Title_ = transform.FindChild("Title").GetComponent<UILabel>();
        //单抽；
        DrawOneHeroGameObject_ = transform.FindChild("DrawOneHeroContent/Item").gameObject;
        Item_ = new UIElements.UIItem(DrawOneHeroGameObject_.transform);
        //十连抽；
        DrawTenHeroContent_ = transform.FindChild("DrawTenHeroContent").gameObject;
        for (int i = 0; i < 10; ++i)
        {
            // FindChild returns null when a child is missing, so all ten numbered children must
            // exist or this line throws.
            GameObject item = DrawTenHeroContent_.transform.FindChild(i.ToString()).gameObject;
            Items_.Add(new UIElements.UIItem(item.transform));
            ItemsGameObjects_.Add(item);
        }

        ConfirmButton_ = new UIElements.UIBase(transform.FindChild("ConfirmButton"));
        ConfirmButton_.SetClickTrigger(OnConfirmButtonClick);

        AgainButton_ = new UIElements.UIBase(transform.FindChild("AgainButton"));
        AgainButton_.SetClickTrigger(OnAgainButtonClick);

        AgainConsumption_ = new UIElements.UIItem(AgainButton_.RootTransform.Find("ConsumptionLabel"));
        //默认情况下这个是不显示的；
        this.gameObject.SetActive(false);

        // The events are static, so these handlers must be removed in OnDestroy. Otherwise the
        // events would keep calling a destroyed component.
        PlayerSys.EventPrizeList += PlayerSys_EventItem;
        PlayerSys.EventOnConsumptionSuccess += PlayerSys_EventOnConsumptionSuccess;
        PlayerSys.EventOnConsumptionFail += PlayerSys_EventOnConsumptionFail;
        DrawHeroType_ = -1;
        AllRoles_ = GlobalConfig.GetIllustrateConfig(1);
        Roles_ = new List<RoleReference>();
        foreach (var item in AllRoles_)
        {
            Roles_.Add(GlobalConfig.GetRoleReference(item.refid));
        }
        ShowRoleEffect_ = false;
    }

    /// <summary>
    /// Handles the four draw consumption types and leaves the title unchanged for any other
    /// maintype. Gold and coin draws use different notice ids, and the count passed to the format
    /// string is 1 or 10. This handler does not check DrawHeroType_.
    /// </summary>
    private void PlayerSys_EventOnConsumptionSuccess(S2CConsumption obj)
    {
        Dictionary<string, string> custom = PlayerSys.GetCustomSettingList();

        if (obj.maintype == (int)C2SConsumption.MainType.HeroCallOne_Gold)
        {
            {
                Title_.text = Global.GetSysNotice(500368) + Global.GetSysNotice(500165) + string.Format(Global.GetSysNotice(500166),1) + Global.GetSysNotice(500168);
                PlayerSys.AddCustomSettingTag("HeroCallOne_Gold", Global.GetSysNotice(400146));  //抽一次获得一个英雄;
            } 
        }

        if (obj.maintype == (int)C2SConsumption.MainType.HeroCallTen_Gold)
        {
            Title_.text = Global.GetSysNotice(500368) + Global.GetSysNotice(500165) + string.Format(Global.GetSysNotice(500166), 10) + Global.GetSysNotice(500168);
            PlayerSys.AddCustomSettingTag("HeroCallTen_Gold", Global.GetSysNotice(400147)); //抽十次获得英雄；
        }


        if (obj.maintype == (int)C2SConsumption.MainType.HeroCallOne_Coin)
        {

            Title_.text = Global.GetSysNotice(500369) + Global.GetSysNotice(500165) + string.Format(Global.GetSysNotice(500167), 1) + Global.GetSysNotice(500168);
            PlayerSys.AddCustomSettingTag("HeroCallOne_Coin", Global.GetSysNotice(400148));  //抽一次获得一个英雄;
        }

        if (obj.maintype == (int)C2SConsumption.MainType.HeroCallTen_Coin)
        {
            Title_.text = Global.GetSysNotice(500369) + Global.GetSysNotice(500165) + string.Format(Global.GetSysNotice(500167), 10) + Global.GetSysNotice(500168);
            PlayerSys.AddCustomSettingTag("HeroCallTen_Coin", Global.GetSysNotice(400149)); //抽十次获得英雄；
        }
    }

    /// <summary>
    /// Clearing DrawHeroType_ after a failed draw makes PlayerSys_EventItem ignore any prize list
    /// that follows. Failures of other consumption types are ignored.
    /// </summary>
    private void PlayerSys_EventOnConsumptionFail(int obj)
    {
        if (obj == (int)C2SConsumption.MainType.HeroCallOne_Gold || obj == (int)C2SConsumption.MainType.HeroCallTen_Gold
            || obj == (int)C2SConsumption.MainType.HeroCallOne_Coin || obj == (int)C2SConsumption.MainType.HeroCallTen_Coin)
        {
            DrawHeroType_ = -1;
        }
    }

    private void PlayerSys_EventItem(S2CPrizeList obj)
    {
        // The H5Login path does not depend on DrawHeroType_. It treats the refid of the first
        // prize as a role id and shows that role's model directly. An empty list returns and
        // leaves the panel as it was.
        if (obj.operatetype == (int)S2CPrizeList.OperateType.H5Login)
        {
            if (obj.prizeinfolist_size() == 0)
            {
                return;
            }
            // Marks this display so that SetSkip closes the whole panel, not just the hero notice.
            BCompose_ = true;
            DrawOneHeroGameObject_.SetActive(false);
            foreach (var item in ItemsGameObjects_)
            {
                item.SetActive(false);
            }
            ConfirmButton_.SetActive(false);
            AgainButton_.SetActive(false);
            this.gameObject.SetActive(true);
            RoleReference role = GlobalConfig.GetRoleReference(obj.prizeinfolist(0).refid);
            Global.PlayUIEffect(GlobalEffectPath.AltarLightEffect, WinAHeroNotice.Instance.EffectPos());
            Character chr = AssetLoader.GetCharacterDefine(role.res_id);
            // Uses the same position, scale and rotation as ShowRoleEffect, so both paths place
            // the model identically.
            StartCoroutine(ShowModel(chr, new Vector3(0f, -1f, 7.5f), 1.3f * Vector3.one, Vector3.up * 180f));
            WinAHeroNotice.Instance.SetHeroName(role);
            WinAHeroNotice.Instance.SetHeroStars(role.star_rank);
            WinAHeroNotice.Instance.SetStarPosition(role.star_rank, 200, 25f);
            WinAHeroNotice.Instance.SetActive(true);
            WinAHeroNotice.Instance.gameObject.SetActive(true);
            Global.Instance.PlayRoleVoiceByRandomIndex(role);
            return;
        }

        // Only draws started through SetDrawHeroType get displayed. OnDisable and a failed
        // consumption put this back to -1.
        if (DrawHeroType_ == -1)
        {
            return;
        }
        // Hides every slot and both buttons left from an earlier result before the new reveal
        // starts.
        DrawOneHeroGameObject_.SetActive(false);
        foreach (var item in ItemsGameObjects_)
        {
            item.SetActive(false);
        }
        ConfirmButton_.SetActive(false);
        AgainButton_.SetActive(false);
        this.gameObject.SetActive(true);
        StartCoroutine(ShowEffect(obj));
    }

    /// <summary>
    /// Plays the box effect and waits 2.8 s, then goes through the prizes in list order. An item
    /// prize is shown with its own item reference. A hero prize is shown through its role's
    /// fragment item. Prizes whose reference cannot be found, and items with the Silver function,
    /// are skipped. Each shown prize adds 0.6 s before its name appears.
    /// </summary>
    private IEnumerator ShowEffect(S2CPrizeList obj)
    {
        Global.PlayUIEffect(GlobalEffectPath.AltarBoxEffect, WinAHeroNotice.Instance.EffectPos());
        Global.PlayUISound("gold_box02", Vector3.zero, false);
        yield return new WaitForSeconds(2.8f);
        WinAHeroNotice.Instance.SetHeroToSoulActive(false);
        int index = 0;
        ItemReference itemRef = null;
        PrizeInfo itemInfo = null;
        for (int i = 0; i < obj.prizeinfolist_size(); i++)
        {
            itemInfo = obj.prizeinfolist(i);
            if (itemInfo == null)
            {
                continue;
            }
            if (itemInfo.prizetype == (int)PrizeInfo.PrizeType.item) //物品；
            {
                itemRef = GlobalConfig.GetItemReference(itemInfo.refid);
            }
            else if (itemInfo.prizetype == (int)PrizeInfo.PrizeType.hero) //角色；
            {
                itemRef = GlobalConfig.GetItemReference(GlobalConfig.GetRoleReference(itemInfo.refid).fragment_id);
            }
            // A missing reference only logs a warning, and the prize is left out of the display.
            if (itemRef == null)
            {
                Debug.LogWarning("can not find refid = " + itemInfo.refid);
                continue;
            }
            if (itemRef.item_func == (int)ItemReference.Function.Silver) //金币；
            {
                continue;
            }
            if (DrawHeroType_ == 1)
            {
                Item_.SetItem(itemRef);
                if (itemInfo.prizetype == (int)PrizeInfo.PrizeType.item)
                {
                    Item_.SetName(itemRef.name + "X" + itemInfo.amount);
                    Item_.SetFragmentActive(true);
                }
                else if (itemInfo.prizetype == (int)PrizeInfo.PrizeType.hero)
                {
                    Item_.SetName(GlobalConfig.GetRoleReference(itemInfo.refid).name);
                    Item_.SetFragmentActive(false);
                }
                // Item type 5 lights the slot. CheckHero also treats type 5 as a possible hero
                // fragment.
                Item_.SetLight(itemRef.item_type == 5);
                Item_.SetNameActive(false);
                ResetAction(DrawOneHeroGameObject_);
                DrawOneHeroGameObject_.SetActive(true);
                ActionPlay(DrawOneHeroGameObject_);
                yield return new WaitForSeconds(0.6f);
                Item_.SetNameActive(true);
            }
            else if (DrawHeroType_ == 10)
            {
                // In a ten-draw, index only advances for prizes that are actually shown. Example:
                // with 12 prizes of which one is Silver, 11 qualify, the first 10 fill slots 0 to
                // 9, and the 11th is not placed. CheckHero still runs for the 11th.
                if (index < Items_.Count)
                {
                    Items_[index].SetItem(itemRef);
                    if (itemInfo.prizetype == (int)PrizeInfo.PrizeType.item)
                    {
                        Items_[index].SetName(itemRef.name + "X" + itemInfo.amount);
                        Items_[index].SetFragmentActive(true);
                    }
                    else if (itemInfo.prizetype == (int)PrizeInfo.PrizeType.hero)
                    {
                        Items_[index].SetName(GlobalConfig.GetRoleReference(itemInfo.refid).name);
                        Items_[index].SetFragmentActive(false);
                    }
                    Items_[index].SetLight(itemRef.item_type == 5);
                    Items_[index].SetNameActive(false);
                    ResetAction(ItemsGameObjects_[index]);
                    ItemsGameObjects_[index].SetActive(true);
                    ActionPlay(ItemsGameObjects_[index]);
                    yield return new WaitForSeconds(0.6f);
                    Items_[index].SetNameActive(true);
                    index++;
                }
            }
            // When a hero is found, the reveal stops until SetSkip clears ShowRoleEffect_. The
            // flag is checked once a second, so the reveal can resume up to 1 s after the skip.
            if (CheckHero(itemRef, itemInfo))
            {
                while (ShowRoleEffect_)
                {
                    yield return new WaitForSeconds(1f);
                }
            }
        }
        // Confirm appears only after every prize has been handled. The guide is told about the
        // button at that point.
        yield return new WaitForSeconds(0.3f);
        ConfirmButton_.SetActive(true);
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon7))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Show", "ConfirmButton");
        }
        // Sets the Again label and the cost icon by currency. For a single draw, the price is
        // shown when more than 1 s remains before the next time from GetNextTime, or when
        // FreeTimes has reached 5. Otherwise the remaining free uses are shown, for example
        // FreeTimes 2 gives the notice text plus "3/5". A ten-draw always shows the price. For any
        // other ConsumptionType the label is left as it was, but the button is still shown.
        if (ConsumptionType == (int)C2SConsumption.MainType.HeroCallOne_Gold || ConsumptionType == (int)C2SConsumption.MainType.HeroCallTen_Gold) 
        {
            AgainButton_.SetLabel(Global.GetSysNotice(500385) + Global.GetSysNotice(500368));
            AgainConsumption_.SetIcon("icon_jb");
            if (ConsumptionType == (int)C2SConsumption.MainType.HeroCallOne_Gold)
            {
                DateTime dt = PlayerSys.GetNextTime(20);
                ConsumptionReference OnceConsumption = GlobalConfig.GetConsumptionReference((int)C2SConsumption.MainType.HeroCallOne_Gold, 0);
                int FreeTimes = PlayerSys.GetHeroCallTimesGoldFree();
                DateTime time = Global.GetServerTime();
                TimeSpan span = dt - time;
                if (span.TotalSeconds > 1)
                {
                    AgainConsumption_.SetLabel(OnceConsumption.amount.ToString());
                }
                else if (FreeTimes >= 5)
                {
                    AgainConsumption_.SetLabel(OnceConsumption.amount.ToString());
                }
                else
                {
                    AgainConsumption_.SetLabel(Global.GetSysNotice(500160) + (5 - FreeTimes) + "/" + 5);
                }
            }
            else if(ConsumptionType == (int)C2SConsumption.MainType.HeroCallTen_Gold)
            {
                ConsumptionReference OnceConsumption = GlobalConfig.GetConsumptionReference((int)C2SConsumption.MainType.HeroCallTen_Gold, 0);
                AgainConsumption_.SetLabel(OnceConsumption.amount.ToString());
            }
        }
        else if (ConsumptionType == (int)C2SConsumption.MainType.HeroCallOne_Coin || ConsumptionType == (int)C2SConsumption.MainType.HeroCallTen_Coin) 
        {
            AgainButton_.SetLabel(Global.GetSysNotice(500385) + Global.GetSysNotice(500369));
            AgainConsumption_.SetIcon("icon_zs");
             if (ConsumptionType == (int)C2SConsumption.MainType.HeroCallOne_Coin)
             {
                 DateTime dt = PlayerSys.GetNextTime(17);
                 ConsumptionReference OnceConsumption = GlobalConfig.GetConsumptionReference((int)C2SConsumption.MainType.HeroCallOne_Coin, 0);
                 int FreeTimes = PlayerSys.GetHeroCallTimesCoinFree();
                 DateTime time = Global.GetServerTime();
                 TimeSpan span = dt - time;
                 if (span.TotalSeconds > 1)
                 {
                     AgainConsumption_.SetLabel(OnceConsumption.amount.ToString());
                 }
                 else if (FreeTimes >= 5)
                 {
                     AgainConsumption_.SetLabel(OnceConsumption.amount.ToString());
                 }
                 else //显示剩余的次数；
                 {
                     AgainConsumption_.SetLabel(Global.GetSysNotice(500160) + (5 - FreeTimes) + "/" + 5);
                 }
             }
             else if(ConsumptionType == (int)C2SConsumption.MainType.HeroCallTen_Coin)
             {
                 ConsumptionReference OnceConsumption = GlobalConfig.GetConsumptionReference((int)C2SConsumption.MainType.HeroCallTen_Coin, 0);
                 AgainConsumption_.SetLabel(OnceConsumption.amount.ToString());
             }
        }
        AgainButton_.SetActive(true);
    }
    
    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, the test reads as (item type 5 and amount equal to
    /// effect3_value) or a hero prize. The last role in Roles_ whose fragment_id equals itemRef.id
    /// wins. If none matches, a new empty RoleReference is shown. Returning true means
    /// ShowRoleEffect_ was set and ShowEffect must wait.
    /// </summary>
    private bool CheckHero(ItemReference itemRef,PrizeInfo itemInfo)
    {
        if (itemRef.item_type == 5 && itemInfo.amount == itemRef.effect3_value || itemInfo.prizetype == (int)PrizeInfo.PrizeType.hero)
        {
            RoleReference role = new RoleReference();
            foreach (var item in Roles_)
            {
                if (item.fragment_id == itemRef.id)
                {
                    role = GlobalConfig.GetRoleReference(item.id);
                }
            }
            ShowRoleEffect_ = true;
            StartCoroutine(ShowRoleEffect(role, itemInfo));
            return true;
        }
        return false;
    }

    //重置UITweener的动画
    public void ResetAction(GameObject item)
    {
        // Rewinds each of the four tween types that is present, so a reused slot replays its
        // entrance from the start when ActionPlay runs.
        TweenAlpha alpha = item.GetComponent<TweenAlpha>();
        if (alpha != null)
        {
            alpha.ResetToBeginning();
        }
        TweenPosition pos = item.GetComponent<TweenPosition>();
        if (pos != null)
        {
            pos.ResetToBeginning();
        }
        TweenScale scale = item.GetComponent<TweenScale>();
        if (scale != null)
        {
            scale.ResetToBeginning();
        }
        TweenRotation rotation = item.GetComponent<TweenRotation>();
        if (rotation != null)
        {
            rotation.ResetToBeginning();
        }
    }

    //播放UITweener动画
    public void ActionPlay(GameObject item)
    {
        // Plays forward whichever tweens are present. ShowEffect calls it right after ResetAction
        // and after the slot is activated.
        TweenAlpha alpha = item.GetComponent<TweenAlpha>();
        if (alpha != null)
        {
            alpha.PlayForward();
        }
        TweenPosition pos = item.GetComponent<TweenPosition>();
        if (pos != null)
        {
            pos.PlayForward();
        }
        TweenScale scale = item.GetComponent<TweenScale>();
        if (scale != null)
        {
            scale.PlayForward();
        }
        TweenRotation rotation = item.GetComponent<TweenRotation>();
        if (rotation != null)
        {
            rotation.PlayForward();
        }
    }


    void OnDisable()
    {
        // Closing the panel ends the draw, so prize lists that arrive while it is closed are
        // ignored until SetDrawHeroType is called again.
        DrawHeroType_ = -1;
    }

    //设置当前抽卡类型；
    public void SetDrawHeroType(int timesType, int consumptionType)
    {
        // ShowEffect handles only timesType 1 and 10; any other value reveals no slots.
        // consumptionType chooses the Again label and the request that Again sends.
        DrawHeroType_ = timesType;
        ConsumptionType = consumptionType;
    }


    /// <summary>
    /// Ends at once for a null character. Otherwise it waits for the preload, then instantiates the
    /// model and attaches it under the render-texture camera in the "stand" pose.
    /// </summary>
    public IEnumerator ShowModel(Character chr, Vector3 position, Vector3 scale, Vector3 angle)
    {
        if (chr == null)
        {
            yield break;
        }
        yield return StartCoroutine(AssetLoader.PreloadCharacterModel(chr));
        GameObject RoleModel_ = AssetLoader.GetInstantiatedGameObject(chr.ModelPath);
        AssetLoader.OnLoadRole(RoleModel_, chr, "stand", Global.GetRenderTextureCamera().transform, position, scale, angle);
        AssetLoader.SetShowParts(chr, RoleModel_);
    }
    /// <summary>
    /// Waits 0.5 s, hides the hero notice, and waits for the model to load before filling in the
    /// name, stars and voice. A hero prize hides the soul text. A fragment prize sets it from the
    /// star rank and the amount. It does not clear ShowRoleEffect_; SetSkip does that.
    /// </summary>
    private IEnumerator ShowRoleEffect(RoleReference roleref, PrizeInfo item)
    {
        yield return new WaitForSeconds(0.5f);
        WinAHeroNotice.Instance.SetActive(false);
        WinAHeroNotice.Instance.SetHeroToSoulActive(false);
        Global.PlayUIEffect(GlobalEffectPath.AltarLightEffect, WinAHeroNotice.Instance.EffectPos());
        Character chr = AssetLoader.GetCharacterDefine(roleref.res_id);
        yield return StartCoroutine(ShowModel(chr, new Vector3(0f, -1f, 7.5f), 1.3f * Vector3.one, Vector3.up * 180f));
        WinAHeroNotice.Instance.SetHeroName(roleref);
        WinAHeroNotice.Instance.SetHeroStars(roleref.star_rank);
        WinAHeroNotice.Instance.SetStarPosition(roleref.star_rank, 200, 25f);
        WinAHeroNotice.Instance.gameObject.SetActive(true);
        WinAHeroNotice.Instance.SetActive(true);
        Global.Instance.PlayRoleVoiceByRandomIndex(roleref);
        if (item.prizetype == (int)PrizeInfo.PrizeType.hero)
        {
            WinAHeroNotice.Instance.SetHeroToSoulActive(false);
        }
        else
        {
            WinAHeroNotice.Instance.SetHeroToSoulText(string.Format(Global.GetSysNotice(500215), roleref.star_rank, item.amount));
        }
    }

    void OnDestroy()
    {
        // Clears the singleton and removes every static event handler added in Awake.
        Instance = null;
        PlayerSys.EventPrizeList -= PlayerSys_EventItem;
        PlayerSys.EventOnConsumptionSuccess -= PlayerSys_EventOnConsumptionSuccess;
        PlayerSys.EventOnConsumptionFail -= PlayerSys_EventOnConsumptionFail;
    }

    private void OnConfirmButtonClick()
    {
        // Deactivating the panel also triggers OnDisable, which resets DrawHeroType_. The altar
        // effect is restarted only when that panel exists and is active.
        AddRoleList_.Clear();
        this.gameObject.SetActive(false);
        if ((AltarPanel.Instance != null) && AltarPanel.Instance.GetActiveSelf())
        {
            AltarPanel.Instance.StartShowEffect();
        }
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon7))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Close", "DrawHeroNotice");
        }
    }
    private void OnAgainButtonClick()
    {
        // Again does nothing while the NormalDungeon7 guide is running. It does not call
        // SetDrawHeroType; it depends on DrawHeroType_ and ConsumptionType still holding the last
        // draw's values, which stays so while the panel is active.
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon7))
        {
            return;
        }
        // A gold single draw counts as paid when the countdown has more than 1 s left or the 5
        // free uses are spent. Only then is gold checked, and the request sends the non-free
        // counter plus one; otherwise it sends the free counter plus one.
        if (ConsumptionType == (int)C2SConsumption.MainType.HeroCallOne_Gold)
        {
            DateTime dt = PlayerSys.GetNextTime(20);
            ConsumptionReference OnceConsumption = GlobalConfig.GetConsumptionReference((int)C2SConsumption.MainType.HeroCallOne_Gold, 0);
            int FreeTimes = PlayerSys.GetHeroCallTimesGoldFree();
            DateTime time = Global.GetServerTime();
            TimeSpan span = dt - time;
            if (span.TotalSeconds > 1 || FreeTimes >= 5)
            {
                if (PackageSys.GetGold() < OnceConsumption.amount)
                {
                    UINotice.Instance.ShowBugGoldNotice(Global.GetSysNotice(500190));
                    return;
                }
                Global.Consumption((C2SConsumption.MainType)ConsumptionType, true, PlayerSys.GetHeroCallTimesGoldNoFree() + 1, 1);
            }
            else
            {
                Global.Consumption((C2SConsumption.MainType)ConsumptionType, true, PlayerSys.GetHeroCallTimesGoldFree() + 1, 1);
            }
        }
        else if (ConsumptionType == (int)C2SConsumption.MainType.HeroCallOne_Coin)
        {
            // The coin single draw checks coins under the same paid condition. Whether paid or
            // free, it always sends the coin free counter plus one.
            DateTime dt = PlayerSys.GetNextTime(17);
            ConsumptionReference OnceConsumption = GlobalConfig.GetConsumptionReference((int)C2SConsumption.MainType.HeroCallOne_Coin, 0);
            int FreeTimes = PlayerSys.GetHeroCallTimesCoinFree();
            DateTime time = Global.GetServerTime();
            TimeSpan span = dt - time;
            if (span.TotalSeconds > 1 || FreeTimes >= 5)
            {
                if (PackageSys.GetCoins() < OnceConsumption.amount)
                {
                    UINotice.Instance.Recharge(Global.GetSysNotice(500176));
                    return;
                }
            }
            Global.Consumption((C2SConsumption.MainType)ConsumptionType, true, PlayerSys.GetHeroCallTimesCoinFree() + 1, 1);
        }
        else if (ConsumptionType == (int)C2SConsumption.MainType.HeroCallTen_Gold)
        {
            // Ten-draws always check the full price first. The gold request sends the non-free
            // counter plus one, and the coin request sends 0.
            ConsumptionReference FiveTimesConsumption = GlobalConfig.GetConsumptionReference((int)C2SConsumption.MainType.HeroCallTen_Gold, 0);
            if (PackageSys.GetGold() < FiveTimesConsumption.amount)
            {
                UINotice.Instance.ShowBugGoldNotice(Global.GetSysNotice(500190));
                return;
            }
            Global.Consumption((C2SConsumption.MainType)ConsumptionType, true, PlayerSys.GetHeroCallTimesGoldNoFree() + 1, 1);
        }
        else if (ConsumptionType == (int)C2SConsumption.MainType.HeroCallTen_Coin)
        {
            ConsumptionReference FiveTimesConsumption = GlobalConfig.GetConsumptionReference((int)C2SConsumption.MainType.HeroCallTen_Coin, 0);
            if (PackageSys.GetCoins() < FiveTimesConsumption.amount)
            {
                UINotice.Instance.Recharge(Global.GetSysNotice(500176));
                return;
            }
            Global.Consumption((C2SConsumption.MainType)ConsumptionType, true, 0, 1);
        }
    }

    public void SetSkip()
    {
        // Hides the hero notice and clears both cameras' children, which removes the model placed
        // by ShowModel. Clearing ShowRoleEffect_ lets a waiting ShowEffect go on to the next
        // prize.
        WinAHeroNotice.Instance.gameObject.SetActive(false);
        Global.ClearChild(Global.GetRenderTextureCamera());
        Global.ClearChild(Global.GetModelCamera());
        ShowRoleEffect_ = false;
        if (BCompose_)
        {
            OnConfirmButtonClick();
            BCompose_ = false;
        }
    }
}
