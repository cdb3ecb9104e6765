using System.Collections.Generic;
using UnityEngine;
using UIElements;
using proto;

/// <summary>
/// 充值: 当前VIP等级与到下一级还差的充值额, 充值档位列表(RechargeListItem); 点一档向服务器申请订单,
/// 等待订单时显示loading, 订单回来后交给渠道SDK支付
/// </summary>
public class RechargePanel : UIPanelBehaviour
{
    public static RechargePanel Instance { get; private set; }

    private UIGrid Grid_;
    private UILabel VipLevel_;
    private UILabel NextLevel_;
    private UILabel NeedDeposit_;
    private UISlider VipBar_;
    private GameObject Loading_;
    private List<RechargeItem> Items_ = new List<RechargeItem>();

    protected override void OnAwake()
    {
        Instance = this;

        Transform tran = EventReceiver_.transform;
        Grid_ = tran.FindChild("List/Grid").GetComponent<UIGrid>();
        VipLevel_ = tran.FindChild("Vip/Level").GetComponent<UILabel>();
        NextLevel_ = tran.FindChild("Vip/NextLevel").GetComponent<UILabel>();
        NeedDeposit_ = tran.FindChild("Vip/Need").GetComponent<UILabel>();
        VipBar_ = tran.FindChild("Vip/Bar").GetComponent<UISlider>();
        Loading_ = tran.FindChild("Loading").gameObject;

        UIBase button = new UIBase(tran.FindChild("CloseButton"));
        button.SetClickTrigger(OnCloseClick);
    }

    protected override void OnShow(params object[] args)
    {
        SetLoadingActive(false);
        ShowVip();
        ShowList();
    }

    protected override void OnReShow()
    {
        ShowVip();
    }

    protected override void OnRegEvent()
    {
        PlayerSys.EventOnRechargeSucess += PlayerSys_EventOnRechargeSucess;
    }

    protected override void OnUnregEvent()
    {
        PlayerSys.EventOnRechargeSucess -= PlayerSys_EventOnRechargeSucess;
    }

    public void SetLoadingActive(bool active)
    {
        Loading_.SetActive(active);
    }

    private void ShowVip()
    {
        int deposit = PlayerSys.GetTotalDeposit();
        VipLevel_.text = PlayerSys.GetVipLevel().ToString();
        MiscReference next = GlobalConfig.GetVipLevelConfig(deposit);     // 充值额还没达到的第一个VIP等级
        NextLevel_.gameObject.SetActive(next != null);
        NeedDeposit_.gameObject.SetActive(next != null);
        if (next == null)
        {
            VipBar_.value = 1f;
            return;
        }
        NextLevel_.text = next.level.ToString();
        NeedDeposit_.text = (next.param_int - deposit).ToString();
        VipBar_.value = (float)deposit / next.param_int;
    }

    private void ShowList()
    {
        Items_ = PlayerSys.GetRechargeItems();
        Global.ClearChild(Grid_.gameObject);
        GameObject template = Global.GetUITemplate("RechargeListItem");
        for (int i = 0; i < Items_.Count; i++)
        {
            GameObject go = NGUITools.AddChild(Grid_.gameObject, template);
            go.name = i.ToString();
            RechargeListItem item = go.AddComponent<RechargeListItem>();
            item.SetContent(Items_[i], i + 1);
            UIBase button = new UIBase(go.transform);
            button.SetClickTrigger(OnItemClick);
        }
        Grid_.Reposition();
    }

    private void OnItemClick()
    {
        RechargeItem item = Items_[int.Parse(UIEventTrigger.current.gameObject.name)];
        SetLoadingActive(true);
        PlayerSys.SendRequestNewBill(item.id, PlatformSDK.PlatformID);
    }

    private void PlayerSys_EventOnRechargeSucess(S2CRecharge msg)
    {
        ShowVip();
        ShowList();
    }

    private void OnCloseClick()
    {
        UIManager.ClosePanel<RechargePanel>();
    }

    protected override void OnBeginDestroy()
    {
        Instance = null;
    }
}
