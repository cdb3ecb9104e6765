/*
 * Keeps the logged-in player's account state on the client, sends request messages to the game
 * server through HttpGameNetwork, and applies the server's replies to that state. Init clears the
 * caches and binds each reply handler to its numeric message id. Login then sends the credentials,
 * and OnLogin rebuilds the whole account from the returned player record in CreatePlayerInfoByMsg.
 * Later replies such as OnPlayerProperty, OnUpdateRole, OnMapState or OnMail patch one part of the
 * state and raise a matching static event so screens can refresh. The cached values live on the
 * shared PlayerInfo instance and a few local collections, and getters read them directly. The same
 * handlers also feed other systems, such as PackageSys, ArenaSys, FogForestSys, QuestSys and
 * StrongHoldSys.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using proto;
using System.Text;
using System.Runtime.InteropServices;
using System.Linq;
using UnityEngine;

/// <summary>
/// 玩家账号数据。
/// </summary>
public static class PlayerSys
{
    /// <summary>
    /// Raised by CreatePlayerInfoByMsg right after Clear has wiped the caches and before the new
    /// player record is applied, so listeners can drop anything tied to the previous account.
    /// </summary>
    public static event Reset Reset_;
    /// <summary>
    /// Raised by OnLogin for every login reply, successful or not, with the server's error code
    /// cast to S2CLogin.ErrorCode. On success the cached state is already rebuilt when listeners
    /// run.
    /// </summary>
    public static event LoginResult Login_Result;
    /// <summary>
    /// Receives the raw error_code from the create-name reply; this class does not interpret the
    /// code.
    /// </summary>
    public static event System.Action<int> EventCreatePlayerName;
    /// <summary>
    /// Raised after a single-slot lineup move in the normal or fog-forest lineup. It carries the
    /// operation type, the role index, and the old and new slot, where -1 means the role is off the
    /// lineup.
    /// </summary>
    public static event SetBattleIndexResult EventBattleIndexChanged;
    public static event SetRoleEquipResult SetRoleEquip_Result;
    /// <summary>
    /// Raised after a whole-lineup reply has reassigned every normal battle slot.
    /// </summary>
    public static event System.Action EventBattleIndexAllChanged;
    public static event System.Action<int, int, int> EventEquipLevelUp;
    public static event System.Action<int, int> EventEquipUpgrade;
    public static event System.Action<int, int> EventUpdateLevel;
    public static event System.Action<int, int> EventUpdateExp;
    /// <summary>
    /// Carries the role's experience value from the reply and the number of levels the role gained,
    /// which is 0 when there was no level-up.
    /// </summary>
    public static event System.Action<int, int> EventUpdateHeroExp;
    /// <summary>
    /// Carries the role indexes that OnUpdateRole re-read from the server, in reply order.
    /// </summary>
    public static event System.Action<int[]> EventRoleDataUpdated;
    public static event System.Action<S2CAddRole> EventDrawRoleUpdated;
    public static event System.Action<int> EventUpdateHeroPoint;
    public static event System.Action<int> EventUpdateEnergy;
    public static event System.Action EventGetRankAward;
    public static event System.Action<int> EventSelfRank;
    public static event System.Action EventUpdateSpecialDrawCount;
    public static event System.Action<int> EventOnConsumptionFail;
    public static event System.Action<S2CConsumption> EventOnConsumptionSuccess;
    /// <summary>
    /// Carries the update type, the bag slot and the rune's grade before the change, which is 0
    /// when the rune is new.
    /// </summary>
    public static event System.Action<S2CRuneUpdate.Type, int, int> EventUpdateRunePackage;
    /// <summary>
    /// Carries the update type, the role index, the rune slot on that role and the grade before the
    /// change (0 for a new rune).
    /// </summary>
    public static event System.Action<S2CRuneUpdate.Type, int, int, int> EventUpdateRoleRune;
    /// <summary>
    /// The int is -1 for whole-list and new-mail updates, and the affected mail id otherwise.
    /// </summary>
    public static event System.Action<S2CMail.UpdateType, int> EventUpdateMail;
    public static event System.Action<int> EventRemoveRole;
    public static event System.Action<List<string>, List<PrizeReference>> EventUpdateFightXXXHistory;
    public static event System.Action<S2CVip.OperateType> EventUpdateVip;
    public static event System.Action<S2CItemMall.OperateType> EventUpdateItemMall;
    public static event System.Action EventUpdateMapState;
    public static event System.Action EventUpdatePreview;
    public static event System.Action EventUpdateAdventureEnergy;
    public static event System.Action EventUpdateArenaPoint;
    public static event System.Action EventUpdatePillagePoint;
    public static event System.Action EventUpdateBuyGoldTimes;
    public static event System.Action<S2CLoginDailyPrize> EventLoginDailyPrize;
    public static event System.Action<S2CLevelUpPrize> EventLevelUpPrize;
    public static event System.Action<S2CAdventure> EventAdventureResult;
    public static event System.Action<S2CDrugStore> EventDrugStoreResult;
    public static event System.Action<S2CIllustrate> EventIllustrate;
    public static event System.Action EventSectionAward;
    /// <summary>
    /// Raised only for property types that OnPlayerProperty has no explicit case for, so listeners
    /// can handle extra properties without this class knowing them.
    /// </summary>
    public static event System.Action<S2CPlayerProperty.Property> EventPlayerProperty;
    public static event System.Action<S2CPillageTargetList> EventReceivePillageTargetList;
    public static event System.Action EventDeposit;
    public static event System.Action<S2CBuyHistory> EventBuyHistory;
    public static event System.Action<S2CDecompose> EventDecompose;
    public static event System.Action<S2CPrizeList> EventPrizeList;
    public static event System.Action<int> EventGetSectionAward;
    public static event System.Action<S2CMagic> EventOnMagic;
    public static event System.Action<S2CEnergyDailyPrize> EventOnEnergyDailyPrize;
    public static event System.Action<S2CMonthlyCard> EventOnMonthlyCard;
    public static event System.Action EventOnFirstDepositAward;
    public static event System.Action<S2CActivityState> EventOnActivityState;
    public static event System.Action<S2CUseItem> EventOnUseItem;
    public static event System.Action<S2CRoleStarUp> EventOnRoleStarup;
    public static event System.Action<S2CSkillLevelUp> EventOnSkillLevelup;
    public static event System.Action<S2CRoleUpgrade> EventOnRoleUpgrade;
    public static event System.Action<S2CSaleItem> EventOnSaleItem;
    public static event System.Action<S2CUpdateRole> EventOnUpdateRole;
    public static event System.Action EventOnBuyGoldHistory;
    public static event System.Action EventOnChangePlayerIcon;
    public static event System.Action EventOnChangeArenaTimes;
    public static event System.Action<S2CRecharge> EventOnRechargeSucess;
    public static event System.Action EventPlayCGSucess;
    public static event System.Action<S2CGenActive> EventGenActive;
    public static event System.Action<S2CNGSActivityPrize> EventOnNGSActivityPrize;
    //draug event
    public static event System.Action EventOnDraugActivate;
    public static event System.Action EventOnDraugUpdateOrReplace;
    public static event System.Action EventOnDraugGradeup;
    public static event System.Action EventOnDraugLevelUp;


    // 玩家数据缓存
    static string mName;
    static string mPwd;
    /// <summary>
    /// Every cached account value lives on this single PlayerInfo instance. Clear resets its
    /// contents through Player.Init and never replaces the reference.
    /// </summary>
    private static readonly PlayerInfo Player = PlayerInfo.Instance;
    /// <summary>
    /// Experience replies queued by OnRoleExp. UpdateExp drains the queue in the same call, so it
    /// is normally empty between messages.
    /// </summary>
    static List<S2CRoleExp> ExpList;
    /// <summary>
    /// Created empty by Clear and handed out by GetOnlineRoles; nothing in this class adds entries.
    /// </summary>
    static Dictionary<string, OnLineRole> OnlineRoles;


    /// <summary>
    /// Mall offers keyed by category. OnItemMall rebuilds it on each list reply, and GetMallItems
    /// filters it again by the current server time.
    /// </summary>
    static Dictionary<string, List<MallItem>> MallItemList;

    // 布阵操作类型（C2SSetBattleIndex.OperatType）
    public static class BattleType
    {
        /// <summary>
        /// Operation type for the arena attack lineup, taken from the protocol enum so it matches
        /// what OnSetBattleIndex switches on.
        /// </summary>
        public const int Arena = (int)C2SSetBattleIndex.OperatType.Arena_NormalAttack_Setup;
    }


    /// <summary>
    /// Sorts roles by level from highest to lowest, with null entries after all roles. Example:
    /// levels 12, null and 30 sort to 30, 12, null.
    /// </summary>
    public class RoleByLevelCompare : IComparer<ClientRole>
    {
        public int Compare(ClientRole role1,ClientRole role2)
        {
            // A null first argument counts as larger, which pushes nulls to the end of an
            // ascending List.Sort.
            if (role1 == null)
            {
                return 1;
            }
            else if (role2 == null)
            {
                return -1;
            }
            else
            {
                // The return values are inverted compared with a plain ascending compare, which
                // makes the sort descending.
                if (role1.Level < role2.Level)
                {
                    return 1;
                }
                else if (role1.Level > role2.Level)
                {
                    return -1;
                }else
                {
                    return 0;
                }
            }
        }
    }

    /// <summary>
    /// Sorts roles by star count from highest to lowest, with null entries last. Example: stars 3,
    /// 5 and 1 become 5, 3, 1.
    /// </summary>
    public class RoleByStarCompare : IComparer<ClientRole>
    {
        public int Compare(ClientRole role1, ClientRole role2)
        {
            if (role1 == null)
            {
                return 1;
            }
            else if (role2 == null)
            {
                return -1;
            }
            else 
            {
                if (role1.Star < role2.Star)
                {
                    return 1;
                }
                else if (role1.Star > role2.Star)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
    }

    /// <summary>
    /// Sorts roles by grade from highest to lowest, with null entries last.
    /// </summary>
    public class RoleByGradeCompare : IComparer<ClientRole>
    {
        public int Compare(ClientRole role1, ClientRole role2)
        {
            if (role1 == null)
            {
                return 1;
            }
            else if (role2 == null)
            {
                return -1;
            }
            else
            {
                if (role1.Grade < role2.Grade)
                {
                    return 1;
                }
                else if (role1.Grade > role2.Grade)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
    }

    /// <summary>
    /// Sorts roles by DraugData level from highest to lowest. Null roles come last, and roles
    /// without DraugData come after every role that has it. Example: levels 4, none and 7 sort to
    /// 7, 4, none.
    /// </summary>
    public class RoleByDraugCompare : IComparer<ClientRole>
    {
        public int Compare(ClientRole role1, ClientRole role2)
        {
            if (role1 == null)
            {
                return 1;
            }
            else if (role2 == null)
            {
                return -1;
            }
            else
            {
                // Two roles without DraugData compare equal; one without it sorts after one that
                // has it.
                if (role1.DraugData == null)
                {
                    return role2.DraugData == null ? 0 : 1;
                }
                else if (role2.DraugData == null)
                {
                    return -1;
                }
               
                {
                    if (role1.DraugData.level < role2.DraugData.level)
                    {
                        return 1;
                    }
                    else if (role1.DraugData.level > role2.DraugData.level)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Guards against raising the event with no subscribers.
    /// </summary>
    private static void RaiseRoleDataUpdated(int[] indexes)
    {
        if(null != EventRoleDataUpdated)
        {
            EventRoleDataUpdated(indexes);
        }
    }

    /// <summary>
    /// 初始化帐号信息
    /// </summary>
    public static void Init()
    {
        // Clear must run before registration so that no handler can fire against caches left from
        // an earlier account.
        Clear();
        RegisterMsg();
    }

    /// <summary>
    /// 清空当前帐号信息
    /// </summary>
    static void Clear()
    {
        // Nothing to reset if the PlayerInfo singleton is missing. The caches below are recreated
        // as new empty collections, so references handed out earlier keep the old contents.
        if (Player == null) return;
        Player.Init();
        ExpList = new List<S2CRoleExp>();
        OnlineRoles = new Dictionary<string, OnLineRole>();
        MallItemList = new Dictionary<string, List<MallItem>>();
    }

    /// <summary>
    /// 注册消息
    /// </summary>
    static void RegisterMsg()
    {
        // Each call binds a server message id to the handler that parses and applies that reply.
        // The id and the parser inside the handler must belong to the same message type, or the
        // bytes are read with the wrong layout. Handlers for outgoing requests sent elsewhere in
        // this class are all bound here.
        HttpGameNetwork.Register(22, OnCreatePlayerName);
        HttpGameNetwork.Register(2, OnLogin);
        HttpGameNetwork.Register(14, OnAddRole);
        HttpGameNetwork.Register(9, OnSetBattleIndex);
        HttpGameNetwork.Register(34, OnEquip);
        HttpGameNetwork.Register(36, OnEquipLevelUp);
        HttpGameNetwork.Register(106, OnEquipUpgrade);
        HttpGameNetwork.Register(15, OnRoleExp);
        HttpGameNetwork.Register(112, OnRoleLevelUp);
        HttpGameNetwork.Register(114, OnRoleUpgrade);
        HttpGameNetwork.Register(120, OnDecompose);
        HttpGameNetwork.Register(19, OnUpdateRole);
        HttpGameNetwork.Register(42, OnMapState);
        HttpGameNetwork.Register(38, OnMapAward);
        HttpGameNetwork.Register(18, OnPlayerProperty);
        HttpGameNetwork.Register(77, OnRankAward);
        HttpGameNetwork.Register(75, OnSelfRank);
        HttpGameNetwork.Register(29, OnSaleItem);
        HttpGameNetwork.Register(20, OnRemoveRole);
        HttpGameNetwork.Register(44, OnManufacture);
        HttpGameNetwork.Register(46, OnConsumption);
        HttpGameNetwork.Register(47, OnRuneUpdate);
        HttpGameNetwork.Register(49, OnRuneEquip);
        HttpGameNetwork.Register(58, OnRuneForge);
        HttpGameNetwork.Register(60, OnSetCustomSetting);
        HttpGameNetwork.Register(62, OnDismissRole);
        HttpGameNetwork.Register(64, OnUseItem);
        HttpGameNetwork.Register(88, OnHeartBeat);
        HttpGameNetwork.Register(90, OnMail);
        HttpGameNetwork.Register(96, OnFightXXXHistory);
        HttpGameNetwork.Register(98, OnVIP);
        HttpGameNetwork.Register(104, OnItemMall);
        HttpGameNetwork.Register(116, OnLoginDailyPrize);
        HttpGameNetwork.Register(118, OnLevelUpPrize);
        HttpGameNetwork.Register(122, OnAdventure);
        HttpGameNetwork.Register(126, OnDrugStore);
        HttpGameNetwork.Register(124, OnIllustrate);
        HttpGameNetwork.Register(130, OnSectionAward);
        HttpGameNetwork.Register(143, OnPillageTargetList);
        HttpGameNetwork.Register(144, OnResetTickTime);
        HttpGameNetwork.Register(145, OnBuyHistory);
        HttpGameNetwork.Register(146, OnPrizeList);
        HttpGameNetwork.Register(148, OnTreasure);
        HttpGameNetwork.Register(155, OnEnergyDailyPrize);
        HttpGameNetwork.Register(156, OnNotice);
        HttpGameNetwork.Register(158, OnMonthlyCard);
        HttpGameNetwork.Register(160, OnFirstDepositAward);
        HttpGameNetwork.Register(164, OnActivityState);
        HttpGameNetwork.Register(1018, OnActivity);
        HttpGameNetwork.Register(171, OnRoleStarup);
        HttpGameNetwork.Register(177, OnSkillLevelup);
        HttpGameNetwork.Register(203, OnBuyGoldHistory);
        HttpGameNetwork.Register(208, OnHeadIconChanged);
        HttpGameNetwork.Register(218, OnS2CRechargeItem);
        HttpGameNetwork.Register(216, OnS2CRecharge);
        HttpGameNetwork.Register(221, OnS2CPlayCG);
        HttpGameNetwork.Register(225, OnVerifyPhoneSucc);
        HttpGameNetwork.Register(214, OnCDKeyRewards);
        HttpGameNetwork.Register(223, OnS2CNGSActivityPrize);
        HttpGameNetwork.Register(229, OnS2CDraugChange);
    }

    /// <summary>
    /// 获取玩家地图组
    /// </summary>
    /// <returns></returns>
    public static SortedDictionary<int, MapInfo> GetMapList()
    {
        // Returns the live sorted map table keyed by map id, or null when there is no PlayerInfo.
        if (Player == null) return null;
        return Player.MapList;
    }

    /// <summary>
    /// 检查章节是否已打开
    /// </summary>
    /// <param name="sectionId"></param>
    /// <returns></returns>
    public static bool IsSectionOpened(int sectionId)
    {
        // A section counts as opened as soon as any map the player holds belongs to it; no
        // finished check is made.
        foreach(var m in Player.MapList.Values)
        {
            if(m.Reference.section==sectionId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 重置某个地图信息
    /// </summary>
    /// <param name="id"></param>
    static void RemoveMap(int id)
    {
        // Used for Remove operations in OnMapState; removing an absent id does nothing.
        Player.MapList.Remove(id);
    }

    /// <summary>
    /// 检测是否有指定地图信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    static MapInfo CheckMap(int id)
    {
        // Get-or-create lookup. It returns the existing entry, or adds a new MapInfo whose
        // Reference comes from GlobalConfig, so OnMapState can update maps the client has not seen
        // yet.
        MapInfo ret = null;
        foreach (KeyValuePair<int, MapInfo> kvp in Player.MapList)
        {
            if (kvp.Value.ID != id) continue;
            ret = kvp.Value;
            break;
        }
        if (null != ret) return ret;
        ret = new MapInfo();
        ret.ID = id;
        // Unlike the login path, a map whose config reference is missing is still added here, with
        // a null Reference.
        ret.Reference = GlobalConfig.GetMapReference(ret.ID);
        Player.MapList.Add(id, ret);
        return ret;
    }

    static public MapInfo GetNowMap()
    {
        // MapList is a SortedDictionary, so maps are visited in ascending id order. The first
        // unfinished map of type 0 or 15 is returned, and null if none is left.
        foreach (var m in Player.MapList)
        {
            if (!m.Value.Finished)
            {
                if (m.Value.Reference.map_type == 0 || m.Value.Reference.map_type==15)
                    return m.Value;
            }
        }
       return null;
    }

    static public int GetActivitiesNum()
    {
        return Player.ActivityList.Count;
    }

    static public ActivityState GetActivity(int index)
    {
        // Returns null instead of throwing when the index is at or past the end of the list.
        return Player.ActivityList.Count > index ? Player.ActivityList[index] : null;
    }

    /// <summary>
    /// 获取地图信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    static public MapInfo GetMap(int id)
    {
        // Plain lookup with no side effects, unlike CheckMap, which inserts missing maps.
        if (Player.MapList.ContainsKey(id))
        {
            return Player.MapList[id];
        }
        return null;
    }

    /// <summary>
    /// 判断某个地图id是否通关
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    static public bool IsMapFinished(int id)
    {
        // Maps without a config reference count as not finished.
        if (GlobalConfig.GetMapReference(id) == null)
            return false;
        // Scans every map reference of the same section in the order GlobalConfig returns them. A
        // map counts as finished if it is itself finished, or if any held map of type 0 or 2 with
        // an id at least as high is found first. Example: in a section with maps 1001 to 1005,
        // asking about 1002 while 1002 is not held but 1004 is held returns true.
        MapReference[] mrs=GlobalConfig.GetMapReferencesBySectionId(GlobalConfig.GetMapReference(id).section);
        for (int s = 0; s < mrs.Length; s++)
        {
            if (mrs[s].id < id)
                continue;
            MapInfo mi= GetMap(mrs[s].id);
            if (mi == null)
                continue;
            // Only map types 0 and 2 count as progress; held maps of other types are skipped.
            if (mi.Reference.map_type != 0 && mi.Reference.map_type!=2)
                continue;
            if (mi.ID == id)
                return mi.Finished;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 判断某个地图是否开启
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    static public bool IsMapOpened(int id)
    {
        if (GetMap(id) == null)
            return false;
        else
            return true;
    }
   
    /// <summary>
    /// 检查该副本是否可进行
    /// </summary>
    /// <param name="mr"></param>
    /// <returns></returns>
    static public bool CheckMapFinished(MapReference mr)
    {
        // If the map is held, its finished flag is the answer. Otherwise the loop follows
        // open_map_id back through the maps that unlock it, staying inside the same section. It
        // returns true at the first ancestor the player holds, and false if the chain leaves the
        // section or ends.
        int section = mr.section;
        MapInfo mi=GetMap(mr.id);
        if (mi != null)
            return mi.Finished;
        while(mi==null)
        {
            mr = GlobalConfig.GetMapReference(mr.open_map_id);
            if (mr == null)
                return false;
            if(mr.section!=section)
                return false;
            mi = GetMap(mr.id);
        }
        // Reached only when some ancestor in the same section is held; that ancestor's finished
        // flag is not checked.
        return true;
    }

    /// <summary>
    /// 获取地图奖励
    /// </summary>
    /// <returns></returns>
    static public S2CMapAward GetMapAward()
    {
        // The award from the last map-award reply (OnMapAward); it stays until the next one
        // arrives.
        return Player.MapAward;
    }

    /// <summary>
    /// 获取玩家阵型总战斗力
    /// </summary>
    /// <returns></returns>
    static public int GetAllPower()
    {
        // Sums Power over the occupied lineup slots; empty slots add nothing, so an empty lineup
        // gives 0.
        int power = 0;
        for (int i = 0; i < Player.BattleRoles.Length; i++)
        {
            ClientRole role = Player.BattleRoles[i];
            if (role == null) continue;
            power += role.Power;
        }
        return power;
    }
    /// <summary>
    /// 取阵营
    /// </summary>
    /// <returns></returns>
    static public int GetCamp()
    {
        return Player.Camp;
    }

    /// <summary>
    /// 取名称
    /// </summary>
    /// <returns></returns>
    static public string GetName()
    {
        return Player.Name;
    }

    /// <summary>
    /// 设置QQ玩家名称
    /// </summary>
    /// <param name="name"></param>
    public static void SetName(string name)
    {
        Player.Name = name;
    }

    /// <summary>
    /// 取编号
    /// </summary>
    /// <returns></returns>
    static public int GetSN()
    {
        return Player.Sn;
    }

    static public ClientRole GetMainRole()
    {
        // Picks the lineup role with the highest Power; on a tie the earlier slot wins. If no role
        // has Power above 0, slot 0 is returned, which can be null.
        int rolecount = Player.BattleRoles.Length;
        int maxpower = 0;
        int maxpowerrole = 0;

        for (int i = 0; i < rolecount; i++)
        {
            if (Player.BattleRoles[i] != null && Player.BattleRoles[i].Power > maxpower)
            {
                maxpower = Player.BattleRoles[i].Power;
                maxpowerrole = i;
            }
        }
        return Player.BattleRoles[maxpowerrole];
    }

    /// <summary>
    /// 获取等级
    /// </summary>
    /// <returns></returns>
    static public int GetLevel()
    {
        return Player.Level;
    }

    static public int GetExp()
    {
        return Player.Exp;
    }

    /// <summary>
    /// 取角色列表
    /// </summary>
    /// <returns></returns>
    static public ClientRole[] GetAllRoles()
    {
        return Player.Roles;
    }

    /// <summary>
    /// 获取玩家英雄库
    /// </summary>
    /// <returns></returns>
    static public ClientRole[] GetRoles()
    {
        // Copies every non-null role to the front of a 999-slot array, leaving the rest null.
        // Callers such as OnUpdateRole stop at the first null, so the compaction is what lets them
        // find the end.
        ClientRole[] retRoles = new ClientRole[999];
        int n = 0;
        for (int i = 0; i < Player.Roles.Length; i++)
        {
            if (Player.Roles[i] == null) continue;
            retRoles[n] = Player.Roles[i];
            n++;
        }
        return retRoles;
    }

    static public ClientRole[] GetRolesByGender(int gender)
    {
        // Same compaction as GetRoles, keeping only roles whose reference rolesex equals the
        // argument.
        ClientRole[] retRoles = new ClientRole[ 999];
        int n = 0;
        for (int i = 0; i < Player.Roles.Length; i++)
        {
            if (Player.Roles[i] == null) continue;
            if (Player.Roles[i].Reference.rolesex == gender)
            {
                retRoles[n] = Player.Roles[i];
                n++;
            }
        }
        return retRoles;
    }

    static public ClientRole[] GetRolesByOccupation(int occupation)
    {
        // Same compaction as GetRoles, keeping only roles whose reference occupation matches.
        ClientRole[] retRoles = new ClientRole[ 999];
        int n = 0;
        for (int i = 0; i < Player.Roles.Length; i++)
        {
            if (Player.Roles[i] == null ) continue;
            if (Player.Roles[i].Reference.occupation == occupation)
            {
                retRoles[n] = Player.Roles[i];
                n++;
            }
        }
        return retRoles;
    }

    static public ClientRole[] GetRolesByDamageType(int damageType)
    {
        // Looks up each role's attack skill in GlobalConfig and keeps roles whose skill
        // damage_type matches. Every role's attack_skill_id must resolve to a skill reference.
        ClientRole[] retRoles = new ClientRole[ 999];
        int num = 0;
        for (int i = 0; i < Player.Roles.Length; i++)
        {
            if (Player.Roles[i] == null) continue;
            int attack_skillid = Player.Roles[i].Reference.attack_skill_id;
            SkillReference skill = GlobalConfig.GetSkillReference(attack_skillid);
            if (skill.damage_type == damageType)
            {
                retRoles[num] = Player.Roles[i];
                num++;
            }
        }
        return retRoles;
    }
    /// <summary>
    /// 获取实例
    /// </summary>
    /// <param name="guid"></param>
    /// <returns></returns>
    static public ClientRole GetRoleByGuid(string guid)
    {
        // Linear search by Guid; returns the first match or null.
        foreach (var role in Player.Roles)
        {
            if (null != role && role.Guid == guid) return role;
        }
        return null;
    }

    static public ClientRole GetRoleByRefid(int refid)
    {
        // Matches on the role's Id (its reference id), so with two copies of the same hero the
        // first in the Roles array is returned.
        foreach (var role in Player.Roles)
        {
            if (null != role && role.Id == refid) return role;
        }
        return null;
    }

    static public int GetPlayerHeroCount()
    {
        // Counts occupied slots in the Roles array; equivalent to GetRoleCount().
        int ret = 0;
        for (int i = 0; i < Player.Roles.Length; i++)
        {
            if (Player.Roles[i] != null)
            {
                ret++;
            }
        }
        return ret;
    }

    /// <summary>
    /// 获取未上阵英雄的数量
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    static public int GetRoleCount(int id)
    {
        // Counts the player's copies of hero reference id that are off the lineup (BattleIndex
        // -1). Example: three copies of hero 20 with one placed in slot 2 gives 2.
        int ret = 0;
        for (int i = 0; i < Player.Roles.Length; i++)
        {
            if (Player.Roles[i] == null)
                continue;
            if (Player.Roles[i].Id != id)
                continue;
            if (Player.Roles[i].BattleIndex != -1)
                continue;
            ret++;
        }
        return ret;
    }

    static public int GetBuyGoldTimes()
    {
        return Player.buy_gold_times;
    }

    /// <summary>
    /// 获取购买剩余冒险点次数
    /// </summary>
    /// <returns></returns>
    static public int GetBuyADEnergyTimes()
    {
        return Player.buy_adenergy_times;
    }

    static public int GetBuyEnergyTimes()
    {
        return Player.buy_energy_times;
    }

    static public int GetBuyArenaTimes()
    {
        // The value is held by ArenaSys, which OnPlayerProperty updates from BuyArenaTimes.
        return ArenaSys.ResetTimes;
    }

    static public int GetBuyPillageTimes()
    {
        return Player.buy_pillage_times;
    }

    static public int GetChangeNameCount()
    {
        return Player.Changenametimes;
    }
    /// <summary>
    /// 修改玩家昵称
    /// </summary>
    static public void AddChangeNameCount()
    {
        // Changes only the local counter; no message is sent, and the next login overwrites it
        // with the server value.
        Player.Changenametimes++;
    }

    static public int GetResetChallengeMapCount()
    {
        return Player.reset_challenge_map_count;
    }

    static public int GetTotalConsumption()
    {
        return Player.total_consumption;
    }

    static public int GetPreview()
    {
        return Player.preview_refid;
    }

    /// <summary>
    /// 是否已经播放CG
    /// </summary>
    /// <returns></returns>
    static public bool GetPlayCG()
    {
        return Player.PlayCG;
    }

    static public int GetActivityPoint()
    {
        return Player.Activity_Point;
    }

    static public Def.QQOpenInfo GetQQInfo()
    {
        return Player.QQInfo;
    }

    /// <summary>
    /// 获取玩家VIP等级
    /// </summary>
    /// <returns></returns>
    static public int GetVipLevel()
    {
        // The level is derived on each call from the deposit total, including deposit by item, not
        // read from Player.VipLevel.
        return GlobalConfig.GetVipLevel(GetTotalDeposit());
    }

    /// <summary>
    /// 玩家Vip每日奖励下次到期时间
    /// </summary>
    /// <returns></returns>
    static public DateTime GetNextVipDailyTick()
    {
        return Player.next_vip_daily_prize_tick;
    }

    /// <summary>
    /// 玩家已经领取Vip升级礼包的VIP等级
    /// </summary>
    /// <returns></returns>
    static public Dictionary<int,int> GetVipLevelUpPrizeHistory()
    {
        return Player.vip_levelup_prize_history;
    }
    /// <summary>
    /// 领取每日登录礼包最高等级
    /// </summary>
    /// <returns></returns>
    static public int GetLoginPrizeHistory()
    {
        return Player.login_prize_history;
    }

    /// <summary>
    /// Reads the next tick time for a tick type. The stored times are server seconds plus eight
    /// hours counted from the Unix epoch, the same basis as Global.GetServerTime.
    /// </summary>
    static public DateTime GetNextTime(int tickType)
    {
        if(Player.tickList.ContainsKey(tickType))
            return Player.tickList[tickType];
        // A missing tick type gives the Unix epoch, which is earlier than any real server time, so
        // "time has passed" checks treat it as due.
        return new DateTime(1970,1,1);
    }
    /// <summary>
    /// 取玩家领取的等級奖励等级列表
    /// </summary>
    /// <returns></returns>
    public static List<int> GetLevelUpPrizeHistory()
    {
        return Player.levelup_prize_history;
    }

    static public int GetAdventureEnergy()
    {
        return Player.Adventure_Energy;
    }

    static public int GetAdventureProgress()
    {
        return Player.Adventure_Progress;
    }

    public static List<StoreItem> GetStoreItemList()
    {
        return Player.StoreItemList;
    }
    public static List<IllustrateItem> GetIllustrateItemList()
    {
        return Player.IllustrateItem;
    }
    public static List<int> GetPlaceStatusList()
    {
        return Player.PlaceStatusList;
    }
    public static List<AdventureFightEvent> GetAdventureEventList()
    {
        return Player.AdventureFightEventList;
    }
    public static List<int> GetSectionAwardStateList()
    {
        return Player.SectionAwardStateList;
    }
    public static List<BuyHistory> GetBuyHistoryList()
    {
        return Player.buyHistoryList;
    }
    public static List<Magic> GetTreasuryList()
    {
        return Player.treasuryList;
    }
    public static DateTime GetMonthCardExpireTime()
    {
        return Player.monthlyCardExprieTime;
    }
    public static bool IsGetMonthCardGift()
    {
        return Player.isGetMonthlycardaward;
    }
    public static bool IsGetFirstDepositAward()
    {
        return Player.isGetFirstDepositaward;
    }

    public static Dictionary<string, OnLineRole> GetOnlineRoles()
    {
        return OnlineRoles;
    }

    public static List<RechargeItem> GetRechargeItems()
    {
        return Player.AllProductList;
    }

    public static RechargeItem GetRechargeInfoByID(string id)
    {
        // Linear search of the product list loaded by OnS2CRechargeItem; returns null if the list
        // is not loaded yet or the id is unknown.
        foreach (var item in PlayerInfo.Instance.AllProductList)
        {
            if (item.id == id)
                return item;
        }
        return null;
    }

    public static int GetTotalDeposit()
    {
        // The deposit used for VIP level is the cash deposit plus the deposit credited by item.
        return Player.total_deposit + Player.depositbyitem;
    }

    public static int GetOpenMagicTimes()
    {
        return Player.OpenMagicTimes;
    }

    public static List<MallItem> GetMallItems(string category =null)
    {
        List<MallItem> mallitems = new List<MallItem>();
        // The current server time is turned into whole seconds since the epoch to compare with
        // each offer's availability window.
        TimeSpan t = Global.GetServerTime() - new DateTime(1970, 1, 1);
        uint time = System.Convert.ToUInt32(t.TotalSeconds);
        foreach (KeyValuePair<string, List<MallItem>> kvp in MallItemList)
        {
            foreach (MallItem roleItem in kvp.Value)
            {
                // An offer is shown while availablefrom <= now < availableto. Example: from 1000
                // to 2000 shows at 1000 and 1999 but not at 2000.
                if (time >= roleItem.availablefrom && time < roleItem.availableto)
                {
                    // A null category returns every currently available offer across all
                    // categories.
                    if (category != null)
                    {
                        if (category == roleItem.category)
                        {
                            mallitems.Add(roleItem);
                        }
                    }
                    else
                    {
                        mallitems.Add(roleItem);
                    }
                }
            }
        }
        return mallitems;
    }

    public static ClientRole GetRole(int heroindex)
    {
        // Matches the RoleIndex stored on the role, not the position in the Roles array; returns
        // null when no role has that index.
        for (int i = 0; i < Player.Roles.Length; i++)
        {
            if (Player.Roles[i] == null) continue;
            if (Player.Roles[i].RoleIndex == heroindex)
            {
                return Player.Roles[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 获取玩家英雄数量
    /// </summary>
    /// <returns></returns>
    public static int GetRoleCount()
    {
        int count = 0;
        for (int i = 0; i < Player.Roles.Length; i++)
        {
            if (Player.Roles[i] == null) continue;
            count++;
        }
        return count;
    }

    static public int GetRoleUpgradeCount(QuestReference quest)
    {
        int count = 0;
        for (int i = 0; i < Player.Roles.Length; i++)
        {
            if (Player.Roles[i] == null) continue;
            // Counts roles whose grade reaches the quest's param1 threshold.
            if (Player.Roles[i].Grade >= quest.param1)
            {
                count++;
            }
        }
        return count;
    }

    static public int GetRoleStarCount(QuestReference quest)
    {
        int count = 0;
        for (int i = 0; i < Player.Roles.Length; i++)
        {
            if (Player.Roles[i] == null) continue;
            // Counts roles whose star count reaches the quest's param1 threshold.
            if (Player.Roles[i].Star >= quest.param1)
            {
                count++;
            }
        }
        return count;
    }

    static public int GetEquipUpgradeCount(QuestReference quest)
    {
        int count = 0;
        for (int i = 0; i < Player.Roles.Length; i++)
        {
            if (Player.Roles[i] == null) continue;
            ClientRole role = Player.Roles[i];
            // Checks every equipped item on every role, so one role can add several to the count.
            for (int j = 0; j < role.Equips.Length; j++)
            {
                if (role.Equips[j] == null) continue;
                ClientItem equip = role.Equips[j];
                ItemReference ir = GlobalConfig.GetItemReference(equip.Id);
                // Converts quality and level into one ordered score: each quality step is worth 6
                // levels. Example: quality 3 at level 2 gives (3-1)*6 + 3 = 15, which meets a
                // quest param1 of 15.
                if ((ir.quality - 1) * 6 + (equip.Level + 1) >= quest.param1)
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// 获取普通战斗阵型
    /// </summary>
    static public ClientRole[] GetBattleList()
    {
        return Player.BattleRoles;
    }

    /// <summary>
    /// 获取战斗阵型人数
    /// </summary>
    /// <returns></returns>
    static public int GetBattleRoleNum()
    {
        int size = 0;
        for (int i = 0; i < Player.BattleRoles.Length; i++)
        {
            if (Player.BattleRoles[i] == null) continue;
            size++;
        }
        return size;
    }

    /// <summary>
    /// 判断某阵型是否为空
    /// </summary>
    /// <param name="roles"></param>
    /// <returns></returns>
    static public bool IsBattleListEmpty(ClientRole[] roles)
    {
        // True when every slot is null, including for a zero-length array.
        for (int i = 0; i < roles.Length; i++)
        {
            if (roles[i] != null) return false;
        }
        return true;
    }

    static public int GetEmptyBattleIndex()
    {
        // Only the first five slots are checked. Returns the first empty slot, or -1 when all five
        // are filled.
        for (int i = 0; i < 5; i++)
        {
            if (Player.BattleRoles[i] == null) return i;
        }
        return -1;
    }

    /// <summary>
    /// 取战斗角色
    /// </summary>
    static public ClientRole GetBattleRole(int battleIndex)
    {
        // Any index outside 0 to 4, including -1 (off lineup), returns null, so swap code can pass
        // -1 safely.
        if (battleIndex < 0 || battleIndex >= 5)
            return null;
        return Player.BattleRoles[battleIndex];
    }

    static public bool IsBestDraw()
    {
        return Player.IsBestDraw;
    }

    static public int GetSpecialDrawCount()
    {
        return Player.SpeicalDrawCount;
    }

    static public int GetEnergy()
    {
        return Player.Energy;
    }

    static public int GetMaxEnergy()
    {
        // Maximum energy comes from the level-up table for the player's current level.
        return GlobalConfig.GetLevelUpReference(Player.Level).energy_max;
    }

    static public int GetHeroPoint()
    {
        return Player.HeroPoint;
    }

    static public int GetMerit()
    {
        return Player.Merit;
    }

    static public int GetYesterdaySelfRank()
    {
        return Player.yesterdaySelfRank;
    }

    static public int GetNowSelfRank()
    {
        return Player.todaySelfRank;
    }

    static public List<NGSActivity> GetNGSActivityList()
    {
        return Player.NGSActivityList;
    }

    static public List<WaitOpenMap> GetWaitOpenMaps()
    {
        return Player.WaitOpenMaps;
    }

    static public void UpdateNGSActivityList(NGSActivity ngsActivity)
    {
        // Replaces the entry with the same id in place, or appends it when none matches, so each
        // activity id appears once.
        for (int i = 0; i < Player.NGSActivityList.Count; i++)
        {
            if (Player.NGSActivityList[i].id == ngsActivity.id)
            {
                Player.NGSActivityList[i]=ngsActivity;
                return;
            }
        }
        Player.NGSActivityList.Add(ngsActivity);
    }

    static public List<RankInfo> GetRankList()
    {
        return Player.rankList;
    }

    static public List<ArenaRecord> GetRecordList()
    {
        return Player.recordList;
    }

    public static List<RankInfo> GetTopRankList()
    {
        return Player.toprankList;
    }

    public static int GetArenaRank()
    {
        return Player.ArenaRank;
    }

    public static int GetPillagePiont()
    {
        return Player.pillage_piont;
    }

    static public bool GetTodayRankAward()
    {
        return Player.today_rank_award;
    }

    public static DateTime GetTavernRefreshTime()
    {
        return Player.Tavern_Refresh_Time;
    }

    public static List<TavernHero> GetTavernHeroList()
    {
        return Player.TavernHeroList;
    }

    /// <summary>
    /// 获得设置信息
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static bool GetCustomSetting(string name)
    {
        // A stored setting counts as on only when its string is exactly "1". Music and Sound
        // default to on when they have never been stored; every other missing key defaults to off.
        if (Player.custom_setting_list.ContainsKey(name))
        {
            return Player.custom_setting_list[name] == 1.ToString();
        }
        else
        {
            if (name == "Music" || name == "Sound")
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsDoneScenario(int mapid, int stage)
    {
        // The key joins map id and stage, so map 1002 stage 3 becomes "1002_3", the same form
        // DoneScenario writes.
        string key = mapid + "_" + stage;
        Debug.Log("IsDoneScenario:" + key);
        if (Player.custom_setting_list.ContainsKey(key))
        {
            Debug.Log("value:" + Player.custom_setting_list[key]);
            return Player.custom_setting_list[key] == 1.ToString();
        }
        return false;
    }

    public static bool IsCompleteNewFeatures(NoviceGuideDef.GuideType type)
    {
        // GuideType.None always counts as done.
        if (type == NoviceGuideDef.GuideType.None)
        {
            return true;
        }
        int value = (int)type;

        var settingList = GetCustomSettingList();
        string key = "NewFeatures";
        // The setting holds a comma-separated list of finished guide values, or contains
        // "Complete" to mark them all done. Example: "2,5,9" reports type 5 as done and type 4 as
        // not done.
        if (settingList.ContainsKey(key))
        {
            string newFeatures = settingList[key];
            if (newFeatures.Contains("Complete"))
            {
                return true;
            }
            // Every entry other than the "Complete" marker must be an integer, since int.Parse
            // throws on anything else, including an empty entry.
            string[] splits = newFeatures.Split(',');
            for (int i = 0; i < splits.Length; i++)
            {
                if (int.Parse(splits[i]) == value)
                {
                    return true;
                }
            }
        }
        
        return false;
    }

    public static void SetCompleteNewFeatures(NoviceGuideDef.GuideType type)
    {
        var settingList = GetCustomSettingList();
        string key = "NewFeatures";
        // Appends the type's value to the stored list, starting a new list when none exists.
        // Example: "2,5" plus type 9 becomes "2,5,9". No duplicate check is made here, unlike
        // SetCompleteGuide.
        string newFeatures=string.Empty;
        if(settingList.ContainsKey(key))
        {
            newFeatures=settingList[key];
            newFeatures += ",";
        }
        SetCustomSetting(key, newFeatures + (int)type);
    }

    public static bool IsCompleteGuide(NoviceGuideDef.GuideType type)
    {
        if (type == NoviceGuideDef.GuideType.None)
        {
            return true;
        }
        int value = (int)type;

        var settingList = GetCustomSettingList();
        string key = "NoviceGuide";
        if (settingList.ContainsKey(key))
        {
            string newFeatures = settingList[key];
            if(newFeatures.Contains("Complete"))
            {
                return true;
            }
            string[] splits = newFeatures.Split(',');
            for (int i = 0; i < splits.Length; i++)
            {
                if(int.Parse(splits[i])==value)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static void SetCompleteGuide(NoviceGuideDef.GuideType type)
    {
        // Skips the write if the type is already recorded, which keeps the list free of duplicates
        // and avoids sending an unneeded message.
        if (IsCompleteGuide(type))
        {
            return;
        }
        var settingList = GetCustomSettingList();
        string key = "NoviceGuide";
        string newFeatures = string.Empty;
        if (settingList.ContainsKey(key))
        {
            newFeatures = settingList[key];
            newFeatures += ",";
        }
        SetCustomSetting(key, newFeatures + (int)type);
    }

    public static Dictionary<string, string> GetCustomSettingList()
    {
        return Player.custom_setting_list;
    }

    /// <summary>
    /// 获取邮件
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static Mail GetMail(int id)
    {
        Mail mail;
        // Returns null when the id is not in the mail list.
        Player.mail_list.TryGetValue(id, out mail);
        return mail;
    }

    public static Dictionary<int, Mail> GetMails()
    {
        return Player.mail_list;
    }

    public static void SetBeforeLevel(int beforeLevel)
    {
        Player.before_level = beforeLevel;
    }

    public static int GetBeforeLevel()
    {
        return Player.before_level;
    }

    public static int GetBeforeMaxEnergy()
    {
        // Uses the level saved before the last level-up, so the UI can show the old energy cap
        // next to the new one.
        return GlobalConfig.GetLevelUpReference(Player.before_level).energy_max;
    }

    public static S2CNotice GetPublicNotice()
    {
        return Player.notice;
    }

    public static List<ActivityState> GetActivityState()
    {
        return Player.activityStateList;
    }

    public static List<M2SActivity> GetActivityList()
    {
        return Player.activityList;
    }


    public static List<MallItem> GetRestrictionShopList()
    {
        return Player.restrictionShopList;
    }

    public static int GetSkillPoint()
    {
        return Player.skill_point;
    }

    public static int GetHeroCallTimesGoldFree()
    {
        return Player.HeroCallTimes_Gold;
    }
    public static int GetHeroCallTimesGoldNoFree()
    {
        return Player.Herocalltimes_Gold_Nofree;
    }

    public static int GetHeroCallTimesCoinFree()
    {
        return Player.HeroCallTimes_Coin;
    }

    public static List<BuyGoldHistory> GetBuyGoldHistories()
    {
        return Player.BuyGoldHistories;
    }

    /// <summary>
    /// 特殊提示是否显示过
    /// </summary>
    /// <param name="op">S2CPlayerProperty.AllFirstMaskMask</param>
    /// <returns></returns>
    public static bool CheckFirstMask(int op)
    {
        // True while the bit for op is still clear, meaning the one-time hint has not been
        // recorded yet. Example: a mask of 4 with op 4 gives false, and with op 2 gives true.
        return (Player.AllFirstMask & (uint)op) == 0U;
    }

    public static int GetHeadIconId()
    {
        return Player.HeadIconId;
    }

    public static List<string> GetRechargeIds()
    {
        return Player.RechargeIds;
    }

    /// <summary>
    /// 发送登陆消息
    /// </summary>
    /// <param name="name"></param>
    /// <param name="pwd"></param>
    /// <param name="extParam"></param>
    /// <param name="platform"></param>
    public static void Login(string name, string pwd, string extParam, string platform)
    {
        // In the web player and the editor, the socket policy must be fetched from the game server
        // before a socket can be opened.
        if (Application.isWebPlayer || Application.isEditor)
        {
            Debug.Log("Policy Port:" + RuntimeSetting.GameServerIp + "," + RuntimeSetting.WebplayerPolicyPort);
            bool result = Security.PrefetchSocketPolicy(RuntimeSetting.GameServerIp, RuntimeSetting.WebplayerPolicyPort);
            Debug.Log("Security.PrefetchSocketPolicy: " + result);
        }
        var msg = new C2SLogin();
        msg.account = name;
        msg.pasw = pwd;
        msg.pf = platform;
        msg.extparam = extParam;
        msg.pid = PlatformSDK.PlatformID;
        // The account and password fields are overwritten with Global.LoginUUID, so the name and
        // pwd arguments end up unused in the request.
        msg.account = Global.LoginUUID;
        msg.pasw = Global.LoginUUID;
        // Kept so OnLogin can persist the exact credentials that were sent once the server accepts
        // them.
        mName = msg.account;
        mPwd = msg.pasw;
        msg.gameversion = "1.0.6";
        msg.phonemark = SystemInfo.deviceUniqueIdentifier;
        msg.version = 0;

        // With an empty account or password, a system notice is shown and nothing is sent.
        if (msg.account.Length <= 0 || msg.pasw.Length <= 0)
        {
            Global.Instance.SetSysNotice(11);
            return;
        }
        else
        {
            HttpGameNetwork.SendMsg((int)C2SCmd.LOGIN, msg);
        }
    }

    /// <summary>
    /// 发送创建玩家姓名消息
    /// </summary>
    /// <param name="name"></param>
    public static void CreatePlayerName(string name)
    {
        C2SCreatePlayerName msg = new C2SCreatePlayerName();
        msg.name = name;
        // The name is cached locally before the server replies; the reply handler only forwards
        // the error code.
        Player.Name = name;
        HttpGameNetwork.SendMsg((int)C2SCmd.CREATE_PLAYER_NAME, msg);
        // Reports character creation and a login to the platform SDK with the current server,
        // player and currency values.
        PlatformSDK.CurrentSDK.CreatePlayer(Global.GetLastEnterServer().Id, PlayerInfo.Instance.Sn.ToString(), name);
        PlatformSDK.CurrentSDK.PlayerLogin(Global.GetLastEnterServer().Id, Global.GetLastEnterServer().Name,
                PlayerInfo.Instance.Sn.ToString(),
                PlayerInfo.Instance.Name, "0",
                GetVipLevel().ToString(),
                PlayerInfo.Instance.Exp.ToString(),
                PlayerInfo.Instance.Level, PackageSys.GetCoins(),
                PackageSys.GetGold().ToString(), PlayerInfo.Instance.total_deposit.ToString());
    }

    /// <summary>
    /// 发送修改角色阵型位置消息
    /// </summary>
    /// <param name="srcRoleIndex"></param>
    /// <param name="targetBattleIndex"></param>
    public static void SetBattleIndex(int opType, int srcRoleIndex, int targetBattleIndex, int param = -1)
    {
        Debug.Log("向服务器发的新索引" + targetBattleIndex);
        C2SSetBattleIndex msg = new C2SSetBattleIndex();
        msg.operate_type = opType;
        msg.role_index = srcRoleIndex;
        msg.battle_index = targetBattleIndex;
        // The optional parm is set only for values of 0 or more; the default -1 leaves the field
        // out of the message.
        if (param > -1)
        {
            msg.parm = param;
        }
        HttpGameNetwork.SendMsg((int)C2SCmd.SET_BATTLE_INDEX, msg);
    }

    /// <summary>
    /// 角色上阵
    /// </summary>
    /// <param name="opType">类型</param>
    /// <param name="roles">角色</param>
    /// <param name="param">特殊参数</param>
    public static void SetBabbleIndexAll(int opType, List<ClientRole> roles, int param = -1)
    {
        C2SSetBattleIndex msg = new C2SSetBattleIndex();
        msg.operate_type = opType;
        // These single-move fields are fixed at 1; the roles list added below carries the
        // placement.
        msg.role_index = 1;
        msg.battle_index = 1;
        // With at least five roles, each role's current BattleIndex and Id are sent as they stand.
        // With fewer, SetAllBattleRoles picks slots automatically.
        if (roles.Count >= 5)
        {
            for (int i = 0; i < roles.Count; i++)
            {
                IntMapInt roleAndBattleIndex = new IntMapInt();
                roleAndBattleIndex.key = roles[i].BattleIndex;
                roleAndBattleIndex.value = (uint)roles[i].Id;
                msg.add_roles(roleAndBattleIndex);
            }
        }
        else
        {
            //换下全部角色
            SetAllBattleRoles(msg, roles);
        }

        if (param > -1)
        {
            msg.parm = param;
        }
        HttpGameNetwork.SendMsg((int)C2SCmd.SET_BATTLE_INDEX, msg);
    }

    private static void SetAllBattleRoles(C2SSetBattleIndex msg, List<ClientRole> roles)
    {
        // Works on clones so the picking helpers can remove chosen roles without touching the
        // caller's list.
        List<ClientRole> tmp = new List<ClientRole>();
        foreach (var role in roles)
        {
            if (role != null)
            {
                ClientRole roleCopy = ClientRole.Clone(role);
                tmp.Add(roleCopy);
            }
        }
        int index = 0;
        // Fills up to four slots in a fixed order: slot 0 takes the highest MaxHp, and slots 3, 4
        // and 2 take the highest Power, preferring the listed occupations. The loop ends when the
        // copies run out or after the fourth pick. Example: A(HP 900, Power 300, occ 1), B(HP 500,
        // Power 800, occ 4), C(HP 600, Power 700, occ 2) gives slot 0 = A, slot 3 = B, slot 4 = C,
        // and slot 2 stays unfilled.
        while (tmp.Count != 0)
        {
            switch (index)
            {
                case 0:
                    msg.add_roles(FindMaxHealth(tmp, 0));
                    index++;
                    break;
                case 1:
                    {
                        bool found = false;
                        List<int> career = new List<int>() { 5, 4, 6, 3, 2 };
                        IntMapInt result = FindMaxPower(tmp, ref found, 3, career);
                        if (found)
                        {
                            msg.add_roles(result);
                        }
                        else
                        {
                            // No role of the preferred occupations is left, so the pick is
                            // repeated with an empty filter, which accepts any occupation.
                            career.Clear();
                            msg.add_roles(FindMaxPower(tmp, ref found, 3, career));
                        }
                        index++;
                    }
                    break;
                case 2:
                    {
                        bool found = false;
                        List<int> career = new List<int>() { 4, 6, 3, 2 };
                        IntMapInt result = FindMaxPower(tmp, ref found, 4, career);
                        if (found)
                        {
                            msg.add_roles(result);
                        }
                        else
                        {
                            career.Clear();
                            msg.add_roles(FindMaxPower(tmp, ref found, 4, career));
                        }
                        index++;
                    }
                    break;
                case 3:
                    {
                        bool found = false;
                        List<int> career = new List<int>() { 4, 6, 3, 2 };
                        IntMapInt result = FindMaxPower(tmp, ref found, 2, career);
                        if (found)
                        {
                            msg.add_roles(result);
                        }
                        else
                        {
                            career.Clear();
                            msg.add_roles(FindMaxPower(tmp, ref found, 2, career));
                        }
                        index++;
                    }
                    break;
                // After four picks the method returns even if copies remain, so at most four roles
                // are placed.
                default:
                    return;
            }
        }
    }

    private static IntMapInt FindMaxHealth(List<ClientRole> roles, int battleIndex)
    {
        IntMapInt result = new IntMapInt();
        // Because the running maximum starts at 0, a role with MaxHp 0 is never selected. If none
        // is selected, the first role is still removed and the returned entry keeps its default
        // key and value.
        int maxHealth = 0;
        int index = 0;
        for (int i = 0; i < roles.Count; i++)
        {
            if (roles[i].MaxHp > maxHealth)
            {
                maxHealth = roles[i].MaxHp;
                result.key = battleIndex;
                result.value = (uint)roles[i].Id;
                index = i;
            }
        }
        // Removing the chosen role stops later slots from picking the same hero.
        roles.Remove(roles[index]);
        return result;
    }
    private static IntMapInt FindMaxPower(List<ClientRole> roles, ref bool found, int battleIndex, List<int> filter)
    {
        IntMapInt result = new IntMapInt();
        int maxPower = 0;
        int index = 0;
        for (int i = 0; i < roles.Count; i++)
        {
            // A role is chosen only with Power above 0 and an occupation accepted by Filter; on
            // equal power the earlier role wins.
            if (roles[i].Power > maxPower && Filter(roles[i], filter))
            {
                maxPower = roles[i].Power;
                result.key = battleIndex;
                result.value = (uint)roles[i].Id;
                index = i;
                found = true;
            }
        }
        // The role is removed only when a match was found, so a failed filtered search leaves the
        // list unchanged for the unfiltered retry.
        if (found)
            roles.Remove(roles[index]);
        return result;
    }

    public static bool FirstSectionIsFinished()
    {
        // Takes the first section from config and counts its normal (type 0) maps. If that count
        // is N, the map with index N-1 is treated as the section's last normal map. Example: 8
        // normal maps means the map with index 7 must be held and finished.
        var sr=GlobalConfig.GetSectionReferenceByIndex(0, 0);
        MapReference[] mrs = GlobalConfig.GetMapReferencesBySectionId(sr.id);
        int normalMapCount = 0;
        foreach(var m in mrs)
        {
            if (m.map_type == 0)
                normalMapCount++;
        }
        foreach(var m in mrs)
        {
            if (m.index == normalMapCount - 1)
            {
                if (GetMap(m.id) != null && GetMap(m.id).Finished)
                    return true;
            }
        }
        return false;
    }

    private static bool Filter(ClientRole role, List<int> filter)
    {
        // An empty filter accepts every role, which is how the fallback search in
        // SetAllBattleRoles accepts any occupation.
        if (filter.Count == 0)
        {
            return true;
        }
        else
        {
            foreach (var f in filter)
            {
                if (role.Reference.occupation == f)
                {
                    return true;
                }
            }
            return false;
        }
    }


    /// <summary>
    /// 使用道具
    /// </summary>
    /// <param name="itemIndex"></param>
    /// <param name="roleIndex"></param>
    public static void UseItem(int itemIndex, int roleIndex = -1)
    {
        // PackageSys.CheckUse decides locally whether the item can be used on that role; no
        // request is sent when it refuses.
        if(!PackageSys.CheckUse(itemIndex,roleIndex))
        {
            return;
        }
        C2SUseItem msg = new C2SUseItem();
        msg.item_index = itemIndex;
        // Role index -1 means no target role, and then the field is left out of the message.
        if (roleIndex != -1)
        {
            msg.role_index = roleIndex;
        }
        HttpGameNetwork.SendMsg((int)C2SCmd.USE_ITEM, msg);
    }

    public static void GetVipGiftBag(C2SVip.OperateType type, int level)
    {
        C2SVip msg = new C2SVip();
        msg.level = level;
        msg.operate_type = type;
        HttpGameNetwork.SendMsg((int)C2SCmd.VIP, msg);
    }

    public static void GetFirstDepositAward()
    {
        C2SFirstDepositAward msg = new C2SFirstDepositAward();
        msg.op =(int)C2SFirstDepositAward.OPRATION.GETTEQAWARD;
        HttpGameNetwork.SendMsg((int)C2SCmd.FIRSTDEPOSITAWARD, msg);
    }

    /// <summary>
    /// 装备
    /// </summary>
    /// <param name="roleindex"></param>
    /// <param name="packageindex"></param>
    public static void Equip(int roleindex, int packageindex)
    {
        // Sends the request only if the role exists, the bag item is equippable and
        // PackageSys.CheckUse allows it; the actual swap is applied in OnEquip.
        if(GetRole(roleindex)==null)
        {
            return;
        }
        if(!PackageSys.CanEquip(packageindex))
        {
            return;
        }
        if(!PackageSys.CheckUse(packageindex,roleindex))
        {
            return;
        }
        C2SEquip msg = new C2SEquip();
        msg.is_equip = true;
        msg.bag_index = packageindex;
        msg.role_index = roleindex;
        msg.equip_index = packageindex;
        HttpGameNetwork.SendMsg((int)C2SCmd.EQUIP, msg);
    }

    /// <summary>
    /// 卸下装备
    /// </summary>
    /// <param name="roleindex"></param>
    /// <param name="equiptype"></param>
    public static void UnEquip(int roleindex, int equiptype)
    {
        ClientRole role = GetRole(roleindex);
        if (role == null)
        {
            return;
        }
        ClientItem[] equips = role.Equips;
        // Sends the removal only when the role has an equipped item of that equip_type, and only
        // once even if several match.
        for (int i = 0; i < equips.Length; i++)
        {
            if (equips[i] != null&&equips[i].Reference.equip_type==equiptype)
            {
                C2SEquip msg = new C2SEquip();
                msg.is_equip = false;
                msg.role_index = roleindex;
                msg.equip_index = equiptype;
                HttpGameNetwork.SendMsg((int)C2SCmd.EQUIP, msg);
                break;
            }
        }
    }

    /// <summary>
    /// 装备强化
    /// </summary>
    /// <param name="roleindex"></param>
    /// <param name="equipindex"></param>
    /// <param name="bagindexs"></param>
    public static void StrengthenEquip(int roleindex, int equipindex, List<int> bagindexs=null)
    {
        // A negative equip index or a missing or empty material list sends nothing.
        if (equipindex < 0)
        {
            return;
        }
        if (bagindexs == null || bagindexs.Count <= 0)
        {
            return;
        }
        C2SEquipLevelUP msg = new C2SEquipLevelUP();
        msg.role_index = roleindex;
        msg.equip_index = equipindex;
        if(bagindexs!=null)
        {
            for (int i=0;i<bagindexs.Count;i++)
            {
                msg.add_bag_indexs(bagindexs[i]);
            }
        }
        HttpGameNetwork.SendMsg((int)C2SCmd.EQUIP_LEVEL_UP, msg);
    }

    /// <summary>
    /// 发送获取列表消息
    /// </summary>
    public static void GetArenaList()
    {
        C2SGetArenaList msg = new C2SGetArenaList();
        msg.empty = -1;
        HttpGameNetwork.SendMsg((int)C2SCmd.GET_ARENA_LIST, msg);
    }

    /// <summary>
    /// 获取跨服排行榜
    /// </summary>
    public static void GetTopRankListInServer()
    {
        C2SGetTopRankList msg = new C2SGetTopRankList();
        HttpGameNetwork.SendMsg((int)C2SCmd.GET_TOPRANK_LIST, msg);
    }

    /// <summary>
    /// 发送竞技场战斗消息
    /// </summary>
    /// <param name="rank"></param>
    public static void Arena(int rank, string targetName)
    {
        C2SEnterMap msg = new C2SEnterMap();
        msg.parm1 = rank;
        msg.parm2 = targetName;
        // The arena fight goes through the normal map-entry request, using the arena map id, the
        // target rank and the target name.
        msg.map_id = MapReference.AreanMap.id;
        HttpGameNetwork.SendMsg((int)C2SCmd.ENTER_MAP, msg);
        // The rank is recorded locally as soon as the request is sent, before any reply.
        Player.ArenaRank = rank;
    }

    /// <summary>
    /// 获取自己排名　
    /// </summary>
    public static void GetSelfRankOnServer()
    {
        C2SGetSelfRank msg = new C2SGetSelfRank();
        msg.empty = -1;
        HttpGameNetwork.SendMsg((int)C2SCmd.GET_SELF_RANK, msg);
    }

    /// <summary>
    /// 获取竞技场每日奖励
    /// </summary>
    public static void GetRankAward()
    {
        // The award request is sent only while the today_rank_award flag, set from
        // OnPlayerProperty, is true.
        if (!Player.today_rank_award)
        {
            return;
        }
        C2SGetRankAward msg = new C2SGetRankAward();
        msg.empty = -1;
        HttpGameNetwork.SendMsg((int)C2SCmd.GET_RANK_AWARD, msg);
    }

    /// <summary>
    /// 卖出道具
    /// </summary>
    /// <param name="items">index,count</param>
    public static void SaleItem(List<ClientItem> items)
    {
        C2SSaleItem msg = new C2SSaleItem();
        for (int i = 0; i < items.Count; i++)
        {
            SaleItemInfo info = new SaleItemInfo();
            // Each entry sends the bag slot and the count to sell, taken from the ClientItem as it
            // stands.
            info.index = items[i].Index;
            info.count = items[i].Count;
            msg.add_items(info);
        }
        HttpGameNetwork.SendMsg((int)C2SCmd.SALE_ITEM, msg);
    }

    /// <summary>
    /// 酒馆购物
    /// </summary>
    /// <param name="index"></param>
    public static void BuyTavernHero(int index)
    {
        C2SBuyTavernHero msg = new C2SBuyTavernHero();
        msg.index = index;
        HttpGameNetwork.SendMsg((int)C2SCmd.BUY_TAVERN_HERO, msg);
    }

    public static void Manufacture(int roleIndex, int equipIndex, int manufactureId)
    {
        C2SManufacture msg = new C2SManufacture();
        msg.role_index = roleIndex;
        msg.equip_index = equipIndex;
        msg.manufacture_id = manufactureId;
        HttpGameNetwork.SendMsg((int)C2SCmd.MANUFACTURE, msg);
    }

    public static void Consumption(C2SConsumption.MainType mainType, int subType,
                                        int index, int param0, int param1, int param2, string param3)
    {
        C2SConsumption msg = new C2SConsumption();
        msg.maintype = mainType;
        msg.subtype = subType;
        msg.index = index;
        msg.param0 = param0;
        msg.param1 = param1;
        msg.param2 = param2;
        msg.param3 = param3;
        HttpGameNetwork.SendMsg((int)C2SCmd.CONSUMPTION, msg);
    }

    public static void RuneEquip(bool bEquip, int roleIndex,int bagIndex, int runeRoleIndex)
    {
        C2SRuneEquip msg = new C2SRuneEquip();
        msg.equip = bEquip;
        msg.role_index = roleIndex;
        msg.rune_bag_index = bagIndex;
        msg.rune_role_index = runeRoleIndex;
        Debug.Log("send msg,equip:"+bEquip+",role index:"+roleIndex+",bagindex:"+bagIndex+"roleruneindex:"+runeRoleIndex);
        HttpGameNetwork.SendMsg((int)C2SCmd.RUNE_EQUIP, msg);
    }

    public static void RuneForge(List<int> runes, int targetRoleIndex, int targetRuneIndex)
    {
        // Each rune index must point at a non-null bag item, because its Id and Grade are read
        // from PackageSys.Items and sent next to the index.
        ClientItem[] items = PackageSys.Items;
        C2SRuneForge msg = new C2SRuneForge();
        foreach (int rune in runes)
        {
            msg.add_rune_bag_indexes(rune);
            msg.add_rune_ids(items[rune].Id);
            msg.add_rune_levels(items[rune].Grade);
        }
        msg.target_role_index = targetRoleIndex;
        msg.target_rune_index = targetRuneIndex;
        HttpGameNetwork.SendMsg((int)C2SCmd.RUNE_FUSION, msg);
    }

    public static void DoneScenario(ScenarioReference reference)
    {
        // Stores "mapid_stage" = "1", which IsDoneScenario later reads.
        string mapandscene = reference.map_id.ToString() + "_" + reference.stage.ToString();
        SetCustomSetting(mapandscene, 1.ToString());
    }

    public static void SetCustomSetting(string msgkey, string msgvalue)
    {
        // Updates the local copy first so reads right after the call see the new value, then sends
        // the single pair to the server.
        if (Player.custom_setting_list.ContainsKey(msgkey))
        {
            Player.custom_setting_list[msgkey] = msgvalue;
        }
        else
        {
            Player.custom_setting_list.Add(msgkey, msgvalue);
        }
        C2SSetCustomSetting msg = new C2SSetCustomSetting();
        StringMapString strmapstr = new StringMapString();
        strmapstr.key = msgkey;
        strmapstr.value = msgvalue;
        msg.add_list(strmapstr);
        HttpGameNetwork.SendMsg((int)C2SCmd.SET_CUSTOM_SETTING, msg);
    }

    public static void SetCustomSetting(Dictionary<string, string> dic)
    {
        C2SSetCustomSetting msg = new C2SSetCustomSetting();
        StringMapString strMap;
        foreach (KeyValuePair<string, string> kvp in dic)
        {
            if (Player.custom_setting_list.ContainsKey(kvp.Key))
            {
                Player.custom_setting_list[kvp.Key] = kvp.Value;
            }
            else
            {
                Player.custom_setting_list.Add(kvp.Key, kvp.Value);
            }

            strMap = new StringMapString();
            strMap.key = kvp.Key;
            strMap.value = kvp.Value;
            msg.add_list(strMap);
        }

        // The batch also sends a "Day" pair holding today's day of month when the stored day
        // differs or is missing. The local "Day" entry is not changed here.
        if (Player.custom_setting_list.ContainsKey("Day"))
        {
            if (Player.custom_setting_list["Day"] != DateTime.Now.Day.ToString())
            {
                strMap = new StringMapString();
                strMap.key = "Day";
                strMap.value = DateTime.Now.Day.ToString();
                msg.add_list(strMap);
            }
        }
        else
        {
            strMap = new StringMapString();
            strMap.key = "Day";
            strMap.value = DateTime.Now.Day.ToString();
            msg.add_list(strMap);
        }

        HttpGameNetwork.SendMsg((int)C2SCmd.SET_CUSTOM_SETTING, msg);
    }


    private static void CleanCustomSettingList()
    {
        // Resets the daily counters to "0" in the local settings only; keys that were never stored
        // are not created. AddCustomSettingTag calls this at the start of a new day.
        if (Player.custom_setting_list.ContainsKey("EveryDayQuest"))
        {
            Player.custom_setting_list["EveryDayQuest"] = 0.ToString();
        }
        if (Player.custom_setting_list.ContainsKey("NormalStoreBuyTimes"))
        {
            Player.custom_setting_list["NormalStoreBuyTimes"] = 0.ToString();
        }
        if (Player.custom_setting_list.ContainsKey("AbysmStoreBuyTimes"))
        {
            Player.custom_setting_list["AbysmStoreBuyTimes"] = 0.ToString();
        }

        if (Player.custom_setting_list.ContainsKey("ColosseumStoreBuyTimes"))
        {
            Player.custom_setting_list["ColosseumStoreBuyTimes"] = 0.ToString();
        }

        if (Player.custom_setting_list.ContainsKey("ArenaStoreBuyTimes"))
        {
            Player.custom_setting_list["ArenaStoreBuyTimes"] = 0.ToString();
        }

        if (Player.custom_setting_list.ContainsKey("SKingStoreBuyTimes"))
        {
            Player.custom_setting_list["SKingStoreBuyTimes"] = 0.ToString();
        }

        if (Player.custom_setting_list.ContainsKey("NormalFight"))
        {
            Player.custom_setting_list["NormalFight"] = 0.ToString();
        }
        if (Player.custom_setting_list.ContainsKey("EliteFight"))
        {
            Player.custom_setting_list["EliteFight"] = 0.ToString();
        }
        if (Player.custom_setting_list.ContainsKey("HeroCallOne_Gold"))
        {
            Player.custom_setting_list["HeroCallOne_Gold"] = 0.ToString();
        }
        if (Player.custom_setting_list.ContainsKey("HeroCallTen_Gold"))
        {
            Player.custom_setting_list["HeroCallTen_Gold"] = 0.ToString();
        }
        if (Player.custom_setting_list.ContainsKey("HeroCallOne_Coin"))
        {
            Player.custom_setting_list["HeroCallOne_Coin"] = 0.ToString();
        }
        if (Player.custom_setting_list.ContainsKey("HeroCallTen_Coin"))
        {
            Player.custom_setting_list["HeroCallTen_Coin"] = 0.ToString();
        }

    }

    public static void AddCustomSettingTag(string key, string TagName)
    {
        // On a new day of month, the daily counters are reset and the new day is stored; with no
        // stored day yet, only the day is stored. Comparing only the day of the month means a gap
        // of exactly one month reads as the same day.
        if (Player.custom_setting_list.ContainsKey("Day"))
        {
            if (Player.custom_setting_list["Day"] != DateTime.Now.Day.ToString())
            {
                CleanCustomSettingList();
                SetCustomSetting("Day", DateTime.Now.Day.ToString());
            }
        }
        else
        {
            SetCustomSetting("Day", DateTime.Now.Day.ToString());
        }
        if (Player.custom_setting_list.ContainsKey(key))
        {
            // The stored counter must be an integer string. Example: "4" becomes "5", which is
            // saved and also sent as the new value of the named DCAccount tag.
            int custominfo = int.Parse(Player.custom_setting_list[key])+1;
            SetCustomSetting(key, custominfo.ToString());
            DCAccount.removeTag(TagName);
            DCAccount.addTag(TagName, custominfo.ToString());
        }
        else
        {
            SetCustomSetting(key, 1.ToString());
            DCAccount.removeTag(TagName);
            DCAccount.addTag(TagName, 1.ToString());
        }
    }

    public static void ChangeTag(string firstTag, string secondTag)
    {
        // Removes and re-adds the tag so that it always holds the latest value.
        DCAccount.removeTag(firstTag);
        DCAccount.addTag(firstTag, secondTag);
    }

    public static void RoleLevelup(int roleIndex, int[] materialIndexs)
    {
        C2SRoleLevelup msg = new C2SRoleLevelup();
        msg.role_index = roleIndex;
        // Every material index is sent in the order given.
        for (int i = 0; i < materialIndexs.Length; i++)
        {
            msg.add_material_indexs(materialIndexs[i]);
        }
        HttpGameNetwork.SendMsg((int)C2SCmd.Role_LEVEL_UP, msg);
    }

    public static void RoleUpgrade(int roleIndex, int[] materialIndexs = null)
    {
        C2SRoleUpgrade msg = new C2SRoleUpgrade();
        msg.role_index = roleIndex;
        HttpGameNetwork.SendMsg((int)C2SCmd.Role_UPGRADE, msg);
    }

    public static void Decompose(int decomposeType, int[] selectedIndex)
    {
        C2SDecompose msg = new C2SDecompose();
        msg.decompose_type = decomposeType;
        for (int i = 0; i < selectedIndex.Length; i++)
        {
            msg.add_indexes(selectedIndex[i]);
        }
        HttpGameNetwork.SendMsg((int)C2SCmd.DECOMPOSE, msg);
    }

    /// <summary>
    /// 取消息操作
    /// </summary>
    /// <param name="type"></param>
    /// <param name="id"></param>
    public static void OperateMail(C2SMail.OperateType type, int id)
    {
        C2SMail msg = new C2SMail();
        msg.operate_type = type;
        msg.mail_id = id;
        HttpGameNetwork.SendMsg((int)C2SCmd.MAIL, msg);
    }

    public static void LoginDailyPrize(C2SLoginDailyPrize.OperateType operateType,int level)
    {
        C2SLoginDailyPrize msg = new C2SLoginDailyPrize();
        msg.operate_type = operateType;
        msg.level = level;
        HttpGameNetwork.SendMsg((int)C2SCmd.LOGIN_DAILY_PRIZE, msg);
    }
    public static void LevelUpPrize(C2SLevelUpPrize.OperateType operateType, int level)
    {
        C2SLevelUpPrize msg = new C2SLevelUpPrize();
        msg.operate_type =operateType;
        msg.level = level;
        HttpGameNetwork.SendMsg((int)C2SCmd.LEVEL_UP_PRIZE, msg);
    }

    public static void AdventureEnergy(int id = -1)
    {
        C2SAdventure msg = new C2SAdventure();
        msg.empty = id;
        HttpGameNetwork.SendMsg((int)C2SCmd.ADVENTURE, msg);
    }

    public static void DrugStore(int type, int id = -1)
    {
        C2SDrugStore msg = new C2SDrugStore();
        msg.etype = type;
        msg.id = id;
        HttpGameNetwork.SendMsg((int)C2SCmd.DRUG_STORE, msg);
    }

    public static void Illustrate()
    {
        C2SIllustrate msg = new C2SIllustrate();
        msg.empty = -1;
        HttpGameNetwork.SendMsg((int)C2SCmd.ILLUSTRATE, msg);
    }

    public static void Assistant(C2SAssistant.OperateType operateType, int index, int roleIndex)
    {
        C2SAssistant msg = new C2SAssistant();
        msg.operate_type = (int)operateType;
        msg.assist_index = index;
        msg.role_index = roleIndex;
        HttpGameNetwork.SendMsg((int)C2SCmd.ASSISTANT, msg);
    }

    public static void SectionAward(int id)
    {
        C2SSectionAward msg = new C2SSectionAward();
        msg.sid = id;
        HttpGameNetwork.SendMsg((int)C2SCmd.SECTION_AWARD, msg);
    }

    public static void RoleStarup(int roleIndex, int materialIndex)
    {
        C2SRoleStarUp msg = new C2SRoleStarUp();
        msg.role_index = roleIndex;
        msg.material_indexs = materialIndex;
        HttpGameNetwork.SendMsg((int)C2SCmd.ROLE_STARUP, msg);
    }

    public static void SkillLevelup(int roleIndex, int skillId)
    {
        C2SSkillLevelUp msg = new C2SSkillLevelUp();
        msg.role_index = roleIndex;
        msg.skillid = skillId;
        HttpGameNetwork.SendMsg((int)C2SCmd.SKILL_LEVELUP, msg);
    }

    public static void SetDraugActive(int roleId)
    {
        C2SDraug msg = new C2SDraug();
        msg.op = DraugOp.Activate;
        msg.roleid = roleId;
        HttpGameNetwork.SendMsg((int)C2SCmd.DRAUG, msg);
    }

    public static void DraugLevelup(int roleId)
    {
        C2SDraug msg = new C2SDraug();
        msg.op = DraugOp.Levelup;
        msg.roleid = roleId;
        HttpGameNetwork.SendMsg((int)C2SCmd.DRAUG, msg);
    }

    public static void DraugGradeup(int roleId)
    {
        C2SDraug msg = new C2SDraug();
        msg.op = DraugOp.Gradeup;
        msg.roleid = roleId;
        HttpGameNetwork.SendMsg((int)C2SCmd.DRAUG, msg);
    }

    public static void DraugLock(int roleId, int lockId)
    {
        C2SDraug msg = new C2SDraug();
        msg.op = DraugOp.AttrLock;
        msg.roleid = roleId;
        msg.attrid = lockId;
        HttpGameNetwork.SendMsg((int)C2SCmd.DRAUG, msg);
    }

    public static void DraugUnLock(int roleId, int lockId)
    {
        C2SDraug msg = new C2SDraug();
        msg.op = DraugOp.AttrUnLock;
        msg.roleid = roleId;
        msg.attrid = lockId;
        HttpGameNetwork.SendMsg((int)C2SCmd.DRAUG, msg);
    }

    public static void SaveNewDraug(int roleId)
    {
        C2SDraug msg = new C2SDraug();
        msg.op = DraugOp.Replace;
        msg.roleid = roleId;
        HttpGameNetwork.SendMsg((int)C2SCmd.DRAUG, msg);
    }

    /// <summary>
    /// 创建角色
    /// </summary>
    /// <param name="roleIndex"></param>
    /// <param name="src"></param>
    static void AddRole(int roleIndex, Role src)
    {
        // The role goes into Roles at the server-given index, which must be inside the array. If
        // it is on the lineup it is also placed at that battle slot, so both arrays share the same
        // object.
        ClientRole role = new ClientRole();
        role.ReadFromProto(src);
        role.RoleIndex = roleIndex;
        Player.Roles[roleIndex] = role;
        if (src.battle_index != -1)
        {
            Player.BattleRoles[src.battle_index] = role;
        }
    }

    /// <summary>
    /// 创建道具
    /// </summary>
    /// <param name="src"></param>
    /// <returns></returns>
    public static ClientItem AnalyzeItem(Item src)
    {
        // Returns null for a null proto or for a refid that has no item reference, so callers can
        // skip unknown items.
        if (src == null) return null;
        ClientItem itemInstance = new ClientItem(src.refid);
        if (null == itemInstance.Reference) return null;
        itemInstance.ReadFromProto(src);
        return itemInstance;
    }

    #region 修改玩家头像
    public static void ChangeHeadIcon(int HeadIconId)
    {
        C2SChangePlayerIcon msg = new C2SChangePlayerIcon();
        msg.iconid = HeadIconId;
        HttpGameNetwork.SendMsg((int)C2SCmd.CHANGE_PLAYER_ICON, msg);
    }
    #endregion

    static bool CreatePlayerInfoByMsg(Player playerMsg)
    {
        // Every login rebuilds state from scratch: Clear empties the caches, and Reset_ lets
        // listeners drop old data before anything is refilled.
        Clear();
        if (Reset_ != null) Reset_();
        // The return value is true when the record is null or has no roles, and false after a full
        // load; OnLogin does not use it.
        if (null == playerMsg)
        {
            return true;
        }
        playerMsg.Print();

        StringBuilder sb = new StringBuilder();
        TextWriter tw = new StringWriter(sb);
        // Console output is redirected into sb so that the printout of the player record can be
        // sent through Debug.Log.
        Console.SetOut(tw);
        playerMsg.Print();
        Debug.Log(sb.ToString());


        // Activity states from the record are copied into ActivityList, which OnActivityState
        // later merges by id.
        for (int i = 0; i < playerMsg.activitystates_size(); i++)
        {
            ActivityState state = playerMsg.activitystates(i);
            Player.ActivityList.Add(state);
        }
        // 地图
        for (int i = 0; i < playerMsg.maps_size(); i++)
        {
            MapState ms = playerMsg.maps(i);
            MapInfo mi = new MapInfo();
            mi.ID = ms.map_id;
            mi.Finished = ms.finished;
            mi.Score = ms.high_score;
            mi.Count = ms.count;
            mi.ResetTimes = ms.resettimes;
            mi.Reference = GlobalConfig.GetMapReference(ms.map_id);

            mi.EnemyTeam = null;
            // The enemy team is built only when the record lists enemies; each enemy is placed by
            // its own BattleIndex.
            if (ms.enemy_size() > 0)
            {
                mi.EnemyTeam = new Team();
                for (int j = 0; j < ms.enemy_size(); j++)
                {
                    Role src = ms.enemy(j);
                    ClientRole newRole = new ClientRole();
                    newRole.ReadFromProto(src);
                    mi.EnemyTeam.AddRole(newRole.BattleIndex, newRole);
                }
            }
            // Maps with no config reference are logged and skipped, so every map in MapList has a
            // non-null Reference after login.
            if (mi.Reference == null)
            {
                Debug.LogError("map_id: " + ms.map_id + " not found!");
                continue;
            }
            Player.MapList.Add(mi.ID, mi);
        }
        for (int i = 0; i < playerMsg.bag_indexes_size(); i++)
        {
            int index = playerMsg.bag_indexes(i);
            Item newItem = playerMsg.bag_items(i);
            // Bag items whose refid has no config reference are dropped; each remaining item goes
            // to the bag slot at the same position in bag_indexes.
            ClientItem itemInstance = AnalyzeItem(newItem);
            if (null == itemInstance) continue;
            PackageSys.SetItem(index, itemInstance);
        }
        //金币银币
        PackageSys.SetMoney(playerMsg.gold, playerMsg.coins);

        // With no roles the method stops here, so name, level, energy, settings, ticks and the
        // other values below keep their cleared defaults.
        if (playerMsg.roles_size() <= 0)
        {
            return true;
        }
        Debug.Log(playerMsg.role_indexes_size() + "," + playerMsg.roles_size());
        // role_indexes and roles are parallel lists; entry i of each belongs to the same role.
        for (int i = 0; i < playerMsg.roles_size(); i++)
        {
            Role roleMsg = playerMsg.roles(i);
            int index = playerMsg.role_indexes(i);
            AddRole(index, roleMsg);
        }
        DCAccount.removeTag("英雄数量");
        DCAccount.addTag("英雄数量", GetRoleCount().ToString());
        Player.PlayCG = playerMsg.playcg;
        // An icon id of 0 in the record is replaced by a fixed default id.
        Player.HeadIconId = playerMsg.id_headicon == 0 ? 605000 : playerMsg.id_headicon;
        Player.Name = playerMsg.name;
        Player.Sn = playerMsg.sn;
        Player.Level = playerMsg.level;
        Player.Exp = playerMsg.exp;
        Player.Energy = playerMsg.energy;
        Player.SpeicalDrawCount = 0;
        Player.HeroPoint = playerMsg.hero_point;
        Player.login_prize_history = playerMsg.login_prize_history;
        Player.total_deposit = playerMsg.totaldeposit;
        Player.buy_gold_times = playerMsg.buy_gold_times;
        Player.buy_energy_times = playerMsg.buy_energy_times;
        // The before-values start equal to the current ones, so the first level or energy
        // comparison after login shows no change.
        Player.before_level = Player.Level;
        Player.before_energy = Player.Energy;

        // The settings dictionary is replaced wholesale from the parallel key and value lists; a
        // repeated key in the record makes Add throw.
        Player.custom_setting_list.Clear();
        for (int i = 0; i < playerMsg.custom_setting_key_size(); i++)
        {
            Player.custom_setting_list.Add(playerMsg.custom_setting_key(i), playerMsg.custom_setting_value(i));
        }
        Player.total_consumption = playerMsg.total_consumption;
        // Server times are seconds since the Unix epoch; eight hours are added to match the basis
        // used for Global.SetServerTime in OnLogin.
        Player.next_vip_daily_prize_tick = new DateTime(1970, 1, 1).AddSeconds(playerMsg.next_vip_daily_prize_tick + 8 * 3600);
        for (int i = 0; i < playerMsg.vip_levelup_prize_history_size(); i++)
        {
            if (!Player.vip_levelup_prize_history.ContainsKey(playerMsg.vip_levelup_prize_history(i)))
                Player.vip_levelup_prize_history.Add(playerMsg.vip_levelup_prize_history(i), playerMsg.vip_levelup_prize_history(i));
        }
        Player.preview_refid = playerMsg.preview_refid;
        StrongHoldSys.OnPlayerStrongHoldMsg(playerMsg);
        for (int i = 0; i < playerMsg.ticks_size(); ++i)
        {
            Tick tick = playerMsg.ticks(i);
            // Building ticks are also handed to StrongHoldSys before the general tick table is
            // updated.
            if (tick.ticktype == (int)S2CHarvest.TickType.BUILDING)
            {
                Debug.Log("收到捡菜Tick " + tick.param1);
                StrongHoldSys.AddHarvestTick(tick);
            }
            // Only the first tick of each type is kept in tickList.
            if (Player.tickList.ContainsKey(tick.ticktype)) continue;
            Player.tickList.Add(tick.ticktype, new DateTime(1970, 1, 1).AddSeconds(tick.nexttick + 8 * 3600));
        }
        for (int i = 0; i < playerMsg.sectionawardstate_size(); i++)
        {
            Player.SectionAwardStateList.Add(playerMsg.sectionawardstate(i));
        }

        for (int i = 0; i < playerMsg.buy_historys_size(); i++)
        {
            Player.buyHistoryList.Add(playerMsg.buy_historys(i));
        }

        for (int i = 0; i < playerMsg.magics_size(); i++)
        {
            Player.treasuryList.Add(playerMsg.magics(i));
        }

        for (int i = 0; i < playerMsg.energytime_size(); i++)
        {
            // Energy prize times are added once each, so repeated entries in the record are
            // ignored.
            if (!Player.energy_daily_prize_time.Contains(playerMsg.energytime(i)))
                Player.energy_daily_prize_time.Add(playerMsg.energytime(i));
        }
        for (int i = 0; i < playerMsg.buygoldhistories_size(); i++)
        {
            Player.BuyGoldHistories.Add(playerMsg.buygoldhistories(i));
        }
        Player.monthlyCardExprieTime = new DateTime(1970, 1, 1).AddSeconds(playerMsg.monthlycard + 8 * 3600);
        Player.isGetMonthlycardaward = playerMsg.monthlycardaward;
        Player.isGetFirstDepositaward = playerMsg.firstdepositaward;
        Player.OpenMagicTimes = playerMsg.openmagictimes;
        Player.HeroCallTimes_Gold = playerMsg.herocalltimes_gold;
        Player.HeroCallTimes_Coin = playerMsg.herocalltimes_coin;
        Player.Herocalltimes_Gold_Nofree = playerMsg.herocalltimes_gold_nofree;
        // Updates a DCAccount tag with the combined count of free and paid gold hero calls, under
        // a tag name read from the system notice table.
        ChangeTag(Global.GetSysNotice(400129), (playerMsg.herocalltimes_gold + playerMsg.herocalltimes_gold_nofree).ToString());
        Player.Changenametimes = playerMsg.changenametimes;
        for (int i = 0; i < playerMsg.activitystates_size(); i++)
        {
            Player.activityStateList.Add(playerMsg.activitystates(i));
        }
        Player.login_vipprize_history = playerMsg.login_prize_viplevel;
        Player.depositbyitem = playerMsg.depoitbyitem;
        // VIP level is computed from the cash deposit plus deposit by item, matching
        // GetTotalDeposit.
        Player.VipLevel = GlobalConfig.CalcVipLevelByDeposit(playerMsg.totaldeposit + playerMsg.depoitbyitem);
        Player.AllFirstMask = playerMsg.allfirstmask;
        Player.VerifyPhone = playerMsg.verifyphone;
        Player.FastHarvest = playerMsg.fastharvest_sh;

        for (int i = 0; i < playerMsg.rechargeids_size(); i++)
        {
            Player.RechargeIds.Add(playerMsg.rechargeids(i));
        }

        for (int i = 0; i < playerMsg.ngsactivitylist_size(); i++)
        {
            Player.NGSActivityList.Add(playerMsg.ngsactivitylist(i));
        }

        for (int i = 0; i < playerMsg.waitopenmaps_size(); i++)
        {
            Player.WaitOpenMaps.Add(playerMsg.waitopenmaps(i));
        }
        // Other systems read their own parts of the same record after the core fields are set.
        AbysmSys.OnPlayerAbysm(playerMsg);
        FogForestSys.OnPlayerFogForest(playerMsg);
        ColosseumSys.OnPlayerColosseumSys(playerMsg);
        StrongestKingSys.OnPlayerStrongestKing(playerMsg);
        ArenaSys.OnPlayerArena(playerMsg);
        QuestSys.UpdateQuestMask(playerMsg.quest_mask);
        for (int i = 0; i < playerMsg.current_quest_size(); i++)
        {
            Quest quest = playerMsg.current_quest(i);
            QuestSys.UpdateQuest(quest);
        }
        StoreSys.OnPlayerStoreSys(playerMsg);
        // The recharge product list is requested after every login and arrives later in
        // OnS2CRechargeItem.
        SendGetRechargeItem();
        if (Application.isWebPlayer)
        {
            PlatformSys.SendGetYellowDailyPrize();  // QQ 平台: 黄钻每日礼包
        }

        // The platform login report is sent only once the create-role guide step is recorded, so a
        // player still in creation is reported from CreatePlayerName instead.
        if (IsCompleteGuide(NoviceGuideDef.GuideType.CreateRole))
        {
            PlatformSDK.CurrentSDK.PlayerLogin(Global.GetLastEnterServer().Id, Global.GetLastEnterServer().Name,
                PlayerInfo.Instance.Sn.ToString(),
                PlayerInfo.Instance.Name, "0",
                GetVipLevel().ToString(),
                PlayerInfo.Instance.Exp.ToString(),
                PlayerInfo.Instance.Level, PackageSys.GetCoins(),
                PackageSys.GetGold().ToString(), PlayerInfo.Instance.total_deposit.ToString());
        }

        return false;
    }
    #region 发送心跳包
    public static void SendHeartBeat()
    {
        C2SHeartBeat msg = new C2SHeartBeat();
        // Sends only the seconds part (0 to 59) of the current server time.
        msg.time = Global.GetServerTime().Second;
        HttpGameNetwork.SendMsg((int)C2SCmd.HEART_BEAT, msg);
    }

    #endregion

    static public void GetFightXXXHistory()
    {
        C2SFightXXXHistory msg = new C2SFightXXXHistory();
        msg.empty = -1;
        HttpGameNetwork.SendMsg((int)C2SCmd.GET_FIGHT_XXX_HISTORY, msg);
    }
    #region 捡菜最大次数
    static public int GetFastHarvest()
    {
        return Player.FastHarvest;
    }


    static public void AddFastHarvest()
    {
        Player.FastHarvest++;
    }

    #endregion
    #region VIP
    static public void GetVIP(C2SVip.OperateType type, int level=1)
    {
        C2SVip msg = new C2SVip();
        msg.operate_type = type;
        // For the level-up prize, a level above the player's current VIP level sends nothing;
        // other operation types send no level.
        if(type==C2SVip.OperateType.GetLevelupPrize)
        {
            if (GetVipLevel() < level)
                return;
            msg.level = level;

        }
        HttpGameNetwork.SendMsg((int)C2SCmd.VIP, msg);
    }

    #endregion
    #region 商城
    static public void ItemMall(C2SItemMall.OperateType type, int id=-1,int num=0)
    {
        C2SItemMall msg = new C2SItemMall();
        msg.operate_type = type;
        // Only the Buy operation carries the mall id and count; the default id of -1 and count of
        // 0 are left out for other operations.
        if (type == C2SItemMall.OperateType.Buy)
        {
            msg.mallid = id;
            msg.count = num;
        }
        HttpGameNetwork.SendMsg((int)C2SCmd.ITEM_MALL, msg);
    }

    #endregion
    #region 自动完成任务
    /// <summary>
    /// 高级强化
    /// </summary>
    /// <param name="roleIndex"></param>
    /// <param name="itemIndex"></param>
    /// <param name="materialIndex"></param>
    static public void EquipUpgrade(int roleIndex, int itemIndex,int materialIndex)
    {
        // A material index of -1 or a negative item index sends nothing.
        if (materialIndex == -1)
            return;
        if (itemIndex < 0)
            return;
        C2SEquipUpgrade msg = new C2SEquipUpgrade();
        msg.role_index = roleIndex;
        msg.item_index = itemIndex;
        msg.add_material_indexs(materialIndex);
        HttpGameNetwork.SendMsg((int)C2SCmd.EQUIP_UPGRADE, msg);
    }
    #endregion

    #region 掠夺
    static public void QueryPillageTargetList()
    {
        C2SGetPillageTargetList msg = new C2SGetPillageTargetList();
        msg.empty = -1;
        HttpGameNetwork.SendMsg((int)C2SCmd.GET_PILLAGE_TARGET_LIST, msg);
    }

    static public void PillageTarget(string targetName, int itemid)
    {
        C2SEnterMap msg = new C2SEnterMap();
        // Pillage also uses the map-entry request, with the pillage map id, the item id in parm0
        // and the target name in parm2.
        msg.map_id = GlobalConfig.PillageMap.id;
        msg.parm0 = itemid;
        msg.parm2 = targetName;
        HttpGameNetwork.SendMsg((int)C2SCmd.ENTER_MAP, msg);
    }
    #endregion

    #region 聚宝盆
    static public void SendTreasuryOperateMsg(C2SMagic.OperateType operateType, int Index = 0, int times = -1)
    {
        C2SMagic msg = new C2SMagic();
        msg.operatetype = operateType;
        // The index is sent only for OpenOne and only when non-zero; times is sent only when not
        // -1.
        if (Index != 0 && operateType == C2SMagic.OperateType.OpenOne)
        {
            msg.index = Index;
        }
        if (times != -1)
        {
            msg.parm = times;
        }
        HttpGameNetwork.SendMsg((int)C2SCmd.MAGIC, msg);
    }
    #endregion

    #region VIP赠送体力
    static public void SendEnergyDailyPrizeMsg()
    {
        C2SEnergyDailyPrize msg = new C2SEnergyDailyPrize();
        msg.op = -1;
        HttpGameNetwork.SendMsg((int)C2SCmd.ENERGY_DAILY_PRIZE, msg);
    }
    #endregion

    #region 月卡

    static public void SendMonthlyCardMsg(int OperateType)
    {
        C2SMonthlyCard msg = new C2SMonthlyCard();
        msg.op = OperateType;
        HttpGameNetwork.SendMsg((int)C2SCmd.MONTHLY_CARD, msg);
    }

    #endregion

    #region 首充礼包

    static public void SendGetFirstDepositAward()
    {
        C2SFirstDepositAward msg = new C2SFirstDepositAward();
        msg.op = 1;
        HttpGameNetwork.SendMsg((int)C2SCmd.FIRSTDEPOSITAWARD, msg);
    }

    #endregion

    #region 领取基金

    static public void SendActivityAward(int id, int parm)
    {
        C2SActivityAward msg = new C2SActivityAward();
        msg.id = id;
        msg.parm = parm;
        HttpGameNetwork.SendMsg((int)C2SCmd.ACTIVITY_AWARD, msg);
    }
    #endregion

    #region GEN_ACTIVE

    static public void SendC2SGenActive(string code,int platform)
    {
        C2SGenActive msg = new C2SGenActive();
        msg.code = code;
        msg.platform = platform;
        HttpGameNetwork.SendMsg((int)C2SCmd.GEN_ACTIVE, msg);
    }
    #endregion

    /// <summary>
    /// 协议的filter方法
    /// </summary>
    static void OnLogin(int pid, string sessionId, byte[] raw, int size)
    {
        S2CLogin msg = new S2CLogin();
        msg.Parse(raw, 0, size);
        // Only an OK reply persists the credentials, sets server time, starts the timer and
        // rebuilds the player state; any other code just reaches the event below.
        if (msg.error_code == S2CLogin.ErrorCode.OK)
        {
            Global.WriteAccountAndPassword(mName, mPwd);
            Player player= msg.player;
            // Server time is stored as epoch seconds plus eight hours; every later epoch
            // conversion in this class adds the same offset so comparisons line up.
            Global.SetServerTime(new DateTime(1970, 1, 1).AddSeconds(msg.server_time + 8 * 3600));
            // The one-second timer is set up only while it is disabled, so a second successful
            // login does not attach Global.Timer_Elapsed again.
            if (!Player.Timer.Enabled)
            {
                Player.Timer.Enabled = true;
                Player.Timer.Interval = 1000;
                Player.Timer.Start();
                Player.Timer.Elapsed += new System.Timers.ElapsedEventHandler(Global.Timer_Elapsed);
            }

            CreatePlayerInfoByMsg(player);
            PlatformSDK.CurrentSDK.HidePendant();
        }
        // Fires for every reply code; a failed login still leaves the previous cached state
        // untouched.
        if (null != Login_Result)
        {
            bool newPlayer = Player.Name == Global.GetLastEnterServer().Id + PlatformSDK.PlatformID + mName;

            Login_Result((S2CLogin.ErrorCode)msg.error_code);
        }
    }
    /// <summary>
    /// 创建玩家姓名返回
    /// </summary>
    /// <param name="Pid"></param>
    /// <param name="SessionID"></param>
    /// <param name="Msg"></param>
    /// <param name="Size"></param>
    static void OnCreatePlayerName(int Pid, string SessionID, byte[] Msg, int Size)
    {
        S2CCreatePlayerName msg = new S2CCreatePlayerName();
        msg.Parse(Msg, 0, Size);
        if (null != EventCreatePlayerName)
        {
            EventCreatePlayerName(msg.error_code);
        }
    }
    
    /// <summary>
    /// 增加角色
    /// </summary>
    /// <param name="Pid"></param>
    /// <param name="SessionID"></param>
    /// <param name="Msg"></param>
    /// <param name="Size"></param>
    static void OnAddRole(int Pid, string SessionID, byte[] Msg, int Size)
    {
        S2CAddRole msg = new S2CAddRole();
        msg.Parse(Msg, 0, Size);
        // A failed reply is ignored without raising any event.
        if (!msg.success) return;

        // The tag is updated with the count taken before the new role is added, so it is one lower
        // than the count after this reply.
        ChangeTag(Global.GetSysNotice(400130), GetRoleCount().ToString());
        // The role is stored before FogForestSys.GetAllRole and the event run, so both already see
        // the new hero.
        AddRole(msg.role_index, msg.role);
        FogForestSys.GetAllRole();
        if (null != EventDrawRoleUpdated)
        {
            EventDrawRoleUpdated(msg);
        }
    }
    /// <summary>
    /// 修改角色阵型位置
    /// </summary>
    /// <param name="pid"></param>
    /// <param name="sId"></param>
    /// <param name="raw"></param>
    /// <param name="size"></param>
    static void OnSetBattleIndex(int pid, string sId, byte[] raw, int size)
    {
        S2CSetBattleIndex msg = new S2CSetBattleIndex();
        msg.Parse(raw, 0, size);
        Debug.Log(msg.role_index);
        Debug.Log(msg.battle_index);
        // Failures are logged and dropped; no event is raised and no lineup changes.
        if (!msg.success)
        {
            Debug.LogError("set battle index fail:" + msg.err_msg);
            return;
        }
        // Each operation type goes to the system that owns that lineup; only the normal-map single
        // and whole-lineup updates are applied here.
        switch (msg.operate_type)
        {
            case (int)C2SSetBattleIndex.OperatType.NormalMap_Setup:
                OnSetNormalBattleIndex(msg.role_index, msg.battle_index);
                break;
            case (int)C2SSetBattleIndex.OperatType.Abysim_Setup:
                AbysmSys.OnSetAbysmBattleIndex(msg.role_index, msg.battle_index);
                break;
            case (int)C2SSetBattleIndex.OperatType.FogForest_Setup:
                FogForestSys.OnSetFogForestBattleIndex(msg.parm,msg.role_index, msg.battle_index);
                break;
            case (int)C2SSetBattleIndex.OperatType.Colosseum_Setup:
                ColosseumSys.OnSetColosseumBattleIndex(msg.role_index, msg.battle_index);
                break;
            case (int)C2SSetBattleIndex.OperatType.StrongestKing_Setup:
                StrongestKingSys.OnSetStrongestKingBattleIndex(msg.role_index, msg.battle_index);
                break;
            case (int)C2SSetBattleIndex.OperatType.Arena_NormalAttack_Setup:
                ArenaSys.OnSetArenaFightBattleIndex(msg.role_index, msg.battle_index);
                break;
            case (int)C2SSetBattleIndex.OperatType.Arena_NormalDefen_Setup:
                ArenaSys.OnSetArenaDefenceBattleIndex(msg.role_index, msg.battle_index);
                break;
            case (int)C2SSetBattleIndex.OperatType.NormalMap_SetupAll:
                OnSetNormalBattleIndexAll(msg);
                break;
            case (int)C2SSetBattleIndex.OperatType.Abysim_SetupAll:
                AbysmSys.OnSetAbysmBattleIndexAll(msg);
                break;
            case (int)C2SSetBattleIndex.OperatType.FogForest_SetupAll:
                FogForestSys.OnSetFogForestBattleIndexAll(msg);
                break;
            case (int)C2SSetBattleIndex.OperatType.Arena_NormalAttack_Setup_ALL:
                ArenaSys.OnSetArenaFightBattleIndexAll(msg);
                break;
            case (int)C2SSetBattleIndex.OperatType.Arena_NormalDefen_Setup_ALL:
                ArenaSys.OnSetArenaDefenceBattleIndexAll(msg);
                break;
            case (int)C2SSetBattleIndex.OperatType.Tutorial_Setup:
                if(MyselfHeroInvite.instance!=null)
                    MyselfHeroInvite.instance.GarrisonFinished();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Moves a role to a new slot and swaps out whoever was there. Example: R in slot 1 moves to
    /// slot 3 held by Q; both slots are cleared, Q takes slot 1 and R takes slot 3. If R was off
    /// the lineup, Q is set to -1 and left off. A newIndex of -1 removes R from the lineup.
    /// </summary>
    static void OnSetNormalBattleIndex(int roleIndex, int newIndex)
    {
        ClientRole role = GetRole(roleIndex);
        ClientRole roleInTargetBattle = GetBattleRole(newIndex);
        // roleIndex must name an existing role, since GetRole returns null otherwise and its
        // BattleIndex is read here.
        int originalIndex = role.BattleIndex;
        if (originalIndex != -1)
        {
            Player.BattleRoles[originalIndex] = null;
        }
        if (newIndex != -1)
        {
            Player.BattleRoles[newIndex] = null;
        }
        if (roleInTargetBattle != null)
        {
            roleInTargetBattle.BattleIndex = originalIndex;
            if (originalIndex != -1)
            {
                Player.BattleRoles[originalIndex] = roleInTargetBattle;
            }
        }
        role.BattleIndex = newIndex;
        if (newIndex != -1)
        {
            Player.BattleRoles[newIndex] = role;
        }
        RaiseBattleIndexChangedEvent((int)C2SSetBattleIndex.OperatType.NormalMap_Setup, role.RoleIndex, originalIndex, role.BattleIndex);

    }

    static void OnSetNormalBattleIndexAll(S2CSetBattleIndex msg)
    {
        // Clears every slot, then re-places each role whose Id appears in the reply; roles not
        // listed end up at -1. Keys in the reply must be valid slot indexes.
        for (int i = 0; i < Player.BattleRoles.Length; i++)
        {
            Player.BattleRoles[i] = null;
        }
        var roles = GetAllRoles();
        for (int i = 0; i < roles.Length; i++)
        {
            if (roles[i] == null) continue;
            var role = roles[i];
            role.BattleIndex = -1;
            for (int j = 0; j < msg.roles_size(); ++j)
            {
                // Matching is by hero reference Id, so two copies of the same hero both match an
                // entry with that id.
                if (role.Id == msg.roles(j).value)
                {
                    role.BattleIndex = msg.roles(j).key;
                    Player.BattleRoles[role.BattleIndex] = role;
                }
            }
        }
        RaiseBattleIndxAllChangedEvent();
    }

    /// <summary>
    /// Same swap as OnSetNormalBattleIndex on Player.BattleRoles, except the raised event reports
    /// the fog-forest operation type.
    /// </summary>
    static void OnSetFogForestBattleIndex(int roleIndex, int newIndex)
    {
        ClientRole role = GetRole(roleIndex);
        ClientRole roleInTargetBattle = GetBattleRole(newIndex);
        int originalIndex = role.BattleIndex;
        if (originalIndex != -1)
        {
            Player.BattleRoles[originalIndex] = null;
        }
        if (newIndex != -1)
        {
            Player.BattleRoles[newIndex] = null;
        }
        if (roleInTargetBattle != null)
        {
            roleInTargetBattle.BattleIndex = originalIndex;
            if (originalIndex != -1)
            {
                Player.BattleRoles[originalIndex] = roleInTargetBattle;
            }
        }
        role.BattleIndex = newIndex;
        if (newIndex != -1)
        {
            Player.BattleRoles[newIndex] = role;
        }
        RaiseBattleIndexChangedEvent((int)C2SSetBattleIndex.OperatType.FogForest_Setup, role.RoleIndex, originalIndex, role.BattleIndex);
    }

    public static void RaiseBattleIndexChangedEvent(int opType, int roleIndex, int oldBattleIndx, int newBattleIndex)
    {
        if (null != EventBattleIndexChanged)
        {
            EventBattleIndexChanged(opType, roleIndex, oldBattleIndx, newBattleIndex);
        }
    }

    public static void RaiseBattleIndxAllChangedEvent()
    {
        if (null != EventBattleIndexAllChanged)
        {
            EventBattleIndexAllChanged();
        }
    }

    static void OnEquip(int pid, string sessionId, byte[] data, int size)
    {
        S2CEquip msg = new S2CEquip();
        msg.Parse(data, 0, size);
        if (!msg.success)
        {
            return;
        }
        ClientRole role = GetRole(msg.role_index);
        // Equip takes the item from the bag slot into the role's equip slot. If the role already
        // wore an item there, that item goes back into the same bag slot; otherwise the bag slot
        // is cleared.
        if (msg.is_equip)
        {
            ClientItem prevItem = role.Equips[msg.equip_index];
            role.Equips[msg.equip_index] = PackageSys.GetItem(msg.bag_index);
            if (prevItem == null)
            {
                PackageSys.SetItem(msg.bag_index, 0);
            }
            else
            {
                PackageSys.SetItem(msg.bag_index, prevItem);
            }
        }
        else
        {
            // Unequip moves the worn item into the bag slot named by the reply and empties the
            // role's equip slot.
            ClientItem prevEquip = role.Equips[msg.equip_index];
            PackageSys.SetItem(msg.bag_index, prevEquip);
            role.Equips[msg.equip_index] = null;
        }
        if(null!=SetRoleEquip_Result)
        {
            SetRoleEquip_Result(msg.role_index);
        }
    }

    static void OnEquipLevelUp(int pid, string sessionId, byte[] data, int size)
    {
        S2CEquipLevelUP msg = new S2CEquipLevelUP();
        msg.Parse(data, 0, size);
        if (!msg.success)
        {
            return;
        }
        Item addItem = msg.equip;
        // Role index -1 means the item is in the bag. For a role, equip_index is 1-based here, so
        // slot n maps to Equips[n - 1].
        if (msg.role_index != -1)
        {
            Debug.Log("mAccountInfo.PlayerList:" + Player.Roles.Length);
            Debug.Log("msg.role_index:" + msg.role_index);
            Debug.Log("msg.equip_index:" + msg.equip_index);
            ClientRole role = GetRole(msg.role_index);
            role.Equips[msg.equip_index - 1].ReadFromProto(addItem);
        }
        else
        {
            // The item is updated in place and then written back through SetItem so PackageSys
            // registers the change.
            PackageSys.Items[msg.equip_index].ReadFromProto(addItem);
            PackageSys.SetItem(msg.equip_index, PackageSys.Items[msg.equip_index]);
        }
        if (null != EventEquipLevelUp)
        {
            EventEquipLevelUp(msg.role_index, msg.equip_index, msg.level_added);
        }
    }

    static void OnEquipUpgrade(int pid, string sessionId, byte[] data, int size)
    {
        S2CEquipUpgrade msg = new S2CEquipUpgrade();
        msg.Parse(data, 0, size);
        if (!msg.success)
        {
            Global.Instance.SetNotice(msg.err_msg);
            return;
        }
        Item addItem = msg.item;
        // Any negative role index means a bag item. The item_index is used directly as the equip
        // slot here, without the -1 used in OnEquipLevelUp.
        if (msg.role_index >= 0)
        {
            Debug.Log("mAccountInfo.PlayerList:" + Player.Roles.Length);
            Debug.Log("msg.role_index:" + msg.role_index);
            Debug.Log("msg.equip_index:" + msg.item_index);
            ClientRole role = GetRole(msg.role_index);
            role.Equips[msg.item_index].ReadFromProto(addItem);
        }
        else
        {
            PackageSys.Items[msg.item_index].ReadFromProto(addItem);
            PackageSys.SetItem(msg.item_index, PackageSys.Items[msg.item_index]);
        }
        // The material used for the upgrade is removed from the bag in both cases.
        PackageSys.SetItem(msg.material_index, 0);
        if (null != EventEquipUpgrade)
        {
            EventEquipUpgrade(msg.role_index, msg.item_index);
        }
    }

    static void OnRoleExp(int pid, string sessionId, byte[] data, int size)
    {
        S2CRoleExp msg = new S2CRoleExp();
        msg.Parse(data, 0, size);
        // The reply is queued and then applied right away, so the queue holds at most this entry
        // during UpdateExp.
        ExpList.Add(msg);
        UpdateExp();
    }

    static void OnRoleLevelUp(int pid, string sessionId, byte[] data, int size)
    {
        S2CRoleLevelup msg = new S2CRoleLevelup();
        msg.Parse(data, 0, size);
        if (!string.IsNullOrEmpty(msg.err_msg))
        {
            Debug.Log("role level up fail:" + msg.err_msg);
            return;
        }
    }

    static void OnRoleUpgrade(int pid, string sessionId, byte[] data, int size)
    {
        S2CRoleUpgrade msg = new S2CRoleUpgrade();
        msg.Parse(data, 0, size);
        // A non-empty err_msg means failure; the message is shown and the role is left unchanged.
        if (!string.IsNullOrEmpty(msg.err_msg))
        {
            Global.Instance.SetNotice(msg.err_msg);
            return;
        }
        // The role is read from the Roles array by position, so msg.role_index must match an array
        // slot that holds a role.
        Player.Roles[msg.role_index].ReadFromProto(msg.role);
        if (null != EventOnRoleUpgrade)
        {
            EventOnRoleUpgrade(msg);
        }
    }
    static void OnDecompose(int pid, string sessionId, byte[] data, int size)
    {
        S2CDecompose msg = new S2CDecompose();
        msg.Parse(data, 0, size);
        if (!msg.success)
        {
            return;
        }
        if (null != EventDecompose)
        {
            EventDecompose(msg);
        }
    }

    static void UpdateExp()
    {
        int index = 0;
        // Applies each queued reply and clears the queue at the end. Replies for unknown roles are
        // skipped without an event.
        for (int i = 0; i < ExpList.Count; i++)
        {
            index = ExpList[i].role_index;
            ClientRole role = GetRole(index);
            if (role == null) continue;
            int oldLevel = role.Level;
            int newexp = ExpList[i].new_exp;
            int newLevel = oldLevel;

            // On level-up the whole role is re-read from the reply; otherwise only Exp changes.
            // Example: level 10 with a level-up reply at level 12 raises the event with 2 levels
            // gained.
            if (ExpList[i].levelup)
            {
                role.ReadFromProto(ExpList[i].role);
                newLevel = ExpList[i].role.level;
            }
            else
            {
                role.Exp = newexp;
            }
            Debug.Log("update player exp:" + ExpList[i].new_exp);
            if (null != EventUpdateHeroExp)
            {
                EventUpdateHeroExp(newexp, newLevel - oldLevel);
            }
        }

        ExpList.Clear();
    }

    static void OnUpdateRole(int pid, string sessionId, byte[] data, int size)
    {
        S2CUpdateRole msg = new S2CUpdateRole();
        msg.Parse(data, 0, size);
        List<int> indexes = new List<int>(); ;
        for (int i = 0; i < msg.role_index_size(); i++)
        {
            // Each listed role index must exist locally, because the role is updated in place
            // without a null check.
            int index = msg.role_index(i);
            ClientRole role = GetRole(index);
            role.ReadFromProto(msg.role(i));
            indexes.Add(index);
        }
        // Clones of every role are sorted so the statistics below do not reorder or change the
        // real role objects.
        ClientRole[] roles = GetRoles();
        List<ClientRole> copyRoles = new List<ClientRole>();
        for (int i = 0; i < roles.Length; i++)
        {
            // GetRoles packs roles at the front, so the first null marks the end of the list.
            if (roles[i] == null)
                break;
            ClientRole roleCopy = ClientRole.Clone(roles[i]);
            copyRoles.Add(roleCopy);
        }
        copyRoles.Sort(new RoleByLevelCompare());
        int levelTotal = 0;
        // Sums the five highest levels, or fewer if the player has fewer roles. Example: levels
        // 30, 28, 25, 20, 18 and 10 give 121, which is sent to a DCAccount tag.
        for (int i = 0; i < 5 && i < copyRoles.Count; i++)
        {
            levelTotal += copyRoles[i].Level;
        }
        ChangeTag(Global.GetSysNotice(400131), levelTotal.ToString());
        copyRoles.Sort(new RoleByStarCompare());
        int starTotal = 0;
        for (int i = 0; i < 5 && i < copyRoles.Count; i++)
        {
            starTotal += copyRoles[i].Star;
        }
        ChangeTag(Global.GetSysNotice(400132), starTotal.ToString());
        copyRoles.Sort(new RoleByGradeCompare());
        int gradeTotal = 0;
        for (int i = 0; i < 5 && i < copyRoles.Count; i++)
        {
            gradeTotal += copyRoles[i].Grade;
        }
        ChangeTag(Global.GetSysNotice(400133), gradeTotal.ToString());
        copyRoles.Sort(new RoleByDraugCompare());
        int draugTotal = 0;
        for (int i = 0; i < 5 && i < copyRoles.Count; i++)
        {
            // Roles without DraugData sort last and add nothing to the sum.
            if (copyRoles[i].DraugData != null)
            {
                draugTotal += copyRoles[i].DraugData.level;
            }
        }
        ChangeTag(Global.GetSysNotice(400134), draugTotal.ToString());
        // Listeners are told which roles changed only after the tags are updated; then the other
        // systems get the same reply.
        RaiseRoleDataUpdated(indexes.ToArray());
        FogForestSys.OnUpdateRoleFogforest(msg);
        StrongestKingSys.OnUpdateRoleStrongKing(msg);
        QuestSys.OnUpdateRoleQuest();
        if(EventOnUpdateRole!=null)
        {
            EventOnUpdateRole(msg);
        }
    }

    static void OnMapState(int pid, string sessionId, byte[] data, int size)
    {
        S2CMapState msg = new S2CMapState();
        msg.Parse(data, 0, size);
        for (int i = 0; i < msg.map_state_size(); i++)
        {
            MapState ms = msg.map_state(i);
            // Each map state has a matching operation entry; Remove deletes the map, and any other
            // operation creates or updates it through CheckMap.
            if (msg.operation(i) == S2CMapState.Operation.Remove)
            {
                RemoveMap(ms.map_id);
                continue;
            }
            MapInfo mi = CheckMap(ms.map_id);
            mi.Finished = ms.finished;
            mi.Count = ms.count;
            mi.Score = ms.high_score;
            mi.ResetTimes = ms.resettimes;
            // The enemy team is rebuilt from scratch, so a state with no enemies clears any
            // earlier team.
            mi.EnemyTeam = null;
            if (ms.enemy_size() > 0)
            {
                mi.EnemyTeam = new Team();
                for (int j = 0; j < ms.enemy_size(); j++)
                {
                    Role src = ms.enemy(j);
                    ClientRole newRole = new ClientRole();
                    newRole.ReadFromProto(src);
                    mi.EnemyTeam.AddRole(newRole.BattleIndex, newRole);
                }
            }
        }
        StrongHoldSys.OnMapState(msg);
        if (null != EventUpdateMapState)
        {
            EventUpdateMapState();
        }
    }

    static void OnMapAward(int pid, string sessionId, byte[] data, int size)
    {
        S2CMapAward msg = new S2CMapAward();
        msg.Parse(data, 0, size);
        Player.MapAward = msg;
    }

    static void OnPlayerProperty(int pid, string sessionId, byte[] data, int size)
    {
        S2CPlayerProperty msg = new S2CPlayerProperty();
        msg.Parse(data, 0, size);
        // Each index i pairs a property type with its current value and a change value. Most cases
        // use only the current value; the fog-forest cases use the change value as a key.
        for (int i = 0, max = msg.property_type_size(); i < max; ++i)
        {
            S2CPlayerProperty.Property type = msg.property_type(i);
            int value = msg.current_value(i);
            int change = msg.change_value(i);
            switch (type)
            {
                case S2CPlayerProperty.Property.ENERGY:
                    // The change is new minus old, and the old value is saved as before_energy
                    // only when energy drops. Example: 50 to 44 gives -6 and keeps 50 as
                    // before_energy.
                    int changed = value - Player.Energy;
                    if (changed < 0)
                    {
                        Player.before_energy = Player.Energy;
                    }
                    Player.Energy = value;
                    if (null != EventUpdateEnergy)
                    {
                        EventUpdateEnergy(changed);
                    }
                    break;
                case S2CPlayerProperty.Property.LEVEL:
                    // before_level is saved only when the level rises, so the level-up screen can
                    // compare the old and new caps.
                    int oldLevel = Player.Level;
                    if (oldLevel < value)
                    {
                        Player.before_level = oldLevel;
                    }
                    Player.Level = value;
                    if (null != EventUpdateLevel)
                    {
                        EventUpdateLevel(oldLevel, Player.Level);
                    }
                    break;
                case S2CPlayerProperty.Property.EXP:
                    int oldexp = Player.Exp;
                    Player.Exp = value;
                    if (null != EventUpdateExp)
                    {
                        EventUpdateExp(oldexp, Player.Exp);
                    }
                    break;
                case S2CPlayerProperty.Property.HERO_POINT:
                    int changedHeroPoint = value - Player.HeroPoint;
                    Player.HeroPoint = value;
                    if (null != EventUpdateHeroPoint)
                    {
                        EventUpdateHeroPoint(changedHeroPoint);
                    }
                    break;
                case S2CPlayerProperty.Property.Coins:
                    PackageSys.SetMoney(PackageSys.GetGold(), value);
                    break;
                case S2CPlayerProperty.Property.Gold:
                    PackageSys.SetMoney(value, PackageSys.GetCoins());
                    break;
                case S2CPlayerProperty.Property.SPECIAL_DRAW_COUNT:
                    // The best-draw flag turns on once the special draw count reaches 5.
                    Player.IsBestDraw = value >= 5;
                    Player.SpeicalDrawCount = value;
                    if (null != EventUpdateSpecialDrawCount)
                    {
                        EventUpdateSpecialDrawCount();
                    }
                    break;
                case S2CPlayerProperty.Property.ARENA_POINT:
                    ArenaSys.ArenaCoin = value;
                    if (null != EventUpdateArenaPoint)
                    {
                        EventUpdateArenaPoint();
                    }
                    break;
                case S2CPlayerProperty.Property.TODAY_RANK_AWARD:
                    // Any positive value means today's rank award can be claimed; GetRankAward
                    // sends the request only while this is true.
                    Player.today_rank_award = value > 0 ? true : false;
                    break;
                case S2CPlayerProperty.Property.BuyGoldTimes:
                    Player.buy_gold_times = value;
                    if (null != EventUpdateBuyGoldTimes)
                    {
                        EventUpdateBuyGoldTimes();
                    }
                    break;
                case S2CPlayerProperty.Property.Total_Consumption:
                    Player.total_consumption = value;
                    break;
                case S2CPlayerProperty.Property.Actived_Preview:
                    Player.preview_refid = value;
                    if (null != EventUpdatePreview)
                    {
                        EventUpdatePreview();
                    }
                    break;
                case S2CPlayerProperty.Property.Activity_Point:
                    Player.Activity_Point = value;
                    break;
                case S2CPlayerProperty.Property.Adventure_Energy:
                    Player.Adventure_Energy = value;
                    if (null != EventUpdateAdventureEnergy)
                    {
                        EventUpdateAdventureEnergy();
                    }
                    break;
                case S2CPlayerProperty.Property.Adventure_Progress:
                    Player.Adventure_Progress = value;
                    break;
                case S2CPlayerProperty.Property.Deposit:
                    // The increase over the previous cash deposit is reported to DCVirtualCurrency
                    // before the new total is stored. VIP level here is computed from
                    // total_deposit alone.
                    DCVirtualCurrency.paymentSuccess(msg.parm(0), string.Empty, value - Player.total_deposit, "CNY", "ValsaRo");
                    Player.total_deposit = value;
                    if (null != EventDeposit)
                        EventDeposit();
                    Player.VipLevel = GlobalConfig.CalcVipLevelByDeposit(Player.total_deposit);
                    break;
                case S2CPlayerProperty.Property.PILLAGE_PIONT:
                    Player.pillage_piont = value;
                    if (EventUpdatePillagePoint!=null)
                    {
                        EventUpdatePillagePoint();
                    }
                    break;
                case S2CPlayerProperty.Property.BuyAdventureEnergyTimes:
                    Player.buy_adenergy_times = value;
                    break;
                case S2CPlayerProperty.Property.BuyEnergyTimes:
                    Player.buy_energy_times = value;
                    break;
                case S2CPlayerProperty.Property.BuyArenaTimes:
                    ArenaSys.ResetTimes = value;
                    // Updates a DCAccount tag with 5 minus arena fights used plus bought resets.
                    // Example: 3 used and 1 bought gives 3.
                    ChangeTag(Global.GetSysNotice(400135), (5 - ArenaSys.Time + ArenaSys.ResetTimes).ToString());
                    break;
                case S2CPlayerProperty.Property.ArenaShopResetTimes:
                    ArenaSys.StoreResetTime = value;
                    break;
                case S2CPlayerProperty.Property.BuyPillageTimes:
                    Player.buy_pillage_times = value;
                    break;
                case S2CPlayerProperty.Property.RESET_CHALLENGE_MAP_COUNT:
                    Player.reset_challenge_map_count = value;
                    break;
                case S2CPlayerProperty.Property.AbysmPoint:
                    AbysmSys.AbysmCoin = value;
                    break;
                case S2CPlayerProperty.Property.ColosseumResetStore:
                    ColosseumSys.StoreResetTimes = value;
                    break;
                case S2CPlayerProperty.Property.PvPLock:
                    // Any positive value locks PvP; zero or less unlocks it.
                    if (value > 0)
                    {
                        Player.PvpLock = true;
                    }
                    else
                    {
                        Player.PvpLock = false;
                    }
                    break;
                case S2CPlayerProperty.Property.FogForestTimes:
                    // The change value is used as the key for which fog-forest entry the count
                    // belongs to; the tag receives the sum over all entries.
                    FogForestSys.FogForestTimes[change] = Convert.ToUInt32(value);
                    uint totalfogforesttimes = 0;
                    foreach (KeyValuePair<int, uint> kvp in FogForestSys.FogForestTimes)
                    {
                        totalfogforesttimes += kvp.Value;
                    }
                    ChangeTag(Global.GetSysNotice(400136), totalfogforesttimes.ToString());
                    break;
                case S2CPlayerProperty.Property.ShopResetTimes:
                    StoreSys.ShopResetTimes = value;
                    break;
                case S2CPlayerProperty.Property.OpenMagic:
                    Player.OpenMagicTimes = value;
                    break;
                case S2CPlayerProperty.Property.HeroCallTimes_Gold:
                    Player.HeroCallTimes_Gold = value;
                    break;
                case S2CPlayerProperty.Property.HeroCallTimes_Gold_NoFree:
                    Player.Herocalltimes_Gold_Nofree = value;
                    break;
                case S2CPlayerProperty.Property.HeroCallTimes_Coin:
                    Player.HeroCallTimes_Coin = value;
                    break;
                case S2CPlayerProperty.Property.AbysmStoreResetTimes:
                    AbysmSys.StoreResetTimes = value;
                    break;
                case S2CPlayerProperty.Property.AbysmResetTimes:
                    AbysmSys.ResetTimes = value;
                    break;
                case S2CPlayerProperty.Property.ArenaTimes:
                    ArenaSys.Time = value;
                    ChangeTag(Global.GetSysNotice(400135), (5 - ArenaSys.Time + ArenaSys.ResetTimes).ToString());
                    if (null != EventOnChangeArenaTimes)
                    {
                        EventOnChangeArenaTimes();
                    }
                    break;
                case S2CPlayerProperty.Property.ColosseumFightTeamClean:
                    ColosseumSys.CleanRoles();
                    break;
                case S2CPlayerProperty.Property.ColosseumReset:
                    ColosseumSys.ResetTimes = value;
                    break;
                case S2CPlayerProperty.Property.ColosseumTimes:
                    ColosseumSys.ColosseumTimes = value;
                    break;
                case S2CPlayerProperty.Property.ColosseumScore:
                    ColosseumSys.ColosseumScore = value;
                    break;
                case S2CPlayerProperty.Property.SKingTimes:
                    StrongestKingSys.Times = value;
                    break;
                case S2CPlayerProperty.Property.SKingPoint:
                    StrongestKingSys.Points = value;
                    break;
                case S2CPlayerProperty.Property.SKingScore:
                    StrongestKingSys.Score = value;
                    break;
                case S2CPlayerProperty.Property.SKingStoreResetTimes:
                    StrongestKingSys.StoreResetTimes = value;
                    break;
                case S2CPlayerProperty.Property.FogForestResetTimes:
                    // Also keyed by the change value, like FogForestTimes.
                    FogForestSys.FogForestResetTimes[change] = Convert.ToUInt32(value);
                    break;
                case S2CPlayerProperty.Property.DepositByItem:
                    Player.depositbyitem = value;
                    // VIP level is recomputed from cash deposit plus deposit by item.
                    Player.VipLevel = GlobalConfig.CalcVipLevelByDeposit(GetTotalDeposit());
                    break;
                default:
                    // Only types without a case above reach listeners through EventPlayerProperty.
                    if (null != EventPlayerProperty)
                    {
                        EventPlayerProperty(type);
                    }
                    break;
            }
        }
        // Runs once after all properties in the message are applied, so quests see the final
        // values.
        QuestSys.OnUpdateRoleQuest();
    }

    static void OnRankAward(int pid, string sessionId, byte[] data, int size)
    {
        S2CRankAward msg = new S2CRankAward();
        msg.Parse(data, 0, size);
        if (!msg.success) return;
        if (null != EventGetRankAward)
        {
            EventGetRankAward();
        }
    }

    static void OnSelfRank(int pid, string sessionId, byte[] data, int size)
    {
        S2CSelfRank msg = new S2CSelfRank();
        msg.Parse(data, 0, size);
        // A rank that is not found is stored as 1001.
        Player.yesterdaySelfRank = (msg.find) ? msg.rank : 1001;
        if (null != EventSelfRank)
        {
            EventSelfRank(Player.yesterdaySelfRank);
        }
    }

    static void OnSaleItem(int pid, string sessionId, byte[] data, int size)
    {
        S2CSaleItem msg = new S2CSaleItem();
        msg.Parse(data, 0, size);
        if (null != EventOnSaleItem)
        {
            EventOnSaleItem(msg);
        }
    }

    static void OnRemoveRole(int pid, string sessionId, byte[] data, int size)
    {
        S2CRemoveRole msg = new S2CRemoveRole();
        msg.Parse(data, 0, size);
        // Clears the first slot whose role has the matching RoleIndex; the role is not removed
        // from BattleRoles here.
        ClientRole[] roles = Player.Roles;
        for (int i = 0; i < roles.Length; i++)
        {
            if (roles[i] == null) continue;
            if (roles[i].RoleIndex != msg.role_index) continue;
            roles[i] = null;
            break;
        }
        if (null != EventRemoveRole)
        {
            EventRemoveRole(msg.role_index);
        }
    }

    static void OnManufacture(int pid, string sessionId, byte[] data, int size)
    {
        S2CManufacture msg = new S2CManufacture();
        msg.Parse(data, 0, size);
        if (!msg.success)
        {
            return;
        }
        int roleIndex = msg.role_index;
        int equipIndex = msg.equip_index;
        ClientItem item = AnalyzeItem(msg.equip);
        // Role index -1 places the made item in the bag slot; otherwise it goes into the role's
        // equip slot, and that role must exist.
        if (roleIndex == -1)
        {
            PackageSys.SetItem(equipIndex, item);
        }
        else
        {
            ClientRole role = GetRole(roleIndex);
            role.Equips[equipIndex] = item;
        }
    }

    static void OnConsumption(int pid, string sessionId, byte[] data, int size)
    {
        S2CConsumption msg = new S2CConsumption();
        msg.Parse(data, 0, size);
        // On failure, listeners get the main type before the error notice is shown; the success
        // event is skipped.
        if (!msg.success)
        {
            if (null != EventOnConsumptionFail)
            {
                EventOnConsumptionFail(msg.maintype);
            }

            Global.Instance.SetNotice(msg.error_msg);
            return;
        }
        // If param0 equals the first-deposit mask value, that bit is set in AllFirstMask, so
        // CheckFirstMask for it returns false from then on.
        switch (msg.param0)
        {
            case (int)S2CPlayerProperty.AllFirstMaskMask.FirstDeposit:
                Player.AllFirstMask = (uint)msg.param0 | Player.AllFirstMask;
                break;
            default:
                break;
        }

        if (null != EventOnConsumptionSuccess)
        {
            EventOnConsumptionSuccess(msg);
        }
    }

    static void OnRuneUpdate(int pid, string sessionId, byte[] data, int size)
    {
        S2CRuneUpdate msg = new S2CRuneUpdate();
        msg.Parse(data, 0, size);
        bool bPackage = false;
        S2CRuneUpdate.Type type = (S2CRuneUpdate.Type)msg.update_type;
        int prevgrade = 0;
        // Only Add and Update change stored data. Other types, such as Remove, change nothing here
        // and fall through to the role event, even for role index -1.
        if (type == S2CRuneUpdate.Type.Add || type == S2CRuneUpdate.Type.Update)
        {
            if (msg.role_index == -1)
            {
                bPackage = true;
                ClientItem item = PackageSys.GetItem(msg.rune_index);
                // Unknown bag slots or roles end the handler without raising an event.
                if (item == null) return;
                prevgrade = item.Grade;
                item.ReadFromProto(msg.rune);
            }
            else
            {
                ClientRole role = GetRole(msg.role_index);
                if (role == null) return;
                ClientItem item = role.Runes[msg.rune_index];
                // An empty rune slot on a role gets a new item built from the reply's refid, and
                // its previous grade stays 0.
                if (item == null)
                {
                    item = new ClientItem(msg.rune.refid);
                    role.Runes[msg.rune_index] = item;
                }
                else
                {
                    prevgrade = item.Grade;
                }
                item.ReadFromProto(msg.rune);
            }
        }
        if (bPackage)
        {
            if (null != EventUpdateRunePackage)
            {
                EventUpdateRunePackage(type, msg.rune_index, prevgrade);
            }
        }
        else
        {
            if (null != EventUpdateRoleRune)
            {
                EventUpdateRoleRune(type, msg.role_index, msg.rune_index, prevgrade);
            }
        }
    }

    static void OnRuneEquip(int pid, string sessionId, byte[] data, int size)
    {
        S2CRuneEquip msg = new S2CRuneEquip();
        msg.Parse(data, 0, size);
        if (!msg.sucess)
        {
            Debug.Log("rune equip fail");
            return;
        }
        if (null != EventUpdateRunePackage)
        {
            // The bag side is reported as the opposite of the role side: equipping removes the
            // rune from the bag, and unequipping adds it back.
            EventUpdateRunePackage(msg.equip ? S2CRuneUpdate.Type.Remove : S2CRuneUpdate.Type.Add, msg.rune_bag_index, 0);
        }
        if (null != EventUpdateRoleRune)
        {
            EventUpdateRoleRune(msg.equip ? S2CRuneUpdate.Type.Add : S2CRuneUpdate.Type.Remove, msg.role_index, msg.rune_role_index, 0);
        }
    }

    static void OnRuneForge(int pid, string sessionId, byte[] data, int size)
    {
        S2CRuneForge msg = new S2CRuneForge();
        msg.Parse(data, 0, size);
        if (!msg.success)
        {
            Global.Instance.SetNotice(msg.err_msg);
            return;
        }
    }

    static void OnSetCustomSetting(int pid, string sessionId, byte[] data, int size)
    {
        S2CSetCustomSetting msg = new S2CSetCustomSetting();
        msg.Parse(data, 0, size);

        // Overwrites or adds each key and value the server echoes back, so the local settings
        // match the server's copy.
        for (int i = 0; i < msg.list_size(); i++)
        {
            if (Player.custom_setting_list.ContainsKey(msg.list(i).key))
            {
                Player.custom_setting_list[msg.list(i).key] = msg.list(i).value;
            }
            else
            {
                Player.custom_setting_list.Add(msg.list(i).key, msg.list(i).value);
            }
        }
    }

    static void OnDismissRole(int pid, string sessionId, byte[] data, int size)
    {
        S2CDismissRole msg = new S2CDismissRole();
        msg.Parse(data, 0, size);
        Debug.Log(msg.success + "," + msg.role_index + "," + (msg.has_err_msg() ? msg.err_msg : string.Empty));
    }

    static void OnUseItem(int pid, string sessionId, byte[] data, int size)
    {
        S2CUseItem msg = new S2CUseItem();
        msg.Parse(data, 0, size);
        // The error notice is shown only when the reply failed and carries a message; the event
        // fires in every case.
        if (!msg.success && msg.has_err_msg())
        {
            Global.Instance.SetNotice(msg.err_msg);

        }
        if (null != EventOnUseItem)
        {
            EventOnUseItem(msg);
        }
        Debug.Log(msg.success + "," + msg.item_index + "," + (msg.has_err_msg() ? msg.err_msg : string.Empty));
    }

    static void OnHeartBeat(int pid, string sessionId, byte[] data, int size)
    {
        S2CHeartBeat msg = new S2CHeartBeat();
        msg.Parse(data, 0, size);
    }
    #region 邮件接收与反馈

    static void OnMail(int pid, string sessionId, byte[] data, int size)
    {
        S2CMail msg = new S2CMail();
        msg.Parse(data, 0, size);
        if (!msg.success)
        {
            return;
        }
        // For All and NewMail each mail is added by id, and an id already in mail_list makes Add
        // throw. The other types change one existing mail and do nothing if it is missing.
        bool isMailAll = true;
        switch ((S2CMail.UpdateType)msg.update_type)
        {
            case S2CMail.UpdateType.All:
            case S2CMail.UpdateType.NewMail:
                isMailAll = false;
                for (int i = 0; i < msg.mails_size(); i++)
                {
                    Mail mail = msg.mails(i);
                    Player.mail_list.Add(mail.id, mail);
                }
                break;
            case S2CMail.UpdateType.SetRead:
                Mail mail1 = GetMail(msg.mail_id);
                if (null != mail1)
                    mail1.read = true;
                break;
            case S2CMail.UpdateType.RemoveAttaches:
                Mail mail2 = GetMail(msg.mail_id);
                if (null != mail2)
                    mail2.attach = null;
                break;
            case S2CMail.UpdateType.Delete:
                {
                    Mail mail3 = GetMail(msg.mail_id);
                    if (null != mail3)
                        Player.mail_list.Remove(msg.mail_id);
                }
                break;
            default:
                break;
        }

        if (null != EventUpdateMail)
        {
            // Listeners get -1 for list and new-mail updates and the mail id for single-mail
            // updates.
            EventUpdateMail((S2CMail.UpdateType)msg.update_type, isMailAll ? msg.mail_id : -1);
        }
    }

    #endregion

    static void OnFightXXXHistory(int pid, string sessionId, byte[] data, int size)
    {
        S2CFightXXXHistory msg=new S2CFightXXXHistory();
        msg.Parse(data,0,size);
        List<string> playerNames = new List<string>();
        List<PrizeReference> prizes = new List<PrizeReference>();
        // Player names and prizes are read as parallel lists, so the prize list must be at least
        // as long as the name list.
        for (int i = 0;i < msg.player_name_size();i++)
        {
            playerNames.Add(msg.player_name(i));
            prizes.Add(msg.prize(i));
        }

        if (EventUpdateFightXXXHistory!=null)
        {
            EventUpdateFightXXXHistory(playerNames, prizes);
        }
    }

    static void OnVIP(int pid, string sessionId, byte[] data, int size)
    {
        S2CVip msg = new S2CVip();
        msg.Parse(data, 0, size);

        if (!msg.success)
        {
            Global.Instance.SetNotice(msg.err_msg);
            return;
        }

        // The daily-prize reply moves the next daily tick; any other type merges newly claimed
        // level-up prize levels, skipping ones already recorded.
        if (msg.operate_type == S2CVip.OperateType.GetDailyPrize)
        {
            Player.next_vip_daily_prize_tick = new System.DateTime(1970, 1, 1).AddSeconds(msg.next_daily_prize_time + 8 * 3600);
        }
        else
        {
            for (int i = 0; i < msg.levelup_prize_state_size(); i++)
            {
                if (!Player.vip_levelup_prize_history.ContainsKey(msg.levelup_prize_state(i)))
                    Player.vip_levelup_prize_history.Add(msg.levelup_prize_state(i), msg.levelup_prize_state(i));
            }
        }
        if (null != EventUpdateVip)
        {
            EventUpdateVip(msg.operate_type);
        }

    }

    static void OnItemMall(int pid, string sessionId, byte[] data, int size)
    {
        S2CItemMall msg = new S2CItemMall();
        msg.Parse(data, 0, size);

        if (!msg.success)
        {
            Global.Instance.SetNotice(msg.err_msg);
            return;
        }
        // Only the List reply rebuilds the caches; other replies just raise the event.
        bool isListMsg = msg.operate_type == S2CItemMall.OperateType.List;
        TimeSpan ts = Global.GetServerTime() - new DateTime(1970, 1, 1);
        uint timestamp = Convert.ToUInt32(ts.TotalSeconds);
        if (isListMsg)
        {
            MallItemList.Clear();
            Player.restrictionShopList.Clear();
            for (int i = 0; i < msg.items_size(); i++)
            {
                MallItem item = msg.items(i);
                // Offers outside their availability window are dropped when received; GetMallItems
                // filters again at read time because the window can close later.
                if (timestamp >= item.availablefrom && timestamp < item.availableto)
                {
                    //VIP专属显示
                    if (item.tag == 3)
                    {
                        Player.restrictionShopList.Add(item);
                    }
                    else
                    {
                        if (!MallItemList.ContainsKey(item.category))
                        {
                            List<MallItem> mallarr = new List<MallItem>();
                            MallItemList.Add(item.category, mallarr);
                        }
                        MallItemList[item.category].Add(item);
                    }
                }
            }
        }
        if (null != EventUpdateItemMall)
        {
            EventUpdateItemMall(msg.operate_type);
        }
    }

    static void OnLoginDailyPrize(int pid, string sessionId, byte[] data, int size)
    {
        S2CLoginDailyPrize msg = new S2CLoginDailyPrize();
        msg.Parse(data, 0, size);
        if (!msg.success)
        {
            Global.Instance.SetNotice(msg.err_msg);
            return;
        }
        // The current VIP level is recorded with the claimed daily level, and tick type 1 is moved
        // to the next claim time.
        Player.login_prize_history = msg.level;
        Player.login_vipprize_history = Player.VipLevel;
        Player.tickList[1] = new System.DateTime(1970, 1, 1).AddSeconds(msg.next_daily_prize_time + 8 * 3600);
        if (null != EventLoginDailyPrize)
        {
            EventLoginDailyPrize(msg);
        }
    }

    static void OnLevelUpPrize(int pid, string sessionId, byte[] data, int size)
    {
        S2CLevelUpPrize msg = new S2CLevelUpPrize();
        msg.Parse(data, 0, size);
        if (!msg.success)
        {
            Global.Instance.SetNotice(msg.err_msg);
            return;
        }

        // The claimed level list is replaced by the server's full list.
        Player.levelup_prize_history.Clear();
        for (int i = 0; i < msg.levels_size(); i++)
        {
            Player.levelup_prize_history.Add(msg.levels(i));
        }

        if (null != EventLevelUpPrize)
        {
            EventLevelUpPrize(msg);
        }

    }

    static void OnAdventure(int pid, string sessionId, byte[] data, int size)
    {
        S2CAdventure msg = new S2CAdventure();
        msg.Parse(data, 0, size);
        if (!msg.success)
        {
            Global.Instance.SetNotice(msg.err_msg);
            return;
        }

        // Place events are recorded once each. Fight events are appended with the current server
        // time as endtime. Fight_Remove deletes the last matching fight event.
        if (msg.etype == S2CAdventure.EventType.EventType_Place)
        {
            if (!Player.PlaceStatusList.Contains(msg.eventid))
            {
                Player.PlaceStatusList.Add(msg.eventid);
            }
        }
        else if (msg.etype == S2CAdventure.EventType.EventType_Fight)
        {
            DateTime dateTime = new DateTime();
            dateTime = Global.GetServerTime();
            DateTime date = new DateTime(1970, 1, 1);
            TimeSpan ts = dateTime - date;
            Player.AdventureFightEventList.Add(new AdventureFightEvent() { eid = msg.eventid, endtime = (uint)ts.TotalSeconds });
        }
        else if (msg.etype == S2CAdventure.EventType.EventType_Fight_Remove)
        {
            for (int i = Player.AdventureFightEventList.Count - 1; i >= 0; i--)
            {
                if (Player.AdventureFightEventList[i].eid == msg.eventid)
                {
                    Player.AdventureFightEventList.RemoveAt(i);
                    break;
                }
            }
        }

        if (null != EventAdventureResult)
        {
            EventAdventureResult(msg);
        }
    }
    static void OnDrugStore(int pid, string sessionId, byte[] data, int size)
    {
        S2CDrugStore msg = new S2CDrugStore();
        msg.Parse(data, 0, size);
        if (!msg.success)
        {
            Global.Instance.SetNotice(msg.err_msg);
            return;
        }
        // Type 1 replaces the whole store and sets tick type 4 to the next refresh time. Type 2
        // replaces single items at their own index, which must already exist in the list.
        if (msg.etype == 1)
        {
            Player.tickList[4] = new System.DateTime(1970, 1, 1).AddSeconds(msg.time + 8 * 3600);
            Player.StoreItemList.Clear();
            for (int i = 0; i < msg.storeitems_size(); i++)
            {
                Player.StoreItemList.Add(msg.storeitems(i));
            }
        }
        else if (msg.etype == 2)
        {
            for (int i = 0; i < msg.storeitems_size(); i++)
            {
                StoreItem item = msg.storeitems(i);
                int index = item.index;
                Player.StoreItemList[index] = item;
            }
        }

        if (null != EventDrugStoreResult)
        {
            EventDrugStoreResult(msg);
        }
    }

    static void OnIllustrate(int pid, string sessionId, byte[] data, int size)
    {
        S2CIllustrate msg = new S2CIllustrate();
        msg.Parse(data, 0, size);
        if (!msg.success)
        {
            Global.Instance.SetNotice(msg.err_msg);
            return;
        }
        // The whole illustration list is replaced by the reply.
        Player.IllustrateItem.Clear();
        for (int i = 0; i < msg.illustrates_size(); i++)
        {
            Player.IllustrateItem.Add(msg.illustrates(i));
        }
        if (null != EventIllustrate)
        {
            EventIllustrate(msg);
        }
    }

    static void OnSectionAward(int pid, string sessionId, byte[] data, int size)
    {
        S2CSectionAward msg = new S2CSectionAward();
        msg.Parse(data, 0, size);
        if (!msg.success)
        {
            Global.Instance.SetNotice(msg.err_msg);
            return;
        }
        // The claimed section id is appended without a duplicate check.
        Player.SectionAwardStateList.Add(msg.sid);

        if (null != EventGetSectionAward)
        {
            EventGetSectionAward(msg.sid);
        }
    }

    static void OnPillageTargetList(int pid, string sessionId, byte[] data, int size)
    {
        S2CPillageTargetList msg = new S2CPillageTargetList();
        msg.Parse(data, 0, size);

        if (null != EventReceivePillageTargetList)
        {
            EventReceivePillageTargetList(msg);
        }
    }

    static void OnResetTickTime(int pid, string sessionId, byte[] data, int size)
    {
        S2CResetTickTime msg = new S2CResetTickTime();
        msg.Parse(data, 0, size);
        // Building ticks also go to StrongHoldSys. Every tick type is stored in tickList, and
        // fog-forest ticks are also kept per parm0 in FogForestSys.FogForestTicks.
        if (msg.ticktype == (int)S2CHarvest.TickType.BUILDING)
        {
            StrongHoldSys.ResetTick(msg);
        }
        Player.tickList[(int)msg.ticktype] = new System.DateTime(1970, 1, 1).AddSeconds(msg.nexttick + 8 * 3600);
        if (msg.ticktype == (int)S2CPlayerProperty.TickType.FOG_FOREST)
        {
            if (!FogForestSys.FogForestTicks.ContainsKey(msg.parm0))
            {
                FogForestSys.FogForestTicks.Add(msg.parm0, new System.DateTime(1970, 1, 1).AddSeconds(msg.nexttick + 8 * 3600));
                Debug.Log("msg.parm0 " + msg.parm0 + "下一次的时间 " + new System.DateTime(1970, 1, 1).AddSeconds(msg.nexttick + 8 * 3600));
            }
            else
            {
                FogForestSys.FogForestTicks[msg.parm0] = new System.DateTime(1970, 1, 1).AddSeconds(msg.nexttick + 8 * 3600);
            }
        }
    }

    static void OnBuyHistory(int pid, string sessionId, byte[] data, int size)
    {
        S2CBuyHistory msg = new S2CBuyHistory();
        msg.Parse(data, 0, size);
        // Purchase history is replaced wholesale by the reply.
        Player.buyHistoryList.Clear();
        for (int i = 0; i < msg.history_size(); i++)
        {
            Player.buyHistoryList.Add(msg.history(i));
        }
        if (null != EventBuyHistory)
        {
            EventBuyHistory(msg);
        }
    }

    static void OnPrizeList(int pid, string sessionId, byte[] data, int size)
    {
        S2CPrizeList msg = new S2CPrizeList();
        msg.Parse(data, 0, size);

        if (null != EventPrizeList)
        {
            EventPrizeList(msg);
        }
    }

    static void OnTreasure(int pid, string sessionId, byte[] data, int size)
    {
        S2CMagic msg = new S2CMagic();
        msg.Parse(data, 0, size);
        if (!msg.success)
        {
            Global.Instance.SetNotice(msg.err_msg);
            return;
        }

        // The treasury list is cleared and refilled through the getter, so the same list the
        // getter returns is updated.
        GetTreasuryList().Clear();

        for (int i = 0; i < msg.magics_size(); i++)
        {
            GetTreasuryList().Add(msg.magics(i));
        }
        if (null != EventOnMagic)
        {
            EventOnMagic(msg);
        }
    }

    static void OnEnergyDailyPrize(int pid, string sessionId, byte[] data, int size)
    {
        S2CEnergyDailyPrize msg = new S2CEnergyDailyPrize();
        msg.Parse(data, 0, size);
        // Energy prize times are merged, skipping ones already known.
        for (int i = 0; i < msg.energytime_size(); i++)
        {
            if (!Player.energy_daily_prize_time.Contains(msg.energytime(i)))
                Player.energy_daily_prize_time.Add(msg.energytime(i));
        }

        if (null != EventOnEnergyDailyPrize)
        {
            EventOnEnergyDailyPrize(msg);
        }
    }

    static void OnNotice(int pid, string sessionId, byte[] data, int size)
    {
        S2CNotice msg = new S2CNotice();
        msg.Parse(data, 0, size);
        Player.notice = msg;
    }

    static void OnMonthlyCard(int pid, string sessionId, byte[] data, int size)
    {
        S2CMonthlyCard msg = new S2CMonthlyCard();
        msg.Parse(data, 0, size);

        // On success, op 0 sets the card expiry, op 2 sets tick type 16 to the next award time and
        // op 1 marks today's award as claimed. Listeners get the reply even when it failed.
        if (msg.sucess)
        {
            if (msg.op == 0)
            {
                Player.monthlyCardExprieTime = new DateTime(1970, 1, 1).AddSeconds(msg.endtime + 8 * 3600);
            }
            if (msg.op == 2)
            {
                //检查带奖励状态
                Player.tickList[16] = new System.DateTime(1970, 1, 1).AddSeconds(msg.next + 8 * 3600);
            }
            if (msg.op == 1)
            {
                Player.isGetMonthlycardaward = true;
            }
        }
        if (null != EventOnMonthlyCard)
            EventOnMonthlyCard(msg);
    }

    static void OnFirstDepositAward(int pid, string sessionId, byte[] data, int size)
    {
        S2CFirstDepositAward msg = new S2CFirstDepositAward();
        msg.Parse(data, 0, size);

        // Failure is silent; on success a fixed system notice is shown and the award is marked as
        // claimed.
        if (!msg.sucess)
        {
            return;
        }

        Global.Instance.SetNotice(Global.GetSysNotice(500384));
        Player.isGetFirstDepositaward = true;
        if (null != EventOnFirstDepositAward)
        {
            EventOnFirstDepositAward();
        }
    }

    static void OnActivityState(int pid, string sessionId, byte[] data, int size)
    {
        S2CActivityState msg = new S2CActivityState();
        msg.Parse(data, 0, size);
        // activityStateList is replaced by the reply, while ActivityList is merged by id, so
        // activities known from login but absent here stay in ActivityList.
        Player.activityStateList.Clear();
        for (int i = 0; i < msg.states_size(); i++)
        {
            ActivityState state = msg.states(i);
            Player.activityStateList.Add(state);
            bool bExist = false;
            for (int j = 0; j < Player.ActivityList.Count; j++)
            {
                if (Player.ActivityList[j].id == state.id)
                {
                    Player.ActivityList[j] = state;
                    bExist = true;
                    break;
                }
            }
            if (!bExist)
            {
                Player.ActivityList.Add(state);
            }
        }
        if (null != EventOnActivityState)
        {
            EventOnActivityState(msg);
        }
    }

    static void OnActivity(int pid, string sessionId, byte[] data, int size)
    {
        M2SActivity msg = new M2SActivity();
        msg.Parse(data, 0, size);
        // Activities are kept only while the server time in epoch seconds is inside [starttime,
        // endtime); they are appended without a duplicate check.
        TimeSpan t = Global.GetServerTime() - new DateTime(1970, 1, 1);
        if (t.TotalSeconds >= msg.starttime && t.TotalSeconds < msg.endtime)
        {
            Player.activityList.Add(msg);
        }
    }

    static void OnRoleStarup(int pid, string sessionId, byte[] data, int size)
    {
        S2CRoleStarUp msg = new S2CRoleStarUp();
        msg.Parse(data, 0, size);
        // On failure a notice is shown; on success the role is re-read from the Roles array by
        // position. Listeners get the reply either way.
        if (!msg.success)
        {
            Global.Instance.SetNotice(msg.err_msg);
        }
        else
        {
            Player.Roles[msg.role_index].ReadFromProto(msg.role);
        }
        if (null != EventOnRoleStarup)
        {
            EventOnRoleStarup(msg);
        }
    }

    static void OnSkillLevelup(int pid, string sessionId, byte[] data, int size)
    {
        S2CSkillLevelUp msg = new S2CSkillLevelUp();
        msg.Parse(data, 0, size);
        // The skill reply does not change cached roles here; listeners get the reply whether it
        // succeeded or not.
        if (!msg.success)
        {
            Global.Instance.SetNotice(msg.err_msg);
        }
        if (null != EventOnSkillLevelup)
        {
            EventOnSkillLevelup(msg);
        }
    }

    public static void OnBuyGoldHistory(int pid, string sessionId, byte[] data, int size)
    {
        S2CBuyGoldHistory msg = new S2CBuyGoldHistory();
        msg.Parse(data, 0, size);
        // The gold purchase history is replaced wholesale by the reply.
        Player.BuyGoldHistories.Clear();
        for (int i = 0; i < msg.histories_size(); i++)
        {
            Player.BuyGoldHistories.Add(msg.histories(i));
        }
        if (null != EventOnBuyGoldHistory)
        {
            EventOnBuyGoldHistory();
        }
    }

    static void OnHeadIconChanged(int pid, string sessionId, byte[] data, int size)
    {
        S2CChangePlayerIcon msg = new S2CChangePlayerIcon();
        msg.Parse(data, 0, size);
        // The icon changes only on success, and only then does the event fire.
        if (msg.success)
        {
            Player.HeadIconId = msg.iconid;
            if (null != EventOnChangePlayerIcon)
                EventOnChangePlayerIcon();
        }

    }

    #region 充值会议

    static void SendGetRechargeItem()
    {
        C2SRechargeItem msg = new C2SRechargeItem();
        // Operation 1 asks for the product list, which OnS2CRechargeItem receives.
        msg.op = 1;
        HttpGameNetwork.SendMsg((int)C2SCmd.RECHARGE_ITEM, msg);
    }

    static void OnS2CRechargeItem(int pid, string sessionId, byte[] data, int size)
    {
        S2CRechargeItem msg = new S2CRechargeItem();
        msg.Parse(data, 0, size);
        // Items are appended to the existing list without clearing it first.
        for (int i = 0; i < msg.items_size(); i++)
        {
            PlayerInfo.Instance.AllProductList.Add(msg.items(i));
        }
        // Card products come first, then everything is ordered by ascending cost. Example: a 30
        // card and items costing 68 and 6 end up as card 30, 6, 68. Initialization of the manager
        // below happens only after this order is set.
        PlayerInfo.Instance.AllProductList.Sort(delegate(RechargeItem e1, RechargeItem e2)
        {
            if(e1.iscard != e2.iscard)
            {
                return e1.iscard ? -1 : 1;
            }
            else
            {
                return e1.cost - e2.cost;
            }
        });
        ValsaRoIAPManager.Init();
    }

    static void OnS2CNGSActivityPrize(int pid, string sessionId, byte[] data, int size)
    {
        S2CNGSActivityPrize msg = new S2CNGSActivityPrize();
        msg.Parse(data, 0, size);
        // On success the NGS activity entry is updated by id before listeners run; failures are
        // only logged.
        if (msg.sucess)
        {
            UpdateNGSActivityList(msg.ngsactivity);
            if(null!=EventOnNGSActivityPrize)
            {
                EventOnNGSActivityPrize(msg);
            }
        }
        else
        {
            Debug.Log(msg.err_msg);
            return;
        }
    }

    static void OnS2CDraugChange(int pid, string sessionId, byte[] data, int size)
    {
        S2CDraug msg = new S2CDraug();
        msg.Parse(data, 0, size);
        // Every handled operation stores the new draug data on the role found by hero reference
        // id, so that role must exist. Attribute lock, unlock, replace and update share one event.
        if (msg.success)
        {
            switch (msg.op)
            {
                case DraugOp.Activate:
                    GetRoleByRefid(msg.roleid).DraugData = msg.draug;
                    if (null != EventOnDraugActivate)
                    {
                        EventOnDraugActivate();
                    }
                    break;
                case DraugOp.Gradeup:
                    GetRoleByRefid(msg.roleid).DraugData = msg.draug;
                    if (null != EventOnDraugGradeup)
                    {
                        EventOnDraugGradeup();
                    }
                    break;
                case DraugOp.Levelup:
                    GetRoleByRefid(msg.roleid).DraugData = msg.draug;
                    if (null != EventOnDraugLevelUp)
                    {
                        EventOnDraugLevelUp();
                    }
                    break;
                case DraugOp.AttrLock:
                case DraugOp.AttrUnLock:
                case DraugOp.Replace:
                case DraugOp.Update:
                    GetRoleByRefid(msg.roleid).DraugData = msg.draug;
                    if (null != EventOnDraugUpdateOrReplace)
                    {
                        EventOnDraugUpdateOrReplace();
                    }
                    break;
            }
        }
    }

    static void OnCDKeyRewards(int pid, string sessionId, byte[] data, int size)
    {
        S2CGenActive msg = new S2CGenActive();
        msg.Parse(data, 0, size);
        // Codes 1 to 6 each show their own notice and stop; code 0 and any other code raise
        // EventGenActive.
        switch (msg.error_code)
        {
            case 0:
                break;
            case 1:
                Global.Instance.SetNotice(Global.GetSysNotice(500223));
                return;
            case 2:
                Global.Instance.SetNotice(Global.GetSysNotice(500224));
                return;
            case 3:
                Global.Instance.SetNotice(Global.GetSysNotice(500225));
                return;
            case 4:
                Global.Instance.SetNotice(Global.GetSysNotice(500226));
                return;
            case 5:
                Global.Instance.SetNotice(Global.GetSysNotice(500227));
                return;
            case 6:
                Global.Instance.SetNotice(Global.GetSysNotice(500228));
                return;
            default:
                break;
        }
        if (null != EventGenActive)
        {
            EventGenActive(msg);
        }
    }

    public static void SendRequestNewBill(string productID, int platform)
    {
        C2SRecharge msg = new C2SRecharge();
        // Operation 1 asks the server for a new bill for the product; the reply comes back in
        // OnS2CRecharge case 1.
        msg.op = 1;
        Debug.Log("request itemid: " + productID);
        Debug.Log("request platform" + platform);
        msg.itemid = productID;
        msg.platform = platform;
        HttpGameNetwork.SendMsg((int)C2SCmd.RECHARGE, msg);
    }

    public static void SendVerifyRecharge(string receipt, int platform)
    {
        C2SRecharge msg = new C2SRecharge();
        // Operation 3 sends the store receipt for checking; the result comes back in OnS2CRecharge
        // case 3.
        msg.op = 3;
        msg.receipt = receipt;
        msg.platform = platform;
        HttpGameNetwork.SendMsg((int)C2SCmd.RECHARGE, msg);
    }

    public static void SendPlayCG()
    {
        C2SPlayCG msg = new C2SPlayCG();
        msg.op = 1;
        HttpGameNetwork.SendMsg((int)C2SCmd.PLAYCG, msg);
    }

    static void OnS2CRecharge(int pid, string sessionId, byte[] data, int size)
    {
        S2CRecharge msg = new S2CRecharge();
        msg.Parse(data, 0, size);
        // Op 1 is the bill reply: on success the product is looked up and payment starts through
        // the platform SDK. Op 3 is the receipt check and raises the success event only with at
        // least one recharge entry. Op 2 is ignored.
        switch (msg.op)
        {
            case 1:
                if (msg.status == RechargeStatus.Sucess)
                {
                    // The bill reply's first recharge entry must exist; an unknown product id
                    // stops the handler without hiding the loading state.
                    RechargeItem item = GetRechargeInfoByID(msg.recharge(0).itemid);
                    if (item == null)
                        return;

                    Debug.Log("Pay CallBack Url = :" + msg.callbackurl);
                    PlatformSDK.CurrentSDK.Pay(item.cost, msg.recharge(0).billmark, msg.callbackurl, PlayerInfo.Instance.Sn.ToString(), 
                            PlayerInfo.Instance.Name, Global.GetLastEnterServer().Id,Global.GetLastEnterServer().Name, msg.recharge(0).receipt);
                    if (RechargePanel.Instance != null)
                    {
                        RechargePanel.Instance.SetLoadingActive(false);
                    }
                }
                else
                {
                    Debug.LogError("Request Bill Failed: " + msg.status);
                    if (RechargePanel.Instance != null)
                    {
                        RechargePanel.Instance.SetLoadingActive(false);
                    }
                }
                break;
            case 2:
                break;
            case 3:
                {
                    // A failed or empty check leaves the loading state as it is and raises no
                    // event.
                    if (msg.status == RechargeStatus.Sucess && msg.recharge_size() != 0)
                    {
                        if (RechargePanel.Instance != null)
                        {
                            RechargePanel.Instance.SetLoadingActive(false);
                        }
                        if (EventOnRechargeSucess != null)
                        {
                            EventOnRechargeSucess(msg);
                        }
                    }
                    break;
                }
        }

    }

    static void OnS2CPlayCG(int pid, string sessionId, byte[] data, int size)
    {
        S2CPlayCG msg = new S2CPlayCG();
        msg.Parse(data, 0, size);
        // The flag is cleared for any reply; the reply's content is not checked.
        Player.PlayCG = false;
        if (EventPlayCGSucess != null)
        {
            EventPlayCGSucess();
        }
    }

    #endregion

    #region 验证手机
    public static void SendVerifyPhoneSucc()
    {
        C2SVerifyPhone msg = new C2SVerifyPhone();
        msg.succ = true;
        // The phone is marked as verified locally before the server answers.
        Player.VerifyPhone = true;
        HttpGameNetwork.SendMsg((int)C2SCmd.VERIFY_PHONE, msg);
    }

    public static void OnVerifyPhoneSucc(int pid, string sessionId, byte[] data, int size)
    {
        S2CVerifyPhone msg = new S2CVerifyPhone();
        msg.Parse(data, 0, size);
        // The reply sets the flag again and shows a fixed system notice; its content is not
        // checked.
        Player.VerifyPhone = true;
        Global.Instance.SetSysNotice(500376);
    }

    #endregion
    public static bool HaveVipDailyReward()
    {
        // A reward is due only for VIP level 1 or higher once the stored next-prize time is
        // earlier than the current server time.
        if (PlayerInfo.Instance.VipLevel > 0 && PlayerInfo.Instance.next_vip_daily_prize_tick < Global.GetServerTime())
        {
            return true;
        }
        return false;
    }
}
