using System.Collections.Generic;
using UnityEngine;
using UIElements;
using proto;

/// <summary>
/// 抽取(洗练)命格: 点属性锁定/解锁, 锁得越多花费越高; 抽取成功后转到再次抽取界面
/// </summary>
public class CastSoulPanel
{
    private const int CONSUMPTION_DRAUG = 36;               // ConsumptionReference 中命格洗练的主类型

    private Transform Root_;
    private ClientRole Role_;
    private readonly UILabel[] Attrs_ = new UILabel[CastSoulPage.ATTR_COUNT];
    private readonly GameObject[] Locks_ = new GameObject[CastSoulPage.ATTR_COUNT];
    private readonly List<int> LockedAttrs_ = new List<int>();
    private UILabel Cost_;

    public CastSoulPanel(Transform root)
    {
        Root_ = root;
        for (int i = 0; i < CastSoulPage.ATTR_COUNT; i++)
        {
            UIBase attr = new UIBase(root.FindChild("Attrs/" + i));
            attr.SetIndex(i);
            attr.SetClickTrigger(OnAttrClick);
            Attrs_[i] = attr.RootTransform.FindChild("Label").GetComponent<UILabel>();
            Locks_[i] = attr.RootTransform.FindChild("Lock").gameObject;
        }
        Cost_ = root.FindChild("Cost").GetComponent<UILabel>();

        UIBase button = new UIBase(root.FindChild("CastButton"));
        button.SetClickTrigger(OnCastClick);
        button = new UIBase(root.FindChild("CloseButton"));
        button.SetClickTrigger(OnCloseClick);
    }

    public void OnRegEvent()
    {
        PlayerSys.EventOnConsumptionSuccess += PlayerSys_EventOnConsumptionSuccess;
    }

    public void OnUnregEvent()
    {
        PlayerSys.EventOnConsumptionSuccess -= PlayerSys_EventOnConsumptionSuccess;
    }

    public void SetActive(bool active)
    {
        Root_.gameObject.SetActive(active);
    }

    public void Show(ClientRole role)
    {
        Role_ = role;
        LockedAttrs_.Clear();
        SetActive(true);
        Refresh();
    }

    private void Refresh()
    {
        Draug draug = Role_.DraugData;
        CastSoulPage.ShowAttrs(Attrs_, draug);
        for (int i = 0; i < Locks_.Length; i++)
        {
            Locks_[i].SetActive(i < draug.draugattrs_size() && LockedAttrs_.Contains(draug.draugattrs(i).refid));
        }

        ConsumptionReference cost = GlobalConfig.GetConsumptionReference(CONSUMPTION_DRAUG, LockedAttrs_.Count);
        Cost_.text = cost != null ? cost.amount.ToString() : string.Empty;
    }

    private void OnAttrClick()
    {
        Draug draug = Role_.DraugData;
        int index = UIBase.Current.Index;
        if (index >= draug.draugattrs_size())
            return;

        int refid = draug.draugattrs(index).refid;
        if (LockedAttrs_.Contains(refid))
        {
            LockedAttrs_.Remove(refid);
            PlayerSys.DraugUnLock(Role_.Id, refid);
        }
        else
        {
            LockedAttrs_.Add(refid);
            PlayerSys.DraugLock(Role_.Id, refid);
        }
        Refresh();
    }

    private void OnCastClick()
    {
        Global.Consumption(C2SConsumption.MainType.DraugSuccinct, true, LockedAttrs_.Count, 0, Role_.Id, 0, 0);
    }

    private void PlayerSys_EventOnConsumptionSuccess(S2CConsumption msg)
    {
        if (!msg.success || msg.maintype != (int)C2SConsumption.MainType.DraugSuccinct || !Root_.gameObject.activeSelf)
            return;

        SetActive(false);
        HeroDetailsPanel.Instance.CastSoulAgainPanel_.Show(Role_, LockedAttrs_.Count);
    }

    private void OnCloseClick()
    {
        SetActive(false);
    }
}
