/*
 * A player marker in the bracket, either the upper (type 1) or lower (type 2) player. Clicking the
 * head works only while the head is shown. It requests that player's team, and when
 * StrongestKingSys raises OnGetTeam, it fills the shared tip with the stored name and icon.
 */
using UnityEngine;
using proto;
using UIElements;

public class UIStrongestKingPlayer : UIPlayer
{
    private UIElements.UIBase Hero_;
    private string Name_;
    private string HeroIconName_;
    private int PlayerType_;  //上下玩家类型  1:上 2:下
    private bool CanClick_;  //已经产生小红旗的才可以点击出阵
    private Transform ProcessLine_;//当前配置表的对战连接线

    public UIStrongestKingPlayer(Transform root,int playerType)
        : base(root)
    {
        Hero_ = new UIBase(root);
        Hero_.SetClickTrigger(OnHeroClick);
        PlayerType_ = playerType;
        CanClick_ = false;
        // The Line sibling may be absent; SetLineActive then does nothing.
        ProcessLine_ = root.parent.Find("Line");
    }

    public new void SetPlayer(string name, string headIcon)
    {
        base.SetPlayer(name, headIcon);
        SetHeadActive(true);        
        Name_ = name;
        HeroIconName_ = headIcon;
    }

    public void SetHeadActive(bool active)
    {
        HeadIcon_.gameObject.SetActive(active);
        Frame_.gameObject.SetActive(active);
        // Showing the head is what enables clicking.
        CanClick_ = active ? true : false;
    }
    public void SetLineActive(bool active)
    {
        if (!ProcessLine_)
            return;
        ProcessLine_.gameObject.SetActive(active);
    }


    private void OnHeroClick()  //向服务端发送协议，显示玩家阵容
    {
        if (CanClick_)
        {
            // SetTips removes itself after one reply, so each click handles one response. Upper
            // players query Rank32To16 and lower ones Rank64To32.
            StrongestKingSys.OnGetTeam += SetTips;
            if (PlayerType_ == 1)  //上方玩家
            {
                StrongestKingSys.SendSKingRank((int)SKingQueryType.Rank32To16, Name_,StrongestKingSys.time);
            }
            else if (PlayerType_ == 2)  //下方玩家
            {
                StrongestKingSys.SendSKingRank((int)SKingQueryType.Rank64To32, Name_, StrongestKingSys.time);
            }
        }
    }

    private void SetTips()
    {
        // Writes the shared name and icon into StrongestKingSys before showing the tip.
        StrongestKingSys.Name = Name_;
        StrongestKingSys.HeadIconName = HeroIconName_;
        UICityManager.Instance.DefenceRolesTip.SetTipsInformation(StrongestKingSys.Name,StrongestKingSys.HeadIconName, StrongestKingSys.PlayerRoles);
        StrongestKingSys.OnGetTeam -= SetTips;
    }
}
