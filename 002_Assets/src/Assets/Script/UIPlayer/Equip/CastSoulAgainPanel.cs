using UnityEngine;
using UIElements;

/// <summary>
/// 再次抽取: 显示抽到的命格属性, 可保存(替换)或再抽一次(锁定数不变)
/// </summary>
public class CastSoulAgainPanel
{
    private Transform Root_;
    private ClientRole Role_;
    private int LockNum_;
    private bool Saving_;
    private readonly UILabel[] Attrs_ = new UILabel[CastSoulPage.ATTR_COUNT];

    public CastSoulAgainPanel(Transform root)
    {
        Root_ = root;
        for (int i = 0; i < CastSoulPage.ATTR_COUNT; i++)
        {
            Attrs_[i] = root.FindChild("Attrs/" + i).GetComponent<UILabel>();
        }

        UIBase button = new UIBase(root.FindChild("SaveButton"));
        button.SetClickTrigger(OnSaveClick);
        button = new UIBase(root.FindChild("AgainButton"));
        button.SetClickTrigger(OnAgainClick);
        button = new UIBase(root.FindChild("CloseButton"));
        button.SetClickTrigger(OnCloseClick);
    }

    public void OnRegEvent()
    {
        PlayerSys.EventOnDraugUpdateOrReplace += PlayerSys_EventOnDraugUpdateOrReplace;
    }

    public void OnUnregEvent()
    {
        PlayerSys.EventOnDraugUpdateOrReplace -= PlayerSys_EventOnDraugUpdateOrReplace;
    }

    public void SetActive(bool active)
    {
        Root_.gameObject.SetActive(active);
    }

    public void Show(ClientRole role, int lockNum)
    {
        Role_ = role;
        LockNum_ = lockNum;
        Saving_ = false;
        SetActive(true);
        CastSoulPage.ShowAttrs(Attrs_, role.DraugData);
    }

    private void PlayerSys_EventOnDraugUpdateOrReplace()
    {
        if (!Root_.gameObject.activeSelf)
            return;

        if (Saving_)
        {
            SetActive(false);
            return;
        }
        CastSoulPage.ShowAttrs(Attrs_, Role_.DraugData);
    }

    private void OnSaveClick()
    {
        Saving_ = true;
        UINotice.Instance.SetDraugSaveNotice(Role_.Id);
    }

    private void OnAgainClick()
    {
        Saving_ = false;
        UINotice.Instance.SetDraugAgainNotice(Role_.Id, LockNum_);
    }

    private void OnCloseClick()
    {
        SetActive(false);
    }
}
