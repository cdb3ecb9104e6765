/*
 * Runs a sweep panel for one map: it shows the map's name, energy cost and remaining entries, lets
 * the player request a single sweep or sweep every remaining entry, and collects the server's
 * results. OnShow passes a MapReference to SetInformation, which resets the widgets and places a
 * rabbit model under the render-texture camera. Both sweep buttons pass a VIP or level gate and
 * then call VertifyPass, which sends BattleSys.WipeOut. Each S2CWipeOut reply reaches
 * BattleSys_EventOnWipeOut, which adds up exp, gold and items and animates the progress bar. In
 * whole mode SpriteFillAmount sends the next request when its animation ends, so only a failed
 * reply ends the run and shows the totals through SetAllReward and ExtraReward.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using proto;
using U3D;
using UIElements;

public class WipeOut : UIPanelBehaviour
{
    /// <summary>
    /// Player level at which a single sweep is allowed without VIP access; the whole-sweep path
    /// does not check level.
    /// </summary>
    const int WIPEOUT_LEVEL = 15;
    /// <summary>
    /// Slot count of both reward grids, whose children are named "0" to "3", and the page width
    /// used by the left and right paging.
    /// </summary>
    const int REWARD_COUNT = 4;
    /// <summary>
    /// Map on display, replaced by SetInformation; map_type 0 and 2 use per-map entry records, 11
    /// uses per-section fog forest counts.
    /// </summary>
    MapReference MapReference_ = new MapReference();
    UILabel Name_;
    UILabel Energy_;
    UILabel Time_;
    /// <summary>
    /// Entries already used, as last read by ShowTimes; VertifyPass refuses to sweep when it equals
    /// enter_count.
    /// </summary>
    int Times_;
    UIBase BtnClose_;
    UIBase BuyTimeBtn_;
    UIBase OnceBtn_;
    UIBase WholeBtn_;
    /// <summary>
    /// True during a sweep-all run; it makes SpriteFillAmount send the next request after each
    /// successful reply.
    /// </summary>
    bool BWhole_;
    UILabel Exp_;
    UILabel Gold_;

    /// <summary>
    /// Running exp and gold totals for one run, zeroed by VertifyPass and added to by each
    /// successful reply.
    /// </summary>
    int AllExp_ = 0;
    int AllGold_ = 0;

    /// <summary>
    /// Regular rewards keyed by refid with amounts merged; AllItemsList_ is a snapshot of its
    /// values taken for paging.
    /// </summary>
    Dictionary<int, PrizeReference> AllItems_ = new Dictionary<int, PrizeReference>();
    List<PrizeReference> AllItemsList_ = new List<PrizeReference>();
    /// <summary>
    /// Extra rewards from wipeoutrewards, merged by id and shown in the ExAward popup.
    /// </summary>
    List<PrizeReference> WipeOutAwardList_ = new List<PrizeReference>();
    List<UINum> AllRewardItem_ = new List<UINum>();
    List<UINum> ExAwardItem_ = new List<UINum>();

    GameObject WipeOutListItem_;
    GameObject Item_;
    GameObject ExAward_;
    UISprite ProcessBar_;
    GameObject Light_;
    Transform ExAwardItemTransform__;

    /// <summary>
    /// Remaining entries when a whole run starts, and successes so far; their ratio sets each
    /// progress bar segment.
    /// </summary>
    float AllTime_;
    float AlreadyUseTime_;
    UIBase ExAwardBackground_;
    UILabel ProcessLabel_;

    GameObject RabbitEffect_;

    UIBase LeftButton_;
    UIBase RightButton_;

    /// <summary>
    /// Offset of the first item shown in slot 0 within AllItemsList_; -1 until rewards are first
    /// displayed.
    /// </summary>
    int Index_ = -1;

    /// <summary>
    /// Finds every child widget by hierarchy path and wires the handlers, so these paths must match
    /// the panel's prefab.
    /// </summary>
    protected override void OnAwake()
    {
        BtnClose_ = new UIBase(transform.FindChild("Main/CloseButton"));
        BtnClose_.SetClickTrigger(OnCloseWipeOutContent);
        Name_ = transform.FindChild("Main/Content/Name").GetComponent<UILabel>();
        Energy_ = transform.FindChild("Main/Content/Energy").GetComponent<UILabel>();
        Time_ = transform.FindChild("Main/Content/Time").GetComponent<UILabel>();

        BuyTimeBtn_ = new UIBase(transform.FindChild("Main/BuyButton"));
        BuyTimeBtn_.SetClickTrigger(OnBuyClick);

        OnceBtn_ = new UIBase(transform.FindChild("Main/OnceButton"));
        OnceBtn_.SetClickTrigger(OnOnceClick);
        WholeBtn_ = new UIBase(transform.FindChild("Main/WholeButton"));
        WholeBtn_.SetClickTrigger(OnWholeClick);

        WipeOutListItem_ = transform.FindChild("Main/WipeOutListItem").gameObject;
        Item_ = WipeOutListItem_.transform.FindChild("Items").gameObject;
        Exp_ = WipeOutListItem_.transform.FindChild("Exp/Num").GetComponent<UILabel>();
        Gold_ = WipeOutListItem_.transform.FindChild("Gold/Num").GetComponent<UILabel>();

        ExAward_ = transform.FindChild("ExAward").gameObject;
        ExAwardItemTransform__ = ExAward_.transform.FindChild("Reward/Items").transform;
        ExAwardBackground_ = new UIBase(ExAward_.transform.FindChild("Background"));
        ExAwardBackground_.SetClickTrigger(OnCloseExAwardClick);

        ProcessBar_ = transform.FindChild("Main/Process/ProcessBar").GetComponent<UISprite>();
        ProcessLabel_ = transform.FindChild("Main/Process/Label").GetComponent<UILabel>();
        Light_ = transform.FindChild("Main/Process/Light").gameObject;

        // OnTipPressClick parses the slot object's name back into its index, so the children must
        // keep the names "0" to "3".
        for (int i = 0; i < REWARD_COUNT; i++)
        {
            UINum item = new UINum(Item_.transform.FindChild(i.ToString()));
            item.SetPressTrigger(OnTipPressClick);
            item.SetReleaseTrigger(OnTipReleaseClick);
            AllRewardItem_.Add(item);
        }
        for (int i = 0; i < REWARD_COUNT; i++)
        {
            UINum item = new UINum(ExAward_.transform.FindChild("Reward/Items/" + i));
            item.SetPressTrigger(OnExTipPressClick);
            item.SetReleaseTrigger(OnTipReleaseClick);
            ExAwardItem_.Add(item);
        }
        UITexture modelTexture = transform.FindChild("Main/Process/ModelTexture").GetComponent<UITexture>();
        // The model texture shows the shared render target, which is drawn by the camera that
        // PlaceRabbit attaches the rabbit to.
        modelTexture.mainTexture = Global.Instance.GetUIRenderTargetTextexture();

        LeftButton_ = new UIBase(WipeOutListItem_.transform.FindChild("Left"));
        LeftButton_.SetClickTrigger(OnLeftButtonClick);
        RightButton_ = new UIBase(WipeOutListItem_.transform.FindChild("Right"));
        RightButton_.SetClickTrigger(OnRightButtonClick);
    }

    protected override void OnShow(params object[] args)
    {
        // args[0] must be a MapReference; any other type throws an InvalidCastException here.
        MapReference mapReference = (MapReference)args[0];
        SetInformation(mapReference);
    }
    protected override void OnRegEvent()
    {
        BattleSys.EventOnWipeOut += BattleSys_EventOnWipeOut;
        PlayerSys.EventOnConsumptionSuccess += AccountSys_EventOnConsumptionSuccess;
    }

    /// <summary>
    /// Returns the panel to its pre-sweep state: buttons enabled, extra popup and reward row
    /// hidden, bar empty, entry counts refreshed.
    /// </summary>
    public void SetInformation(MapReference mapReference)
    {
        SetTheGameObjectActive(true);
        MapReference_ = mapReference;

        NoviceGuide.Instance.CloseGuide();
        // VertifyPass disables these buttons until SetAllReward finishes, so they are enabled
        // again here in case a panel is reopened.
        SetBoxCollider(true);
        ExAward_.SetActive(false);

        Name_.text = Global.GetSysNotice(500161) + MapReference_.name;
        Energy_.text = "[462009]" + Global.GetSysNotice(500162) + "[0ab616]" + MapReference_.energy_cost;
        Exp_.gameObject.SetActive(false);
        Gold_.gameObject.SetActive(false);
        Item_.SetActive(false);
        Light_.SetActive(false);
        RightButton_.SetActive(false);
        LeftButton_.SetActive(false);
        ProcessBar_.fillAmount = 0f;
        ProcessLabel_.text = "100%";
        ShowTimes();

        StartCoroutine(PlaceRabbit());
    }

    /// <summary>
    /// Creates the rabbit only once, as a child of the render-texture camera, and plays its idle
    /// clip; later calls reuse it. If the asset does not instantiate, the coroutine stops without
    /// playing anything.
    /// </summary>
    public IEnumerator PlaceRabbit()
    {
        if (RabbitEffect_ == null)
        {
            RabbitEffect_ = Instantiate(AssetLoader.GetAsset(GlobalEffectPath.RabbitEffect)) as GameObject;
            if (RabbitEffect_ == null) yield break;
            RabbitEffect_.name = "ui_rabbit";
            AssetLoader.ReplaceShader(RabbitEffect_);
            // Puts the rabbit and all of its children on the Player layer.
            Utility.SetLayerRecursively(RabbitEffect_, GlobalDefine.Layers.Player);
            RabbitEffect_.transform.parent = Global.GetRenderTextureCamera().transform;
            RabbitEffect_.transform.localPosition = new Vector3(-0.13f, -1.1f, 7.5f);
            RabbitEffect_.transform.localEulerAngles = new Vector3(0, 90, 0);
            RabbitEffect_.transform.localScale = Vector3.one;
        }
        RabbitEffect_.animation.Play("stand");
    }


    /// <summary>
    /// Writes "remaining/max" with a colour tag and stores the used count in Times_. For example,
    /// enter_count 5 with a record Count of 2 gives "3/5" in green; a Count of 5 gives "0/5" in red
    /// and shows the buy button. If there is no record, the label shows the full count, Times_
    /// becomes 0 and the buy button is left as it was. Other map types update nothing.
    /// </summary>
    void ShowTimes()
    {
        if (MapReference_.map_type == 0 || MapReference_.map_type == 2)
        {

            var mapInfo = PlayerSys.GetMap(MapReference_.id);
            Time_.text = "[462009]" + Global.GetSysNotice(500163) + (mapInfo != null ? (
                            MapReference_.enter_count == mapInfo.Count ? "[fd0002]" : FontColor.BlackGreenHex) + (MapReference_.enter_count - mapInfo.Count) : FontColor.BlackGreenHex + MapReference_.enter_count) + "/" + MapReference_.enter_count;
            if (mapInfo != null)
            {
                BuyTimeBtn_.SetActive(MapReference_.enter_count == mapInfo.Count);
            }
            Times_ = mapInfo != null ? mapInfo.Count : 0;
        }
        else if (MapReference_.map_type == 11)
        {
            var form = FogForestSys.FogForestTimes;
            // The fog forest count is read per section, and the section's maxtimes is the ceiling.
            int times = (int)form[MapReference_.section];
            int count = GlobalConfig.GetSectionReference(MapReference_.section).maxtimes;
            Time_.text = "[462009]" + Global.GetSysNotice(500163) + (count == times ? "[fd0002]" : FontColor.BlackGreenHex) + (count - times) + "/" + count;
            BuyTimeBtn_.SetActive(count == times);
            Times_ = times;
        }
    }

    public void SetTheGameObjectActive(bool active)
    {
        transform.gameObject.SetActive(active);
    }

    /// <summary>
    /// Destroying the rabbit before closing makes PlaceRabbit's null check build a new one the next
    /// time the panel opens.
    /// </summary>
    void OnCloseWipeOutContent()
    {
        Destroy(RabbitEffect_);
        UIManager.ClosePanel<WipeOut>(true);
    }

    /// <summary>
    /// Offers to reset the entry count. For map types 0 and 2 the reset count is compared with the
    /// VIP allowance and priced from consumption row (30, resets+1). For type 11 the limit is the
    /// section's section_index and the row is (39, resets+1). Each branch picks one of three
    /// prompts: the player holds enough items, holds none, or holds some.
    /// </summary>
    void OnBuyClick()
    {
        if (MapReference_.map_type == 0 || MapReference_.map_type == 2)
        {
            var mapInfo = PlayerSys.GetMap(MapReference_.id);

            // Relies on PlayerSys having a record for this map.
            int time = mapInfo.ResetTimes;
            int vipLevel = Global.GetVIPValueByType((int)_VipType.vip_boss_reset);
            if (time < vipLevel)
            {
                var tempConsumption = GlobalConfig.GetConsumptionReference(30, time + 1);
                int haveCount = PackageSys.GetCount(tempConsumption.sub_item);

                if (time < vipLevel)
                {
                    if (haveCount >= tempConsumption.sub_item_count)
                    {
                        int itemCount = tempConsumption.sub_item_count;
                        string notice = string.Format(Global.GetSysNotice(500262), itemCount, GlobalConfig.GetItemReference(tempConsumption.sub_item).name);
                        UINotice.Instance.BuyThings(notice, _OperateType.resetMap, false, mapInfo.ID, mapInfo.ResetTimes);
                    }
                    else if (haveCount == 0)
                    {
                        // With none held, the price is amount times the full item count; for
                        // example, amount 10 and sub_item_count 2 give 20.
                        int itemCount = tempConsumption.amount * tempConsumption.sub_item_count;
                        string notice = string.Format(Global.GetSysNotice(500263), itemCount, time);
                        UINotice.Instance.BuyThings(notice, _OperateType.resetMap, false, mapInfo.ID, mapInfo.ResetTimes);
                    }
                    else
                    {
                        // With some held, only the missing items are priced; for example, holding
                        // 1 of 2 with amount 10 gives 10.
                        int itemCount = tempConsumption.amount * (tempConsumption.sub_item_count - haveCount);
                        string notice = string.Format(Global.GetSysNotice(500264), haveCount, GlobalConfig.GetItemReference(tempConsumption.sub_item).name, itemCount);
                        UINotice.Instance.BuyThings(notice, _OperateType.resetMap, false, mapInfo.ID, mapInfo.ResetTimes);
                    }
                }
                else
                {
                    // 这局假设绝对不会执行,如果执行,就发送一条 不允许     
                    UINotice.Instance.ShowNotice(Global.GetSysNotice(500122));
                }
            }
            else
            {
                // Once the allowance is used up, players below VIP level 9 get a recharge prompt
                // and all others get a plain notice.
                if (PlayerSys.GetVipLevel() < 9)
                {
                    UINotice.Instance.Recharge(Global.GetSysNotice(500214));
                }
                else
                {
                    UINotice.Instance.ShowNotice(Global.GetSysNotice(500122));
                }
            }
        }
        else if (MapReference_.map_type == 11)
        {
            // Sections with no recorded reset count are ignored without any message.
            if (!FogForestSys.FogForestResetTimes.ContainsKey(MapReference_.section))
                return;
            int time = (int)FogForestSys.FogForestResetTimes[MapReference_.section];
            int vipLevel = GlobalConfig.GetSectionReference(MapReference_.section).section_index;
            var tempConsumption = GlobalConfig.GetConsumptionReference(39, time + 1);
            // A missing consumption row ends the handler with a notice.
            if (tempConsumption == null)
            {
                Global.Instance.SetNotice(Global.GetSysNotice(500122));
                return;
            }
            int haveCount = PackageSys.GetCount(tempConsumption.sub_item);

            if (time < vipLevel)
            {
                if (haveCount >= tempConsumption.sub_item_count)
                {
                    int itemCount = tempConsumption.sub_item_count;
                    string notice = string.Format(Global.GetSysNotice(500262), itemCount, GlobalConfig.GetItemReference(tempConsumption.sub_item).name);
                    UINotice.Instance.ResetFogForest(notice, _OperateType.ReSetFogForest, time, MapReference_.section);
                }
                else if (haveCount == 0)
                {
                    int itemCount = tempConsumption.amount * tempConsumption.sub_item_count;
                    string notice = string.Format(Global.GetSysNotice(500263), itemCount, time);
                    UINotice.Instance.ResetFogForest(notice, _OperateType.ReSetFogForest, time, MapReference_.section);
                }
                else
                {
                    int itemCount = tempConsumption.amount * (tempConsumption.sub_item_count - haveCount);
                    string notice = string.Format(Global.GetSysNotice(500264), haveCount, GlobalConfig.GetItemReference(tempConsumption.sub_item).name, itemCount);
                    UINotice.Instance.ResetFogForest(notice, _OperateType.ReSetFogForest, time, MapReference_.section);
                }
            }
            else
            {
                // 这局假设绝对不会执行,如果执行,就发送一条 不允许     
                UINotice.Instance.ShowNotice(Global.GetSysNotice(500122));
            }
        }
    }

    /// <summary>
    /// Turns input on or off for close, buy, once and whole together, and swaps the once and whole
    /// buttons between the "button_3" enabled look and the "button_6" disabled look and label
    /// colours.
    /// </summary>
    void SetBoxCollider(bool enabled)
    {
        BtnClose_.SetBoxCollider(enabled);
        BuyTimeBtn_.SetBoxCollider(enabled);
        OnceBtn_.SetBoxCollider(enabled);
        OnceBtn_.SetButton(enabled, "button_3", "button_6");
        OnceBtn_.SetLabelColor(enabled ? FontColor.Tab.Checked : FontColor.ReceiveLabelColor.CannotReceive);
        OnceBtn_.SetLabelEffectColor(enabled ? FontColor.Tab.CheckedEffect : FontColor.ReceiveLabelColor.CannotReceiveEffect);
        WholeBtn_.SetBoxCollider(enabled);
        WholeBtn_.SetButton(enabled, "button_3", "button_6");
        WholeBtn_.SetLabelColor(enabled ? FontColor.Tab.Checked : FontColor.ReceiveLabelColor.CannotReceive);
        WholeBtn_.SetLabelEffectColor(enabled ? FontColor.Tab.CheckedEffect : FontColor.ReceiveLabelColor.CannotReceiveEffect);
    }

    /// <summary>
    /// Scans the vip0 to vip9 columns of the vip_max_sweep config and returns the lowest level
    /// marked Yes; the flag keeps later levels from overwriting it. For example, with vip0 to vip2
    /// at No and vip3 at Yes, it returns vip3. If no column is Yes, the result stays vip9. The
    /// value only fills the recharge prompt text.
    /// </summary>
    int GetCanWipeOutVip()
    {
        int vip = (int)_VipType.vip9;
        bool judgeBWipeOut = false;
        var temVipReference = GlobalConfig.GetVipConfig((int)_VipType.vip_max_sweep);
        for (int i = 0; i <= (int)_VipType.vip9; i++)
        {
            if (judgeBWipeOut == false)
            {
                switch ((_VipType)(i))
                {
                    case _VipType.vip0:
                        if (temVipReference.vip0 == (int)_VipCanAccess.Yes)
                        {
                            vip = (int)_VipType.vip0;
                            judgeBWipeOut = true;
                        }
                        break;
                    case _VipType.vip1:
                        if (temVipReference.vip1 == (int)_VipCanAccess.Yes)
                        {
                            vip = (int)_VipType.vip1;
                            judgeBWipeOut = true;
                        }
                        break;
                    case _VipType.vip2:
                        if (temVipReference.vip2 == (int)_VipCanAccess.Yes)
                        {
                            vip = (int)_VipType.vip2;
                            judgeBWipeOut = true;
                        }
                        break;
                    case _VipType.vip3:
                        if (temVipReference.vip3 == (int)_VipCanAccess.Yes)
                        {
                            vip = (int)_VipType.vip3;
                            judgeBWipeOut = true;
                        }
                        break;
                    case _VipType.vip4:
                        if (temVipReference.vip4 == (int)_VipCanAccess.Yes)
                        {
                            vip = (int)_VipType.vip4;
                            judgeBWipeOut = true;
                        }
                        break;
                    case _VipType.vip5:
                        if (temVipReference.vip5 == (int)_VipCanAccess.Yes)
                        {
                            vip = (int)_VipType.vip5;
                            judgeBWipeOut = true;
                        }
                        break;
                    case _VipType.vip6:
                        if (temVipReference.vip6 == (int)_VipCanAccess.Yes)
                        {
                            vip = (int)_VipType.vip6;
                            judgeBWipeOut = true;
                        }
                        break;
                    case _VipType.vip7:
                        if (temVipReference.vip7 == (int)_VipCanAccess.Yes)
                        {
                            vip = (int)_VipType.vip7;
                            judgeBWipeOut = true;
                        }
                        break;
                    case _VipType.vip8:
                        if (temVipReference.vip8 == (int)_VipCanAccess.Yes)
                        {
                            vip = (int)_VipType.vip8;
                            judgeBWipeOut = true;
                        }
                        break;
                    case _VipType.vip9:
                        if (temVipReference.vip9 == (int)_VipCanAccess.Yes)
                        {
                            vip = (int)_VipType.vip9;
                            judgeBWipeOut = true;
                        }
                        break;
                }
            }
        }
        return vip;
    }

    void OnOnceClick()
    {
        BWhole_ = false;
        // This value is the player's own sweep access, unlike GetCanWipeOutVip, which finds the
        // lowest level that has access.
        int canWipeOutVip = Global.GetVIPValueByType((int)_VipType.vip_max_sweep);
        // Only No access combined with a level below WIPEOUT_LEVEL gives the prompt; Yes access or
        // enough level goes on to VertifyPass. Any other value at low level does nothing.
        if (canWipeOutVip == (int)_VipCanAccess.No && PlayerSys.GetLevel() < WIPEOUT_LEVEL)
        {
            UINotice.Instance.BuyThings(string.Format(Global.GetSysNotice(500218), GetCanWipeOutVip()), _OperateType.vipRecharge, false);
        }
        else if (canWipeOutVip == (int)_VipCanAccess.Yes || PlayerSys.GetLevel() >= WIPEOUT_LEVEL)
        {
            VertifyPass();
        }
    }

    /// <summary>
    /// Sets the progress denominator before the access check. For example, enter_count 5 with a
    /// record Count of 2 gives AllTime_ = 3. Only VIP access decides this path; level does not.
    /// </summary>
    void OnWholeClick()
    {
        BWhole_ = true;

        var mapInfo = PlayerSys.GetMap(MapReference_.id);
        if (MapReference_.map_type == 0 || MapReference_.map_type == 2)
        {
            // 剩余次数
            AllTime_ = MapReference_.enter_count - mapInfo.Count;//剩余次数
        }
        if (MapReference_.map_type == 11)
        {
            var form = FogForestSys.FogForestTimes;
            // For fog forest, the remaining count is the section's maxtimes minus the uses
            // recorded for the section.
            int times = (int)form[MapReference_.section];
            int count = GlobalConfig.GetSectionReference(MapReference_.section).maxtimes;
            AllTime_ = count - times;
        }
        AlreadyUseTime_ = 0f;
        int canWipeOutVip = Global.GetVIPValueByType((int)_VipType.vip_max_sweep);
        if (canWipeOutVip == (int)_VipCanAccess.No)
        {
            UINotice.Instance.BuyThings(string.Format(Global.GetSysNotice(500219), GetCanWipeOutVip()), _OperateType.vipRecharge, false);
        }
        else if (canWipeOutVip == (int)_VipCanAccess.Yes)
        {
            VertifyPass();
        }
    }

    /// <summary>
    /// Resets the totals, then checks in order: entries used up, then energy, then the map record;
    /// each failed check returns and leaves the buttons enabled. Only when all three pass does it
    /// disable the buttons, hide the old reward row and send the request. Energy is checked once,
    /// for one sweep's cost; requests chained in whole mode do not pass through here again.
    /// </summary>
    void VertifyPass()
    {
        AllExp_ = 0;
        AllGold_ = 0;
        AllItems_.Clear();
        WipeOutAwardList_.Clear();

        var mapInfo = PlayerSys.GetMap(MapReference_.id);
        if (Times_ == MapReference_.enter_count)//已达到最大次数
        {
            UINotice.Instance.ShowNotice(Global.GetSysNotice(500057));
            return;
        }
        int energy = PlayerSys.GetEnergy();
        if (energy < MapReference_.energy_cost)
        {
            Global.ShowBuyEnergyNotice();
            return;
        }
        if (mapInfo == null) return;
        SetBoxCollider(false);
        Item_.SetActive(false);
        BattleSys.WipeOut(MapReference_.id);
    }

    /// <summary>
    /// Moves fillAmount linearly from start to end over elapse seconds after waiting one frame,
    /// with the label showing the percentage capped at 100. For example, start 0.25, end 0.5 and
    /// elapse 1 move the label from about 25% to 50%. When end is exactly 1, the light tween plays
    /// for 2 seconds. In whole mode it then sends the next sweep request, so each request waits for
    /// the previous animation to finish.
    /// </summary>
    public IEnumerator SpriteFillAmount(UISprite sprite, float start, float end, float elapse)
    {
        float startTime = 0f;
        sprite.fillAmount = start;
        yield return (object)null;
        while (startTime < elapse)
        {
            startTime += Time.deltaTime;
            sprite.fillAmount = (start == end ? end : start + (end - start) * (startTime / elapse));
            if ((start + (end - start) * (startTime / elapse)) * 100 > 100)
            {
                ProcessLabel_.text = (int)(100) + "%";
            }
            else
            {
                ProcessLabel_.text = (int)((start + (end - start) * (startTime / elapse)) * 100) + "%";
            }
            yield return (object)null;
        }
        sprite.fillAmount = end;
        if (end == 1f)
        {
            TweenAlpha alpha = Light_.GetComponent<TweenAlpha>();
            if (alpha != null)
            {
                alpha.ResetToBeginning();
                alpha.PlayForward();
            }
            Light_.SetActive(true);
            yield return new WaitForSeconds(2);
            Light_.SetActive(false);
        }
        if (BWhole_)
        {
            BattleSys.WipeOut(MapReference_.id);
        }
    }

    /// <summary>
    /// Refreshes the entry label first so it reflects the sweep just done, then, on success, plays
    /// the rabbit's move clip and adds the reward to the run's totals.
    /// </summary>
    void BattleSys_EventOnWipeOut(S2CWipeOut obj)
    {
        ShowTimes();
        if (obj.success)
        {
            RabbitEffect_.animation.Play("move");
            AlreadyUseTime_++;
            AllExp_ += obj.award.exp;
            AllGold_ += obj.award.gold;

            for (int i = 0; i < obj.award.wipeoutrewards_size(); i++)
            {
                if (WipeOutAwardList_.Count == 0)
                {
                    // Keeps the reply's own reward object; later rewards with the same id add
                    // their amount into it.
                    WipeOutAwardList_.Add(obj.award.wipeoutrewards(i));
                }
                else
                {
                    bool found = false;
                    for (int j = 0; j < WipeOutAwardList_.Count; j++)
                    {
                        if (obj.award.wipeoutrewards(i).id == WipeOutAwardList_[j].id)
                        {
                            WipeOutAwardList_[j].amount += obj.award.wipeoutrewards(i).amount;
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        WipeOutAwardList_.Add(obj.award.wipeoutrewards(i));
                    }
                }
            }
            for (int i = 0; i < obj.award.rewards_size(); i++)
            {
                // Null reward entries are skipped; the others merge by refid, so the same item
                // from several sweeps shows as one slot with a summed amount.
                if (obj.award.rewards(i) == null) continue;
                PrizeReference temItem = obj.award.rewards(i);
                if (!AllItems_.ContainsKey(temItem.refid))
                    AllItems_.Add(temItem.refid, temItem);
                else
                    AllItems_[temItem.refid].amount += temItem.amount;
            }
            if (BWhole_)
            {
                // Advances the bar by one segment. With AllTime_ 3, the first success animates
                // from 0 to 0.333 and the third from 0.667 to 1, which also plays the light.
                StartCoroutine(SpriteFillAmount(ProcessBar_, 1f / AllTime_ * (AlreadyUseTime_ - 1f), 1f / AllTime_ * AlreadyUseTime_, 1f));
            }
            else
            {
                // A single sweep fills the whole bar over 2 seconds while the rewards are shown at
                // the same time.
                StartCoroutine(SpriteFillAmount(ProcessBar_, 0f, 1f, 2f));
                ShowAllWipeOutItems();
            }
        }
        else
        {
            // A failed reply ends the run and shows whatever was collected; if the first request
            // fails, the totals are zero. In whole mode this is the only way the chain of requests
            // stops.
            ShowAllWipeOutItems();
        }
    }

    void ShowAllWipeOutItems()
    {
        StartCoroutine(SetAllReward(AllExp_, AllGold_, AllItems_));

        // Opens the level-up panel when the player's level is now above the level PlayerSys
        // recorded before.
        if (PlayerSys.GetLevel() > PlayerSys.GetBeforeLevel())
            UIManager.ShowPanel<LevelUpPanel>();
    }

    /// <summary>
    /// Moves the extra-reward row so that 1 to 4 icons sit centred (x at 140, 95, 40 or 0); for any
    /// other count the row keeps its previous position. It fills up to four slots, hides the rest
    /// and always opens the popup, even when the list is empty.
    /// </summary>
    public void ExtraReward()
    {
        switch (WipeOutAwardList_.Count)
        {
            case 1:
                ExAwardItemTransform__.localPosition = new Vector3(140, -25, 0);
                break;
            case 2:
                ExAwardItemTransform__.localPosition = new Vector3(95, -25, 0);
                break;
            case 3:
                ExAwardItemTransform__.localPosition = new Vector3(40, -25, 0);
                break;
            case 4:
                ExAwardItemTransform__.localPosition = new Vector3(0, -25, 0);
                break;
        }
        for (int i = 0; i < REWARD_COUNT; i++)
        {
            if (i < WipeOutAwardList_.Count)
            {
                ExAwardItem_[i].SetNumActive(true);
                ExAwardItem_[i].SetIconActive(true);
                ExAwardItem_[i].SetNum(WipeOutAwardList_[i].amount);
                ItemReference itemReference = GlobalConfig.GetItemReference(WipeOutAwardList_[i].refid);
                ExAwardItem_[i].SetItem(itemReference, true);
                ExAwardItem_[i].SetPrize(WipeOutAwardList_[i]);
            }
            else
            {
                ExAwardItem_[i].SetNumActive(false);
                ExAwardItem_[i].SetIconActive(false);
            }
        }
        ExAward_.SetActive(true);
    }

    /// <summary>
    /// Rolls the exp and gold labels up over 1 second and fills up to four slots in the
    /// dictionary's enumeration order. It then reveals the filled slots one per second, playing the
    /// sound only for the first, and waits 0.6 seconds for each empty slot. For example, 2 items
    /// take 2 × 1 + 2 × 0.6 = 3.2 seconds before the rabbit goes idle and the buttons are enabled
    /// again.
    /// </summary>
    public IEnumerator SetAllReward(int exp, int gold, Dictionary<int, PrizeReference> itemsDic)
    {
        Exp_.gameObject.SetActive(true);
        Gold_.gameObject.SetActive(true);
        Index_ = 0;
        LeftButton_.SetActive(false);
        RightButton_.SetActive(false);
        StartCoroutine(Utility.NguiRollingIntLabel(Exp_, 0, exp, 1));
        StartCoroutine(Utility.NguiRollingIntLabel(Gold_, 0, gold, 1));

        int index = 0;
        bool playSound = true;
        foreach (var iter in itemsDic)
        {
            if (index >= REWARD_COUNT) break;

            var temItemReference = GlobalConfig.GetItemReference(iter.Value.refid);

            AllRewardItem_[index].SetIconActive(true);
            AllRewardItem_[index].SetNumActive(true);
            AllRewardItem_[index].SetItem(temItemReference, true);
            AllRewardItem_[index].SetNum(iter.Value.amount);
            AllRewardItem_[index].SetPrize(iter.Value);

            // Slots are hidden after filling so the reveal loop below can show them one at a time
            // as each one's action plays.
            AllRewardItem_[index].ResetAction();
            AllRewardItem_[index].SetActive(false);
            index++;
        }
        for (int i = index; i < REWARD_COUNT; i++)
        {
            AllRewardItem_[i].SetIconActive(false);
            AllRewardItem_[i].SetNumActive(false);
        }
        Item_.SetActive(true);

        for (int i = 0; i < itemsDic.Count; i++)
        {
            if (i >= REWARD_COUNT) break;
            AllRewardItem_[i].SetActive(true);
            AllRewardItem_[i].ActionPlay();
            if (playSound)
            {
                Global.PlayUISound("treasure");
                playSound = false;
            }
            yield return new WaitForSeconds(1f);
        }
        for (int i = index; i < REWARD_COUNT; i++)
        {
            yield return new WaitForSeconds(0.6f);
        }

        RabbitEffect_.animation.Stop();
        RabbitEffect_.animation.Play("stand");

        // Paging reads AllItems_ directly; the only caller passes that same dictionary, so the
        // snapshot matches the items shown.
        if (AllItems_.Count > REWARD_COUNT)
        {
            Index_ = 0;
            AllItemsList_.Clear();
            AllItemsList_.AddRange(AllItems_.Values);
            RightButton_.SetActive(true);
        }

        // The extra popup and the re-enabled buttons come only after the whole reveal sequence has
        // finished.
        ExtraReward();
        SetBoxCollider(true);
    }

    /// <summary>
    /// Shows an item tip for a pressed slot: the slot index comes from the object's name, plus the
    /// paging offset into AllItems_ order, which matches the AllItemsList_ snapshot while the
    /// dictionary is unchanged.
    /// </summary>
    void OnTipPressClick()
    {

        int index = int.Parse(UIEventTrigger.current.gameObject.name);
        var temItemReference = GlobalConfig.GetItemReference(AllItems_.ToList()[index + Index_].Value.refid);
        // Subtracting (-0.7, 0, 0) places the tip 0.7 world units to the right of the pressed
        // widget.
        Vector3 temPos = UIBase.Current.Root.transform.position - new Vector3(-0.7f, 0, 0);

        UICityManager.Instance.TipNotice.SetPosition(temPos);
        UICityManager.Instance.TipNotice.SetItem(temItemReference);
        UICityManager.Instance.TipNotice.SetBackground();
        UICityManager.Instance.TipNotice.SetActive(true);
    }

    void OnTipReleaseClick()
    {
        UICityManager.Instance.TipNotice.SetActive(false);
    }

    /// <summary>
    /// Extra-reward slots map directly to WipeOutAwardList_ by slot name, with no paging offset.
    /// </summary>
    void OnExTipPressClick()
    {
        int index = int.Parse(UIEventTrigger.current.gameObject.name);
        var temItemReference = GlobalConfig.GetItemReference(WipeOutAwardList_[index].refid);
        Vector3 temPos = UIBase.Current.Root.transform.position - new Vector3(-0.7f, 0, 0);

        UICityManager.Instance.TipNotice.SetPosition(temPos);
        UICityManager.Instance.TipNotice.SetItem(temItemReference);
        UICityManager.Instance.TipNotice.SetBackground();
        UICityManager.Instance.TipNotice.SetActive(true);
    }

    /// <summary>
    /// Reacts only to consumption main types 30 and 39, the two rows OnBuyClick prices, and only
    /// while the panel is active, so a reset purchase refreshes the entry counts.
    /// </summary>
    void AccountSys_EventOnConsumptionSuccess(S2CConsumption obj)
    {
        if (obj.maintype == 30 || obj.maintype == 39)
        {
            if (!gameObject.activeSelf) return;
            ShowTimes();
        }
    }
    /// <summary>
    /// Removes the same two handlers that OnRegEvent added, so a closed panel stops receiving
    /// replies.
    /// </summary>
    protected override void OnUnregEvent()
    {
        BattleSys.EventOnWipeOut -= BattleSys_EventOnWipeOut;
        PlayerSys.EventOnConsumptionSuccess -= AccountSys_EventOnConsumptionSuccess;
    }

    void OnCloseExAwardClick()
    {
        ExAward_.SetActive(false);
    }

    /// <summary>
    /// Moves back one item and redraws all four slots from AllItemsList_[Index_] to [Index_+3]. The
    /// left button hides at offset 0, and the right button always shows again.
    /// </summary>
    void OnLeftButtonClick()
    {
        Index_--;
        for (int i = 0; i < REWARD_COUNT; i++)
        {
            var itemReference = GlobalConfig.GetItemReference(AllItemsList_[Index_ + i].refid);
            AllRewardItem_[i].SetIconActive(true);
            AllRewardItem_[i].SetNumActive(true);
            AllRewardItem_[i].SetItem(itemReference, true);
            AllRewardItem_[i].SetNum(AllItemsList_[Index_ + i].amount);
            AllRewardItem_[i].SetPrize(AllItemsList_[Index_ + i]);
            AllRewardItem_[i].SetActive(true);
        }

        if (Index_ <= 0)
            LeftButton_.SetActive(false);
        RightButton_.SetActive(true);
    }

    /// <summary>
    /// Moves forward one item and redraws the four slots. For example, with 6 items, two clicks
    /// reach offset 2; since 2 + 4 &gt;= 6, the right button hides and items 2 to 5 stay visible.
    /// </summary>
    void OnRightButtonClick()
    {
        Index_++;
        for (int i = 0; i < REWARD_COUNT; i++)
        {
            var itemReference = GlobalConfig.GetItemReference(AllItemsList_[Index_ + i].refid);
            AllRewardItem_[i].SetIconActive(true);
            AllRewardItem_[i].SetNumActive(true);
            AllRewardItem_[i].SetItem(itemReference, true);
            AllRewardItem_[i].SetNum(AllItemsList_[Index_ + i].amount);
            AllRewardItem_[i].SetPrize(AllItemsList_[Index_ + i]);
            AllRewardItem_[i].SetActive(true);
        }

        if (Index_ + REWARD_COUNT >= AllItemsList_.Count)
            RightButton_.SetActive(false);
        LeftButton_.SetActive(true);
    }
}
