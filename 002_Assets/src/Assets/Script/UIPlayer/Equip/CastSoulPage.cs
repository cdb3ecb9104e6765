using UnityEngine;
using UIElements;
using proto;

/// <summary>
/// 英雄命格(龙魂)页: 未激活时显示激活按钮; 激活后显示等级与各条属性, 可升级, 可打开抽取(洗练)界面
/// </summary>
public class CastSoulPage
{
    public const int ATTR_COUNT = 5;
    private const int FUNCTION_DRAUG = 12;                  // FunctionParmReference 中命格的开放等级

    private Transform Root_;
    private ClientRole Role_;

    private GameObject Activate_;
    private GameObject Info_;
    private UILabel Level_;
    private readonly UILabel[] Attrs_ = new UILabel[ATTR_COUNT];

    public CastSoulPage(Transform root)
    {
        Root_ = root;
        Activate_ = root.FindChild("Activate").gameObject;
        UIBase button = new UIBase(Activate_.transform.FindChild("Button"));
        button.SetClickTrigger(OnActivateClick);

        Info_ = root.FindChild("Info").gameObject;
        Level_ = Info_.transform.FindChild("Level").GetComponent<UILabel>();
        for (int i = 0; i < ATTR_COUNT; i++)
        {
            Attrs_[i] = Info_.transform.FindChild("Attrs/" + i).GetComponent<UILabel>();
        }
        button = new UIBase(Info_.transform.FindChild("LevelUpButton"));
        button.SetClickTrigger(OnLevelUpClick);
        button = new UIBase(Info_.transform.FindChild("CastButton"));
        button.SetClickTrigger(OnCastClick);
    }

    public void OnRegEvent()
    {
        PlayerSys.EventOnDraugActivate += Refresh;
        PlayerSys.EventOnDraugLevelUp += Refresh;
        PlayerSys.EventOnDraugGradeup += Refresh;
        PlayerSys.EventOnDraugUpdateOrReplace += Refresh;
    }

    public void OnUnregEvent()
    {
        PlayerSys.EventOnDraugActivate -= Refresh;
        PlayerSys.EventOnDraugLevelUp -= Refresh;
        PlayerSys.EventOnDraugGradeup -= Refresh;
        PlayerSys.EventOnDraugUpdateOrReplace -= Refresh;
    }

    public void SetActive(bool active)
    {
        Root_.gameObject.SetActive(active);
    }

    public bool GetActiveSelf()
    {
        return Root_.gameObject.activeSelf;
    }

    public void SetInformation(ClientRole role)
    {
        Role_ = role;
        Refresh();
    }

    private void Refresh()
    {
        if (Role_ == null)
            return;

        Draug draug = Role_.DraugData;
        Activate_.SetActive(draug == null);
        Info_.SetActive(draug != null);
        if (draug == null)
            return;

        Level_.text = "Lv." + draug.level;
        ShowAttrs(Attrs_, draug);
    }

    /// <summary>
    /// 属性名(系统提示 600000 + 编号)与数值: 基础值 + 成长值 * (等级 - 1)
    /// </summary>
    public static void ShowAttrs(UILabel[] labels, Draug draug)
    {
        for (int i = 0; i < labels.Length; i++)
        {
            bool shown = i < draug.draugattrs_size();
            labels[i].gameObject.SetActive(shown);
            if (!shown)
                continue;

            DraugAttrReference attr = GlobalConfig.GetDraugAttrReference(draug.draugattrs(i).refid);
            int value = attr.base_value + attr.grow_value * (draug.level - 1);
            labels[i].text = Global.GetSysNotice(600000 + attr.draugattr) + " +" + value;
        }
    }

    private void OnActivateClick()
    {
        int level = GlobalConfig.GetFunctionParmReferenceByType(FUNCTION_DRAUG).rolelevel;
        if (Role_.Level < level)
        {
            Global.Instance.SetNotice(string.Format(Global.GetSysNotice(500026), level));
            return;
        }
        PlayerSys.SetDraugActive(Role_.Id);
    }

    private void OnLevelUpClick()
    {
        PlayerSys.DraugLevelup(Role_.Id);
    }

    private void OnCastClick()
    {
        HeroDetailsPanel.Instance.CastSoulPanel_.Show(Role_);
    }
}
