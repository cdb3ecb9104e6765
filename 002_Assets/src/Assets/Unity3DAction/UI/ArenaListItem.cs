/*
 * Shows one opponent row in an arena ranking list and also acts as the formation source for
 * FormationPanel when that opponent is challenged. SetArenaListItemInformation stores the
 * RankInfo_ that the hero tip, GetEnemies and OnFormationFinished later read. Challenging needs
 * remaining arena time, and the item passes itself to FormationPanel. A confirmed formation then
 * enters the arena map against this opponent's rank.
 */
using UnityEngine;
using System.Linq;

public class ArenaListItem : IFormationPanel
{
    private UISprite HeadIcon_;
    private UILabel Name_;
    private UILabel PointLabel_;
    private UILabel RankingLabel_;

    private UIElements.UIBase Button_;

    private proto.RankInfo RankInfo_;

    /// <summary>
    /// Child paths are fixed under root. Each click handler is bound right after its UIBase is
    /// made, so the field ends up holding the Hero wrapper.
    /// </summary>
    public ArenaListItem(Transform root)
    {
        HeadIcon_ = root.FindChild("Hero/Icon").GetComponent<UISprite>();
        Name_ = root.FindChild("Name").GetComponent<UILabel>();
        PointLabel_ = root.FindChild("Point/Label").GetComponent<UILabel>();
        RankingLabel_ = root.FindChild("Ranking/Label").GetComponent<UILabel>();

        Button_ = new UIElements.UIBase(root.FindChild("OkButton"));
        Button_.SetClickTrigger(OnOkButtonClick);
        Button_ = new UIElements.UIBase(root.FindChild("Hero"));
        Button_.SetClickTrigger(OnHeroClick);
    }

    public void SetArenaListItemInformation(proto.RankInfo rankInfo)
    {
        RankInfo_ = rankInfo;
        Name_.text = rankInfo.name;
        RankingLabel_.text = rankInfo.rank.ToString();

        // Point is the sum of all defence role evaluations, e.g. 1200 + 800 + 500 gives 2500; with
        // no defence roles it stays 0.
        int Point = 0;
        for (int i = 0; i < rankInfo.defenceroles_size(); ++i)
        {
            Point += rankInfo.defenceroles(i).evaluation;
        }

        PointLabel_.text = Point.ToString();

        Global.SetSprite(HeadIcon_, Global.GetHeadIconNameByIdOrRandom(rankInfo.hid));
    }

    private void OnOkButtonClick()
    {
        // When ArenaSys.Time is zero or less, notice 3307 is shown and the formation panel does
        // not open.
        if (ArenaSys.Time <= 0)
        {
            Global.Instance.SetNotice(Global.GetSysNotice(3307));
            return;
        }
        // A row that was never filled does nothing on click.
        if (RankInfo_ != null)
        {
            if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.ArenaListItemOK, Name_.transform.parent.name))
            {
                return;
            }

            UIManager.ShowPanel<FormationPanel>(this);

            // The novice guide step starts only when the row's parent object is named "0".
            if (Name_.transform.parent.name == "0")
            {
                NoviceGuide.Instance.CheckNoviceGuide("Start", "Arena");
            }
        }
    }

    private void OnHeroClick()
    {
        if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.ArenaListItemHero, string.Empty))
        {
            return;
        }
        UICityManager.Instance.DefenceRolesTip.SetTipsInformation(RankInfo_);
    }

    #region 阵型

    public ClientRole[] GetRoles()
    {
        return ArenaSys.AllAttackRoles.Values.ToArray();
    }

    public Team GetEnemies()
    {
        Team team = new Team();
        // Needs RankInfo_ set. Each defence role is rebuilt as a ClientRole and placed at its own
        // battle_index.
        for (int i = 0; i < RankInfo_.defenceroles_size(); ++i)
        {
            ClientRole clientRole = new ClientRole();
            clientRole.ReadFromProto(RankInfo_.defenceroles(i));
            team.AddRole(RankInfo_.defenceroles(i).battle_index, clientRole);
        }
        return team;
    }

    public void SetBattleIndex(int roleindex, int battleindex)
    {
        PlayerSys.SetBattleIndex(PlayerSys.BattleType.Arena, roleindex, battleindex, -1);
    }

    public void SetBattleIndexAll(System.Collections.Generic.List<ClientRole> roles)
    {
        PlayerSys.SetBabbleIndexAll(PlayerSys.BattleType.Arena, roles, -1);
    }

    public void OnFormationFinished(bool ok)
    {
        if (ok)
        {
            // Enters the arena map with the opponent's rank and name, then records the enemy name
            // and the window to return to; cancelling only closes the panel.
            BattleSys.EnterMap(proto.MapReference.AreanMap.id, RankInfo_.rank, RankInfo_.name);
            ArenaSys.EnermyName = RankInfo_.name;
            Global.gLastWindType = LastWindowType.Arena;
        }
        else
        {
            UIManager.ClosePanel<FormationPanel>();
        }
    }

    /// <summary>
    /// No role counts as dead in an arena formation.
    /// </summary>
    public bool Dead(ClientRole role)
    {
        return false;
    }

    public bool Battle(ClientRole role)
    {
        return role.IsOnBattle();
    }

    public bool ShowBar()
    {
        return false;
    }

    public BattleType GetBattleType()
    {
        return BattleType.Arena;
    }

    /// <summary>
    /// Arena battles have no map or section reference, so both return null.
    /// </summary>
    public proto.MapReference MapReference()
    {
        return null;
    }

    public proto.SectionReference SectionReference()
    {
        return null;
    }

    public bool ShowFightText()
    {
        return false;
    }

    #endregion
}
