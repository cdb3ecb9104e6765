using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UIElements;
using proto;

/// <summary>
/// 竞技场: 我的排名/历史最高/防守战力/剩余挑战次数, 可挑战的对手(ArenaListItem), 防守阵容设置,
/// 排行榜(点头像看对方防守阵容)与战报
/// </summary>
public class ArenaPanel : UIPanelBehaviour, IFormationPanel
{
    private const int CHALLENGER_COUNT = 5;
    private const int RANK_COUNT = 10;
    private const int RECORD_COUNT = 5;
    private const int DAILY_TIMES = 5;

    public static ArenaPanel Instance { get; private set; }

    private GameObject Main_;
    private UILabel Rank_;
    private UILabel HistoryRank_;
    private UILabel Power_;
    private UILabel Times_;
    private UILabel Coin_;
    private readonly List<ArenaListItem> Challengers_ = new List<ArenaListItem>();
    private readonly List<GameObject> ChallengerGos_ = new List<GameObject>();

    private GameObject RankList_;
    private readonly List<UIBase> RankRows_ = new List<UIBase>();

    private GameObject Record_;
    private readonly List<UILabel> RecordRows_ = new List<UILabel>();

    protected override void OnAwake()
    {
        Instance = this;
        Transform tran = EventReceiver_.transform;

        Main_ = tran.FindChild("Main").gameObject;
        Transform main = Main_.transform;
        Rank_ = main.FindChild("Rank").GetComponent<UILabel>();
        HistoryRank_ = main.FindChild("HistoryRank").GetComponent<UILabel>();
        Power_ = main.FindChild("Power").GetComponent<UILabel>();
        Times_ = main.FindChild("Times").GetComponent<UILabel>();
        Coin_ = main.FindChild("Coin").GetComponent<UILabel>();
        for (int i = 0; i < CHALLENGER_COUNT; i++)
        {
            Transform row = main.FindChild("Challengers/" + i);
            Challengers_.Add(new ArenaListItem(row));
            ChallengerGos_.Add(row.gameObject);
        }

        UIBase button = new UIBase(main.FindChild("DefenceButton"));
        button.SetClickTrigger(OnDefenceClick);
        button = new UIBase(main.FindChild("RankButton"));
        button.SetClickTrigger(OnRankClick);
        button = new UIBase(main.FindChild("RecordButton"));
        button.SetClickTrigger(OnRecordClick);
        button = new UIBase(main.FindChild("ResetButton"));
        button.SetClickTrigger(OnResetClick);
        button = new UIBase(main.FindChild("CloseButton"));
        button.SetClickTrigger(OnCloseClick);

        RankList_ = tran.FindChild("RankList").gameObject;
        for (int i = 0; i < RANK_COUNT; i++)
        {
            UIBase row = new UIBase(RankList_.transform.FindChild("List/" + i));
            row.SetIndex(i);
            row.SetClickTrigger(OnRankRowClick);
            RankRows_.Add(row);
        }
        button = new UIBase(RankList_.transform.FindChild("CloseButton"));
        button.SetClickTrigger(OnBackToMain);

        Record_ = tran.FindChild("Record").gameObject;
        for (int i = 0; i < RECORD_COUNT; i++)
        {
            RecordRows_.Add(Record_.transform.FindChild("List/" + i).GetComponent<UILabel>());
        }
        button = new UIBase(Record_.transform.FindChild("CloseButton"));
        button.SetClickTrigger(OnBackToMain);
    }

    protected override void OnShow(params object[] args)
    {
        OnBackToMain();
        UpdateMain();
        UpdateChallengers(ArenaSys.ArenaList);
        ArenaSys.SendGetArenaStateMsg();
        ArenaSys.SendGetArenaList();
    }

    protected override void OnReShow()
    {
        UpdateMain();
    }

    protected override void OnRegEvent()
    {
        ArenaSys.EventOnArenaState += ArenaSys_EventOnArenaState;
        ArenaSys.EventOnArenaList += UpdateChallengers;
        ArenaSys.EventOnRankList += ArenaSys_EventOnRankList;
        ArenaSys.EventOnRankListInformation += ArenaSys_EventOnRankListInformation;
        PlayerSys.EventBattleIndexChanged += PlayerSys_EventBattleIndexChanged;
        PlayerSys.EventOnConsumptionSuccess += PlayerSys_EventOnConsumptionSuccess;
    }

    protected override void OnUnregEvent()
    {
        ArenaSys.EventOnArenaState -= ArenaSys_EventOnArenaState;
        ArenaSys.EventOnArenaList -= UpdateChallengers;
        ArenaSys.EventOnRankList -= ArenaSys_EventOnRankList;
        ArenaSys.EventOnRankListInformation -= ArenaSys_EventOnRankListInformation;
        PlayerSys.EventBattleIndexChanged -= PlayerSys_EventBattleIndexChanged;
        PlayerSys.EventOnConsumptionSuccess -= PlayerSys_EventOnConsumptionSuccess;
    }

    private void UpdateMain()
    {
        Rank_.text = ArenaSys.NowRank.ToString();
        HistoryRank_.text = ArenaSys.HistoryRank.ToString();
        Power_.text = ArenaSys.DefensePower.ToString();
        Times_.text = ArenaSys.Time + "/" + DAILY_TIMES;
        Coin_.text = ArenaSys.ArenaCoin.ToString();
    }

    private void UpdateChallengers(List<RankInfo> list)
    {
        for (int i = 0; i < CHALLENGER_COUNT; i++)
        {
            ChallengerGos_[i].SetActive(i < list.Count);
            if (i < list.Count)
            {
                Challengers_[i].SetArenaListItemInformation(list[i]);
            }
        }
    }

    private void ArenaSys_EventOnArenaState(S2CArenaState msg)
    {
        UpdateMain();
        UpdateRecords();
    }

    private void ArenaSys_EventOnRankList(S2CTopRankList msg)
    {
        for (int i = 0; i < RANK_COUNT; i++)
        {
            UIBase row = RankRows_[i];
            row.SetActive(i < ArenaSys.RankInfos.Count);
            if (i >= ArenaSys.RankInfos.Count)
                continue;

            RankInfo info = ArenaSys.RankInfos[i];
            row.RootTransform.FindChild("Rank").GetComponent<UILabel>().text = info.rank.ToString();
            row.RootTransform.FindChild("Name").GetComponent<UILabel>().text = info.name;
            Global.SetSprite(row.RootTransform.FindChild("Head/Icon").GetComponent<UISprite>(), Global.GetHeadIconNameByIdOrRandom(info.hid));
        }
    }

    private void ArenaSys_EventOnRankListInformation(S2CTopRankList msg)
    {
        if (msg.list_size() > 0)
        {
            UICityManager.Instance.DefenceRolesTip.SetTipsInformation(msg.list(0));
        }
    }

    private void UpdateRecords()
    {
        for (int i = 0; i < RECORD_COUNT; i++)
        {
            RecordRows_[i].gameObject.SetActive(i < ArenaSys.Records.Count);
            if (i < ArenaSys.Records.Count)
            {
                ArenaRecord record = ArenaSys.Records[i];
                RecordRows_[i].text = record.rank_before + " -> " + record.rank_after;
            }
        }
    }

    private void PlayerSys_EventBattleIndexChanged(int opType, int roleIndex, int oldBattleIndex, int newBattleIndex)
    {
        if (opType == (int)C2SSetBattleIndex.OperatType.Arena_NormalDefen_Setup)
        {
            Power_.text = ArenaSys.DefensePower.ToString();
        }
    }

    private void PlayerSys_EventOnConsumptionSuccess(S2CConsumption msg)
    {
        if (msg.success && msg.maintype == (int)C2SConsumption.MainType.Arena)
        {
            ArenaSys.SendGetArenaStateMsg();
        }
    }

    private void OnDefenceClick()
    {
        if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.ArenaPanel))
            return;

        UIManager.ShowPanel<FormationPanel>(new object[] { this });
    }

    private void OnRankClick()
    {
        Main_.SetActive(false);
        RankList_.SetActive(true);
        ArenaSys.SendGetTopRankList();
    }

    private void OnRankRowClick()
    {
        ArenaSys.GetTopRankList(ArenaSys.RankInfos[UIBase.Current.Index].rank);
    }

    private void OnRecordClick()
    {
        Main_.SetActive(false);
        Record_.SetActive(true);
        UpdateRecords();
    }

    private void OnBackToMain()
    {
        RankList_.SetActive(false);
        Record_.SetActive(false);
        Main_.SetActive(true);
    }

    private void OnResetClick()
    {
        if (ArenaSys.Time > 0)
            return;

        UINotice.Instance.SetArenaConsumptionNotice(C2SConsumption.MainType.Arena, ArenaSys.ResetTimes + 1);
    }

    private void OnCloseClick()
    {
        if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.ArenaPanel))
            return;

        UIManager.ClosePanel<ArenaPanel>(true);
    }

    #region 防守阵容
    public ClientRole[] GetRoles()
    {
        return ArenaSys.AllDefenceRoles.Values.ToArray();
    }

    public Team GetEnemies()
    {
        return null;
    }

    public void SetBattleIndex(int roleindex, int battleindex)
    {
        PlayerSys.SetBattleIndex((int)C2SSetBattleIndex.OperatType.Arena_NormalDefen_Setup, roleindex, battleindex, -1);
    }

    public void SetBattleIndexAll(List<ClientRole> roles)
    {
        PlayerSys.SetBabbleIndexAll((int)C2SSetBattleIndex.OperatType.Arena_NormalDefen_Setup_ALL, roles, -1);
    }

    public void OnFormationFinished(bool ok)
    {
        UIManager.ClosePanel<FormationPanel>();
        UpdateMain();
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
        return BattleType.Unknow;
    }

    public MapReference MapReference()
    {
        return null;
    }

    public SectionReference SectionReference()
    {
        return null;
    }

    public bool ShowFightText()
    {
        return false;
    }
    #endregion
}
