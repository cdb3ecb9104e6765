using UnityEngine;
using UIElements;
using proto;

/// <summary>
/// 祭坛英雄列表的一项: 已有的英雄点开英雄详情; 未拥有的显示魂魄进度, 魂魄够了点击合成, 不够则打开英雄预览 AltarHeroPanel
/// </summary>
public class UIAltarRoleItem : MonoBehaviour
{
    private UIRole Role_;
    private UILabel Name_;
    private UILabel Count_;
    private UISlider Bar_;
    private GameObject Hint_;
    private AltarListItem Item_;

    void Awake()
    {
        if (Role_ == null)
        {
            Init();
        }
    }

    // 列表在界面隐藏时也会刷新（AltarPanel 关着时收到使用道具的消息）：未激活的物体不调 Awake，在这里先找子节点
    private void Init()
    {
        Role_ = new UIRole(transform.FindChild("Role"));
        Name_ = transform.FindChild("Name").GetComponent<UILabel>();
        Count_ = transform.FindChild("Bar/Count").GetComponent<UILabel>();
        Bar_ = transform.FindChild("Bar").GetComponent<UISlider>();
        Hint_ = transform.FindChild("Hint").gameObject;

        UIBase button = new UIBase(transform);
        button.SetClickTrigger(OnClick);
    }

    public void SetInformation(AltarListItem item)
    {
        if (Role_ == null)
        {
            Init();
        }
        Item_ = item;
        Name_.text = Global.GetRoleName(item.Reference);

        bool have = item.GetStatus() == AltarListItem.HAVE;
        Bar_.gameObject.SetActive(!have);
        if (have)
        {
            Role_.SetRole(item.Role);
            Role_.SetStarPosition(item.Role, -36, 8f);
            Hint_.SetActive(false);
            return;
        }

        Role_.SetRole(item.Reference);
        Role_.SetStarPosition(item.Reference, -36, 8f);
        int count = item.GetCount();
        int max = item.GetMaxCount();
        Count_.text = count + "/" + max;
        Bar_.value = max > 0 ? Mathf.Clamp01((float)count / max) : 0f;
        Hint_.SetActive(count >= max);
    }

    private void OnClick()
    {
        if (Item_.GetStatus() == AltarListItem.HAVE)
        {
            UICityManager.Instance.ShowHeroDetailsPanel(Item_.Role.RoleIndex);
            return;
        }

        ItemReference fragment = GlobalConfig.GetRoleFragment(Item_.GetId());
        if (Item_.GetCount() >= Item_.GetMaxCount())
        {
            // 魂魄够了: 使用魂魄合成英雄
            PlayerSys.UseItem(PackageSys.GetFirstIndex(fragment.id), -1);
            return;
        }

        // 魂魄不够: 英雄预览（技能、升星所需魂魄、详细属性）
        UIManager.ShowPanel<AltarHeroPanel>(Item_.GetId());
    }
}
