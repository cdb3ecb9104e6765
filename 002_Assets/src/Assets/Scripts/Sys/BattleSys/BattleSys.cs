/*
 * Keeps the client-side state of the current battle in static fields: the map and battle type, the
 * five-slot player team, up to three waves of five-slot enemy teams, and the last fight result.
 * Init must run first, because it creates the wave arrays and registers the network handlers.
 * EnterMap asks the server for a map, and OnMapInfo resets the teams, refills them from the reply
 * and raises EventOnEnterMap. OnFightResult then handles each result: it moves on to the next
 * wave, sends the final teams for verification, or leaves an online PvP match before the result is
 * recorded and broadcast.
 */
using System;
using System.Collections.Generic;
using proto;
using UnityEngine;
using Random = UnityEngine.Random;

public static class BattleSys
{
    /// <summary>
    /// Set only by OnActionSequenceMsg; OnActionSequence raises its event without storing the
    /// message here.
    /// </summary>
    public static S2CActionSequence ActionSequence;

    public static readonly Vector3 NormalPosition = new Vector3(0f, 0f, -2f);
    public static Vector3 CurBattlePosition = NormalPosition;
    /// <summary>
    /// Holds one five-slot array per wave, all created by Init; Reset nulls the slots but keeps the
    /// arrays.
    /// </summary>
    private static List<ClientRole[]> EnemyTeams = new List<ClientRole[]>();
    private static bool BIsMultiWave = false;
    /// <summary>
    /// Indexed by each role's BattleIndex, so slots run 0–4.
    /// </summary>
    private static ClientRole[] PlayerTeams = new ClientRole[5];
    /// <summary>
    /// Zero-based index of the wave being fought. AddWave can push it past the last wave, and
    /// GetNowWave clamps it back into range.
    /// </summary>
    private static int NowWave = 0;
    public static string EnemyName = string.Empty;
    public static int EnemyHeadID = 0;
    public static int EnemyWinTimes = 0;
    public static int EnemyFailedTimes = 0;

    //fignt event
    private static readonly List<FightEvent> FightEvents = new List<FightEvent>();

    /// <summary>
    /// True when the map info marks the opponent as a robot; the enemy name and records are then
    /// made up locally.
    /// </summary>
    public static bool PvPRobot = false;

    public static event Action EventOnContinueFight;

    public static void RaiseOnCountinueFight()
    {
        if (EventOnContinueFight != null)
            EventOnContinueFight();
    }

    //fight result
    public static event Action<S2CFightResult> EventOnFightResult;

    public static void RaiseOnFightResultEvent(S2CFightResult msg)
    {
        if (EventOnFightResult != null)
            EventOnFightResult(msg);
    }
	//map info
    public static event Action<MapReference> EventOnEnterMap;

    private static void RaiseOnEnterMapEvent(MapReference map)
    {
        if (EventOnEnterMap != null)
            EventOnEnterMap(map);
    }

    public static BattleType CurBattleType { get; private set; }
    public static MapReference CurrentMap { get; private set; }

    public static S2CFightResult.Result LastFightResult { get; private set; }

    /// <summary>
    /// Both control values are copied from each fight result message.
    /// </summary>
    public static int NextControlUnitId { get; private set; }
    public static int NextControlTick { get; private set; }

    /// <summary>
    /// Added to a player role's BattleIndex to form its inFightId; IsMyTeamMember only matches when
    /// this prefix ends in 0.
    /// </summary>
    public static int MyTeamPrefix
    {
        get; private set;
    }
    public static int EnemyTeamPrefix
    {
        get; private set;
    }
    public static bool IsHost_
    {
        get; private set;
    }
    public static int BattleScore
    {
        get; private set;
    }

    /// <summary>
    /// Clamps to the last wave so that lookups stay in range: with MAX_WAVE 3, a NowWave of 3 gives
    /// 2.
    /// </summary>
    public static int GetNowWave()
    {
        return NowWave >= MAX_WAVE ? MAX_WAVE -1 : NowWave;
    }

    public static bool IsMultiWave()
    {
        return BIsMultiWave;
    }

    public static void AddWave()
    {
        NowWave++;
    }

    /// <summary>
    /// Returns true when maxWave is reached, when no array exists for the wave, or when the checked
    /// wave has all five slots empty. The checked wave is the current one, or the next one if b is
    /// set. Example: if only the first wave is filled, a win sets NowWave to 1, EnemyTeams[1] is
    /// all null, and the result is true.
    /// </summary>
    public static bool IsLastWave(int maxWave, bool b = false)
    {
        if (NowWave >= maxWave)
        {
            return true;
        }

        // 舰队战最后一波整条舰队都死了，但是maxWave为0的战斗，又不是只有一波，所以用了EnemyTeams.Count进行判断
        if (NowWave >= EnemyTeams.Count)
        {
            return true;
        }

        // 至第一波开始，遍历，如果currentWave有怪，则返回false，
        int currentWave = NowWave;
        if (b)
        {
            currentWave++;
        }
        if (currentWave >= EnemyTeams.Count)
        {
            return true;
        }
        for (int i = 0; i < 5; i++)
        {
            if (EnemyTeams[currentWave][i] != null)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Flattens the waves into one array of MAX_WAVE*5 entries, wave by wave, so wave 1 slot 2
    /// lands at index 7. Empty slots stay null.
    /// </summary>
    public static ClientRole[] GetAllEnemy()
    {
        ClientRole[] EnemyTeams2 = new ClientRole[MAX_WAVE*5];
        int index = 0;
        foreach (var each in EnemyTeams)
        {
            for (int i = 0; i < each.Length; i++)
            {
                EnemyTeams2[index] = each[i];
                index++;

            }
        }
        return EnemyTeams2;
    }
    public static ClientRole GetEnemy(int wave, int index)
    {
        return EnemyTeams[wave][index];
    }

    /// <summary>
    /// Looks only in the wave that GetNowWave returns, so index is a slot 0–4 within that wave.
    /// </summary>
    public static ClientRole GetEnemy(int index)
    {
        return EnemyTeams[GetNowWave()][index];
    }

    public static ClientRole[] GetAllPlayer()
    {
        return PlayerTeams;
    }

    public static ClientRole GetPlayer(int index)
    {
        return PlayerTeams[index];
    }

    /// <summary>
    /// Must run before any map info reply arrives, since Reset and OnMapInfo index into the wave
    /// arrays created here.
    /// </summary>
    public static void Init()
    {
        for(int i = 0; i < MAX_WAVE; ++i)
        {
            ClientRole[] wave = new ClientRole[5];
            EnemyTeams.Add(wave);
        }

        LastFightResult = S2CFightResult.Result.Combating;

        // Map info, fight results and next-round commands arrive both over HTTP and through the
        // PvP service, so those three handlers are registered on both.
        HttpGameNetwork.Register(MessageID.ID_S2CFightResult, OnFightResult);
        HttpGameNetwork.Register(MessageID.ID_S2CMapInfo, OnMapInfo);

        HttpGameNetwork.Register(MessageID.ID_S2CWipeOut, OnWipeOut);
        HttpGameNetwork.Register(MessageID.ID_S2CVerifyFightResult, OnFightVerifyResult);
        HttpGameNetwork.Register(MessageID.ID_S2CActionSequence, OnActionSequence);
        HttpGameNetwork.Register(MessageID.ID_S2CNextRoundCommand, OnNextRoundCommand);

        PvPNetworkService.Instance.Register(MessageID.ID_S2CMapInfo, OnMapInfo);
        PvPNetworkService.Instance.Register(MessageID.ID_S2CFightResult, OnFightResult);
        PvPNetworkService.Instance.Register(MessageID.ID_S2CNextRoundCommand, OnNextRoundCommand);
    }

    public static void EnterMap(int mapid, int param1 = -1, string param2 = null)
    {
        // Negative map ids are dropped. param1 and param2 are sent only when they differ from
        // their defaults of -1 and null, and the reply is handled by OnMapInfo.
        if (mapid < 0) return;

        //向服务器发送进入副本申请
        C2SEnterMap msg = new C2SEnterMap();
        msg.map_id = mapid;
        if(param1 != -1)msg.parm1 = param1;
        if (param2 != null)msg.parm2 = param2;
        HttpGameNetwork.SendMsg(MessageID.ID_C2SEnterMap, msg);
    }

    public static bool StartFight()
    {
        C2SBeginFight msg = new C2SBeginFight();
        // Always sends map id 0 and reports true without waiting for a reply.
        msg.map_id = 0;

        HttpGameNetwork.SendMsg(MessageID.ID_C2SBeginFight, msg);
        return true;
    }

    /// <summary>
    /// Every wave loop reads this at run time, so it sets the waves per battle and the size of
    /// GetAllEnemy.
    /// </summary>
    public static readonly int MAX_WAVE = 3;

    public static void GiveUpPvpFight()
    {
        // Counts the forfeited match as a lost wave, so IsFightWin reports false afterwards.
        AddWave();
        LastFightResult = S2CFightResult.Result.Fail;
    }

    public static List<FightEvent> GetFightEvents()
    {
        return FightEvents;
    }

    public static bool IsFightWin()
    {
        return LastFightResult == S2CFightResult.Result.Win;
    }

    private static void OnMapInfo(int pid, string sessionId, byte[] data, int size)
    {
        // The result is set back to Combating before parsing, so even a rejected request clears
        // the previous result.
        LastFightResult = S2CFightResult.Result.Combating;

        //解析数据
        S2CMapInfo mapInfo = new S2CMapInfo();
        mapInfo.Parse(data, 0, size);

        // These three rejections return before Reset, so the previous map and teams stay in place.
        if (mapInfo.result == S2CMapInfo.Result.InvalidID)
        {
            return;
        }
        else if (mapInfo.result == S2CMapInfo.Result.NotEnoughVigour)
        {
            Global.Instance.SetSysNotice(43);
            return;
        }
        else if (mapInfo.result == S2CMapInfo.Result.NotEnoughCount)
        {
            return;
        }
        Reset();

        //获取副本
        CurrentMap = GlobalConfig.GetMapReference(mapInfo.map_id);

        // Reset has already cleared the teams, but map type 15 returns without setting the battle
        // type or raising EventOnEnterMap.
        if(CurrentMap.map_type == 15)//Treasure Hunt.
        {
            NoviceGuide.Instance.CheckNoviceGuide("Receive", "BoxReward");
            return;
        }
        // Challenge maps keep whatever CurBattlePosition was already set; every other branch that
        // goes on resets it to NormalPosition.
        if (CurrentMap.IsChallenge())
        {
            CurBattleType = BattleType.Challenge;
        }
        else if (CurrentMap.IsAdventure())
        {
            CurBattleType = BattleType.Adventure;
            CurBattlePosition = NormalPosition;
        }
        else if (CurrentMap.IsColosseum())
        {
            Global.Instance.SetSysNotice(500367);
            CurBattleType = BattleType.Colosseum;
            CurBattlePosition = NormalPosition;
        }
        else if (CurrentMap.IsStrongestKing())
        {
            Global.Instance.SetSysNotice(500367);
            CurBattleType = BattleType.StrongestKing;
            CurBattlePosition = NormalPosition;
        }
        else if (CurrentMap.IsAbysm())
        {
			CurBattleType = BattleType.Absysm;
			CurBattlePosition = NormalPosition;
        }
        else if (CurrentMap.IsArena())
        {
            // An arena rejection comes after Reset and after CurrentMap is set, so it leaves the
            // teams empty and fires no enter-map event.
            if (mapInfo.result == S2CMapInfo.Result.AreanFree)
            {
                Global.Instance.SetNotice(Global.GetSysNotice(400105));
                return;
            }
            else if (mapInfo.result == S2CMapInfo.Result.ArenaLowScore)
            {
                Global.Instance.SetNotice(Global.GetSysNotice(400106));
                return;
            }
            CurBattleType = BattleType.Arena;
            CurBattlePosition = NormalPosition;
        }
        else if (CurrentMap.IsFogForest())
        {
            CurBattleType = BattleType.FogForest;
            CurBattlePosition = NormalPosition;
        }
        else
        {
            CurBattleType = BattleType.Normal;
            CurBattlePosition = NormalPosition;
        }
        PvPRobot = mapInfo.vsrobot;
        // For a robot, the win and failure counts are random, and Unity's integer Random.Range
        // excludes its upper bound. EnemyHeadID keeps its previous value.
        if (PvPRobot)
        {
            //Robot.
            EnemyName = Global.Instance.GetRandomName();
            EnemyWinTimes = Random.Range(0, ColosseumSys.FightTimes);
            EnemyFailedTimes = Random.Range(0, ColosseumSys.WinTimes);
        }
        else
        {
            EnemyName = mapInfo.enemy_name;
            EnemyHeadID = mapInfo.enemy_hid;
            EnemyWinTimes = mapInfo.enemywintimes;
            // Failures are derived from the totals: 10 fights with 6 wins gives 4.
            EnemyFailedTimes = mapInfo.enemyfighttimes - mapInfo.enemywintimes;
        }

        //获得阵位前缀
        MyTeamPrefix = mapInfo.my_snprefix;
        EnemyTeamPrefix = mapInfo.enemy_snprefix;
        IsHost_ = mapInfo.is_host;

        // Only the first and second enemy lists decide this, so a third list alone does not make
        // the battle multi-wave.
        BIsMultiWave = (mapInfo.enemy_roles_size() > 0 && mapInfo.enemy_roles_2_size() > 0) ? true : false;

        //初始化自己的队伍
        for (int i = 0; i < mapInfo.player_roles_size(); i++)
        {
            proto.Role role = mapInfo.player_roles(i);
            ClientRole clientRole = new ClientRole();
            clientRole.ReadFromProto(role);
            // Abysm roles take their Hp and Rage from AbysmSys in place of the values in the
            // message.
            if (CurBattleType == BattleType.Absysm)
            {
                clientRole.Hp = AbysmSys.GetRole(role.id).Hp;
                clientRole.Rage = AbysmSys.GetRole(role.id).Rage;
            }
            // With prefix 20 and BattleIndex 3 the id is 23, which IsMyTeamMember and
            // GetRoleByUnitID split back into prefix 20 and slot 3.
            clientRole.inFightId = clientRole.BattleIndex + mapInfo.my_snprefix;
            // BattleIndex is used directly as the slot, so it must be 0–4.
            PlayerTeams[clientRole.BattleIndex] = clientRole;
        }

        //初始化敌方的队伍
        for (int i = 0; i < mapInfo.enemy_roles_size(); i++)
        {
            proto.Role role = mapInfo.enemy_roles(i);
            ClientRole clientRole = new ClientRole();
            clientRole.ReadFromProto(role);
            clientRole.inFightId = mapInfo.enemy_snprefix + clientRole.BattleIndex;
            // Each enemy list fills its own wave array, slotted by BattleIndex, and all waves
            // share the same enemy prefix.
            EnemyTeams[0][clientRole.BattleIndex] = clientRole;
        }
        for (int i = 0; i < mapInfo.enemy_roles_2_size(); i++)
        {
            proto.Role role = mapInfo.enemy_roles_2(i);
            ClientRole clientRole = new ClientRole();
            clientRole.ReadFromProto(role);
            clientRole.inFightId = mapInfo.enemy_snprefix + clientRole.BattleIndex;
            EnemyTeams[1][clientRole.BattleIndex] = clientRole;
        }
        for (int i = 0; i < mapInfo.enemy_roles_3_size(); i++)
        {
            proto.Role role = mapInfo.enemy_roles_3(i);
            ClientRole clientRole = new ClientRole();
            clientRole.ReadFromProto(role);
            clientRole.inFightId = mapInfo.enemy_snprefix + clientRole.BattleIndex;
            EnemyTeams[2][clientRole.BattleIndex] = clientRole;
        }

        //触发;地图进入事件
        RaiseOnEnterMapEvent(CurrentMap);
    }

    private static void OnFightResult(int pid, string sessionId, byte[] data, int size)
    {
        S2CFightResult fightResult = new S2CFightResult();
        fightResult.Parse(data, 0, size);
        OnFightResult(fightResult);
    }

    /// <summary>
    /// Stores the result first. For Win or Fail outside online PvP, it continues to the next wave
    /// or finishes, and both paths return before AnalyzeBattle and EventOnFightResult. Online PvP
    /// endings and all other results fall through to record the events and raise the event.
    /// </summary>
    public static void OnFightResult(S2CFightResult msg)
    {
        LastFightResult = msg.result;
        NextControlUnitId = msg.control_unitid;
        NextControlTick = msg.control_tick;

        if (msg.result == S2CFightResult.Result.Win || msg.result == S2CFightResult.Result.Fail)
        {
            C2SVerifyFightResult verifyMsg = new C2SVerifyFightResult();

            if (!IsOnLinePVP())
            {
                bool isContinueFight = false;
                if (msg.result == S2CFightResult.Result.Win)
                {
                    // A win moves on one wave, and the fight continues while the new wave has
                    // enemies. With MAX_WAVE 3, winning wave 0 sets NowWave to 1; if EnemyTeams[1]
                    // holds any role, IsLastWave is false and EventOnContinueFight fires in place
                    // of verification.
                    AddWave();
                    isContinueFight = !BattleSys.IsLastWave(MAX_WAVE);
                }

                if (!isContinueFight)
                {
                    // The cast converts by numeric value, so the two Result enums must share their
                    // numbering.
                    verifyMsg.result = (C2SVerifyFightResult.Result)msg.result;
                    // Null slots are skipped, so only roles that are present get sent.
                    foreach(var each in FightService.Instance.MyTeam.Roles)
                    {
                        if (each == null) continue;
                        verifyMsg.add_myteam(each.SyncToProto());
                    }

                    foreach (var each in FightService.Instance.EnemyTeam.Roles)
                    {
                        if (each == null) continue;
                        verifyMsg.add_enemyteam(each.SyncToProto());
                    }

                    // When the fight needs no record, the finish screen shows at once rather than
                    // after OnFightVerifyResult.
                    if (FightService.Instance.NeedRecordFight())
                        HttpGameNetwork.SendMsg(MessageID.ID_C2SVerifyFightResult, verifyMsg);
                    else
                        DungeonSceneDisplay.Instance.ShowBattleFinishedInfo();
                }
                else
                    RaiseOnCountinueFight();
                return;
            }
            else if (IsOnLinePVP())
            {
                if (msg.has_enemy_giveup() && msg.enemy_giveup)
                    Global.Instance.SetNotice(Global.GetSysNotice(400109));
                PVPManager.Instance.LoginOutPVP();
            }
        }
        
        AnalyzeBattle(msg);
        RaiseOnFightResultEvent(msg);
    }

    private static void AnalyzeBattle(S2CFightResult msg)
    {
        // Replaces the events rather than appending to them. GetFightEvents returns this same list
        // instance, so callers see the new events.
        FightEvents.Clear();
        for(int i = 0; i < msg.events_size(); i++)
        {
            FightEvents.Add(msg.events(i));
        }
    }

    public static void WipeOut(int mapId = -1)
    {
        C2SWipeOut msg = new C2SWipeOut();
        msg.map_id = mapId;
        // The default of -1 sends map_id -1 and sets vipcheck.
        if (mapId == -1) msg.vipcheck = true;
        
        HttpGameNetwork.SendMsg(MessageID.ID_C2SWipeOut, msg);
    }

    public static event Action<S2CWipeOut> EventOnWipeOut;

    private static void OnWipeOut(int pid, string sessionId, byte[] data, int size)
    {
        S2CWipeOut msg = new S2CWipeOut();
        msg.Parse(data, 0, size);

        // A failed wipe-out shows the server's message but still raises EventOnWipeOut, so
        // listeners must check success themselves.
        if(!msg.success)
        {
            Global.Instance.SetNotice(msg.err_msg);
        }

        if (EventOnWipeOut != null)
            EventOnWipeOut(msg);
    }

    private static void OnFightVerifyResult(int pid, string sessionID, byte[] data, int size)
    {
        S2CVerifyFightResult msg = new S2CVerifyFightResult();
        msg.Parse(data, 0, size);
        // Runs once the server answers the verification sent from OnFightResult; the score is
        // stored before the finish screen is shown.
        BattleScore = msg.score;
        Global.Instance.CheckWaitOpenMap(CurrentMap);
        DungeonSceneDisplay.Instance.ShowBattleFinishedInfo();
    }

    public static event Action<S2CActionSequence> EventOnActionSequence;
    
    private static void OnActionSequence(int pid, string sessionID, byte[] data, int size)
    {
        S2CActionSequence msg = new S2CActionSequence();
        msg.Parse(data, 0, size);
        if (EventOnActionSequence != null)
            EventOnActionSequence(msg);
    }

    private static void OnNextRoundCommand(int pid, string sessionid, byte[] data, int size)
    {
        S2CNextRoundCommand command = new S2CNextRoundCommand();
        command.Parse(data, 0, size);
        // Server commands go straight to the local FightService, bypassing the PvP routing in
        // ToNextRound.
        FightService.Instance.ToNextRound(command.unitid, command.skillid);
    }

    public static void OnActionSequenceMsg(S2CActionSequence msg)
    {
        ActionSequence = msg;
    }

    private static void Reset()
    {
        // Clears the wave counter, map, events and every slot, but keeps the wave arrays.
        // CurBattleType, PvPRobot and the enemy name and records are left as they were.
        BIsMultiWave = false;
        NowWave = 0;

        CurrentMap = null;

        FightEvents.Clear();

        for (int i = 0; i < 5; i++)
        {
            PlayerTeams[i] = null;
        }

        // Enemy.
        for (int wave = 0; wave < MAX_WAVE; ++wave)
        {
            for (int i = 0; i < 5; i++)
            {
                EnemyTeams[wave][i] = null;
            }
        }

        if (PlayerInfo.Instance.MapAward != null)
            PlayerInfo.Instance.MapAward.Clear();
    }

    public static bool IsMyTeamMember(int id)
    {
        // Drops the last digit and compares: 23 - 3 = 20 matches a prefix of 20.
        if (id - id % 10 == MyTeamPrefix) return true;
        return false;
    }

    public static ClientRole GetRoleByUnitID(int unitid)
    {
        // The last digit is the slot, and enemy ids are looked up in the current wave only.
        if (IsMyTeamMember(unitid))
        {
            return PlayerTeams[unitid % 10];
        }
        else
        {
            return EnemyTeams[GetNowWave()][unitid % 10];
        }
    }

    public static void ToNextRound(int fightid = -1, int skill = 0)
    {
        // Online PvP commands go to the PvP manager; all other battles advance locally.
        if (IsOnLinePVP())
        {
            PVPManager.Instance.SendCommand(fightid, skill);
        }
        else
        {
            FightService.Instance.ToNextRound(fightid, skill);

        }
    }

    public static bool IsThiefMap()
    {
        // Scans every wave, skipping empty slots, and stops at the first enemy whose occupation is
        // 7.
        for(int wave = 0; wave < EnemyTeams.Count; ++wave)
        {
            var WaveDatas = EnemyTeams[wave];
            for(int i = 0; i < WaveDatas.Length; ++i)
            {
                if (WaveDatas[i] == null)
                    continue;

                if (WaveDatas[i].Reference.occupation == 7)
                    return true;
            }
        }
        return false;
    }

    public static bool IsExplosion(ClientSkill skill)
    {
        return skill.Reference.skill_type == (int)SkillType.SK_EXPLODE;
    }

    public static bool IsTerroristMap()
    {
        // True as soon as any enemy in any wave has a skill of the explode type.
        foreach (var WaveDatas in EnemyTeams)
        {
            for (int i = 0; i < WaveDatas.Length; ++i)
            {
                if (WaveDatas[i] == null)
                    continue;

                foreach (var skill in WaveDatas[i].Skills)
                {
                    if (IsExplosion(skill))
                        return true;
                }
            }
        }
        return false;
    }

    public static bool IsOnLinePVP()
    {
        // Only Colosseum and StrongestKing count as online PvP, and the overload below applies the
        // same test to a given type.
        return BattleSys.CurBattleType == BattleType.Colosseum ||
            BattleSys.CurBattleType == BattleType.StrongestKing;
    }

    public static bool IsOnLinePVP(BattleType type)
    {
        return type == BattleType.Colosseum
                || type == BattleType.StrongestKing;
    }
}
