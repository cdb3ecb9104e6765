using System;
using System.Collections.Generic;
using proto;

/// <summary>
/// 最强王者(地苑争霸)。
/// 平日：每天 3 次匹配挑战，赢得争霸点(Points)与积分(Score)。
/// 周日：32 强分 A~D 四组淘汰(进程 1~3)，四强(进程 4)与决赛(进程 5)决出王者，进程 6 为当天结束。
/// 每轮开始后有 60 秒可出战；每次查询的回应带有下一轮(或当前轮)开始的时间 time。
/// </summary>
public static class StrongestKingSys
{
    const int SKingRankSendId = 230;
    const int SKingRankRecvId = 231;
    const int SKingPvPType = 2;         // PVPManager.PvPType：最强王者
    const int MaxBattleNum = 5;
    const int NotInBattle = -1;
    const int TIME_FRAGMENT_NUM = 5;    // 周日争霸的轮数
    const int FightSeconds = 60;        // 每轮可出战的时间

    public enum NowTimeStatus
    {
        NotSunday,          // 非争霸日
        OpenTimeBefore,     // 争霸日，第一轮开始前
        PrepareToFight,     // 两轮之间
        Fighting,           // 本轮可出战
        OverOpenTime,       // 当天争霸结束
    }

    public enum SpanTimeType
    {
        ToBegin,            // 到本轮开始
        BeginToEnd,         // 到本轮出战结束
    }

    public static int Points;
    public static int Score;
    public static int Times;
    public static int AllTimes;
    public static int WinTimes;
    public static int BestRank;
    public static int YesterdayRank;
    public static int StoreResetTimes;
    public static StoreItem[] StoreItems = new StoreItem[0];

    // 争霸阵容：玩家英雄的副本，BattleIndex 为在争霸阵型中的位置
    public static List<ClientRole> AllRoles = new List<ClientRole>();
    public static ClientRole[] BattleRoles = new ClientRole[MaxBattleNum];
    static Dictionary<int, int> TeamIndexes_ = new Dictionary<int, int>();     // 英雄 id -> 阵型位置

    // 查询的玩家与服务器给出的时间(下一轮开始)
    public static string Name = string.Empty;
    public static string HeadIconName = string.Empty;
    public static int time;

    // 本周争霸
    public static int Process;
    public static GroupRecord GroupA;
    public static GroupRecord GroupB;
    public static GroupRecord GroupC;
    public static GroupRecord GroupD;
    public static List<SKingFightRecord> Records4to2 = new List<SKingFightRecord>();
    public static SKingFightRecord Records2to1;

    // 上周前四(名次 -> 玩家)、32 进 16 的玩家、查询的玩家阵容、膜拜奖励
    public static Dictionary<int, SKingRecord> LastWeekSKingRecords = new Dictionary<int, SKingRecord>();
    public static List<SKingRecord> ThirtyTwoToSixteenPlayers = new List<SKingRecord>();
    public static List<ClientRole> PlayerRoles = new List<ClientRole>();
    public static List<PrizeReference> WorshipAward = new List<PrizeReference>();

    public static event Action OnPlayRecordLastWeek;
    public static event Action OnUpdatePlayRecordThisWeek;
    public static event Action OnRankGetList;
    public static event Action OnGetWorshipAward;
    public static event Action OnGetTeam;

    static void RegisterMsg()
    {
        HttpGameNetwork.Register(SKingRankRecvId, OnS2CSKingRank);
    }

    public static void OnPlayerStrongestKing(Player msg)
    {
        RegisterMsg();
        Points = msg.skingpoint;
        Score = msg.skingscore;
        Times = msg.skingtimes;
        AllTimes = msg.skingalltimes;
        WinTimes = msg.skingwintimes;
        BestRank = msg.skingbestrank;
        YesterdayRank = msg.skingyesterdayrank;
        StoreResetTimes = msg.skingstoreresettimes;

        StoreItems = new StoreItem[msg.skingstoreitems_size()];
        for (int i = 0; i < msg.skingstoreitems_size(); i++)
        {
            StoreItem item = msg.skingstoreitems(i);
            StoreItems[item.index] = item;
        }

        TeamIndexes_.Clear();
        for (int i = 0; i < msg.skingroles_size(); i++)
        {
            TeamIndexes_[msg.skingroles(i).refid] = msg.skingroles(i).battleindex;
        }
        UpdateRoles();

        Process = 0;
        GroupA = GroupB = GroupC = GroupD = null;
        Records4to2.Clear();
        Records2to1 = null;
    }

    public static void OnSetStrongestKingBattleIndex(int roleIndex, int newIndex)
    {
        ClientRole role = PlayerSys.GetRole(roleIndex);
        if (role == null)
        {
            return;
        }

        int oldIndex = GetBattleIndex(role.Id);
        // 目标位置上的英雄换到原位置
        if (newIndex != NotInBattle)
        {
            foreach (KeyValuePair<int, int> kv in new Dictionary<int, int>(TeamIndexes_))
            {
                if (kv.Value == newIndex)
                {
                    TeamIndexes_[kv.Key] = oldIndex;
                }
            }
        }
        TeamIndexes_[role.Id] = newIndex;
        UpdateRoles();

        PlayerSys.RaiseBattleIndexChangedEvent((int)BattleType.StrongestKing, roleIndex, oldIndex, newIndex);
    }

    public static void OnUpdateRoleStrongKing(S2CUpdateRole msg)
    {
        UpdateRoles();
    }

    static int GetBattleIndex(int id)
    {
        int index;
        return TeamIndexes_.TryGetValue(id, out index) ? index : NotInBattle;
    }

    static void UpdateRoles()
    {
        AllRoles.Clear();
        Array.Clear(BattleRoles, 0, BattleRoles.Length);
        foreach (ClientRole origin in PlayerSys.GetAllRoles())
        {
            if (origin == null)
            {
                continue;
            }
            ClientRole role = ClientRole.Clone(origin);
            role.BattleIndex = GetBattleIndex(role.Id);
            AllRoles.Add(role);
            if (role.IsOnBattle())
            {
                BattleRoles[role.BattleIndex] = role;
            }
        }
    }

    /// <summary>
    /// 查询(op 为 SKingOp 或 SKingQueryType；查询阵容时 name 为玩家名)。
    /// </summary>
    public static void SendSKingRank(int op, string name, int time)
    {
        C2SSKingRank msg = new C2SSKingRank();
        msg.op = op;
        msg.name = name;
        msg.time = time;
        HttpGameNetwork.SendMsg(SKingRankSendId, msg);
    }

    public static void SendStartMatch()
    {
        PVPManager.Instance.EnterPvP(SKingPvPType);
    }

    static void OnS2CSKingRank(int pid, string sessionId, byte[] data, int size)
    {
        S2CSKingRank msg = new S2CSKingRank();
        msg.Parse(data, 0, size);
        time = msg.time;

        switch (msg.op)
        {
            case (int)SKingOp.GetLastWeekRank:
                LastWeekSKingRecords.Clear();
                for (int i = 0; i < msg.records_size(); i++)
                {
                    LastWeekSKingRecords[msg.records(i).rank] = msg.records(i);
                }
                Raise(OnPlayRecordLastWeek);
                break;

            case (int)SKingOp.GetCurrentGroup:
                Process = msg.process;
                GroupA = msg.groupa;
                GroupB = msg.groupb;
                GroupC = msg.groupc;
                GroupD = msg.groupd;
                Records4to2.Clear();
                for (int i = 0; i < msg.records4to2_size(); i++)
                {
                    Records4to2.Add(msg.records4to2(i));
                }
                Records2to1 = msg.records2to1;
                Raise(OnUpdatePlayRecordThisWeek);
                break;

            case (int)SKingOp.GetThirtyTwoToSixteenPlayers:
                ThirtyTwoToSixteenPlayers.Clear();
                for (int i = 0; i < msg.records_size(); i++)
                {
                    ThirtyTwoToSixteenPlayers.Add(msg.records(i));
                }
                Raise(OnRankGetList);
                break;

            case (int)SKingOp.Worship:
                WorshipAward.Clear();
                for (int i = 0; i < msg.awards_size(); i++)
                {
                    WorshipAward.Add(msg.awards(i));
                }
                Raise(OnGetWorshipAward);
                break;

            case (int)SKingQueryType.Rank64To32:
            case (int)SKingQueryType.Rank32To16:
                PlayerRoles.Clear();
                for (int i = 0; i < msg.roles_size(); i++)
                {
                    ClientRole role = new ClientRole();
                    role.ReadFromProto(msg.roles(i));
                    PlayerRoles.Add(role);
                }
                Raise(OnGetTeam);
                break;
        }
    }

    static void Raise(Action e)
    {
        if (e != null)
        {
            e();
        }
    }

    // 争霸中：周日
    public static bool IsFinalProcess()
    {
        return GetNowTimeStatus() != NowTimeStatus.NotSunday;
    }

    public static int GetNowTurnNumber()
    {
        return Process;
    }

    public static int GetNextTurnNumber()
    {
        return Process + 1;
    }

    // 本轮开始的时间(服务器时间为 UTC+8)
    static DateTime GetBeginTime()
    {
        return new DateTime(1970, 1, 1).AddSeconds(time + 8 * 3600);
    }

    public static NowTimeStatus GetNowTimeStatus()
    {
        DateTime now = Global.GetServerTime();
        if (now.DayOfWeek != DayOfWeek.Sunday)
        {
            return NowTimeStatus.NotSunday;
        }
        if (Process > TIME_FRAGMENT_NUM)
        {
            return NowTimeStatus.OverOpenTime;
        }

        DateTime begin = GetBeginTime();
        if (now < begin)
        {
            return Process <= 1 ? NowTimeStatus.OpenTimeBefore : NowTimeStatus.PrepareToFight;
        }
        if (now < begin.AddSeconds(FightSeconds))
        {
            return NowTimeStatus.Fighting;
        }
        return Process >= TIME_FRAGMENT_NUM ? NowTimeStatus.OverOpenTime : NowTimeStatus.PrepareToFight;
    }

    /// <summary>
    /// 到本轮开始或本轮出战结束的时间，已过则为 0。
    /// </summary>
    public static TimeSpan GetSpanTime(SpanTimeType type)
    {
        DateTime now = Global.GetServerTime();
        DateTime end = type == SpanTimeType.ToBegin ? GetBeginTime() : GetBeginTime().AddSeconds(FightSeconds);
        return now < end ? end - now : TimeSpan.Zero;
    }
}
