/*
 * Keeps the client's quest state in two forms: a 256-byte bitmask of submitted quests and a
 * dictionary of active quests keyed by id. Server packets for accept, submit, remove and update
 * are parsed in the handlers and passed to SetQuest, which merges them into the dictionary. For
 * conditions the client can check itself, such as level, role count, upgrades, stars and
 * equipment, SetQuest ignores the packet's progress and recomputes it from PlayerSys. The getters
 * split the dictionary into main, everyday and strongest-king lists for display. Init must run
 * before any other member, because until then both Quests and QuestMask are null.
 */
using System;
using UnityEngine;
using proto;
using System.Collections.Generic;
using System.Linq;


public static class QuestSys
{
    /// <summary>
    /// Bit n-1 marks quest n as submitted: quest 1 is bit 0 of byte 0, and quest 10 is bit 1 of
    /// byte 1. 256 bytes cover ids 1 to 2048.
    /// </summary>
    static byte[] QuestMask;

    /// <summary>
    /// Active quests by id; every write goes through SetQuest, and every delete through Remove.
    /// </summary>
    static Dictionary<int, ClientQuest> Quests;

    /// <summary>
    /// Allocates empty state and registers the four server handlers. It must run before any packet
    /// arrives or any getter is called.
    /// </summary>
    public static void Init()
    {
        QuestMask = new byte[256];
        Quests = new Dictionary<int, ClientQuest>();
        HttpGameNetwork.Register((int)C2SProtoId.L2CAcceptQuestPID, new PackHandle(OnAccept));
        HttpGameNetwork.Register((int)C2SProtoId.L2CSubmitQuestPID, new PackHandle(OnSubmit));
        HttpGameNetwork.Register((int)C2SProtoId.L2CRemoveQuestPID, new PackHandle(OnRemove));
        HttpGameNetwork.Register((int)C2SProtoId.L2CUpdateQuestPID, new PackHandle(OnUpdateQuest));
    }

    /// <summary>
    /// Replaces the submitted-quest mask from server data and also clears the active quest
    /// dictionary. src must be at most 256 bytes; bytes past src.Length stay zero.
    /// </summary>
    public static void UpdateQuestMask(byte[] src)
    {
        QuestMask = new byte[256];
        Quests = new Dictionary<int, ClientQuest>();
        for(int i = 0; i < src.Length; i++)
            QuestMask[i] = src[i];
    }

    /// <summary>
    /// Returns -1 for a quest not in the dictionary, which callers can tell apart from real
    /// progress 0.
    /// </summary>
    public static int GetQuestProgress(int id)
    {
        if (Quests.ContainsKey(id))
            return Quests[id].Progress;

        return -1;
    }

    public static List<ClientQuest> GetAllQuests()
    {
        return Quests.Values.ToList();
    }

    /// <summary>
    /// Main quests are those whose quest_type is 3.
    /// </summary>
    public static List<ClientQuest> GetMainQuests()
    {
        List<ClientQuest> list = new List<ClientQuest>();
        foreach (var item in Quests)
        {
            if(item.Value != null)
            {
                if(item.Value.Reference.quest_type == 3)
                {
                    list.Add(item.Value);
                }
            }
        }

        return list;
    }


    /// <summary>
    /// Everyday quests are types 0 and 1, minus strongest-king quests, which have their own list.
    /// Two conditions are also filtered by time.
    /// </summary>
    public static List<ClientQuest> GetEverydayQuests()
    {
        List<ClientQuest> list = new List<ClientQuest>();
        foreach (var item in Quests)
        {
            if (item.Value != null && (item.Value.Reference.quest_type == 0 || item.Value.Reference.quest_type == 1))
            {
                if (item.Value.Reference.condition != (int)QuestCondition.StrongestKingWin)
                {
                    // LearningComplete quests show only while the server hour is within [param1,
                    // param2). With param1 12 and param2 14 the quest is listed from 12:00 through
                    // 13:59.
                    if (item.Value.Reference.condition == (int)QuestCondition.LearningComplete)
                    {
                        DateTime now = Global.GetServerTime();
                        QuestReference qr = GlobalConfig.GetQuestReference(item.Value.Id);
                        if(now.Hour >= qr.param1 && now.Hour < qr.param2)
                        {
                            list.Add(item.Value);
                        }
                    }
                    else if(item.Value.Reference.condition == (int)QuestCondition.Card)
                    {
                        bool isCanQuest = Global.GetServerTime().Ticks < PlayerSys.GetMonthCardExpireTime().Ticks;
                        if(isCanQuest)
                        {
                            list.Add(item.Value);
                        }
                    }
                    else
                    {
                        list.Add(item.Value);
                    }
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Besides filtering, this overwrites each matching quest's Progress with the current
    /// StrongestKingSys.Points, and sets Finish once the points reach param2. Calling it therefore
    /// refreshes the stored quests as a side effect.
    /// </summary>
    public static List<ClientQuest> GetStrongestKingQuests()
    {
        List<ClientQuest> list = new List<ClientQuest>();
        foreach (var item in Quests)
        {
            if (item.Value != null && item.Value.Reference.condition == (int)QuestCondition.StrongestKingWin)
            {
                item.Value.Progress = StrongestKingSys.Points;
                item.Value.Finish = item.Value.Progress >= item.Value.Reference.param2;
                list.Add(item.Value);
            }
        }

        return list;
    }

    /// <summary>
    /// False both for an unfinished quest and for an id not in the dictionary.
    /// </summary>
    public static bool IsFinish(int id)
    {
        if (Quests.ContainsKey(id))
            return Quests[id].Finish;

        return false;
    }



    public static void UpdateQuest(Quest msg)
    {
        SetQuest(msg, null, null, null);
    }

    /// <summary>
    /// Recomputes every stored quest from current player data, for example after a level or roster
    /// change. ToArray takes a snapshot first so that SetQuest can write to Quests while the loop
    /// runs.
    /// </summary>
    public static void OnUpdateRoleQuest()
    {
        foreach (var item in Quests.Values.ToArray())
        {
            SetQuest(null, null, null, item);
        }
    }

    /// <summary>
    /// Exactly one of the four arguments is expected to be non-null. If several are given, the
    /// quest id comes from the last of quest, aq and uq that is set, and cq reuses an existing
    /// object instead of creating one.
    /// </summary>
    static void SetQuest(Quest quest, S2CAcceptQuest aq, S2CUpdateQuest uq, ClientQuest cq)
    {
        int quest_id = -1;
        if (quest != null)
            quest_id = quest.quest_id;
        if (aq != null)
            quest_id = aq.quest_id;
        if (uq != null)
            quest_id = uq.quest_id;


        ClientQuest q = cq == null ? ClientQuest.Create(quest_id) : cq;

        int progress;
        bool finish;

        // An unknown id is logged and dropped without touching the dictionary.
        QuestReference qr = GlobalConfig.GetQuestReference(q.Id);
        if(qr == null)
        {
            Debug.LogError("can not find quest id = " + q.Id);

            return;
        }

        // Client-checkable conditions ignore the server's progress and recompute it, with Finish
        // meaning progress at least param2. For example, at level 30 with param2 25, progress is
        // 30 and Finish is true.
        switch ((QuestCondition)q.Reference.condition)
        {
            case QuestCondition.RoleLevel:
                progress = PlayerSys.GetLevel();
                finish = progress >= qr.param2;
                q.Finish = finish;
                q.Progress = progress;
                Quests[q.Id] = q;
                break;
            case QuestCondition.RoleCount:
                progress = PlayerSys.GetRoleCount();
                finish = progress >= qr.param2;
                q.Finish = finish;
                q.Progress = progress;
                Quests[q.Id] = q;
                break;
            case QuestCondition.RoleUpgradeCount:
                progress = PlayerSys.GetRoleUpgradeCount(qr);
                finish = progress >= qr.param2;
                q.Finish = finish;
                q.Progress = progress;
                Quests[q.Id] = q;
                break;
            case QuestCondition.RoleStarCount:
                progress = PlayerSys.GetRoleStarCount(qr);
                finish = progress >= qr.param2;
                q.Finish = finish;
                q.Progress = progress;
                Quests[q.Id] = q;
                break;
            case QuestCondition.EquipLevelUp:
                progress = PlayerSys.GetEquipUpgradeCount(qr);
                finish = progress >= qr.param2;
                q.Finish = finish;
                q.Progress = progress;
                Quests[q.Id] = q;
                break;
            // LearningComplete and Card are always stored as finished with progress 0; whether
            // they are shown is decided by the time checks in GetEverydayQuests.
            case QuestCondition.LearningComplete:
                q.Finish = true;
                q.Progress = 0;
                Quests[q.Id] = q;
                break;
            case QuestCondition.Card:
                q.Finish = true;
                q.Progress = 0;
                Quests[q.Id] = q;
                break;
            // Other conditions trust the server. An accepted quest starts at progress 0. When only
            // cq is given, as from OnUpdateRoleQuest, the stored values are kept as they are.
            default:
                if (quest != null)
                {
                    q.Finish = quest.finished;
                    q.Progress = quest.progress;
                }

                if(aq != null)
                {
                    q.Finish = aq.finished;
                    q.Progress = 0;
                }

                if(uq != null)
                {
                    q.Finish = uq.quest.finished;
                    q.Progress = uq.quest.progress;
                }
                Quests[q.Id] = q;
                break;
        }
    }
    

    /// <summary>
    /// 任务是否完成
    /// </summary>
    /// <param name="questId">questId.</param>
    static public bool CheckQuestComplete(int questId)
    {
        if (QuestMask == null) { Debug.Log("Quests is null"); return false; }
        if (QuestMask.Length <= 0) return false;
        //任务表ID从1开始计算，转换为从0开始
        questId -= 1;
        int index = questId / 8;
        int bitPos = questId % 8;

        if (index < 0 || index >= QuestMask.Length) { Debug.Log("QuestID out of range"); return false; }

        int flag = QuestMask[index] & (1 << bitPos);
        return !(flag == 0);
    }

    /// <summary>
    /// True only if the id was present and was deleted.
    /// </summary>
    static bool Remove(int questId)
    {
        if(Quests.ContainsKey(questId))
        {
            return Quests.Remove(questId);
        }

        return false;
    }

    /// <summary>
    /// 提交/完成任务
    /// </summary>
    /// <param name="id">Identifier.</param>
	public static void SubmitQuest(int id)
	{
        var msg = new C2SSubmitQuest();
        msg.quest_id = id;
        HttpGameNetwork.SendMsg(52, msg);
	}


	/// <summary>
	/// A failed accept is ignored. A successful everyday-type quest (type 0 or 1) also adds a
	/// custom setting tag for the player.
	/// </summary>
	static void OnAccept(int pid, string sessionId, byte[] raw, int size)
	{
        var succ = new S2CAcceptQuest();
        succ.Parse(raw, 0, size);

        if (!succ.success)
            return;

        SetQuest(null, succ, null, null);

        int type = GlobalConfig.GetQuestReference(succ.quest_id).quest_type;
        if(type == 0 || type == 1)
        {
            PlayerSys.AddCustomSettingTag("EveryDayQuest", Global.GetSysNotice(400139));
        }
        Debug.Log("OnAccept quest success!");
    }

    public static Action<S2CSubmitQuest> EventSubmitQuest;

	/// <summary>
	/// The receive sound plays before success is checked, so it plays for failed submits too.
	/// </summary>
	static void OnSubmit(int pid, string sessionId, byte[] raw, int size)
	{
        var succ = new S2CSubmitQuest();
        succ.Parse(raw, 0, size);
        Global.PlayUISound("receive", Vector3.zero, false);

        // If the server reports success but the quest is not held locally, the handler stops here:
        // no mask bit is set and no event is raised.
        if(succ.success && !Remove(succ.quest_id))
        {
            Debug.Log("can not find quest,id:" + succ.quest_id);
            return;
        }

        //索引及位置同前端配表提交方法不一样，前端配表从1开始，服务器端从0开始
        if (QuestMask == null) { Debug.Log("Quests is null"); return; }

        // Uses the same id-to-bit mapping as CheckQuestComplete, so a submitted quest reads as
        // complete immediately afterwards.
        int bitIndex = succ.quest_id - 1;

        int index = bitIndex / 8;
        int bitPos = bitIndex % 8;

        if (index < 0 || index >= QuestMask.Length) { Debug.Log("QuestID out of range"); return; }

        // The bit is set only on success. Failed submits still reach EventSubmitQuest, so
        // listeners must check success themselves.
        if (succ.success)
            QuestMask[index] |= (byte)(1 << bitPos);

        if (EventSubmitQuest != null)
            EventSubmitQuest(succ);

    }

	/// <summary>
	/// Removes the quest locally; an unknown id has no effect.
	/// </summary>
	static void OnRemove(int pid, string sessionId, byte[] raw, int size)
	{
        var succ = new S2CRemoveQuest();
        succ.Parse(raw, 0, size);
        Remove(succ.quest_id);
	}
    static void OnUpdateQuest(int pid, string sessionId, byte[] buf, int size)
    {
        var UpdateQuest = new S2CUpdateQuest();
        UpdateQuest.Parse(buf, 0, size);
        SetQuest(null, null , UpdateQuest, null);
    }
}
