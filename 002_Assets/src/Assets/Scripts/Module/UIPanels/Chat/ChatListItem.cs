using UnityEngine;
using proto;

/// <summary>
/// 聊天列表的一条: 头像(点击弹出私聊卡片), 等级与名字, 内容
/// </summary>
public class ChatListItem : MonoBehaviour
{
    private ChatPanel Panel_;
    private S2CChat Msg_;
    private UILabel Content_;

    public void Set(bool bLeft, ChatPanel panel, S2CChat msg)
    {
        Panel_ = panel;
        Msg_ = msg;

        UISprite icon = transform.FindChild("Icon").GetComponent<UISprite>();
        RoleReference rr = GlobalConfig.GetRoleReference(msg.hid);
        if (rr != null)
        {
            Global.SetSprite(icon, rr.icon_res);
        }
        UIElements.UIBase iconButton = new UIElements.UIBase(icon.transform);
        iconButton.SetClickTrigger(OnIconClick);

        UILabel name = transform.FindChild("Name").GetComponent<UILabel>();
        name.text = (msg.level > 0 ? "[" + msg.level + "]" : string.Empty) + msg.sender;

        Content_ = transform.FindChild("Content").GetComponent<UILabel>();
        Content_.text = msg.content;
    }

    /// <summary>
    /// 内容占的行数
    /// </summary>
    public int GetTextLine()
    {
        return Content_.processedText.Split('\n').Length;
    }

    private void OnIconClick()
    {
        Panel_.OnClickChatIcon(Msg_);
    }
}
