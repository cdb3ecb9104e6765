using System.Collections.Generic;
using UnityEngine;
using UIElements;
using proto;

/// <summary>
/// 充值: 当前VIP等级与到下一级还差的充值额, 充值档位列表(RechargeListItem); 点一档向服务器申请订单,
/// 等待订单时显示loading, 订单回来后交给渠道SDK支付; 特权按钮切到VIP礼包列表(UIVipListItem, 每个VIP等级一行)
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
    private GameObject RechargeList_;
    private GameObject VipList_;
    private UIGrid VipGrid_;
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
        RechargeList_ = tran.FindChild("List").gameObject;
        VipList_ = tran.FindChild("VipList").gameObject;
        VipGrid_ = tran.FindChild("VipList/Grid").GetComponent<UIGrid>();

        UIBase privilege = new UIBase(tran.FindChild("PrivilegeButton"));
        privilege.SetClickTrigger(OnPrivilegeClick);

        UIBase button = new UIBase(tran.FindChild("CloseButton"));
        button.SetClickTrigger(OnCloseClick);
    }

    protected override void OnShow(params object[] args)
    {
        SetLoadingActive(false);
        RechargeList_.SetActive(true);
        VipList_.SetActive(false);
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
        PlayerSys.EventUpdateVip += PlayerSys_EventUpdateVip;
    }

    protected override void OnUnregEvent()
    {
        PlayerSys.EventOnRechargeSucess -= PlayerSys_EventOnRechargeSucess;
        PlayerSys.EventUpdateVip -= PlayerSys_EventUpdateVip;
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

    // 有升级礼包的VIP等级, 每级一行
    private void ShowVipList()
    {
        Global.ClearChild(VipGrid_.gameObject);
        GameObject template = Global.GetUITemplate("UIVipListItem");
        foreach (MiscReference level in GlobalConfig.GetVipLevelConfig())
        {
            if (level.level <= 0 || GlobalConfig.GetVipDailyByVipLevel(level.level) == null)
            {
                continue;
            }
            GameObject go = NGUITools.AddChild(VipGrid_.gameObject, template);
            go.name = level.level.ToString();
            go.AddComponent<UIVipListItem>().SetContent(level.level);
        }
        VipGrid_.Reposition();
    }

    private void OnPrivilegeClick()
    {
        bool showVip = !VipList_.activeSelf;
        RechargeList_.SetActive(!showVip);
        VipList_.SetActive(showVip);
        if (showVip)
        {
            ShowVipList();
        }
    }

    private void PlayerSys_EventUpdateVip(S2CVip.OperateType type)
    {
        if (VipList_.activeSelf)
        {
            ShowVipList();
        }
    }

    private void OnItemClick()
    {
        RechargeItem item = Items_[int.Parse(UIEventTrigger.current.gameObject.name)];
        if (Application.isWebPlayer)
        {
            // QQ 平台: 服务器下单, 页面的购买对话框付款 (PlatformSys)
            PlatformSys.SendQQBuy(int.Parse(item.id), 1);
            return;
        }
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
