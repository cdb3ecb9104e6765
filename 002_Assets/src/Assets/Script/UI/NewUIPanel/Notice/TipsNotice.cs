using UnityEngine;
using UIElements;

/// <summary>
/// 按住道具/技能图标时弹出的说明框: 图标, 名称, 说明, 出售价格; 背景随说明的行数拉长
/// </summary>
public class TipsNotice : MonoBehaviour
{
    private const int BACKGROUND_HEIGHT = 150;      // 说明只有一行时的背景高度

    private UIItem Item_;
    private UILabel Name_;
    private UILabel Comment_;
    private GameObject Gold_;
    private UILabel GoldNum_;
    private UISprite Background_;

    void Awake()
    {
        Item_ = new UIItem(transform.FindChild("Item"));
        Name_ = transform.FindChild("Name").GetComponent<UILabel>();
        Comment_ = transform.FindChild("Comment").GetComponent<UILabel>();
        Gold_ = transform.FindChild("Gold").gameObject;
        GoldNum_ = Gold_.transform.FindChild("Num").GetComponent<UILabel>();
        Background_ = transform.FindChild("Background").GetComponent<UISprite>();
        gameObject.SetActive(false);    // 按下图标时才显示
    }

    public void SetItem(proto.ItemReference item)
    {
        Item_.SetItem(item);
        Name_.text = Global.SetTextColorHex(item.quality) + item.name;
        Comment_.text = item.comment;
        GoldNum_.text = item.sale_price.ToString();
    }

    public void SetSkill(proto.SkillReference skill)
    {
        Item_.SetIcon(skill.icon_res);
        Item_.SetFrameActive(false);
        Name_.text = skill.name;
        Comment_.text = skill.comment.Replace("|", string.Empty);
        SetGoldActive(false);
    }

    public void SetFrameActive(bool active)
    {
        Item_.SetFrameActive(active);
    }

    public void SetGoldActive(bool active)
    {
        Gold_.SetActive(active);
    }

    /// <summary>
    /// 说明文字的高度(像素), 字号22即一行
    /// </summary>
    public float CommentPrintedSize()
    {
        return Comment_.printedSize.y;
    }

    public void SetBackground()
    {
        Background_.height = BACKGROUND_HEIGHT + (int)CommentPrintedSize() - Comment_.fontSize;
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public bool GetActiveSelf()
    {
        return gameObject.activeSelf;
    }
}
