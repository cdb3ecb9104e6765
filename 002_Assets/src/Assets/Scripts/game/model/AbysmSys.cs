/*
 * Keeps the client-side state of the Abysm mode in static fields: section states, the locked
 * section, reset counters, coin, store items and two role tables. RolesInfo holds per-role proto
 * records (hp rate, rage, battle slot). Roles and BattleRoles hold ClientRole copies that
 * UpdateRole rebuilds from those records. OnPlayerAbysm has to run before the other members
 * because its call to Init creates the collections. RegisterMsg hooks two server handlers that
 * then patch sections and roles as responses arrive. Slot edits write both the proto record and
 * the ClientRole, then raise PlayerSys battle index events.
 */
using System.Collections.Generic;
using proto;
using UnityEngine;
using System;

public static class AbysmSys
{
    /// <summary>
    /// Message ids used with HttpGameNetwork: one request id for section operations and the two
    /// response ids handled below.
    /// </summary>
    const int AbysmStateSendId = 226;
    const int AbysmStateRecvId = 227;
    const int AbysmRolesRecvId = 181;
    /// <summary>
    /// Function id passed to PlayerSys.RaiseBattleIndexChangedEvent to mark the change as belonging
    /// to the Abysm team.
    /// </summary>
    const int AbysmTeamFunctionId = 2;
    const int MaxBattleNum = 5;
    const int NotInBattle = -1;
    /// <summary>
    /// Upper bound for hppercent: UpdateRoleInfo clamps larger values to it, and a role reset sets
    /// every role to it.
    /// </summary>
    const int FullHpRate = 10000;
    /// <summary>
    /// Op codes compared against S2CAbysmRoles.op in OnS2CAbysmRoles.
    /// </summary>
    const int RolesOpReset = 2;
    const int RolesOpNew = 3;
    const int RolesOpRestore = 4;

    public static int SectionNum;
    public static int ResetTimes;
    public static Dictionary<int, proto.AbysmSectionState> SectionStateList;
    /// <summary>
    /// -1 means no section is locked; it is set from a section whose state is 2 or from an
    /// Op_Choose response.
    /// </summary>
    public static int LockSectionId = -1;
    /// <summary>
    /// Indexed by battle slot 0..MaxBattleNum-1; a null entry is an empty slot.
    /// </summary>
    public static ClientRole[] BattleRoles;
    public static Dictionary<int, proto.RefsRole> RolesInfo;
    /// <summary>
    /// Keyed by refid; each value is a clone of the player's role overlaid with the Abysm hp, rage
    /// and slot.
    /// </summary>
    public static Dictionary<int, ClientRole> Roles;
    public static int AbysmCoin = 0;
    public static StoreItem[] StoreItems = null;
    public static int StoreResetTimes;

    public static event Action OnResetEvent;
    public static event Action EventOnChoice;
    public static event Action EventOnFirstAward;

    public static void RegisterMsg()
    {
        HttpGameNetwork.Register(AbysmStateRecvId, OnS2CAbysmState);
        HttpGameNetwork.Register(AbysmRolesRecvId, OnS2CAbysmRoles);
    }

    /// <summary>
    /// Allocates fresh collections and clears the lock; until it runs the collections are null.
    /// </summary>
    static void Init()
    {
        SectionStateList = new Dictionary<int, AbysmSectionState>();
        // The literal 5 has to match MaxBattleNum, which GetBattleRole and RemoveBattleRole use as
        // their bound.
        BattleRoles = new ClientRole[5];
        RolesInfo = new Dictionary<int, RefsRole>();
        Roles = new Dictionary<int, ClientRole>();
        LockSectionId = -1;
    }

    public static void OnPlayerAbysm(Player msg)
    {
        Init();
        AbysmCoin = (int)msg.abysmpoint;
        ResetTimes = msg.abysmresettimes;
        StoreResetTimes = msg.abysmstoreresettimes;
        SectionNum = msg.abysmsectionstates_size();
        for (int i = 0; i < msg.abysmsectionstates_size(); i++)
        {
            // Dictionary.Add throws if the message repeats a section refid.
            SectionStateList.Add(msg.abysmsectionstates(i).refid, msg.abysmsectionstates(i));
            // If several sections have state 2, the last one in message order becomes
            // LockSectionId.
            if (msg.abysmsectionstates(i).state == 2)
            {
                LockSectionId = msg.abysmsectionstates(i).refid;
            }
        }

        for (int i = 0; i < msg.abysmroles_size(); i++)
        {
            var aRole = msg.abysmroles(i);
            // Only the proto records are stored here; the ClientRoles are built afterwards in one
            // pass by UpdateAbysmRoles.
            UpdateRoleInfo(aRole);
        }

        UpdateAbysmRoles();
        // Each item is stored at its own index, so the indices have to lie in 0..count-1 or the
        // assignment throws IndexOutOfRangeException.
        StoreItems = new StoreItem[msg.abysmitems_size()];
        for (int i = 0; i < msg.abysmitems_size(); i++)
        {
            var item = msg.abysmitems(i);
            var sItem = new StoreItem();
            sItem.item_table_id = item.item_table_id;
            sItem.index = item.index;
            sItem.can_buy = item.can_buy;
            StoreItems[item.index] = sItem;
        }
    }

    public static ClientRole GetRole(int refid)
    {
        // Returns null for an unknown refid instead of throwing.
        if (Roles.ContainsKey(refid))
        {
            return Roles[refid];
        }

        return null;
    }

    public static proto.RefsRole GetRoleInfo(int refid)
    {
        if (RolesInfo.ContainsKey(refid))
        {
            return RolesInfo[refid];
        }

        return null;
    }

    public static ClientRole GetBattleRole(int battleIndex)
    {
        // Any index outside 0..4, including NotInBattle, yields null.
        if (0 <= battleIndex && battleIndex < MaxBattleNum)
        {
            return BattleRoles[battleIndex];
        }

        return null;
    }

    public static void OnSetAbysmBattleIndex(int refid, int newIndex)
    {
        // Moves a role into slot newIndex, or out of the team when newIndex is -1, and swaps it
        // with any occupant. Example: A at slot 1, B at slot 3, call (A, 3): slots 1 and 3 are
        // cleared, B gets index 1 and slot 1, and A gets index 3 and slot 3. If A was not on the
        // team, B gets -1 and leaves.
        var role = GetRole(refid);
        var info = GetRoleInfo(refid);
        // When the role is being removed there is no target slot, so no occupant is looked up.
        var oldrole = newIndex == NotInBattle ? null : GetBattleRole(newIndex);
        var oldinfo = oldrole == null ? null : GetRoleInfo(oldrole.Id);

        // The refid must exist in Roles and RolesInfo; the lookups return null otherwise and this
        // dereference would throw.
        int oldIndex = role.BattleIndex;
        if (oldIndex != NotInBattle)
        {
            // Both slots are cleared before anything is written back, so that no stale reference
            // survives the swap.
            BattleRoles[oldIndex] = null;
        }
        if (newIndex != NotInBattle)
        {
            BattleRoles[newIndex] = null;
        }
        if (oldrole != null)
        {
            oldrole.BattleIndex = oldIndex;
            // The proto record is updated along with the ClientRole, so a later UpdateAbysmRoles
            // rebuild keeps the new positions.
            oldinfo.battleindex = oldIndex;
            if (oldIndex != NotInBattle)
            {
                BattleRoles[oldIndex] = oldrole;
            }
        }

        role.BattleIndex = newIndex;
        info.battleindex = newIndex;
        if (newIndex != NotInBattle)
        {
            BattleRoles[newIndex] = role;
        }

        // RoleIndex equals the refid because UpdateRole assigns it that way.
        PlayerSys.RaiseBattleIndexChangedEvent(AbysmTeamFunctionId, role.RoleIndex, oldIndex, role.BattleIndex);
    }

    /// <summary>
    /// 修改所有阵型信息
    /// </summary>
    /// <param name="msg">服务器发送的消息包</param>
    public static void OnSetAbysmBattleIndexAll(S2CSetBattleIndex msg)
    {
        //清除老阵容
        for (int i = 0; i < BattleRoles.Length; i++)
        {
            // Only the slot array is cleared here; UpdateAbysmRoles at the end refills it from the
            // new battleindex values.
            BattleRoles[i] = null;
        }
        //清理角色阵形
        foreach (var kv in RolesInfo)
        {
            if (kv.Value == null)
            {
                continue;
            }

            // Every role defaults to off-team, then takes the key of any pair whose value is its
            // refid; pairs map slot to refid.
            kv.Value.battleindex = -1;
            //设置新的角色阵形
            for (int j = 0; j < msg.roles_size(); j++)
            {
                if (kv.Value.refid == msg.roles(j).value)
                {
                    kv.Value.battleindex = msg.roles(j).key;
                }
            }
        }

        UpdateAbysmRoles();
        PlayerSys.RaiseBattleIndxAllChangedEvent();
    }


    /// <summary>
    /// Rebuilds every ClientRole from RolesInfo. It does not clear BattleRoles, so callers clear or
    /// remove slots first when positions have changed.
    /// </summary>
    public static void UpdateAbysmRoles()
    {
        foreach (var ar in RolesInfo)
        {
            UpdateRole(ar.Value);
        }
    }

    /// <summary>
    /// Clones the player's role with this refid, overlays rage, hp and slot, replaces the entry in
    /// Roles, and places the clone in BattleRoles when it is on the team.
    /// </summary>
    static void UpdateRole(RefsRole ar)
    {
        var origin = PlayerSys.GetRoleByRefid(ar.refid);
        ClientRole r = ClientRole.Clone(origin);
        r.RoleIndex = ar.refid;
        r.Rage = ar.rage;
        // Caps hp at MaxHp, so a rate above full never gives more than full health.
        if (Utility.GetValueByRate(r.MaxHp, ar.hppercent) > r.MaxHp)
        {
            r.Hp = r.MaxHp;
        }
        else
            r.Hp = Utility.GetValueByRate(r.MaxHp, ar.hppercent);
        r.BattleIndex = ar.battleindex;
        Roles[ar.refid] = r;
        if (r.IsOnBattle())
        {
            BattleRoles[r.BattleIndex] = r;
        }
    }

    /// <summary>
    /// Stores a new proto object rather than the incoming one, so later edits to RolesInfo entries
    /// do not write into the message. Example: hppercent 12000 becomes 10000, and 7500 is kept.
    /// </summary>
    static void UpdateRoleInfo(proto.RefsRole ar)
    {
        proto.RefsRole role = new proto.RefsRole();
        role.refid = ar.refid;
        if (ar.hppercent > FullHpRate)
        {
            role.hppercent = FullHpRate;
        }
        else
        {
            role.hppercent = ar.hppercent;
        }
        role.rage = ar.rage;
        role.battleindex = ar.battleindex;

        // The indexer overwrites an existing refid, unlike Dictionary.Add.
        RolesInfo[role.refid] = role;
    }

    /// <summary>
    /// 设置所有阵型角色及其信息
    /// 同角色信息服务器同步保持
    /// 用于本地化阵形信息
    /// </summary>
    public static void UpdateAbysmTeams()
    {
        // The values are copied to an array first because UpdateRoleInfo writes back into
        // RolesInfo, which must not change while its own Values are being enumerated.
        proto.RefsRole[] abysmRoles = new proto.RefsRole[RolesInfo.Count];
        RolesInfo.Values.CopyTo(abysmRoles, 0);
        foreach (var role in abysmRoles)
        {
            UpdateRoleInfo(role);
        }
        UpdateAbysmRoles();
    }


    /// <summary>
    /// Only sends the request; LockSectionId changes when the Op_Choose response reaches
    /// OnS2CAbysmState.
    /// </summary>
    public static void SendLockIndex(int sectionId)
    {
        C2SAbysmState msg = new C2SAbysmState();
        msg.op = AbysmState.Op_Choose;
        msg.section = sectionId;
        HttpGameNetwork.SendMsg(AbysmStateSendId, msg);
    }


    public static void SendGetFirstAward(int sectionId)
    {
        C2SAbysmState msg = new C2SAbysmState();
        msg.op = AbysmState.Op_GetFirstAward;
        msg.section = sectionId;
        HttpGameNetwork.SendMsg(AbysmStateSendId, msg);
    }

    /// <summary>
    /// Applies a successful section response by op; failed responses are ignored entirely. Op_List
    /// replaces all sections and clears the lock without re-deriving it. Op_New and Op_Update both
    /// insert or overwrite. Op_Choose and Op_GetFirstAward index by resp.section, which must
    /// already be present or KeyNotFoundException is thrown.
    /// </summary>
    static void OnS2CAbysmState(int pid, string sessionId, byte[] data, int size)
    {
        var resp = new S2CAbysmState();
        resp.Parse(data, 0, size);
        if (resp.success)
        {
            switch (resp.op)
            {
                case AbysmState.Op_List:
                    SectionStateList.Clear();
                    LockSectionId = -1;
                    for (int i = 0; i < resp.states_size(); i++)
                    {
                        SectionStateList.Add(resp.states(i).refid, resp.states(i));
                    }
                    break;
                case AbysmState.Op_New:
                    for (int i = 0; i < resp.states_size(); i++)
                    {
                        if (SectionStateList.ContainsKey(resp.states(i).refid))
                        {
                            SectionStateList[resp.states(i).refid] = resp.states(i);
                        }
                        else
                        {
                            SectionStateList.Add(resp.states(i).refid, resp.states(i));
                        }
                    }
                    break;
                case AbysmState.Op_Update:
                    for (int i = 0; i < resp.states_size(); i++)
                    {
                        SectionStateList[resp.states(i).refid] = resp.states(i);
                    }
                    break;

                case AbysmState.Op_Choose:
                    SectionStateList[resp.section].state = 2;
                    LockSectionId = resp.section;
                    if (EventOnChoice != null)
                    {
                        EventOnChoice();
                    }
                    break;

                case AbysmState.Op_GetFirstAward:
                    Global.PlayUISound("receive", Vector3.zero, false);
                    SectionStateList[resp.section].firstaward = true;
                    if (EventOnFirstAward != null)
                    {
                        EventOnFirstAward();
                    }
                    break;
            }

            // Recomputed after every successful op, because Op_List, Op_New and Op_Update can
            // change the count.
            SectionNum = SectionStateList.Count;
        }

    }

    /// <summary>
    /// 响应服务端消息
    /// </summary>
    static void OnS2CAbysmRoles(int pid, string sessionId, byte[] data, int size)
    {
        // No success flag is checked here, and op values other than the three constants are
        // ignored.
        var resp = new S2CAbysmRoles();
        resp.Parse(data, 0, size);
        switch (resp.op)
        {
            case RolesOpNew:
            case RolesOpRestore:
                UpdateAllRoles(resp);
                break;

            case RolesOpReset:
                UpdateAllRoles(resp);
                // The reset first applies the listed roles, then returns every known role to full
                // hp, zero rage and off-team, and rebuilds its ClientRole.
                foreach (var kv in RolesInfo)
                {
                    kv.Value.hppercent = FullHpRate;
                    kv.Value.rage = 0;
                    kv.Value.battleindex = NotInBattle;
                    // Only the fields of the stored objects are edited, not the dictionary, so
                    // enumerating RolesInfo stays valid; UpdateRole writes to Roles.
                    RemoveBattleRole(kv.Value.refid);
                    UpdateRole(kv.Value);
                }
                break;
        }
    }

    /// <summary>
    /// For each listed role this stores the clamped record, drops the role from its old slot, and
    /// rebuilds the ClientRole from the raw message role; UpdateRole caps hp at MaxHp anyway.
    /// </summary>
    static void UpdateAllRoles(S2CAbysmRoles msg)
    {
        for (int i = 0; i < msg.roles_size(); i++)
        {
            var aRole = msg.roles(i);
            UpdateRoleInfo(aRole);
            // Removal comes first so that a role whose slot changed or that left the team does not
            // stay in its old slot.
            RemoveBattleRole(aRole.refid);
            UpdateRole(aRole);
        }
    }

    /// <summary>
    /// Clears the first slot whose role Id matches and stops there.
    /// </summary>
    static void RemoveBattleRole(int refid)
    {
        for (int j = 0; j < MaxBattleNum; j++)
        {
            var r = BattleRoles[j];
            if (r != null && r.Id == refid)
            {
                BattleRoles[j] = null;
                return;
            }
        }
    }


    public static MapReference GetMaprefBySectionIdAndDefficult(int sectionId, int index)
    {
        foreach (var maprefs in GlobalConfig.GetAbysmMapReferences())
        {
            // Example: index 0 matches a config entry with index 1. When nothing matches, the
            // method returns null.
            if (maprefs.section == sectionId && maprefs.index == index + 1)//地图关卡难度必须是1/2/3//index已经自加了所以加1
            {
                return maprefs;
            }
        }

        return null;
    }

    /// <summary>
    /// Checks the bits from highest to lowest. Example: finishstate 5 (bits 4 and 1) gives 3,
    /// finishstate 3 gives 2, and finishstate 0 gives 0.
    /// </summary>
    public static int GetMaxStars(AbysmHoldState holdState)
    {
        if ((holdState.finishstate & 4) > 0)
        {
            return 3;
        }

        if ((holdState.finishstate & 2) > 0)
        {
            return 2;
        }

        if ((holdState.finishstate & 1) > 0)
        {
            return 1;
        }

        return 0;
    }

    public static int GetIndexFromSectionId(int sectionID)
    {
        return GlobalConfig.GetSectionReference(sectionID).section_index;
    }

    public static string GetBossIconByMonsterMapId(int monsterMapId)
    {
        var mapMonster = GlobalConfig.GetMapMonsterReference(monsterMapId);
        string bossIcon = string.Empty;
        // The first of positions 1..5 that has a nonzero role id and its boss flag set wins; if
        // none does, an empty string is logged and returned.
        if (mapMonster.pos1 != 0 && mapMonster.boss1)
        {
            bossIcon = GlobalConfig.GetRoleReference(mapMonster.pos1).icon_res;
        }
        else if (mapMonster.pos2 != 0 && mapMonster.boss2)
        {
            bossIcon = GlobalConfig.GetRoleReference(mapMonster.pos2).icon_res;
        }
        else if (mapMonster.pos3 != 0 && mapMonster.boss3)
        {
            bossIcon = GlobalConfig.GetRoleReference(mapMonster.pos3).icon_res;
        }
        else if (mapMonster.pos4 != 0 && mapMonster.boss4)
        {
            bossIcon = GlobalConfig.GetRoleReference(mapMonster.pos4).icon_res;
        }
        else if (mapMonster.pos5 != 0 && mapMonster.boss5)
        {
            bossIcon = GlobalConfig.GetRoleReference(mapMonster.pos5).icon_res;
        }
        if (bossIcon == string.Empty)
        {
            Debug.Log("Can't find who is the Boss");
        }

        return bossIcon;
    }

    /// <summary>
    /// Copies the hold states of one section and orders them by their config section_index; an
    /// unknown section yields an empty list.
    /// </summary>
    public static List<AbysmHoldState> Sort(int sectionId)
    {
        List<AbysmHoldState> sortedList = new List<AbysmHoldState>();
        if (SectionStateList.ContainsKey(sectionId))
        {
            var ss = SectionStateList[sectionId];
            for (int j = 0; j < ss.holdstates_size(); j++)
            {
                sortedList.Add(ss.holdstates(j));
            }
            sortedList.Sort(new AbysmListItemInMainCompare());
        }


        return sortedList;
    }

}

/// <summary>
/// Orders hold states by the section_index of the config entry for each refid, with nulls last.
/// Ties return 0, and List.Sort is not stable, so equal entries may appear in any order.
/// </summary>
public class AbysmListItemInMainCompare : IComparer<proto.AbysmHoldState>
{
    public int Compare(proto.AbysmHoldState state1, proto.AbysmHoldState state2)
    {
        if (null == state1)
        {
            return 1;
        }
        else if (null == state2)
        {
            return -1;
        }

        proto.SectionReference SectionReference1 = GlobalConfig.GetSectionReference(state1.refid);
        proto.SectionReference SectionReference2 = GlobalConfig.GetSectionReference(state2.refid);
        if (SectionReference1.section_index < SectionReference2.section_index)
        {
            return -1;
        }
        else if (SectionReference1.section_index > SectionReference2.section_index)
        {
            return 1;
        }

        return 0;
    }
}
