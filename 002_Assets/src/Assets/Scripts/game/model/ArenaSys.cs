/*
 * Holds arena state in static fields: ranks, challenge counters, coin, store, battle reports and
 * two team layouts. The attack and defence teams each pair a five-slot array with a dictionary of
 * all roles keyed by id. Send methods issue requests; the registered handlers parse responses,
 * rebuild the cached data and raise events for listeners. OnS2CArenaState rebuilds both teams from
 * the player's roles and overlays the server's roles into their slots. The per-slot and all-slot
 * setters then edit those structures locally, and the defence setters also recompute DefensePower.
 */
using proto;
using System;
using System.Collections.Generic;
using UnityEngine;
public class ArenaSys
{
    /// <summary>
    /// Request and response message ids used with HttpGameNetwork.
    /// </summary>
    const int ArenaStateSendId = 80;
    const int ArenaStateRecvId = 81;
    const int RankListSendId = 78;
    const int RankListRecvId = 79;
    const int ArenaRecordSendId = 70;
    const int ArenaRecordRecvId = 71;
    /// <summary>
    /// Function ids passed to PlayerSys battle index events to tell the attack team from the
    /// defence team.
    /// </summary>
    const int ArenaAttackTeamFunctionId = 8;
    const int ArenaDefenceTeamFunctionId = 9;
    const int MaxBattleNum = 5;
    const int NotInBattle = -1;
    /// <summary>
    /// Used with Time and ResetTimes to compute the remaining-challenges tag in OnPlayerArena.
    /// </summary>
    const int DailyArenaTimes = 5;
    /// <summary>
    /// Op codes sent in rank-list requests and checked in their responses; RankOpList is also sent
    /// as the op of the arena-state request.
    /// </summary>
    const int RankOpList = 1;
    const int RankOpSingle = 2;

    public static int NowRank;//我现在的排名
    public static int DefensePower = 0;//防守阵容战力
    /// <summary>
    /// Keyed by role Id; an entry is replaced by a server-built ClientRole when that role is on the
    /// defence team.
    /// </summary>
    public static Dictionary<int, ClientRole> AllDefenceRoles = new Dictionary<int, ClientRole>();
    public static ClientRole[] DefenceRoles = new ClientRole[MaxBattleNum];//第几位是什么角色
    public static ClientRole[] AttackRoles = new ClientRole[MaxBattleNum];
    public static Dictionary<int, ClientRole> AllAttackRoles = new Dictionary<int, ClientRole>();
    public static int HistoryRank;//我历史最高名次
    public static int Time;//今日进入挑战的次数
    public static int ResetTimes;//重置次数
    public static List<RankInfo> RankInfos = new List<RankInfo>();
    public static List<RankInfo> ArenaList = new List<RankInfo>();
    public static int ArenaCoin;                          //诸葛连弩数量
    public static StoreItem[] StoreItems;               //试炼商店物品
    public static List<ArenaRecord> Records = new List<ArenaRecord>();
    public static int StoreResetTime;
    public static string EnermyName;

    public static event Action<S2CArenaState> EventOnArenaState;
    public static event Action<S2CTopRankList> EventOnRankList;
    public static event Action<S2CTopRankList> EventOnRankListInformation;
    public static event Action<List<RankInfo>> EventOnArenaList;
    public static void RegisterMsg()
    {
        HttpGameNetwork.Register(ArenaStateRecvId, OnS2CArenaState);
        HttpGameNetwork.Register(RankListRecvId, OnS2CRankList);
        HttpGameNetwork.Register(ArenaRecordRecvId, OnS2CArenaList);
    }

    /// <summary>
    /// 玩家竞技场相关
    /// </summary>
    /// <param name="msg"></param>
    public static void OnPlayerArena(proto.Player msg)
    {
        // Copies the counters, coin and store from the player message, then refreshes the
        // remaining-challenges tag.
        Time = msg.arena_times;//每日进入挑战次数
        ResetTimes = msg.buy_arena_times;
        StoreResetTime = msg.arenashopresettimes;
        ArenaCoin = (int)msg.arena_point;

        StoreItems = new StoreItem[msg.arenashop_size()];
        for (int i = 0; i < msg.arenashop_size(); i++)
        {
            var item = msg.arenashop(i);
            var Newitem = new StoreItem();
            Newitem.item_table_id = item.item_table_id;
            Newitem.index = item.index;
            Newitem.can_buy = item.can_buy;
            // Each item is stored at its own index, so the indices have to lie in 0..count-1 or
            // the assignment throws.
            StoreItems[item.index] = Newitem;
        }
        
        // Example: Time 3 and ResetTimes 1 give 5 - 3 + 1 = "3".
        PlayerSys.ChangeTag(Global.GetSysNotice(400125), (DailyArenaTimes - Time + ResetTimes).ToString());
    }

    /// <summary>
    /// 获得竞技场信息（large）
    /// </summary>
    public static void SendGetArenaStateMsg()
    {
        // The response is handled by OnS2CArenaState.
        var msg = new C2SArenaState();
        msg.op = RankOpList;
        HttpGameNetwork.SendMsg(ArenaStateSendId, msg);
    }

    /// <summary>
    /// 获得排行榜
    /// </summary>
    public static void SendGetTopRankList()
    {
        var msg = new C2SGetTopRankList();
        msg.op = RankOpList;
        HttpGameNetwork.SendMsg(RankListSendId, msg);
    }

    public static void GetTopRankList(int rank)
    {
        // Asks for a single rank; the answer goes to EventOnRankListInformation.
        var msg = new C2SGetTopRankList();
        msg.op = RankOpSingle;
        msg.rank = rank;
        HttpGameNetwork.SendMsg(RankListSendId, msg);
    }

    /// <summary>
    /// 获得战报信息（small）
    /// </summary>
    public static void SendGetArenaList()
    {
        var msg = new C2SGetArenaList();
        msg.empty = 1;
        HttpGameNetwork.SendMsg(ArenaRecordSendId, msg);
    }

    /// <summary>
    /// 收到竞技场状态信息（large）
    /// </summary>
    /// <param name="pid"></param>
    /// <param name="sessionId"></param>
    /// <param name="data"></param>
    /// <param name="size"></param>
    static void OnS2CArenaState(int pid, string sessionId, byte[] data, int size)
    {

        // A failed response leaves all cached state unchanged and raises no event.
        var resp = new S2CArenaState();
        resp.Parse(data, 0, size);
        if (!resp.success)//如果操作失败则返回
        {
            return;
        }
        NowRank = resp.state.rank;
        HistoryRank = resp.state.highrank;
        #region 战报列表
        Records.Clear();
        // Walked backward, so Records holds the reports in reverse message order. Reports whose
        // rank did not change are dropped; for example 10 to 10 is skipped and 10 to 7 is kept.
        for (int i = resp.state.arenarecords_size() - 1; i >= 0; --i)
        {
            if (resp.state.arenarecords(i).rank_before - resp.state.arenarecords(i).rank_after != 0)
            {
                Records.Add(resp.state.arenarecords(i));
            }
        }
        #endregion

        #region 初始化竞技场攻击阵型
        for (int i = 0; i < MaxBattleNum; i++)
        {
            AttackRoles[i] = null;
        }
        AllAttackRoles.Clear();
        // Every owned role starts as an off-team clone; Dictionary.Add throws if two roles share
        // an Id.
        foreach (var role in PlayerSys.GetAllRoles())
        {
            if (role == null)
            { continue; }
            ClientRole r = ClientRole.Clone(role);
            r.BattleIndex = NotInBattle;
            r.RoleIndex = role.Id;
            AllAttackRoles.Add(r.Id, r);
        }
        //填充战场
        for (int i = 0; i < resp.state.roles_size(); i++)
        {
            // A server role is used only if the player owns that id. The fresh ClientRole replaces
            // the clone, so the slot and the dictionary share one object. battle_index has to be
            // in 0..4.
            Role role = resp.state.roles(i);
            if (AllAttackRoles.ContainsKey(role.id))
            {
                var origin = new ClientRole();
                origin.ReadFromProto(role);
                origin.BattleIndex = role.battle_index;
                origin.RoleIndex = role.id;
                AttackRoles[role.battle_index] = origin;
                AllAttackRoles[role.id] = origin;
            }
        }
        #endregion

        #region 初始化防御阵型
        for (int i = 0; i < MaxBattleNum; i++)
        {
            DefenceRoles[i] = null;
        }
        AllDefenceRoles.Clear();
        foreach (var role in PlayerSys.GetAllRoles())
        {
            if (role == null)
            { continue; }
            ClientRole r = ClientRole.Clone(role);
            r.BattleIndex = NotInBattle;
            r.RoleIndex = role.Id;
            AllDefenceRoles.Add(r.Id, r);
        }
        //填充战场
        for (int i = 0; i < resp.state.defenceroles_size(); i++)
        {
            Role role = resp.state.defenceroles(i);
            if (AllDefenceRoles.ContainsKey(role.id))
            {
                var origin = new ClientRole();
                origin.ReadFromProto(role);
                origin.BattleIndex = role.battle_index;
                origin.RoleIndex = role.id;
                DefenceRoles[role.battle_index] = origin;
                AllDefenceRoles[role.id] = origin;
            }
        }
        #endregion

        // Only the defence team counts toward DefensePower.
        SetDefensePower();
        if (EventOnArenaState != null)
        {
            EventOnArenaState(resp);
        }
    }

    /// <summary>
    /// 收到排行榜result（large）
    /// </summary>
    /// <param name="pid"></param>
    /// <param name="sessionId"></param>
    /// <param name="data"></param>
    /// <param name="size"></param>
    static void OnS2CRankList(int pid, string sessionId, byte[] data, int size)
    {
        var resp = new S2CTopRankList();
        resp.Parse(data, 0, size);
        // A list response replaces RankInfos and gives each entry with hid 0 a random head icon. A
        // single-rank response copies hid from the cached entry with the same rank into its first
        // entry, so the icon matches the list; this assumes the response holds at least one entry.
        if (resp.op == RankOpList)
        {
            RankInfos.Clear();
            for (int i = 0; i < resp.list_size(); i++)
            {
                if (resp.list(i).hid == 0)
                {
                    resp.list(i).hid = Global.GetRandomHeadIconId();
                }
                RankInfos.Add(resp.list(i));
            }
            if (EventOnRankList != null)
            {
                EventOnRankList(resp);
            }
        }
        else if (resp.op == RankOpSingle)
        {
            foreach(var rank in RankInfos)
            {
                if (rank.rank == resp.rank)
                {
                    resp.list(0).hid = rank.hid;
                }
            }
            if (EventOnRankListInformation != null)
            {
                EventOnRankListInformation(resp);
            }
        }
    }

    /// <summary>
    /// 收到战报result（small）
    /// </summary>
    /// <param name="pid"></param>
    /// <param name="sessionId"></param>
    /// <param name="data"></param>
    /// <param name="size"></param>
    static void OnS2CArenaList(int pid, string sessionId, byte[] data, int size)
    {
        var resp = new S2CArenaList();
        resp.Parse(data, 0, size);
        ArenaList.Clear();
        // Walked backward, so ArenaList holds the entries in reverse message order; entries with
        // hid 0 get a random head icon.
        for (int i = resp.list_size() - 1; i >= 0; --i)
        {
            if (resp.list(i).hid == 0)
            {
                resp.list(i).hid = Global.GetRandomHeadIconId();
            }
            ArenaList.Add(resp.list(i));
        }
        if (EventOnArenaList != null)
        {
            EventOnArenaList(ArenaList);
        }
    }

    /// <summary>
    /// 计算防守阵容的战斗力
    /// </summary>
    static void SetDefensePower()
    {
        // Sums Power over the filled defence slots; empty slots add nothing.
        DefensePower = 0;
        foreach (ClientRole r in DefenceRoles)
        {
            if (r != null)
                DefensePower += r.Power;
        }
    }

    public static void OnSetArenaFightBattleIndex(int refid, int newIndex)
    {
        // Moves a role into attack slot newIndex, or off the team when newIndex is -1, and swaps
        // it with any occupant; only the ClientRoles change. refid must be in AllAttackRoles or
        // the indexer throws KeyNotFoundException. Example: moving to an empty slot leaves oldrole
        // null, so only the role moves.
        var role = AllAttackRoles[refid];
        var oldrole = newIndex == NotInBattle ? null : AttackRoles[newIndex];

        int oldIndex = role.BattleIndex; //记录旧的位置   
                                         /*
                                         * 将旧的位置置空
                                         */
        if (oldIndex != NotInBattle)
        {
            // Both slots are cleared before anything is written back, so that no stale reference
            // survives the swap.
            AttackRoles[oldIndex] = null;
        }

        /*
        * 将上阵或被替换角色置空
        */
        if (newIndex != NotInBattle)
        {
            AttackRoles[newIndex] = null;
        }


        /*
        * 若是替换角色，将要替换的角色和此角色交换
        */
        if (oldrole != null)
        {
            //设置将替换角色的阵型
            oldrole.BattleIndex = oldIndex;
            if (oldIndex != NotInBattle)
            {
                AttackRoles[oldIndex] = oldrole;
            }
        }

        //设置此角色的阵型
        role.BattleIndex = newIndex;
        if (newIndex != NotInBattle)
        {
            AttackRoles[newIndex] = role;
        }

        // newIndex is passed here, and by this point it is the same value as role.BattleIndex.
        PlayerSys.RaiseBattleIndexChangedEvent(ArenaAttackTeamFunctionId, role.RoleIndex, oldIndex, newIndex);
    }
    /// <summary>
    /// 修改所有阵型信息
    /// </summary>
    /// <param name="msg">服务器发送的消息包</param>
    public static void OnSetArenaFightBattleIndexAll(S2CSetBattleIndex msg)
    {
        //清除老阵容
        for (int i = 0; i < AttackRoles.Length; i++)
        {
            // Unlike the Abysm version, the slots are filled directly while the pairs are matched;
            // each pair maps slot key to role Id.
            AttackRoles[i] = null;
        }
        //清理角色阵形
        foreach (var kv in AllAttackRoles)
        {
            if (kv.Value == null)
            {
                continue;
            }
            kv.Value.BattleIndex = NotInBattle;
            //设置新的角色阵形
            for (int j = 0; j < msg.roles_size(); j++)
            {
                if (kv.Value.Id == msg.roles(j).value)
                {
                    kv.Value.BattleIndex = msg.roles(j).key;
                    // A pair key outside 0..4 would throw here.
                    AttackRoles[kv.Value.BattleIndex] = kv.Value;
                }
            }
        }

        PlayerSys.RaiseBattleIndxAllChangedEvent();
    }
    /*
   *  竞技场防守阵型处理
   */
    /// <summary>
    /// 设置防守阵型
    /// </summary>
    /// <param name="refid"></param>
    /// <param name="newIndex"></param>
    public static void OnSetArenaDefenceBattleIndex(int refid, int newIndex)
    {
        // Same swap as the attack version but on the defence structures; refid must be in
        // AllDefenceRoles.
        var role = AllDefenceRoles[refid];
        var oldrole = newIndex == NotInBattle ? null : DefenceRoles[newIndex];

        int oldIndex = role.BattleIndex; //记录旧的位置   
                                         /*
                                         * 将旧的位置置空
                                         */
        if (oldIndex != NotInBattle)
        {
            DefenceRoles[oldIndex] = null;
        }

        /*
        * 将上阵或被替换角色置空
        */
        if (newIndex != NotInBattle)
        {
            DefenceRoles[newIndex] = null;
        }

        /*
        * 若是替换角色，将要替换的角色和此角色交换
        */
        if (oldrole != null)
        {
            //设置将替换角色的阵型
            oldrole.BattleIndex = oldIndex;
            if (oldIndex != NotInBattle)
            {
                DefenceRoles[oldIndex] = oldrole;
            }
        }

        //设置此角色的阵型
        role.BattleIndex = newIndex;
        if (newIndex != NotInBattle)
        {
            DefenceRoles[newIndex] = role;
        }
        // Recomputed before the event is raised, so listeners see the power of the new layout.
        SetDefensePower();

        PlayerSys.RaiseBattleIndexChangedEvent(ArenaDefenceTeamFunctionId, role.RoleIndex, oldIndex, newIndex);
    }
    /// <summary>
    /// 修改所有阵型信息
    /// </summary>
    /// <param name="msg">服务器发送的消息包</param>
    public static void OnSetArenaDefenceBattleIndexAll(S2CSetBattleIndex msg)
    {
        //清除老阵容
        for (int i = 0; i < DefenceRoles.Length; i++)
        {
            DefenceRoles[i] = null;
        }
        //清理角色阵形
        foreach (var kv in AllDefenceRoles)
        {
            if (kv.Value == null)
            {
                continue;
            }
            kv.Value.BattleIndex = NotInBattle;
            //设置新的角色阵形
            for (int j = 0; j < msg.roles_size(); j++)
            {
                if (kv.Value.Id == msg.roles(j).value)
                {
                    kv.Value.BattleIndex = msg.roles(j).key;
                    // The defence team is rebuilt from the pairs in the same way as the attack
                    // team.
                    DefenceRoles[kv.Value.BattleIndex] = kv.Value;
                }
            }
        }
        // Recomputed from the new slots before listeners are notified.
        SetDefensePower();
        PlayerSys.RaiseBattleIndxAllChangedEvent();
    }
}
