using System.Collections.Generic;
using UnityEngine;
using proto;
using UIElements;

/// <summary>
/// 怪物挑战页选中关卡的信息: 关卡名, 星级, 体力消耗, 敌方阵容, 掉落; 挑战进入布阵; 三星关卡可扫荡
/// </summary>
public class Monsterinformation : MonoBehaviour, IFormationPanel
{
    private const int MONSTER_COUNT = 5;
    private const int REWARD_COUNT = 4;

    private UILabel Name_;
    private UILabel Energy_;
    private UIStars Stars_;
    private readonly UIRole[] Monsters_ = new UIRole[MONSTER_COUNT];
    private readonly List<UIItem> Rewards_ = new List<UIItem>();
    private readonly List<ItemReference> RewardItems_ = new List<ItemReference>();
    private MapReference Map_;
    private UIBase WipeOutButton_;

    void Awake()
    {
        Name_ = transform.FindChild("Name").GetComponent<UILabel>();
        Energy_ = transform.FindChild("Energy").GetComponent<UILabel>();
        Stars_ = new UIStars(transform.FindChild("Stars"), 3);
        for (int i = 0; i < MONSTER_COUNT; i++)
        {
            Monsters_[i] = new UIRole(transform.FindChild("Monsters/" + i));
        }
        for (int i = 0; i < REWARD_COUNT; i++)
        {
            UIItem item = new UIItem(transform.FindChild("Rewards/" + i));
            item.SetIndex(i);
            item.SetPressTrigger(OnRewardPress);
            item.SetReleaseTrigger(OnRewardRelease);
            Rewards_.Add(item);
        }

        UIBase button = new UIBase(transform.FindChild("FightButton"));
        button.SetClickTrigger(OnFightClick);
        button = new UIBase(transform.FindChild("CloseButton"));
        button.SetClickTrigger(OnCloseClick);
        WipeOutButton_ = new UIBase(transform.FindChild("WipeOutButton"));
        WipeOutButton_.SetClickTrigger(OnWipeOutClick);
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SetInformation(MapReference map)
    {
        Map_ = map;
        SetActive(true);

        Name_.text = map.name;
        Energy_.text = string.Format(Global.GetSysNotice(500140), map.energy_cost);
        MapInfo mapInfo = PlayerSys.GetMap(map.id);
        Stars_.SetStar(mapInfo != null ? mapInfo.Score : 0);
        WipeOutButton_.SetActive(mapInfo != null && mapInfo.Score == 3);

        Team team = map.GetTeamOfDungeon();
        for (int i = 0; i < MONSTER_COUNT; i++)
        {
            ClientRole monster = team.Roles[i];
            Monsters_[i].SetActive(monster != null);
            if (monster != null)
            {
                Monsters_[i].SetRole(monster);
            }
        }

        RewardItems_.Clear();
        List<MapRewardReference> rewards = GlobalConfig.GetMapRewardReferenceByMapID(map.id);
        if (rewards != null)
        {
            foreach (MapRewardReference reward in rewards)
            {
                ItemReference item = reward.prize_type == (int)PrizeType.ITEM && reward.show_on_client ? GlobalConfig.GetItemReference(reward.refid) : null;
                if (item != null && RewardItems_.Count < REWARD_COUNT)
                {
                    RewardItems_.Add(item);
                }
            }
        }
        for (int i = 0; i < REWARD_COUNT; i++)
        {
            Rewards_[i].SetActive(i < RewardItems_.Count);
            if (i < RewardItems_.Count)
            {
                Rewards_[i].SetItem(RewardItems_[i]);
            }
        }
    }

    private void OnRewardPress()
    {
        UICityManager.Instance.TipNotice.SetItem(RewardItems_[UIBase.Current.Index]);
        UICityManager.Instance.TipNotice.SetFrameActive(true);
        UICityManager.Instance.TipNotice.SetGoldActive(true);
        UICityManager.Instance.TipNotice.SetBackground();
        UICityManager.Instance.TipNotice.SetPosition(new Vector3(UIEventTrigger.current.transform.position.x, UIEventTrigger.current.transform.position.y + (UICityManager.Instance.TipNotice.CommentPrintedSize() / 22f - 1f) * 0.06f + 0.4f, 0f));
        UICityManager.Instance.TipNotice.SetActive(true);
    }

    private void OnRewardRelease()
    {
        UICityManager.Instance.TipNotice.SetActive(false);
    }

    private void OnFightClick()
    {
        if (PlayerSys.GetEnergy() < Map_.energy_cost)
        {
            Global.ShowBuyEnergyNotice();
            return;
        }
        UIManager.ShowPanel<FormationPanel>(new object[] { this });
    }

    private void OnWipeOutClick()
    {
        UIManager.ShowPanel<WipeOut>(Map_);
    }

    private void OnCloseClick()
    {
        SetActive(false);
    }

    #region IFormationPanel
    public ClientRole[] GetRoles()
    {
        return PlayerSys.GetAllRoles();
    }

    public Team GetEnemies()
    {
        return Map_.GetTeamOfDungeon();
    }

    public void SetBattleIndex(int roleindex, int battleindex)
    {
        PlayerSys.SetBattleIndex(1, roleindex, battleindex, -1);
    }

    public void SetBattleIndexAll(List<ClientRole> roles)
    {
        PlayerSys.SetBabbleIndexAll(21, roles, -1);
    }

    public void OnFormationFinished(bool ok)
    {
        if (ok)
        {
            if (PlayerSys.IsBattleListEmpty(PlayerSys.GetBattleList()))
            {
                Global.Instance.SetSysNotice(500152);
                return;
            }
            Global.SaveSection(Map_.section, Vector3.zero);
            Global.gLastWindType = LastWindowType.Dungeon;
            BattleSys.EnterMap(Map_.id);
        }
        else
        {
            UIManager.ClosePanel<FormationPanel>(true);
        }
    }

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
        return BattleType.Normal;
    }

    public MapReference MapReference()
    {
        return Map_;
    }

    public SectionReference SectionReference()
    {
        return GlobalConfig.GetSectionReference(Map_.section);
    }

    public bool ShowFightText()
    {
        return false;
    }
    #endregion
}
