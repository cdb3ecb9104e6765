using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UIElements;
using proto;

/// <summary>
/// 深渊回廊: 选层页(UIRoleInAbysmSelect), 层内据点页(UIRoleInAbysmMain, 选难度), 关卡提示(奖励, 推荐战力, 挑战);
/// 第一次挑战某层先锁定该层, 深渊英雄的血量怒气跨战斗保留
/// </summary>
public class AbysmPanel : UIPanelBehaviour, IFormationPanel
{
    public enum TipsType
    {
        FromMap,                // 点据点的难度
    }

    private const int MAX_LAYER = 10;
    private const int MAX_HOLD = 5;
    private const int REWARD_COUNT = 4;

    public static AbysmPanel instance { get; private set; }

    private GameObject Select_;
    private readonly List<UIRoleInAbysmSelect> Layers_ = new List<UIRoleInAbysmSelect>();
    private readonly List<GameObject> LayerGos_ = new List<GameObject>();
    private List<SectionReference> LayerSections_ = new List<SectionReference>();

    private GameObject Main_;
    private readonly List<UIRoleInAbysmMain> Holds_ = new List<UIRoleInAbysmMain>();
    private UIBase FirstAwardButton_;
    private int CurLayer_ = -1;

    private GameObject Tips_;
    private UILabel TipsName_;
    private UILabel TipsPower_;
    private readonly List<UIItem> TipsRewards_ = new List<UIItem>();
    private AbysmHoldState TipsHold_;
    private MapReference TipsMap_;

    protected override void OnAwake()
    {
        instance = this;
        Transform tran = EventReceiver_.transform;

        Select_ = tran.FindChild("Select").gameObject;
        for (int i = 0; i < MAX_LAYER; i++)
        {
            Transform layer = Select_.transform.FindChild("Layers/" + i);
            Layers_.Add(new UIRoleInAbysmSelect(layer));
            LayerGos_.Add(layer.gameObject);
        }
        UIBase button = new UIBase(Select_.transform.FindChild("CloseButton"));
        button.SetClickTrigger(OnCloseClick);
        button = new UIBase(Select_.transform.FindChild("StoreButton"));
        button.SetClickTrigger(OnStoreClick);

        Main_ = tran.FindChild("Main").gameObject;
        for (int i = 0; i < MAX_HOLD; i++)
        {
            Holds_.Add(new UIRoleInAbysmMain(Main_.transform.FindChild("Holds/" + i)));
        }
        button = new UIBase(Main_.transform.FindChild("BackButton"));
        button.SetClickTrigger(OnBackClick);
        FirstAwardButton_ = new UIBase(Main_.transform.FindChild("FirstAwardButton"));
        FirstAwardButton_.SetClickTrigger(OnFirstAwardClick);

        Tips_ = tran.FindChild("Tips").gameObject;
        TipsName_ = Tips_.transform.FindChild("Name").GetComponent<UILabel>();
        TipsPower_ = Tips_.transform.FindChild("Power").GetComponent<UILabel>();
        for (int i = 0; i < REWARD_COUNT; i++)
        {
            TipsRewards_.Add(new UIItem(Tips_.transform.FindChild("Rewards/" + i)));
        }
        button = new UIBase(Tips_.transform.FindChild("FightButton"));
        button.SetClickTrigger(OnFightClick);
        button = new UIBase(Tips_.transform.FindChild("CloseButton"));
        button.SetClickTrigger(OnTipsCloseClick);

        // 深渊的层(深渊类型的章节, 按层数排)
        LayerSections_ = GlobalConfig.GetAbysmSectionReference().Values.ToList();
        LayerSections_.Sort((s1, s2) => s1.section_index - s2.section_index);
    }

    protected override void OnShow(params object[] args)
    {
        // 已锁定的层直接进入
        if (AbysmSys.LockSectionId != -1 && AbysmSys.SectionStateList.ContainsKey(AbysmSys.LockSectionId))
        {
            showMainPanel(AbysmSys.LockSectionId);
        }
        else
        {
            ShowSelectPanel();
        }
    }

    protected override void OnReShow()
    {
        if (Main_.activeSelf)
        {
            showMainPanel(CurLayer_);
        }
        else
        {
            ShowSelectPanel();
        }
    }

    protected override void OnRegEvent()
    {
        AbysmSys.EventOnChoice += AbysmSys_EventOnChoice;
        AbysmSys.EventOnFirstAward += AbysmSys_EventOnFirstAward;
    }

    protected override void OnUnregEvent()
    {
        AbysmSys.EventOnChoice -= AbysmSys_EventOnChoice;
        AbysmSys.EventOnFirstAward -= AbysmSys_EventOnFirstAward;
    }

    private void ShowSelectPanel()
    {
        Main_.SetActive(false);
        Tips_.SetActive(false);
        Select_.SetActive(true);
        for (int i = 0; i < MAX_LAYER; i++)
        {
            LayerGos_[i].SetActive(i < LayerSections_.Count);
            if (i < LayerSections_.Count)
            {
                Layers_[i].SetInformation(LayerSections_[i]);
            }
        }
    }

    /// <summary>
    /// 进入某一层
    /// </summary>
    public void showMainPanel(int sectionId)
    {
        CurLayer_ = sectionId;
        Select_.SetActive(false);
        Tips_.SetActive(false);
        Main_.SetActive(true);

        List<AbysmHoldState> holds = AbysmSys.Sort(sectionId);
        for (int i = 0; i < MAX_HOLD; i++)
        {
            if (i < holds.Count)
            {
                Holds_[i].SetInformation(holds[i]);
            }
            else
            {
                Holds_[i].SetActive(false);
            }
        }

        AbysmSectionState layer = AbysmSys.SectionStateList[sectionId];
        FirstAwardButton_.SetActive(!layer.firstaward && holds.Count > 0 && holds.All(h => h.state == (int)SectionState.SECTION_STATE_PASSED));
    }

    public void SetAllDifficultAndTipsNotActive()
    {
        foreach (UIRoleInAbysmMain hold in Holds_)
        {
            hold.SetDifficultActive(false);
        }
        Tips_.SetActive(false);
    }

    /// <summary>
    /// 显示选中难度的关卡: 名字, 推荐战力, 奖励
    /// </summary>
    public void SetTips(TipsType type, AbysmHoldState hold, int difficultIndex)
    {
        TipsHold_ = hold;
        TipsMap_ = AbysmSys.GetMaprefBySectionIdAndDefficult(hold.refid, difficultIndex);
        Tips_.SetActive(true);

        TipsName_.text = TipsMap_.name;
        TipsPower_.text = Global.GetSysNotice(400111) + TipsMap_.recommend;

        List<MapRewardReference> rewards = GlobalConfig.GetMapRewardReferenceByMapID(TipsMap_.id) ?? new List<MapRewardReference>();
        List<ItemReference> items = new List<ItemReference>();
        foreach (MapRewardReference reward in rewards)
        {
            if (reward.prize_type == (int)PrizeType.ITEM && items.Count < REWARD_COUNT)
            {
                items.Add(GlobalConfig.GetItemReference(reward.refid));
            }
        }
        for (int i = 0; i < REWARD_COUNT; i++)
        {
            TipsRewards_[i].SetActive(i < items.Count);
            if (i < items.Count)
            {
                TipsRewards_[i].SetItem(items[i]);
            }
        }
    }

    private void OnFightClick()
    {
        if (AbysmSys.LockSectionId != CurLayer_)
        {
            // 先锁定这一层, 锁定成功(EventOnChoice)后再布阵
            UINotice.Instance.SetAbysmFightNotice(CurLayer_);
            return;
        }
        UIManager.ShowPanel<FormationPanel>(new object[] { this });
    }

    private void AbysmSys_EventOnChoice()
    {
        showMainPanel(CurLayer_);
        UIManager.ShowPanel<FormationPanel>(new object[] { this });
    }

    private void OnFirstAwardClick()
    {
        AbysmSys.SendGetFirstAward(CurLayer_);
    }

    private void AbysmSys_EventOnFirstAward()
    {
        FirstAwardButton_.SetActive(false);
    }

    private void OnTipsCloseClick()
    {
        SetAllDifficultAndTipsNotActive();
    }

    private void OnBackClick()
    {
        ShowSelectPanel();
    }

    private void OnStoreClick()
    {
        UIManager.ShowPanel<AbysmStorePanel>();
    }

    private void OnCloseClick()
    {
        UIManager.ClosePanel<AbysmPanel>(true);
    }

    #region IFormationPanel
    public ClientRole[] GetRoles()
    {
        return AbysmSys.Roles.Values.ToArray();
    }

    public Team GetEnemies()
    {
        return TipsMap_.GetTeamOfDungeon();
    }

    public void SetBattleIndex(int roleindex, int battleindex)
    {
        PlayerSys.SetBattleIndex((int)C2SSetBattleIndex.OperatType.Abysim_Setup, roleindex, battleindex, -1);
    }

    public void SetBattleIndexAll(List<ClientRole> roles)
    {
        PlayerSys.SetBabbleIndexAll((int)C2SSetBattleIndex.OperatType.Abysim_SetupAll, roles, -1);
    }

    public void OnFormationFinished(bool ok)
    {
        if (ok)
        {
            if (PlayerSys.IsBattleListEmpty(AbysmSys.BattleRoles))
            {
                Global.Instance.SetSysNotice(500152);
                return;
            }
            Global.gLastWindType = LastWindowType.Abysm;
            BattleSys.EnterMap(TipsMap_.id);
        }
        else
        {
            UIManager.ClosePanel<FormationPanel>();
        }
    }

    public bool Dead(ClientRole role)
    {
        return role.IsDead();
    }

    public bool Battle(ClientRole role)
    {
        return role.IsOnBattle();
    }

    public bool ShowBar()
    {
        return true;
    }

    public BattleType GetBattleType()
    {
        return BattleType.Absysm;
    }

    public MapReference MapReference()
    {
        return TipsMap_;
    }

    public SectionReference SectionReference()
    {
        return GlobalConfig.GetSectionReference(TipsHold_.refid);
    }

    public bool ShowFightText()
    {
        return false;
    }
    #endregion
}
