/*
 * One row of the ranking list, filled from the StrongestKingSys ThirtyTwoToSixteenPlayers entry at
 * the given index. Clicking the hero icon requests that player's team and shows it in the shared
 * tip once OnGetTeam fires.
 */
using proto;
using UnityEngine;
using UIElements;

public class UIStrongestKingRankingListItem : UIBase
{
    private SKingRecord record;
    private UILabel rankLabel;//名次标签
    private UISprite headIcon;//头像
    private UILabel NameLabel;//昵称标签
    private UILabel point;//积分
    private UIElements.UIBase HeroIcon;
    private string Name_;
    private int HeroIconId_;

    public UIStrongestKingRankingListItem(GameObject root)
        : base(root.transform)
    {
        rankLabel = root.transform.FindChild("Ranking/Label").GetComponent<UILabel>();
        headIcon = root.transform.FindChild("Hero/Icon").GetComponent<UISprite>();
        NameLabel = root.transform.FindChild("Name").GetComponent<UILabel>();
        point = root.transform.FindChild("Point/Label").GetComponent<UILabel>();
        HeroIcon = new UIElements.UIBase(root.transform.FindChild("Hero"));
    }

    /// <summary>
    /// index must be valid for ThirtyTwoToSixteenPlayers; the click handler is registered on each
    /// call.
    /// </summary>
    public void SetItemInformation(int index)
    {
        SKingRecord info = StrongestKingSys.ThirtyTwoToSixteenPlayers[index];
        rankLabel.text = info.rank.ToString();
        Global.SetSprite(headIcon, Global.GetHeadIconNameById(info.hid));
        NameLabel.text = info.name;
        point.text = info.score.ToString();
        HeroIcon.SetClickTrigger(OnHeroIconClick);
        HeroIconId_ = info.hid;
        Name_ = info.name;
    }

    private void OnHeroIconClick()
    {
		// The handler is in place before the request goes out; this row always uses the Rank64To32
		// query.
		StrongestKingSys.OnGetTeam += SetTips;
        StrongestKingSys.SendSKingRank((int)SKingQueryType.Rank64To32, Name_, StrongestKingSys.time);
    }

    private void SetTips()
    { 
        StrongestKingSys.Name = Name_;
        // The icon name is rebuilt from the stored hero id. SetTips then unsubscribes, so one
        // click handles one reply.
        StrongestKingSys.HeadIconName = Global.GetHeadIconNameById(HeroIconId_);
        UICityManager.Instance.DefenceRolesTip.SetTipsInformation(StrongestKingSys.Name, StrongestKingSys.HeadIconName, StrongestKingSys.PlayerRoles);
        StrongestKingSys.OnGetTeam -= SetTips;
    }
}
