using System.Collections.Generic;
using UIElements;
using UnityEngine;

/// <summary>
/// 点击其他玩家头像时显示的防守阵容: 头像, 名字, 5个上阵英雄与总战力
/// </summary>
public class DefenceRolesTips : MonoBehaviour
{
    private const int ROLE_COUNT = 5;

    private UISprite HeadIcon_;
    private UILabel Name_;
    private UILabel Power_;
    private readonly UIRole[] Roles_ = new UIRole[ROLE_COUNT];

    void Awake()
    {
        HeadIcon_ = transform.FindChild("Head/Icon").GetComponent<UISprite>();
        Name_ = transform.FindChild("Name").GetComponent<UILabel>();
        Power_ = transform.FindChild("Power").GetComponent<UILabel>();
        for (int i = 0; i < ROLE_COUNT; i++)
        {
            Roles_[i] = new UIRole(transform.FindChild("Roles/" + i));
        }

        UIBase closeButton = new UIBase(transform.FindChild("Background"));
        closeButton.SetClickTrigger(OnCloseClick);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// 竞技场对手
    /// </summary>
    public void SetTipsInformation(proto.RankInfo rankInfo)
    {
        List<ClientRole> roles = new List<ClientRole>();
        for (int i = 0; i < rankInfo.defenceroles_size(); ++i)
        {
            ClientRole role = new ClientRole();
            role.ReadFromProto(rankInfo.defenceroles(i));
            roles.Add(role);
        }
        SetTipsInformation(rankInfo.name, Global.GetHeadIconNameByIdOrRandom(rankInfo.hid), roles);
    }

    public void SetTipsInformation(string name, string headIconName, IList<ClientRole> roles)
    {
        Name_.text = name;
        Global.SetSprite(HeadIcon_, headIconName);

        int power = 0;
        for (int i = 0; i < ROLE_COUNT; i++)
        {
            ClientRole role = i < roles.Count ? roles[i] : null;
            Roles_[i].SetActive(role != null);
            if (role == null)
                continue;

            Roles_[i].SetRole(role);
            Roles_[i].SetStarPosition(role, -36, 8f);
            power += role.Power;
        }
        Power_.text = Global.GetSysNotice(400001) + "：" + power;

        gameObject.SetActive(true);
    }

    private void OnCloseClick()
    {
        gameObject.SetActive(false);
    }
}
