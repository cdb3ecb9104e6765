using UnityEngine;
using UIElements;

/// <summary>
/// 点金记录的一行: 花费的钻石, 得到的金币, 暴击倍数
/// </summary>
public class UIBuyGold : UIBase
{
    private UILabel Cost_;
    private UILabel Num_;
    private UILabel Multiple_;

    public UIBuyGold(Transform root) : base(root)
    {
        Cost_ = root.FindChild("Cost").GetComponent<UILabel>();
        Num_ = root.FindChild("Num").GetComponent<UILabel>();
        Multiple_ = root.FindChild("Multiple").GetComponent<UILabel>();
    }

    public void SetContent(int cost, int num)
    {
        Cost_.text = cost.ToString();
        Num_.text = num.ToString();
    }

    /// <summary>
    /// 暴击倍数, 没有暴击(1倍)时不显示
    /// </summary>
    public void SetMultiple(int critical)
    {
        Multiple_.gameObject.SetActive(critical > 1);
        Multiple_.text = string.Format(Global.GetSysNotice(500217), critical);
    }
}
