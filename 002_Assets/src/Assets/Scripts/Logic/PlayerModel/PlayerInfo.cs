using System;
using System.Collections.Generic;
using proto;

/// <summary>
/// 玩家账号数据：登录时由 PlayerSys 从 S2CLogin 的 Player 快照填入，之后随各消息更新。
/// </summary>
public class PlayerInfo
{
    public static readonly PlayerInfo Instance = new PlayerInfo();

    public const int MAX_ROLE_COUNT = 999;      // 英雄库容量（按 role_index 存放）
    public const int BATTLE_ROLE_COUNT = 5;     // 阵型人数

    // 服务器时间每秒走一次（登录成功后启动，换账号不重建）
    public readonly System.Timers.Timer Timer = new System.Timers.Timer();

    // 基本信息
    public string Name;
    public int Sn;
    public int Level;
    public int Exp;
    public int Energy;
    public int HeroPoint;
    public int Merit;
    public int Camp;
    public int HeadIconId;
    public int VipLevel;
    public bool PlayCG;
    public bool VerifyPhone;
    public bool PvpLock;
    public int Changenametimes;
    public Def.QQOpenInfo QQInfo;
    public int before_level;
    public int before_energy;

    // 英雄与地图
    public ClientRole[] Roles;
    public ClientRole[] BattleRoles;
    public SortedDictionary<int, MapInfo> MapList;
    public S2CMapAward MapAward;
    public List<WaitOpenMap> WaitOpenMaps;
    public List<int> SectionAwardStateList;

    // 设置、邮件、计时
    public Dictionary<string, string> custom_setting_list;
    public Dictionary<int, Mail> mail_list;
    public Dictionary<int, DateTime> tickList;         // TickType -> 下次时间
    public S2CNotice notice;

    // 充值与 VIP
    public int total_deposit;
    public int depositbyitem;
    public int total_consumption;
    public uint AllFirstMask;
    public DateTime next_vip_daily_prize_tick;
    public Dictionary<int, int> vip_levelup_prize_history;
    public int login_prize_history;
    public int login_vipprize_history;
    public List<int> levelup_prize_history;
    public List<int> energy_daily_prize_time;
    public DateTime monthlyCardExprieTime;
    public bool isGetMonthlycardaward;
    public bool isGetFirstDepositaward;
    public List<RechargeItem> AllProductList;
    public List<string> RechargeIds;

    // 购买次数
    public int buy_gold_times;
    public int buy_energy_times;
    public int buy_adenergy_times;
    public int buy_pillage_times;
    public int reset_challenge_map_count;
    public List<BuyHistory> buyHistoryList;
    public List<BuyGoldHistory> BuyGoldHistories;

    // 抽卡、聚宝盆、酒馆
    public bool IsBestDraw;
    public int SpeicalDrawCount;
    public int HeroCallTimes_Gold;
    public int HeroCallTimes_Coin;
    public int Herocalltimes_Gold_Nofree;
    public int OpenMagicTimes;
    public List<Magic> treasuryList;
    public DateTime Tavern_Refresh_Time;
    public List<TavernHero> TavernHeroList;
    public int preview_refid;
    public int skill_point;

    // 冒险、图鉴、商店
    public int Adventure_Energy;
    public int Adventure_Progress;
    public List<int> PlaceStatusList;
    public List<AdventureFightEvent> AdventureFightEventList;
    public List<IllustrateItem> IllustrateItem;
    public List<StoreItem> StoreItemList;
    public List<MallItem> restrictionShopList;
    public int FastHarvest;

    // 活动
    public int Activity_Point;
    public List<ActivityState> ActivityList;
    public List<ActivityState> activityStateList;
    public List<M2SActivity> activityList;
    public List<NGSActivity> NGSActivityList;

    // 竞技场、掠夺
    public int ArenaRank;
    public int pillage_piont;
    public bool today_rank_award;
    public int yesterdaySelfRank;
    public int todaySelfRank;
    public List<RankInfo> rankList;
    public List<RankInfo> toprankList;
    public List<ArenaRecord> recordList;

    private PlayerInfo()
    {
        Init();
    }

    /// <summary>
    /// 清空账号数据（登录、换账号时）
    /// </summary>
    public void Init()
    {
        Name = string.Empty;
        Sn = 0;
        Level = 0;
        Exp = 0;
        Energy = 0;
        HeroPoint = 0;
        Merit = 0;
        Camp = 0;
        HeadIconId = 0;
        VipLevel = 0;
        PlayCG = false;
        VerifyPhone = false;
        PvpLock = false;
        Changenametimes = 0;
        QQInfo = null;
        before_level = 0;
        before_energy = 0;

        Roles = new ClientRole[MAX_ROLE_COUNT];
        BattleRoles = new ClientRole[BATTLE_ROLE_COUNT];
        MapList = new SortedDictionary<int, MapInfo>();
        MapAward = null;
        WaitOpenMaps = new List<WaitOpenMap>();
        SectionAwardStateList = new List<int>();

        custom_setting_list = new Dictionary<string, string>();
        mail_list = new Dictionary<int, Mail>();
        tickList = new Dictionary<int, DateTime>();
        notice = null;

        total_deposit = 0;
        depositbyitem = 0;
        total_consumption = 0;
        AllFirstMask = 0;
        next_vip_daily_prize_tick = new DateTime(1970, 1, 1);
        vip_levelup_prize_history = new Dictionary<int, int>();
        login_prize_history = 0;
        login_vipprize_history = 0;
        levelup_prize_history = new List<int>();
        energy_daily_prize_time = new List<int>();
        monthlyCardExprieTime = new DateTime(1970, 1, 1);
        isGetMonthlycardaward = false;
        isGetFirstDepositaward = false;
        AllProductList = new List<RechargeItem>();
        RechargeIds = new List<string>();

        buy_gold_times = 0;
        buy_energy_times = 0;
        buy_adenergy_times = 0;
        buy_pillage_times = 0;
        reset_challenge_map_count = 0;
        buyHistoryList = new List<BuyHistory>();
        BuyGoldHistories = new List<BuyGoldHistory>();

        IsBestDraw = false;
        SpeicalDrawCount = 0;
        HeroCallTimes_Gold = 0;
        HeroCallTimes_Coin = 0;
        Herocalltimes_Gold_Nofree = 0;
        OpenMagicTimes = 0;
        treasuryList = new List<Magic>();
        Tavern_Refresh_Time = new DateTime(1970, 1, 1);
        TavernHeroList = new List<TavernHero>();
        preview_refid = 0;
        skill_point = 0;

        Adventure_Energy = 0;
        Adventure_Progress = 0;
        PlaceStatusList = new List<int>();
        AdventureFightEventList = new List<AdventureFightEvent>();
        IllustrateItem = new List<IllustrateItem>();
        StoreItemList = new List<StoreItem>();
        restrictionShopList = new List<MallItem>();
        FastHarvest = 0;

        Activity_Point = 0;
        ActivityList = new List<ActivityState>();
        activityStateList = new List<ActivityState>();
        activityList = new List<M2SActivity>();
        NGSActivityList = new List<NGSActivity>();

        ArenaRank = 0;
        pillage_piont = 0;
        today_rank_award = false;
        yesterdaySelfRank = 0;
        todaySelfRank = 0;
        rankList = new List<RankInfo>();
        toprankList = new List<RankInfo>();
        recordList = new List<ArenaRecord>();
    }
}
