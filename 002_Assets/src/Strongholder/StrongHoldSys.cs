/*
 * Keeps the client's view of garrison ("strong hold") maps in three static stores: a sorted list
 * of Defence-type maps, per-map next-harvest times, and the server's StrongHoldState records.
 * OnPlayerStrongHoldMsg must run first. It clears all three stores, registers the reply handler
 * and rebuilds them from the player message. OnMapState, ResetTick, AddHarvestTick and
 * OnS2CStrongHold then keep the stores current. Queries resolve a section to its map through
 * MapList_, then look up that map's state in BossStrongHoldList_ and compare its HarvestTick entry
 * with server time. The Send methods build the garrison, collect and fast-harvest requests, and
 * reward totals and effects are read from config references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto;

public class StrongHoldSys
{
    /// <summary>
    /// Used by GetBossStrongHoldMapRef as the first index in a section's map array that it
    /// examines; maps before this index are never chosen there.
    /// </summary>
    private const int MAX_NOT_STRONG_HOLD_STAGES = 15;

    /// <summary>
    /// Op codes sent in C2SStrongHold.op and matched against S2CStrongHold.op in OnS2CStrongHold.
    /// </summary>
    public const int StrongHold_Op_New = 1;
    public const int StrongHold_Op_GetAward = 2;
    public const int StrongHold_Op_FastGetAward = 3;
    public const int StrongHold_Op_State = 4;

    /// <summary>
    /// Result codes for S2CStrongHold.error_code; OnS2CStrongHold only acts when the code equals
    /// StrongHold_Res_OK.
    /// </summary>
    public const int StrongHold_Res_OK = 0; // 成功
    public const int StrongHold_Res_NotOpen = 1; //未开启
    public const int StrongHold_Res_NoRoleDefence = 2; // 没有武将镇守
    public const int StrongHold_Res_AlreadyStarted = 3; // 已经攻打
    public const int StrongHold_Res_AddAwardsError = 4; // 放奖励错误
    public const int StrongHold_Res_MapIdError = 5; // 地图ID错误
    public const int StrongHold_Res_FastHarvestTimeNotEnough = 6; // 甘露不足
    public const int StrongHold_Res_AddTickError = 7; // AddTick 发生错误
    public const int StrongHold_Res_WaitTickTimeOut = 8; // 上次镇守时间未到
    public const int StrongHold_Res_Op_NotSupport = 9; // 不支持这个Op操作

    /// <summary>
    /// Section states returned by GetBossHoldState.
    /// </summary>
    public const int BossHold_NotOpen = 0; // boss是否开启
    public const int BossHold_CD = 1; // boss是否CD
    public const int BossHold_CanReceive = 2; // boss是否可以领奖
    public const int BossHold_NeedKill = 3; // boss是否可以挑战
    public const int BossHold_Garrison = 4; //boss镇守中

    /// <summary>
    /// One StrongHoldState per map ID, as far as OnS2CStrongHold keeps it. Each incoming state
    /// replaces the entry with the same id rather than adding a second one.
    /// </summary>
    public static List<StrongHoldState> BossStrongHoldList_ = new List<StrongHoldState>();

    private static void Init()
    {
        // Clearing all three stores here means a repeated player message rebuilds them instead of
        // appending. Without it, the MapList_.Add in AnalysisStrongHoldFromMapList would hit keys
        // that already exist.
        BossStrongHoldList_.Clear();
        MapList_.Clear();
        HarvestTick.Clear();

        HttpGameNetwork.Register((int)MessageID.ID_S2CStrongHold, new PackHandle(OnS2CStrongHold));
    }

    public static void OnPlayerStrongHoldMsg(Player msg)
    {
        Init();

        // Copies the server's states first, then pulls Defence maps from the player's map list;
        // the queries below need both stores filled.
        for (int i = 0; i < msg.strongholdstates_size(); i++)
        {
            BossStrongHoldList_.Add(msg.strongholdstates(i));
        }
        AnalysisStrongHoldFromMapList();
    }

    /// <summary>
    /// 检查守关地图数据， 不存在则生成新的
    /// </summary>
    private static MapInfo CheckMap(int id)
    {
        // Linear search on MapInfo.ID rather than on the key. Maps inserted here and by
        // AnalysisStrongHoldFromMapList use the map ID as the key, so both lookups should agree.
        MapInfo map = null;
        foreach (var item in MapList_)
        {
            if (item.Value.ID == id)
            {
                map = item.Value;
                break;
            }
        }
        if (map != null)
        {
            return map;
        }
        // On a miss a fresh MapInfo is created with its config reference attached and stored under
        // its ID, so the caller always gets an entry it can write into.
        map = new MapInfo();
        map.ID = id;
        map.Reference = GlobalConfig.GetMapReference(map.ID);
        MapList_.Add(id, map);
        return map;
    }

    public static void ResetTick(S2CResetTickTime msg)
    {
        // Unlike AddHarvestTick, this overwrites an existing entry. The time is the Unix epoch
        // plus nexttick plus 28800 seconds; for example, nexttick 100 gives 1970-01-01 08:01:40.
        if (HarvestTick.ContainsKey(msg.parm0))
        {
            HarvestTick[msg.parm0] = new DateTime(1970, 1, 1).AddSeconds(msg.nexttick + 28800u);
        }else
        {
            HarvestTick.Add(msg.parm0, new DateTime(1970, 1, 1).AddSeconds(msg.nexttick + 28800u));
        }
    }    

    /// <summary>
    /// 拆分守关信息
    /// </summary>
    private static void AnalysisStrongHoldFromMapList()
    {
        // Copies only Defence-type maps, keeping PlayerSys's key, so MapList_ holds just the maps
        // the garrison queries care about.
        foreach (var item in PlayerSys.GetMapList())
        {
            if (item.Value.Reference.map_type == MapType.Defence)
            {
                MapList_.Add(item.Key, item.Value);
            }            
        }
    }

    /// <summary>
    /// MapList_ iterates in ascending map ID, so when a section holds several maps this returns the
    /// lowest ID. The result is -1 when the section has no map here, and callers test for that
    /// value.
    /// </summary>
    private static int GetMapIDBySection(int sectionID)
    {
        foreach (var item in MapList_)
        {
            if (item.Value.Reference.section == sectionID)
            {
                return item.Value.ID;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns -1 when the map ID is not in MapList_.
    /// </summary>
    private static int GetSectionIDByMapID(int mapID)
    {
        foreach (var item in MapList_)
        {
            if (item.Value.ID == mapID)
            {
                return item.Value.Reference.section;
            }
        }
        return -1;
    }
    
    /// <summary>
    /// Same search as GetMapIDBySection, but returns the MapInfo itself, or null when the section
    /// has no map here.
    /// </summary>
    static MapInfo GetHoldMapInfo(int sectionID)
    {
        foreach (var item in MapList_)
        {
            if (item.Value.Reference.section == sectionID)
            {
                return item.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// 删除地图关卡
    /// </summary>
    public static void RemoveMapState(int id)
    {
        MapList_.Remove(id);
    }

    /// <summary>
    /// 处理守关地图数据
    /// </summary>
    public static void OnMapState(S2CMapState msg)
    {
        // The operation list is read with the same index as map_state, so entry i of each list
        // describes the same map.
        for (int i = 0; i < msg.map_state_size(); i++)
        {
            var state = msg.map_state(i);
            // Maps without a config reference, or whose type is not Defence, are skipped, so
            // MapList_ never gains other map kinds from here.
            var map = GlobalConfig.GetMapReference(state.map_id);
            if (map == null)
            {
                continue;
            }
            if (map.map_type != MapType.Defence)
            {
                continue;
            }
            if (msg.operation(i) == S2CMapState.Operation.Remove)
            {
                RemoveMapState(state.map_id);
            }
            else
            {
                // CheckMap creates the entry when it is missing, so an update for an unseen map
                // adds it before the fields are copied over.
                MapInfo data = CheckMap(state.map_id);
                data.Finished = state.finished;
                data.Count = state.count;
                data.Score = state.high_score;
                data.ResetTimes = state.resettimes;
            }
        }
    }

    /// <summary>
    /// Keyed by map ID. Because the dictionary is sorted, every section search in this class
    /// returns the lowest-ID match.
    /// </summary>
    private static SortedDictionary<int, MapInfo> MapList_ = new SortedDictionary<int, MapInfo>();
    /// <summary>
    /// Keyed by map ID, as the lookups through GetMapIDBySection show. Each value is the server
    /// time at which the map's next harvest becomes available.
    /// </summary>
    public static SortedDictionary<int, System.DateTime> HarvestTick = new SortedDictionary<int, System.DateTime>();

    public static void AddHarvestTick(Tick tick)
    {
        // Uses the same epoch-plus-28800-seconds conversion as ResetTick. Because it calls Add, a
        // map ID already present makes SortedDictionary throw.
        HarvestTick.Add(tick.param1, new System.DateTime(1970, 1, 1).AddSeconds(tick.nexttick + 28800u));
    }

    public static void SendHarvestResource(int strongHoldID)
    {
        // The caller's index is one below the section ID: strongHoldID 0 looks up section 1. When
        // no map matches, nothing is sent.
        int mapID = GetMapIDBySection(strongHoldID + 1);
        if(mapID == -1)
        {
            return;
        }

        C2SStrongHold c2s = new C2SStrongHold();
        c2s.op = StrongHold_Op_GetAward;
        c2s.mapid = mapID;
        HttpGameNetwork.SendMsg((int)MessageID.ID_C2SStrongHold, c2s);
    }

    public static void SendGarrison(List<ClientRole> garrisonRole, int sectionId, int hours)
    {
        int battleIndex = 0;
        
        // Keeps the last Defence map in the array whose level the player has reached. For example,
        // Defence maps at levels 10, 20 and 30 with a player at level 25 give the level-20 map.
        // battleIndex stays 0 when none qualifies.
        MapReference[] maps = GlobalConfig.GetMapReferencesBySectionId(sectionId);
        foreach (var map in maps)
        {
            if (map.map_type == MapType.Defence && PlayerSys.GetLevel() >= map.level)
            {
                battleIndex = map.id;
            }
        }
        

        C2SSetBattleIndex c2s = new C2SSetBattleIndex();
        c2s.battle_index = battleIndex;
        c2s.role_index = 0;
        c2s.operate_type = 6;
        c2s.parm = battleIndex;
        c2s.parm2 = hours;

        // Each role's key is its position in garrisonRole, and null slots are skipped. For
        // example, [A, null, B] sends keys 0 and 2, so slot positions are kept.
        for (int i = 0; i < garrisonRole.Count; i++)
        {
            if (garrisonRole[i] != null)
            {
                IntMapInt roleInfo = new IntMapInt();
                roleInfo.key = i;
                roleInfo.value = (UInt32)garrisonRole[i].Id;
                c2s.add_roles(roleInfo);
            }
        }

        HttpGameNetwork.SendMsg((int)MessageID.ID_C2SSetBattleIndex, c2s);
    }

    #region 回调事件

    public static event Action<S2CStrongHold> EventOnStrongHold;
    public static Action<S2CStrongHold> EventOnGetAward;
    public static void OnS2CStrongHold(int pid, string sessionId, byte[] data, int size)
    {
        S2CStrongHold msg = new S2CStrongHold();
        msg.Parse(data, 0, size);

        // Any non-OK error code drops the reply: no state is updated and neither event fires.
        if (msg.error_code == StrongHold_Res_OK)
        {
            switch (msg.op)
            {
                case StrongHold_Op_New:
                case StrongHold_Op_State:
                    if (msg.error_code == StrongHold_Res_OK)
                    {
                        // Removes the stored state with the same id, then appends the new one. The
                        // break right after Remove ends the foreach before the modified list is
                        // enumerated again.
                        foreach (StrongHoldState shs in BossStrongHoldList_)
                        {
                            if (shs.id == msg.state.id)
                            {
                                BossStrongHoldList_.Remove(shs);
                                break;
                            }
                        }
                        BossStrongHoldList_.Add(msg.state);
                    }
                    break;
                case StrongHold_Op_GetAward:
                case StrongHold_Op_FastGetAward:
                    if (msg.error_code == StrongHold_Res_OK)
                    {
                        int sectionId = GetSectionIDByMapID(msg.mapid);

                        // Reads the first prize's amount, so a successful collect reply is
                        // expected to carry at least one prize.
                        UICityManager.Instance.PlayHarvestEffect(sectionId, msg.prizes(0).amount);
                        if (msg.has_state())
                        {
                            foreach (StrongHoldState shs in BossStrongHoldList_)
                            {
                                if (shs.id == msg.state.id)
                                {
                                    BossStrongHoldList_.Remove(shs);
                                    break;
                                }
                            }
                            BossStrongHoldList_.Add(msg.state);
                        }
                    }
                    // EventOnGetAward only fires while the GarrisonInformation instance exists and
                    // is active and enabled. It is a plain delegate field, so any code can replace
                    // it.
                    if (EventOnGetAward != null)
                    {
                        if (GarrisonInformation.instance != null && GarrisonInformation.instance.isActiveAndEnabled)
                        {
                            EventOnGetAward(msg);
                        }
                    }
                    break;
            }

            // Fires for every successful reply, including op values that no case matches.
            if (EventOnStrongHold != null)
            {
                EventOnStrongHold(msg);
            }
        }
    }

    #endregion 回调事件

    /// <summary>
    /// 是否可以领取资源
    /// </summary>
    public static bool CanReceive(int sectionid)
    {
        // Only the first MapList_ entry in the section is examined, and every branch returns from
        // inside it. A section with no map here gives false.
        foreach (var item in MapList_)
        {
            if (item.Value.Reference.section == sectionid)
            {
                // When there is no state, only the harvest time decides: true once server time has
                // reached it, false when no time is stored.
                StrongHoldState state = GetBossStrongHoldStatus(sectionid);
                if (state == null)
                {
                    if (HarvestTick.ContainsKey(GetMapIDBySection(sectionid)))
                    {
                        // 如果有tick
                        DateTime now = Global.GetServerTime();
                        if (now.Ticks >= HarvestTick[GetMapIDBySection(sectionid)].Ticks)
                        {
                            return true;
                        }
                    }
                    return false;
                }

                // With a state, collecting also needs at least one garrisoned role and a finished
                // map, besides the harvest time having passed.
                if ((state != null) && (state.roles_size() > 0) && (item.Value.Finished))
                {
                    // 有被镇守
                    if (Global.GetServerTime().Ticks >= HarvestTick[GetMapIDBySection(sectionid)].Ticks)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// 可以领取的时间
    /// </summary>
    public static TimeSpan CanReceiveTime(SectionReference section)
    {
        // The result is negative once the harvest time has passed. TimeSpan.MaxValue means the
        // section has no map here, or its map has no stored time.
        foreach (var item in MapList_)
        {
            if (item.Value.Reference.section == section.id)
            {
                if (HarvestTick.ContainsKey(GetMapIDBySection(section.id)))
                {
                    return HarvestTick[GetMapIDBySection(section.id)] - Global.GetServerTime();
                }
                else
                {
                    return TimeSpan.MaxValue;
                }
            }
        }
        return TimeSpan.MaxValue;
    }
    #region 鄱阳守关数据

    /// <summary>
    /// 根据章节ID获取地图ID
    /// </summary>
    public static int GetCurStrongHoldMapId(int section)
    {
        // Unlike GetMapIDBySection, this returns 0 rather than -1 when the section has no map.
        foreach (var item in MapList_)
        {
            if (item.Value.Reference.section == section)
            {
                return item.Value.ID;
            }
        }
        return 0;
    }

    /// <summary>
    /// 根据章节ID获取守关次数同为快速守关次数
    /// </summary>
    public static int GetCurStrongHoldCount(int section)
    {
        // The section argument is not used; the count comes from PlayerSys.GetFastHarvest.
        return PlayerSys.GetFastHarvest();
    }
    #endregion

    #region Boss守关数据

    /// <summary>
    /// Scratch buffer reused by GetBossStrongHoldMapRef and cleared on each call.
    /// </summary>
    private static List<MapReference> AllMaps_ = new List<MapReference>();

    /// <summary>
    /// 获取守关Boss的关数
    /// </summary>
    public static MapReference GetBossStrongHoldMapRef(int sectionId)
    {
        AllMaps_.Clear();
        AllMaps_.AddRange(GlobalConfig.GetMapReferencesBySectionId(sectionId));
        // Starts at index 15, so a section with 16 maps or fewer yields null. For a Defence map at
        // i, the choice is tested in order. Below the level of map 15, map 15 wins. A level
        // strictly between map i and map i+1 (with i < Count-2) picks map i. The last map wins
        // when i is last or the level reaches the last map's level.
        for (int i = MAX_NOT_STRONG_HOLD_STAGES; i < AllMaps_.Count; i++)
        {
            if (AllMaps_[i].map_type == MapType.Defence)
            {
                if (PlayerSys.GetLevel() < AllMaps_[MAX_NOT_STRONG_HOLD_STAGES].level)
                {
                    return GlobalConfig.GetMapReference(AllMaps_[MAX_NOT_STRONG_HOLD_STAGES].id);
                }
                else if (PlayerSys.GetLevel() >= AllMaps_[MAX_NOT_STRONG_HOLD_STAGES].level && (i < AllMaps_.Count - 2 && PlayerSys.GetLevel() > AllMaps_[i].level && PlayerSys.GetLevel() < AllMaps_[i + 1].level))
                {
                    return GlobalConfig.GetMapReference(AllMaps_[i].id);
                }
                else if (i == AllMaps_.Count - 1 || PlayerSys.GetLevel() >= AllMaps_[AllMaps_.Count - 1].level)
                {
                    return GlobalConfig.GetMapReference(AllMaps_[AllMaps_.Count - 1].id);
                }
            }
        }
        return null;
    }
    public static GameObject PlayHarvestEffect(int section)
    {
        int mapID = GetCurStrongHoldMapId(section);
        MapRewardReference reward = GlobalConfig.GetStrongHoldRewardReferenceByMapID(mapID, MapRewardReference.Reward_Material_Recovery);

        // Coins and any unmatched prize type keep the gold effect and sound. Every material uses
        // the Exp effect, but an item of type Type_MG_Exp gets the "zs_shouge" sound and other
        // materials get "exp_shouge".
        string eff = GlobalEffectPath.StrongHoldEffect_Gold;
        string soundName = "gold_shouge";

        switch ((int)reward.prize_type)
        {
            case BasicProto.ItemReference.Type_IT_Matreial:
                ItemReference materailRef = GlobalConfig.GetItemReference((int)reward.refid);
                if (materailRef.item_type == BasicProto.ItemReference.Type_MG_Exp)
                {
                    eff = GlobalEffectPath.StrongHoldEffect_Exp;
                    soundName = "zs_shouge";
                }
                else
                {
                    eff = GlobalEffectPath.StrongHoldEffect_Exp;
                    soundName = "exp_shouge";
                }
                break;
            case BasicProto.ItemReference.Type_IT_Jades:
                eff = GlobalEffectPath.StrongHoldEffect_ZS;
                soundName = "zs_shouge";
                break;
            case BasicProto.ItemReference.Type_IT_Coins:
                eff = GlobalEffectPath.StrongHoldEffect_Gold;
                soundName = "gold_shouge";
                break;
        }
        Global.PlayUISound(soundName, Vector3.zero, false);
        return AssetLoader.PlayEffect(eff);
    }

    public static int GetAllStarNum(SectionReference section)
    {
        int count = 0;
        List<SectionReference> sections = new List<SectionReference>();
        List<MapReference> maps = new List<MapReference>();
        // Only the one section at section_index in group 0 is collected. The sum adds the Score of
        // each finished boss map in that section.
        sections.Add(GlobalConfig.GetSectionReferenceByIndex(0, section.section_index));
        foreach (var item in sections)
        {
            maps.AddRange(GlobalConfig.GetMapReferencesBySectionId(item.id));
        }
        foreach (var item in maps)
        {
            if (item.boss)
            {
                MapInfo info = PlayerSys.GetMap(item.id);
                if (info != null && info.Finished)
                {
                    count += info.Score;
                }
            }
        }
        return count;
    }

    public static int GetAllRoleLevel(SectionReference section)
    {
        // Adds the levels of the roles garrisoned in this section, looking each one up by refid
        // through PlayerSys.
        List<RefsRole> refs = GetBossStrongHoldGarrisonHeroes(section.id);
        int lv = 0;
        foreach (var item in refs)
        {
            ClientRole role = PlayerSys.GetRoleByRefid(item.refid);
            lv += role.Level;
        }
        return lv;
    }

    public static int GetAllRoleStar(SectionReference section)
    {
        List<RefsRole> refs = GetBossStrongHoldGarrisonHeroes(section.id);
        int star = 0;
        foreach (var item in refs)
        {
            ClientRole role = PlayerSys.GetRoleByRefid(item.refid);
            star += role.Star;
        }
        return star;
    }

    /// <summary>
    /// 获取快速守关资源数量
    /// </summary>
    public static int GetAllAwardNum(SectionReference section, int time = 1)
    {
        // Uses the same map choice as SendGarrison: the last Defence map the player's level has
        // reached. The result is -1 when no map qualifies.
        MapReference[] maps = GlobalConfig.GetMapReferencesBySectionId(section.id);
        int id = -1;
        foreach (var item in maps)
        {
            if (item.map_type == MapType.Defence && PlayerSys.GetLevel() >= item.level)
            {
                id = item.id;
            }
        }

        int sum = -1;

        if (id != -1)
        {
            MapRewardReference gold = GlobalConfig.GetStrongHoldRewardReferenceByMapID(id, MapRewardReference.Reward_Material_Recovery);
            MapRewardReference equip = GlobalConfig.GetStrongHoldRewardReferenceByMapID(id, MapRewardReference.Reward_EquipScore);
            if (!section.sh_boss)
            {
                // Without a boss, the sum is the gold minimum plus stars times the equip minimum.
                // For example, 100 + 3 × 10 = 130.
                sum = (int)gold.min_amount + GetAllStarNum(section) * (int)equip.min_amount;
            }
            else if (section.sh_boss)
            {
                // The base is multiplied by (1 + 0.5·S/350 + 0.5·S/25), where S is the garrisoned
                // role-star total, and then by the hours multiplier. For example, base 130, S=35
                // and multiple 2 give 130 × 1.75 × 2 = 455.
                sum = (int)(((gold.min_amount + GetAllStarNum(section) * (int)equip.min_amount)* (1 + 0.5f * (GetAllRoleStar(section) / 350f) + 0.5f * (GetAllRoleStar(section) / 25f)) * GlobalConfig.GetStrongHoldReferenceByHours(time).multiple));
            }
        }

        return sum;
    }

    /// <summary>
    /// 根据章节ID获取Boss守关状态
    /// </summary>
    public static StrongHoldState GetBossStrongHoldStatus(int sectionId)
    {
        // Resolves the section to its lowest-ID map and returns the first state whose id matches
        // that map, or null.
        int mapId = GetMapIDBySection(sectionId);
        foreach (StrongHoldState shs in BossStrongHoldList_)
        {
            if (shs.id == mapId)
            {
                return shs;
            }
        }

        return null;
    }

    /// <summary>
    /// Boss守关是否开启
    /// </summary>
    public static bool BossStrongHoldIsOpen(SectionReference section)
    {
        MapReference[] maps = GlobalConfig.GetMapReferencesBySectionId(section.id);
        int id = -1;
        foreach (var item in maps)
        {
            // Open when at least one Defence map in the section has a level the player has
            // reached.
            if (item.map_type == MapType.Defence && PlayerSys.GetLevel() >= item.level)
            {
                id = item.id;
            }
        }

        if (id == -1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 根据章节ID获取Boss守关对应的伙伴
    /// </summary>
    public static List<RefsRole> GetBossStrongHoldGarrisonHeroes(int sectionId)
    {
        int mapId = GetMapIDBySection(sectionId);
        List<RefsRole> garrison = new List<RefsRole>();

        // Collects the roles of every state whose id matches the section's map. The result is an
        // empty list when none matches.
        foreach (StrongHoldState shs in BossStrongHoldList_)
        {
            if (shs.id == mapId)
            {
                int count = shs.roles_size();
                for (int i = 0; i < count; i++)
                {
                    RefsRole role = shs.roles(i);
                    garrison.Add(role);
                }
            }
        }
        return garrison;
    }

    /// <summary>
    /// 返回所有守关的伙伴
    /// </summary>
    public static List<RefsRole> GetAllGarrisonHeroes()
    {
        // Flattens the roles from all stored states in list order.
        List<RefsRole> garrison = new List<RefsRole>();

        foreach (StrongHoldState shs in BossStrongHoldList_)
        {
            int count = shs.roles_size();
            for (int i = 0; i < count; i++)
            {
                RefsRole role = shs.roles(i);
                garrison.Add(role);
            }
        }

        return garrison;
    }

    /// <summary>
    /// 获取Boss守关章节状态
    /// </summary>
    public static int GetBossHoldState(int sectionID)
    {
        // A section with no map in MapList_ is NotOpen. With a garrisoned state, a harvest time
        // that has passed means CanReceive and a future one means CD. Every other case, including
        // no state or no roles, falls through to Garrison.
        MapInfo map = GetHoldMapInfo(sectionID);
        if (map == null)
        {
            return BossHold_NotOpen;
        }

        StrongHoldState state = GetBossStrongHoldStatus(sectionID);
        if ((state != null) && (state.roles_size() > 0))
        {
            // 有时间
            if (HarvestTick[GetMapIDBySection(sectionID)].Ticks <= Global.GetServerTime().Ticks)
            {
                return BossHold_CanReceive;
            }
        }

        if ((state != null) && (state.roles_size() > 0))
        {
            // 有被镇守
            if (HarvestTick[GetMapIDBySection(sectionID)].Ticks > Global.GetServerTime().Ticks)
            {
                return BossHold_CD;
            }
        }

        return BossHold_Garrison;
    }

    public static void SendHarvest(int time, int mapId)
    {
        // The time argument goes into subtype and the map ID into param0.
        C2SConsumption msg = new C2SConsumption();
        msg.maintype = C2SConsumption.MainType.FastHarvest_SH;
        msg.subtype = time;
        msg.index = 0;
        msg.param0 = mapId;
        HttpGameNetwork.SendMsg((int)MessageID.ID_C2SConsumption, msg);
    }
    #endregion
}
