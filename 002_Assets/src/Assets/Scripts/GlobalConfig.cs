/*
 * Loads the game's reference tables from one binary blob into static lookup collections, then
 * answers queries against them. InitBin must run before AnalyzeBin: it creates or empties the
 * collections, and most fields stay null until it does, while AnalyzeBin only adds to them.
 * AnalyzeBin parses the bytes with proto.ReferenceManager and copies each table into its
 * dictionary or list. Along the way it builds derived indexes: fragment maps, level-up prize
 * groups, reward lists by map and by refid, and abysm sections. It then calls ProcessMiscData and
 * BuildSectionMaps, which read tables filled earlier. The getters are keyed lookups that return
 * null on a miss, or linear scans that each keep either the first or the last match.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
/// <summary>
/// reference
/// </summary>
public static class GlobalConfig
{
    // 对战记录的结果（SKingFightRecord.result，站在 player1 一方；0 为未比）
    public enum BattleWinType { BATTLEWINTYPE_WIN = 1, BATTLEWINTYPE_LOSE = 2 }
    /// <summary>
    /// map config
    /// </summary>
    private static SortedDictionary<int, proto.MapReference> MapConfig;
    private static Dictionary<int, proto.SkillReference> SkillConfig;
    private static Dictionary<int, proto.PassiveSkillReference> PassiveSkillConfig;
    private static Dictionary<int, proto.RoleReference> RoleConfig;
    private static Dictionary<int, proto.ItemReference> ItemConfig;
    private static SortedDictionary<int, proto.QuestReference> QuestConfig;
    private static Dictionary<int, proto.LevelupReference> LevelupConfig;
    /// <summary>
    /// Role experience by level: the slot index is the levelup row id, filled from role_exp in
    /// AnalyzeBin; 101 slots allow ids 0 through 100, and GetRoleNextLevelExp reads it.
    /// </summary>
    private static readonly int[] RoleLevelupExp = new int[101];
    /* rank config*/
    // only get SortedDictionary for first sorted key
    private static SortedDictionary<int, proto.RankReference> RankConfig;
    private static SortedDictionary<int, proto.ChallengeMapReference> ChallengeMapConfig;
    private static Dictionary<int, proto.MapMonsterReference> MapMonsterConfig;
    private static SortedDictionary<int, proto.SectionReference> SectionReference;
    private static Dictionary<int, proto.SectionReference> AbysmSectionReference;
    private static Dictionary<int, Dictionary<int, proto.SectionReference>> AbysmHoldSectionReferences;
    /// <summary>
    /// Public list of every map whose map_type is Abysm, in parse order; GetAbysmMapReferences
    /// hands out this same instance.
    /// </summary>
    public static List<proto.MapReference> AbysmMapReferences;
    /// <summary>
    /// Section id to the maps whose section field equals that id, built by BuildSectionMaps; being
    /// readonly, it is emptied with Clear in InitBin rather than replaced.
    /// </summary>
    private static readonly Dictionary<int, List<proto.MapReference>> SectionMaps = new Dictionary<int, List<proto.MapReference>>();
    private static Dictionary<int, proto.ChatReference> ChatConfig;
    private static Dictionary<int, proto.BuffReference> BuffConfig;
    private static Dictionary<int, proto.ManufactureReference> ManufactureReference;
    private static Dictionary<int, proto.ConsumptionReference> ConsumptionReference;
    private static Dictionary<int, proto.RuneLevelReference> RuneLevelReference;
    private static Dictionary<int, proto.RuneQualityReference> RuneQualityReference;
    private static Dictionary<int, proto.GiftReference> GiftReference;
    private static Dictionary<int, proto.ScenarioReference> ScenarioReference;
    private static SortedDictionary<int, proto.ScenarioActionReference> ScenarioActionReference;
    private static Dictionary<int, proto.MiscReference> MiscReference;
    private static Dictionary<int, proto.AwardReference> AwardReference;
    /// <summary>
    /// Awards of type LevelUpPrize grouped by their level field, so enumeration yields levels in
    /// ascending order.
    /// </summary>
    private static SortedDictionary<int, List<proto.AwardReference>> LevelUpPrizeReference;
    private static Dictionary<int, proto.PreviewReference> PreviewReference;
    private static Dictionary<int, proto.ItemTableReference> ItemTableReference;
    /// <summary>
    /// illustrate
    /// </summary>
    private static Dictionary<int, proto.IllustrateReference> IllustrateReference;

    /// <summary>
    /// maprewardreference, key is mapId，but maybe there has more than one MapreferenceRewards in one dict，
    /// so the value is the MapRewardReference list
    /// </summary>
    private static Dictionary<int, List<proto.MapRewardReference>> Map2Rewards;
    /// <summary>
    /// Map rewards keyed by their own id; Map2Rewards and MapRewardReference index the same objects
    /// by map_id and refid.
    /// </summary>
    private static Dictionary<int, proto.MapRewardReference> MapRewards;
    private static List<proto.VipReference> VipReference;
    private static Dictionary<int, proto.PlaceReference> PlaceReference;
    private static List<proto.EnergyDailyPrizeReference> EnergyDailyPrizeReference;
    private static List<proto.GradeReference> GradeReference;
    private static List<proto.EquipGradeReference> EquipGradeReference;
    /// <summary>
    /// Equipment upgrade cost tables indexed by quality, each mapping level to amount; the seven
    /// slots take qualities 0 to 6, and a slot stays null until a UpEquipCost misc row carries that
    /// quality.
    /// </summary>
    private static readonly Dictionary<int, int>[] EquipUpGradeCost = new Dictionary<int, int>[7];
    /// <summary>
    /// Misc EquipIncRate rows reduced to level -&gt; param_int, read by GetEquipGradeIncRate, which
    /// gives 0 for a missing level.
    /// </summary>
    private static readonly Dictionary<int, int> EquipGradeIncRates = new Dictionary<int, int>();
    /// <summary>
    /// Map rewards grouped by refid; several rewards may share one refid, hence the list value.
    /// </summary>
    private static Dictionary<int, List<proto.MapRewardReference>> MapRewardReference;
    private static List<proto.ColosseumRankReference> ColosseumRankReference;
    private static List<proto.SKingRankReference> SKingRankReference;
    private static Dictionary<int,proto.ColosseumRoleTableReference> ColosseumRoleTableReference;
    /// <summary>
    /// pvpchatText
    /// </summary>
    private static List<proto.pvpchatReference> PvpChatReference;
    private static List<proto.SpecialSectionReference> SpecialSectionReference;
    private static List<proto.FunctionParmReference> FunctionParmReferences;
    private static List<proto.DraugAttrReference> DraugAttrReference;
    private static List<proto.DraugLevelUpReference> DraugLevelUpReference;
    private static List<proto.StrongHoldParmReference> StrongHoldReference;
    private static List<proto.OpenTimeReference> OpenTimeReference;
    /// <summary>
    /// Created at declaration and filled by AnalyzeBin from the ngs_activity table.
    /// </summary>
    private static List<proto.NGSActivityReference> NGSActivityReference = new List<proto.NGSActivityReference>();
    /// <summary>
    /// Map rewards whose awardtype is Honour or KillBoss, kept in load order for
    /// GetStrongHoldRewardReferenceByMapID.
    /// </summary>
    private static List<proto.MapRewardReference> StrongHoldRewardReference = new List<proto.MapRewardReference>();

    /// <summary>
    /// role id -> ItemReference
    /// </summary>
    private static Dictionary<int, proto.ItemReference> RoleFragments = new Dictionary<int, proto.ItemReference>();
    /// <summary>
    /// equip id -> ItemReference
    /// </summary>
    private static Dictionary<int, proto.ItemReference> EquipFragments = new Dictionary<int, proto.ItemReference>();
    /// <summary>
    /// rune id -> ItemReference
    /// </summary>
    private static Dictionary<int, proto.ItemReference> RuneFragments = new Dictionary<int, proto.ItemReference>();

    /// <summary>
    /// Misc VipDaily rows keyed by level; GetVipDailyByVipLevel resolves a row to its gift list
    /// through item_id.
    /// </summary>
    private static Dictionary<int, proto.MiscReference> VipDailyReference = new Dictionary<int, proto.MiscReference>();

    /// <summary>
    /// The map with type Domain; if several are loaded, the last one parsed is kept.
    /// </summary>
    public static proto.MapReference PillageMap { get; private set; }

    /// <summary>
    /// parse runtime data
    /// </summary>
    /// <param name="bytes"></param>
    public static void AnalyzeBin(byte[] bytes)
    {
        // The whole byte array is parsed in one call, from offset 0 to its full length.
        proto.ReferenceManager reference = new proto.ReferenceManager();
        reference.Parse(bytes, 0, bytes.Length);

        for (int i = 0; i < reference.item_res_size(); i++)
        {
            proto.ItemReference item = reference.item_res(i);
            // Dictionary.Add throws on a repeated key, so a duplicate item id aborts loading, and
            // every table after this one stays unfilled.
            ItemConfig.Add(item.id, item);
            // Fragment items are indexed by effect1_value, the id of the role, equipment or rune
            // they belong to; the indexer lets a later fragment for the same target replace an
            // earlier one.
            if (item.item_type == (int)proto.ItemType.ItemRoleFragment)
            {
                RoleFragments[item.effect1_value] = item;
            }
            if(item.item_type == (int)proto.ItemType.ItemEquipFragment)
            {
                EquipFragments[item.effect1_value] = item;
            }
            if (item.item_type == (int)proto.ItemType.ItemRuneFragment)
            {
                RuneFragments[item.effect1_value] = item;
            }
        }

        for (int i = 0; i < reference.map_res_size(); i++)
        {
            proto.MapReference map = reference.map_res(i);
            MapConfig.Add(map.id, map);
            // Besides going into MapConfig, some map types get single-slot or list references: for
            // the town, arena and Domain slots the last matching map wins, and abysm maps are all
            // collected.
            switch (map.map_type)
            {
                case (int)proto.MapType.NormalTown:
                    // MainTown is a static on proto.MapReference itself, so it is shared wherever
                    // that type is used.
                    proto.MapReference.MainTown = map;
                    break;
                case (int)proto.MapType.Abysm:
                    AbysmMapReferences.Add(map);
                    break;
                case (int)proto.MapType.Areana:
                    proto.MapReference.AreanMap = map;
                    break;
                case (int)proto.MapType.Domain:
                    PillageMap = map;
                    break;
            }           
        }

        for (int i = 0; i < reference.role_res_size(); i++)
        {
            proto.RoleReference proto = reference.role_res(i);
            RoleConfig.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.skill_res_size(); i++)
        {
            proto.SkillReference proto = reference.skill_res(i);
            SkillConfig.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.passive_skill_res_size(); i++)
        {
            proto.PassiveSkillReference proto = reference.passive_skill_res(i);
            PassiveSkillConfig.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.quest_res_size(); i++)
        {
            proto.QuestReference proto = reference.quest_res(i);
            QuestConfig.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.levelup_res_size(); i++)
        {
            proto.LevelupReference proto = reference.levelup_res(i);
            LevelupConfig.Add(proto.id, proto);
            // The levelup row id is treated as the level number and also indexes RoleLevelupExp;
            // an id above 100 falls outside the 101-slot array.
            RoleLevelupExp[proto.id] = proto.role_exp;
        }

        for (int i = 0; i < reference.rank_res_size(); i++)
        {
            proto.RankReference proto = reference.rank_res(i);
            // Rank rows are keyed by begin_rank, not id, so two rows starting at the same rank
            // make Add throw; GetRankReference has to scan for an id.
            RankConfig.Add(proto.begin_rank, proto);
        }

        for (int i = 0; i < reference.challenge_map_res_size(); i++)
        {
            proto.ChallengeMapReference proto = reference.challenge_map_res(i);
            ChallengeMapConfig.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.map_monster_res_size(); i++)
        {
            proto.MapMonsterReference proto = reference.map_monster_res(i);
            MapMonsterConfig.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.section_res_size(); i++)
        {
            proto.SectionReference section = reference.section_res(i);
            SectionReference.Add(section.id, section);
            // Abysm sections are indexed a second time by section_index, giving
            // GetAbysmSectionReference an index-to-section table; a repeated index within Abysm
            // makes Add throw.
            if (section.s_type == (int)proto.SectionType.Abysm)
            {
                AbysmSectionReference.Add(section.section_index, section);
            }
        }

        for (int i = 0; i < reference.chat_res_size(); i++)
        {
            proto.ChatReference proto = reference.chat_res(i);
            ChatConfig.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.buff_res_size(); i++)
        {
            proto.BuffReference proto = reference.buff_res(i);
            BuffConfig.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.manufacture_res_size(); i++)
        {
            proto.ManufactureReference proto = reference.manufacture_res(i);
            ManufactureReference.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.consumption_res_size(); i++)
        {
            proto.ConsumptionReference proto = reference.consumption_res(i);
            ConsumptionReference.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.rune_quality_res_size(); i++)
        {
            proto.RuneQualityReference proto = reference.rune_quality_res(i);
            RuneQualityReference.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.rune_level_res_size(); i++)
        {
            proto.RuneLevelReference proto = reference.rune_level_res(i);
            RuneLevelReference.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.gift_res_size(); i++)
        {
            proto.GiftReference proto = reference.gift_res(i);
            GiftReference.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.scenario_res_size(); i++)
        {
            proto.ScenarioReference proto = reference.scenario_res(i);
            ScenarioReference.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.scenario_action_res_size(); i++)
        {
            proto.ScenarioActionReference proto = reference.scenario_action_res(i);
            // A SortedDictionary keyed by id, so GetScenarioActionReference returns a scenario's
            // actions in ascending id order.
            ScenarioActionReference.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.misc_res_size(); i++)
        {
            proto.MiscReference proto = reference.misc_res(i);
            MiscReference.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.preview_res_size(); i++)
        {
            proto.PreviewReference proto = reference.preview_res(i);
            PreviewReference.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.award_res_size(); i++)
        {
            proto.AwardReference proto = reference.award_res(i);
            AwardReference.Add(proto.id, proto);
        }

        // Runs as a second pass once all awards are loaded, grouping the LevelUpPrize entries by
        // level; entries of other ptype values are skipped.
        foreach (var referenct in AwardReference)
        {
            if (referenct.Value.ptype != (int)proto.PrizeType.LevelUpPrize)
            {
                continue;
            }

            // The first award seen for a level creates that level's list; for example, two
            // LevelUpPrize rows with level 10 end up together in LevelUpPrizeReference[10].
            if (!LevelUpPrizeReference.ContainsKey(referenct.Value.level))
            {
                LevelUpPrizeReference.Add(referenct.Value.level, new List<proto.AwardReference>());
            }
            LevelUpPrizeReference[referenct.Value.level].Add(referenct.Value);
        }

        for (int i = 0; i < reference.item_table_res_size(); i++)
        {
            proto.ItemTableReference proto = reference.item_table_res(i);
            ItemTableReference.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.illustrate_res_size(); ++i)
        {
            proto.IllustrateReference proto = reference.illustrate_res(i);
            IllustrateReference.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.map_reward_res_size(); ++i)
        {
            proto.MapRewardReference reward = reference.map_reward_res(i);
            List<proto.MapRewardReference> value;
            // Indexer assignment, so a repeated reward id replaces the previous entry here, while
            // the lists below still receive both rewards.
            MapRewards[reward.id] = reward;
            // The same out variable serves two lookups: first the per-map list, then the per-refid
            // list, each created on first use before the reward is appended.
            if (!Map2Rewards.TryGetValue(reward.map_id, out value))
            {
                value = new List<proto.MapRewardReference>();
                Map2Rewards.Add(reward.map_id, value);
            }
            value.Add(reward);

            if (!MapRewardReference.TryGetValue(reward.refid, out value))
            {
                value = new List<proto.MapRewardReference>();
                MapRewardReference.Add(reward.refid, value);
            }
            value.Add(reward);

            // Stronghold rewards are only the Honour and KillBoss award types; other rewards reach
            // this list only through the map and refid indexes.
            if (reward.awardtype == (int)proto.AwardType.Honour ||
                reward.awardtype == (int)proto.AwardType.KillBoss)
            {
                StrongHoldRewardReference.Add(reward);
            }
        }

        for (int i = 0; i < reference.vip_res_size(); i++)
        {
            proto.VipReference proto = reference.vip_res(i);
            // List-backed tables keep the file's row order, which the first-match scans below rely
            // on.
            VipReference.Add(proto);
        }

        for (int i = 0; i < reference.place_res_size(); i++)
        {
            proto.PlaceReference proto = reference.place_res(i);
            PlaceReference.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.energydaily_res_size(); i++)
        {
            var proto = reference.energydaily_res(i);
            EnergyDailyPrizeReference.Add(proto);
        }

        for (int i = 0; i < reference.grade_res_size(); i++)
        {
            var proto = reference.grade_res(i);
            GradeReference.Add(proto);
        }

        for (int i = 0; i < reference.equip_grade_res_size(); i++)
        {
            var proto = reference.equip_grade_res(i);
            EquipGradeReference.Add(proto);
        }
        for (int i = 0; i < reference.colosseum_rank_res_size(); i++)
        {
            var proto = reference.colosseum_rank_res(i);
            ColosseumRankReference.Add(proto);
        }
        for (int i = 0; i < reference.sking_rank_res_size(); i++)
        {
            var proto = reference.sking_rank_res(i);
            SKingRankReference.Add(proto);
        }
        for (int i = 0; i < reference.colosseum_roletable_res_size(); i++)
        {
            var proto = reference.colosseum_roletable_res(i);
            ColosseumRoleTableReference.Add(proto.id, proto);
        }

        for (int i = 0; i < reference.pvpchat_res_size(); i++)
        {
            var proto = reference.pvpchat_res(i);
            PvpChatReference.Add(proto);
        }

        for (int i = 0; i < reference.specialsection_res_size(); i++)
        {
            var proto = reference.specialsection_res(i);
            SpecialSectionReference.Add(proto);
        }

        for (int i = 0; i < reference.aiparames_res_size(); ++i)
        {
            // AI parameters go straight to the AISkillSelector singleton rather than into a field;
            // InitBin clears that singleton so reloads start empty.
            AISkillSelector.Instance.SetupAIParames(reference.aiparames_res(i));
        }
        for(int i = 0; i < reference.functionparm_res_size(); ++i)
        {
            var proto = reference.functionparm_res(i);
            FunctionParmReferences.Add(proto);
        }
        for(int i = 0; i < reference.ngs_activity_res_size(); ++i)
        {
            var proto = reference.ngs_activity_res(i);
            NGSActivityReference.Add(proto);
        }
        for(int i = 0; i < reference.draugattr_res_size(); ++i)
        {
            var proto = reference.draugattr_res(i);
            DraugAttrReference.Add(proto);
        }
        for (int i = 0; i < reference.draug_levelup_res_size(); ++i)
        {
            var proto = reference.draug_levelup_res(i);
            DraugLevelUpReference.Add(proto);
        }
        for (int i = 0; i < reference.stronghold_res_size(); ++i)
        {
            var proto = reference.stronghold_res(i);
            StrongHoldReference.Add(proto);
        }
        for(int i = 0; i < reference.opentime_res_size(); ++i)
        {
            var proto = reference.opentime_res(i);
            OpenTimeReference.Add(proto);
        }
        // Both post-processing steps must come last: ProcessMiscData reads MiscReference, and
        // BuildSectionMaps needs MapConfig and SectionReference fully loaded.
        ProcessMiscData();
        BuildSectionMaps();
    }

    /// <summary>
    /// Creates fresh collections for nearly every table and clears the readonly ones and the AI
    /// selector; it must run before AnalyzeBin, whose Add calls assume these fields are non-null.
    /// </summary>
    public static void InitBin()
    {
        MapConfig = new SortedDictionary<int, proto.MapReference>();
        SkillConfig = new Dictionary<int, proto.SkillReference>();
        PassiveSkillConfig = new Dictionary<int, proto.PassiveSkillReference>();
        RoleConfig = new Dictionary<int, proto.RoleReference>();
        ItemConfig = new Dictionary<int, proto.ItemReference>();
        QuestConfig = new SortedDictionary<int, proto.QuestReference>();
        LevelupConfig = new Dictionary<int, proto.LevelupReference>();
        RankConfig = new SortedDictionary<int, proto.RankReference>();
        ChallengeMapConfig = new SortedDictionary<int, proto.ChallengeMapReference>();
        MapMonsterConfig = new Dictionary<int, proto.MapMonsterReference>();
        SectionReference = new SortedDictionary<int, proto.SectionReference>();
        AbysmSectionReference = new Dictionary<int, proto.SectionReference>();
        AbysmHoldSectionReferences = new Dictionary<int, Dictionary<int, proto.SectionReference>>();
        AbysmMapReferences = new List<proto.MapReference>();
        ChatConfig = new Dictionary<int, proto.ChatReference>();
        BuffConfig = new Dictionary<int, proto.BuffReference>();
        ManufactureReference = new Dictionary<int, proto.ManufactureReference>();
        ConsumptionReference = new Dictionary<int, proto.ConsumptionReference>();
        RuneLevelReference = new Dictionary<int, proto.RuneLevelReference>();
        RuneQualityReference = new Dictionary<int, proto.RuneQualityReference>();
        GiftReference = new Dictionary<int, proto.GiftReference>();
        ScenarioReference = new Dictionary<int, proto.ScenarioReference>();
        ScenarioActionReference = new SortedDictionary<int, proto.ScenarioActionReference>();
        MiscReference = new Dictionary<int, proto.MiscReference>();
        AwardReference = new Dictionary<int, proto.AwardReference>();
        LevelUpPrizeReference = new SortedDictionary<int, List<proto.AwardReference>>();
        PreviewReference = new Dictionary<int, proto.PreviewReference>();
        ItemTableReference = new Dictionary<int, proto.ItemTableReference>();
        IllustrateReference = new Dictionary<int, proto.IllustrateReference>();
        Map2Rewards = new Dictionary<int, List<proto.MapRewardReference>>();
        MapRewards = new Dictionary<int, proto.MapRewardReference>();
        VipReference = new List<proto.VipReference>();
        PlaceReference = new Dictionary<int, proto.PlaceReference>();
        EnergyDailyPrizeReference = new List<proto.EnergyDailyPrizeReference>();
        GradeReference = new List<proto.GradeReference>();
        EquipGradeReference = new List<proto.EquipGradeReference>();
        MapRewardReference = new Dictionary<int, List<proto.MapRewardReference>>();
        ColosseumRankReference = new List<proto.ColosseumRankReference>();
        SKingRankReference = new List<proto.SKingRankReference>();
        ColosseumRoleTableReference = new Dictionary<int, proto.ColosseumRoleTableReference>();
        PvpChatReference = new List<proto.pvpchatReference>();
        SpecialSectionReference = new List<proto.SpecialSectionReference>();
        FunctionParmReferences = new List<proto.FunctionParmReference>();
        // SectionMaps is readonly, so it is cleared here; BuildSectionMaps uses Add and would
        // throw on a key left over from an earlier load.
        SectionMaps.Clear();
        StrongHoldRewardReference = new List<proto.MapRewardReference>();
        RoleFragments = new Dictionary<int, proto.ItemReference>();
        EquipFragments = new Dictionary<int, proto.ItemReference>();
        RuneFragments = new Dictionary<int, proto.ItemReference>();
        DraugAttrReference = new List<proto.DraugAttrReference>();
        DraugLevelUpReference = new List<proto.DraugLevelUpReference>();
        StrongHoldReference = new List<proto.StrongHoldParmReference>();
        OpenTimeReference = new List<proto.OpenTimeReference>();
        EquipGradeIncRates.Clear();
        VipDailyReference.Clear();
        AISkillSelector.Instance.Clear();
    }

    /// <summary>
    /// Splits the misc table by misc_type into three lookups: increase rates by level, upgrade
    /// costs by quality then level, and VIP daily rows by level; a later row with the same keys
    /// overwrites an earlier one.
    /// </summary>
    private static void ProcessMiscData()
    {
        foreach (var kv in MiscReference)
        {
            if (kv.Value.misc_type == (int)proto.MiscType.EquipIncRate)
            {
                EquipGradeIncRates[kv.Value.level] = kv.Value.param_int;
            }

            if (kv.Value.misc_type == (int)proto.MiscType.UpEquipCost)
            {
                // The inner table for a quality is created only when the first cost row for that
                // quality appears; the quality value indexes the seven-slot array directly.
                if (EquipUpGradeCost[kv.Value.quality] == null)
                {
                    EquipUpGradeCost[kv.Value.quality] = new Dictionary<int, int>();
                }
                // For example, a row with quality 3, level 5 and amount 200 makes
                // GetEquipUpGradeCost(3, 5) return 200.
                EquipUpGradeCost[kv.Value.quality][kv.Value.level] = kv.Value.amount;
            }            
            if (kv.Value.misc_type == (int)proto.MiscType.VipDaily)
            {
                VipDailyReference[kv.Value.level] = kv.Value;
            }            
        }
    }

    /// <summary>
    /// Keyed lookup; TryGetValue leaves map null when the id is absent, so callers get null instead
    /// of an exception.
    /// </summary>
    public static proto.MapReference GetMapReference(int id)
    {
        proto.MapReference map;
        MapConfig.TryGetValue(id, out map);

        return map;
    }

    /// <summary>
    /// Collects every map whose name matches exactly, in ascending map id order because MapConfig
    /// is sorted; the list is empty when none match.
    /// </summary>
    public static List<proto.MapReference> GetMapReferenceByName(string name)
    {
        List<proto.MapReference> maps = new List<proto.MapReference>();
        foreach (KeyValuePair<int, proto.MapReference> kv in MapConfig)
        {
            if (kv.Value.name == name)
            {
                maps.Add(kv.Value);
            }
        }
        return maps;
    }


    /// <summary>
    /// map MapRefID and mapLevel(deprecated)
    /// </summary>
    /// <param name="name"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static int GetMapReferenceCount(string name, int level)
    {
        // Counts maps with this exact name and a level no higher than the given one; for instance,
        // maps named alike at levels 1, 3 and 6 give a count of 2 for level 4.
        int count = 0;
        foreach (KeyValuePair<int, proto.MapReference> kv in MapConfig)
        {
            if (kv.Value.name == name && kv.Value.level <= level)
            {
                count++;
            }
        }
        return count;
    }

    public static proto.SkillReference GetSkillReference(int id)
    {
        proto.SkillReference skill;
        SkillConfig.TryGetValue(id, out skill);

        return skill;
    }

    /// <summary>
    /// Logs and returns null on a miss instead of throwing.
    /// </summary>
    public static proto.PassiveSkillReference GetPassiveSkillReference(int id)
    {
        if (PassiveSkillConfig.ContainsKey(id))
        {
            return PassiveSkillConfig[id];
        }
        Debug.Log("Error, PassiveSkillReference not found:" + id);
        return null;
    }

    public static proto.RoleReference GetRoleReference(int id)
    {
        // Ids of zero or below return null before any lookup and without logging; a positive
        // unknown id logs an error and also returns null.
        if (id <= 0)
        {
            return null;
        }
        if (RoleConfig.ContainsKey(id))
        {
            return RoleConfig[id];
        }

        Debug.LogError("Error, RoleReference not found:" + id);
        return null;
    }

    /// <summary>
    /// Linear scan over the illustrate table returning every entry of the given illustrate_type;
    /// the result is a new list the caller may change.
    /// </summary>
    public static List<proto.IllustrateReference> GetIllustrateConfig(int type)
    {
        List<proto.IllustrateReference> result = new List<proto.IllustrateReference>();
        foreach (KeyValuePair<int, proto.IllustrateReference> kv in IllustrateReference)
        {
            if(kv.Value.illustrate_type == type)
            {
                result.Add(kv.Value);
            }
        }
        return result;
    }

    /// <summary>
    /// Takes the ROLE-type illustrate entries, removes those whose refid matches a role the player
    /// owns, and maps the rest to role references.
    /// </summary>
    public static List<proto.RoleReference> GetNotHaveRoleReference()
    {
        List<proto.RoleReference> roleReferenceList = new List<proto.RoleReference>();
        var allNotHaveRole = GetIllustrateConfig(((int)proto.IllustrateType.ROLE));
        // Null slots in the player's role array are skipped, so only actual roles remove entries.
        ClientRole[] roles = PlayerSys.GetAllRoles();
        foreach(var role in roles)
        {
            if(role == null)
            {
                continue;
            }
            // RemoveAll drops every illustrate entry with this refid, duplicates included.
            allNotHaveRole.RemoveAll(item => item.refid == role.Reference.id);
        }

        foreach (var roleRef in allNotHaveRole)
        {
            // GetRoleReference can return null for an id of 0 or below or for an unknown id, and
            // that null is still appended.
            var r = GetRoleReference(roleRef.refid);
            roleReferenceList.Add(r);
        }
        return roleReferenceList;
    }

    /// <summary>
    /// Logs the missing id and the item table size, then returns null.
    /// </summary>
    public static proto.ItemReference GetItemReference(int id)
    {
        if (ItemConfig.ContainsKey(id))
        {
            return ItemConfig[id];
        }
        Debug.Log("Error, ItemReference not found:" + id);
        Debug.Log("Total ItemReference: " + ItemConfig.Count);
        return null;
    }

    /// <summary>
    /// Gathers items whose item_func equals the argument and sorts them by ascending id using the
    /// difference of the two ids.
    /// </summary>
    public static List<proto.ItemReference> GetItemReferencesByFunc(int id)
    {
        List<proto.ItemReference> result = new List<proto.ItemReference>();
        foreach (KeyValuePair<int, proto.ItemReference> kv in ItemConfig)
        {
            if (kv.Value.item_func == id)
            {
                result.Add(kv.Value);
            }
        }
        result.Sort(delegate (proto.ItemReference item1, proto.ItemReference item2)
            {
                return item1.id - item2.id;
            }
        );
        return result;
    }

    /// <summary>
    /// Looks up a fragment by the role id stored in effect1_value; null when no fragment item
    /// targets that role.
    /// </summary>
    public static proto.ItemReference GetRoleFragment(int roleId)
    {
        if (RoleFragments.ContainsKey(roleId))
        {
            return RoleFragments[roleId];
        }

        return null;
    }

    public static proto.ItemReference GetRuneFragment(int runeId)
    {
        if (RuneFragments.ContainsKey(runeId))
        {
            return RuneFragments[runeId];
        }

        return null;
    }

    /// <summary>
    /// Reads the same RoleFragments table as GetRoleFragment, so both give the same result for the
    /// same id.
    /// </summary>
    public static proto.ItemReference GetHeroFragment(int heroId)
    {
        if(RoleFragments.ContainsKey(heroId))
        {
            return RoleFragments[heroId];
        }

        return null;
    }

    public static proto.QuestReference GetQuestReference(int id)
    {
        proto.QuestReference quest;
        QuestConfig.TryGetValue(id, out quest);

        return quest;
    }

    /// <summary>
    /// QuestConfig is sorted by id and the loop never breaks, so this returns the highest-id quest
    /// with the condition and a positive ib, or null.
    /// </summary>
    public static proto.QuestReference GetQuestReferenceByCondition(int condition)
    {
        proto.QuestReference quest = null;
        foreach (KeyValuePair<int, proto.QuestReference> kv in QuestConfig)
        {
            if (kv.Value.condition == condition 
                && kv.Value.ib > 0)
            {
                quest = kv.Value;
            }
        }
        return quest;
    }

    public static proto.LevelupReference GetLevelUpReference(int level)
    {
        proto.LevelupReference levelup;
        LevelupConfig.TryGetValue(level, out levelup);

        return levelup;
    }

    /// <summary>
    /// Counts the rows in the levelup table, not the highest level number.
    /// </summary>
    public static int GetLevelUpReferenceCount()
    {
        return LevelupConfig.Count;
    }

    /// <summary>
    /// Only levels 1 to 99 are accepted; for level 5 it returns RoleLevelupExp[6], while 0 or 100
    /// and above give -1.
    /// </summary>
    public static int GetRoleNextLevelExp(int nowLevel)
    {
        if (nowLevel > 0 && nowLevel < 100)
        {
            return RoleLevelupExp[nowLevel + 1];
        }
        return -1;
    }

    public static proto.MapMonsterReference GetMapMonsterReference(int id)
    {
        proto.MapMonsterReference mapMonster;
        MapMonsterConfig.TryGetValue(id, out mapMonster);

        return mapMonster;
    }

    /// <summary>
    /// Collects every section whose s_type equals sectionType, in ascending section id order
    /// because SectionReference is sorted.
    /// </summary>
    public static List<proto.SectionReference> GetAllSectionReferenceList(int sectionType)
    {
        List<proto.SectionReference> sectionReferenceDict = new List<proto.SectionReference>();
        foreach (KeyValuePair<int, proto.SectionReference> kv in SectionReference)
        {
            var proto = kv.Value;
            if (proto.s_type != sectionType)
            {
                continue;
            }

            sectionReferenceDict.Add(proto);
        }

        return sectionReferenceDict;
    }

    /// <summary>
    /// Returns the lowest-id Normal section with section_index 0, or null when none exists.
    /// </summary>
    public static proto.SectionReference GetFirstNormalSection()
    {
        foreach (KeyValuePair<int, proto.SectionReference> kv in SectionReference)
        {
            var section = kv.Value;
            //section 配置文件中，普通场景的内部类型为0(300011) 
            if (section.s_type == (int)proto.SectionType.Normal
                && section.section_index == 0)
            {
                return section;
            }
        }

        return null;
    }
    
    /// <summary>
    /// First section in ascending id order matching both type and index; null when no section
    /// matches.
    /// </summary>
    public static proto.SectionReference GetSectionReferenceByIndex(int sectionType, int index)
    {
        foreach (KeyValuePair<int, proto.SectionReference> kv in SectionReference)
        {
            var proto = kv.Value;
            if (proto.s_type == sectionType 
                && proto.section_index == index)
            {
                return proto;
            }
        }

        return null;
    }

    public static proto.SectionReference GetSectionReference(int id)
    {
        proto.SectionReference section = null;
        SectionReference.TryGetValue(id, out section);

        return section;
    }
    public static List<proto.SectionReference> GetSectionReferenceByType(int type)
    {
        List<proto.SectionReference> sectionList = new List<proto.SectionReference>();      

        foreach (KeyValuePair<int, proto.SectionReference> kv in SectionReference)
        {
            if (kv.Value.s_type == type)
            {
                sectionList.Add(kv.Value);
            }
        }

        return sectionList;
    }
    /// <summary>
    /// Returns the internal table itself, keyed by section_index, so changes made by a caller reach
    /// this class too.
    /// </summary>
    public static Dictionary<int, proto.SectionReference> GetAbysmSectionReference()
    {
        return AbysmSectionReference;
    }
    #region GetBuffReferences
    public static proto.BuffReference GetBuffReference(int id)
    {
        proto.BuffReference buffReference = null;
        BuffConfig.TryGetValue(id, out buffReference);
        return buffReference;
    }
    #endregion

    /// <summary>
    /// Returns the first consumption row with the main type; when subType is given, rows with
    /// another subtype are skipped, and -1 means any subtype.
    /// </summary>
    public static proto.ConsumptionReference GetConsumptionReference(int mainType, int subType = -1)
    {
        foreach (KeyValuePair<int, proto.ConsumptionReference> kv in ConsumptionReference)
        {
            if (kv.Value.maintype == mainType)
            {
                if (subType != -1 && kv.Value.subtype != subType)
                    continue;
                return kv.Value;
            }
        }
        return null;
    }
    /// <summary>
    /// Every consumption row with the main type, whatever its subtype.
    /// </summary>
    public static List<proto.ConsumptionReference> GetConsumptionConfig(int mainType)
    {
        List<proto.ConsumptionReference> result = new List<proto.ConsumptionReference>();
        foreach (KeyValuePair<int, proto.ConsumptionReference> kv in ConsumptionReference)
        {
            if(kv.Value.maintype == mainType)
            {
                result.Add(kv.Value);
            }
        }
        return result;
    }

    /// <summary>
    /// Every gift row whose item_refid is the given item id; GetVipDailyByVipLevel reaches gifts
    /// this way.
    /// </summary>
    public static List<proto.GiftReference> GetGiftItem(int itemid)
    {
        List<proto.GiftReference> result = new List<proto.GiftReference>();
        foreach (KeyValuePair<int, proto.GiftReference> kv in GiftReference)
        {
            if (kv.Value.item_refid == itemid)
            {
                result.Add(kv.Value);
            }
        }
        return result;
    }

    /// <summary>
    /// First scenario row with both the map id and stage; null when none match.
    /// </summary>
    public static proto.ScenarioReference GetScenarioReference(int mapid, int stage)
    {
        foreach (KeyValuePair<int, proto.ScenarioReference> kv in ScenarioReference)
        {
            if (kv.Value.map_id == mapid && kv.Value.stage == stage)
            {

                return kv.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Actions come out in ascending action id order, since ScenarioActionReference is a
    /// SortedDictionary and AddLast keeps that order.
    /// </summary>
    public static LinkedList<proto.ScenarioActionReference> GetScenarioActionReference(int scenarioid)
    {
        LinkedList<proto.ScenarioActionReference> result = new LinkedList<proto.ScenarioActionReference>();
        foreach (KeyValuePair<int, proto.ScenarioActionReference> kv in ScenarioActionReference)
        {
            if (kv.Value.scenario_id == scenarioid)
            {
                result.AddLast(kv.Value);
            }
        }
        return result;
    }
    /// <summary>
    /// The loop never breaks, so among rows with this type and level the last one enumerated is
    /// returned; null when none match.
    /// </summary>
    public static proto.MiscReference GetMiscReference(int type, int grade)
    {
        proto.MiscReference tempMisc = null;
        foreach (KeyValuePair<int, proto.MiscReference> kv in MiscReference)
        {
            if (kv.Value.misc_type == type && kv.Value.level == grade)
            {
                tempMisc = kv.Value;
            }
        }
        return tempMisc;
    }

    /// <summary>
    /// if ptype == 0, means the login daily prize type, and the "level" mean's the vip open day...
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public static proto.AwardReference GetLoginDailyPrize(int level)
    {
        // Finds a LoginDailyPrize award with the level; with several matches the last one
        // enumerated wins.
        proto.AwardReference tempAward = null;
        foreach (KeyValuePair<int, proto.AwardReference> kv in AwardReference)
        {
            if (kv.Value.ptype == (int)proto.PrizeType.LoginDailyPrize 
                && kv.Value.level == level)
            {
                tempAward = kv.Value;
            }
        }
        return tempAward;
    }

    /// <summary>
    /// Returns the stored per-map list itself, or null rather than an empty list when the map has
    /// no rewards.
    /// </summary>
    public static List<proto.MapRewardReference> GetMapRewardReferenceByMapID(int mapID)
    {
        List<proto.MapRewardReference> list;
        return Map2Rewards.TryGetValue(mapID, out list) ? list : null;
    }

    /// <summary>
    /// Returns the stored list grouped by refid, or null when no reward has that refid.
    /// </summary>
    public static List<proto.MapRewardReference> GetMapRewardReferenceByRefID(int refid)
    {
        List<proto.MapRewardReference> list;
        return MapRewardReference.TryGetValue(refid, out list) ? list : null;
    }

    public static List<proto.MapReference> GetAbysmMapReferences()
    {
        return AbysmMapReferences;
    }

    /// <summary>
    /// First stronghold reward, in load order, with both the map id and the award type; only Honour
    /// and KillBoss rewards are in this list.
    /// </summary>
    public static proto.MapRewardReference GetStrongHoldRewardReferenceByMapID(int mapId, int awardtype)
    {
        foreach(proto.MapRewardReference reference in StrongHoldRewardReference)
        {
            if (reference.map_id == mapId && reference.awardtype == awardtype)
                return reference;
        }
        return null;
    }

    /// <summary>
    /// Scans the reward table for a matching id; since the table is keyed by that same id, the
    /// result equals a direct key lookup, and it is null on a miss.
    /// </summary>
    public static proto.MapRewardReference GetRewardReference(int id)
    {
        foreach (KeyValuePair<int, proto.MapRewardReference> kv in MapRewards)
        {
            if(kv.Value.id == id)
            {
                return kv.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects rewards with the given name, keeping one per refid; mapId -1 means any map,
    /// otherwise map_id must match.
    /// </summary>
    public static List<proto.MapRewardReference> GetMapRewardsByName(string name, int mapId = -1)

    {
        List<proto.MapRewardReference> list = new List<proto.MapRewardReference>();
        foreach (KeyValuePair<int, proto.MapRewardReference> kv in MapRewards)
        {
            // The refid check runs against the rewards already collected, which all passed the
            // name and map filters, so the first matching reward of each refid is kept.
            bool b = true;
            foreach (var item in list)
            {
                if (kv.Value.refid == item.refid)
                {
                    b = false;
                    break;
                }
            }
            // For example, rewards A, B and C named alike with refids 7, 7 and 8 on the requested
            // map yield A and C.
            if (b == true)
            {
                if (kv.Value.name == name)
                {
                    if (mapId == -1)
                    {
                        list.Add(kv.Value);
                    }
                    else if (mapId == kv.Value.map_id)
                    {
                        list.Add(kv.Value);
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// All VipLevel rows from the misc table, in enumeration order.
    /// </summary>
    public static List<proto.MiscReference> GetVipLevelConfig()
    {
        List<proto.MiscReference> tempMisc = new List<proto.MiscReference>();
        foreach (KeyValuePair<int, proto.MiscReference> kv in MiscReference)
        {
            if (kv.Value.misc_type == (int)proto.MiscType.VipLevel)
            {
                tempMisc.Add(kv.Value);
            }
        }
        return tempMisc;
    }

    /// <summary>
    /// First VipLevel row whose level equals the argument; null when none match.
    /// </summary>
    public static proto.MiscReference GetVipLevelParam(int level)
    {
        foreach (KeyValuePair<int, proto.MiscReference> kv in MiscReference)
        {
            if (kv.Value.misc_type == (int)proto.MiscType.VipLevel && kv.Value.level == level)
            {
                return kv.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first VipLevel row, in enumeration order, whose param_int is larger than
    /// deposit; rows at or below deposit are skipped.
    /// </summary>
    public static proto.MiscReference GetVipLevelConfig(int deposit)
    {
        foreach (KeyValuePair<int, proto.MiscReference> kv in MiscReference)
        {
            if (kv.Value.misc_type != (int)proto.MiscType.VipLevel)
                continue;

            if (kv.Value.param_int <= deposit)
                continue;

            return kv.Value;
        }
        return null;
    }

    /// <summary>
    /// Takes the level of the next threshold above deposit and subtracts one; with thresholds 100,
    /// 300 and 1000 for levels 1 to 3 enumerated in that order, deposit 500 stops at level 3 and
    /// yields 2. When no threshold exceeds deposit, it returns 9.
    /// </summary>
    public static int CalcVipLevelByDeposit(int deposit)
    {
        proto.MiscReference misc = GetVipLevelConfig(deposit);
        if (misc == null)
            return 9;
        return misc.level - 1;
    }

    /// <summary>
    /// Returns the stored list instance, in load order.
    /// </summary>
    public static List<proto.VipReference> GetVipReference()
    {
        return VipReference;
    }

    /// <summary>
    /// First VIP row in load order whose vip_type matches; null when none match.
    /// </summary>
    public static proto.VipReference GetVipConfig(int vipType)
    {
        foreach (var vip in VipReference)
        {
            if (vip.vip_type == vipType)
            {
                return vip;
            }
        }
        return null;
    }

    public static proto.ItemTableReference GetItemTableReference(int id)
    {
        proto.ItemTableReference itemTable;
        ItemTableReference.TryGetValue(id, out itemTable);

        return itemTable;
    }

    public static proto.AwardReference GetAwardReference(int id)
    {
        proto.AwardReference award;
        AwardReference.TryGetValue(id, out award);

        return award;
    }

    /// <summary>
    /// 根据钻石数量，计算vip等级
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public static int GetVipLevel(int num)
    {
        // Keeps the highest VipLevel level whose param_int is at or below num, without relying on
        // order; with thresholds 100, 300 and 1000 for levels 1 to 3, num 500 gives 2, and num 50
        // gives 0.
        int id = 0;
        foreach (KeyValuePair<int, proto.MiscReference> kv in MiscReference)
        {
            if (kv.Value.misc_type == (int)proto.MiscType.VipLevel)
            {
                if (num >= kv.Value.param_int && id < kv.Value.level)
                {
                    id = kv.Value.level;
                }
            }
        }
        return id;
    }

    /// <summary>
    /// Uses quality as the index into the seven-slot cost array, then the grade as the key of that
    /// quality's table; a grade missing from the table costs 0.
    /// </summary>
    public static int GetEquipUpGradeCost(int quality, int grade)
    {
        var config = EquipUpGradeCost[quality];
        if (config.ContainsKey(grade))
        {
            return config[grade];
        }
        else
        {
            return 0;
        }
    }

    public static int GetEquipGradeIncRate(int grade)
    {
        if (EquipGradeIncRates.ContainsKey(grade))
        {
            return EquipGradeIncRates[grade];
        }

        return 0;
    }

    /// <summary>
    /// Every grade row with the given grade, in load order.
    /// </summary>
    public static List<proto.GradeReference> GetGradeReference(int grade)
    {
        List<proto.GradeReference> gradelist = new List<proto.GradeReference>();

        foreach (var graderef in GradeReference)
        {
            if (graderef.grade == grade)
            {
                gradelist.Add(graderef);
            }
        }

        return gradelist;
    }

    /// <summary>
    /// Returns the grow value of the last matching grade row in load order, or 0 when none match.
    /// </summary>
    public static int GetGradeGrowup(int grade)
    {
        int offset = 0;

        foreach (var graderef in GradeReference)
        {
            if (graderef.grade == grade)
            {
                offset = graderef.grow;
            }
        }

        return offset;
    }

    /// <summary>
    /// Returns the last row matching both refid and grade; when nothing matches, it returns a newly
    /// constructed empty EquipGradeReference instead of null.
    /// </summary>
    public static proto.EquipGradeReference GetEquipGradeReference(int refid, int grade)
    {
        proto.EquipGradeReference egr = new proto.EquipGradeReference();

        foreach (var equip in EquipGradeReference)
        {
            if (equip.refid == refid && equip.grade == grade)
            {
                egr = equip;
            }
        }

        return egr;
    }

    /// <summary>
    /// Every equipment grade row for this refid, in load order.
    /// </summary>
    public static List<proto.EquipGradeReference> GetEquipGradeReference(int refid)
    {
        List<proto.EquipGradeReference> gradelist = new List<proto.EquipGradeReference>();

        foreach (var graderef in EquipGradeReference)
        {
            if (graderef.refid == refid)
            {
                gradelist.Add(graderef);
            }
        }

        return gradelist;
    }

    /// <summary>
    /// Distinct interval values across all skills, sorted ascending; GetSkillLevelUpCost uses a
    /// skill's position in this list to pick its cost column.
    /// </summary>
    public static List<int> GetSkillIntervalList()
    {
        List<int> intervalList = new List<int>();
        foreach (KeyValuePair<int, proto.SkillReference> kv in SkillConfig)
        {
            if (!intervalList.Contains(kv.Value.interval))
            {
                intervalList.Add(kv.Value.interval);
            }
        }

        intervalList.Sort();

        return intervalList;
    }

    /// <summary>
    /// For each section id, in ascending order, stores the maps whose section field equals it, in
    /// ascending map id order; a section with no maps gets an empty list.
    /// </summary>
    private static void BuildSectionMaps()
    {
        foreach (int id in SectionReference.Keys)
        {
            SectionMaps.Add(id, MapConfig.Values.Where(e => e.section == id).ToList());
        }
    }

    /// <summary>
    /// Copies the stored map list for the section into a new array.
    /// </summary>
    public static proto.MapReference[] GetMapReferencesBySectionId(int sectionId)
    {
        List<proto.MapReference> references;
        SectionMaps.TryGetValue(sectionId, out references);
        return references.ToArray();
    }

    /// <summary>
    /// First rank row in load order whose start_lv to end_lv range, ends included, contains the
    /// level; null when no range does.
    /// </summary>
    public static proto.ColosseumRankReference GetColosseumRankReference(int level)
    {
        proto.ColosseumRankReference reference = null;
        foreach (var table in ColosseumRankReference)
        {
            if (level >= table.start_lv && level <= table.end_lv)
            {
                reference = table;
                break;
            }
        }

        return reference;
    }

    /// <summary>
    /// Keyed lookup of a colosseum role table by id; null when absent.
    /// </summary>
    public static proto.ColosseumRoleTableReference GetColosseumTabelReferenceByTabelId(int id)
    {
        if (ColosseumRoleTableReference.ContainsKey(id))
            return ColosseumRoleTableReference[id];
        return null;
    }
    
    /// <summary>
    /// Matches ptype, prize_type and level together and keeps the last match enumerated; null when
    /// none match.
    /// </summary>
    public static proto.AwardReference GetAwardReference(int ptype, int prizeType, int level)
    {
        proto.AwardReference awardType = null;
        foreach (KeyValuePair<int, proto.AwardReference> kv in AwardReference)
        {
            if (kv.Value.ptype == ptype && kv.Value.prize_type == prizeType && kv.Value.level == level)
            {
                awardType = kv.Value;
            }
        }
        return awardType;
    }

    /// <summary>
    /// Every award with the given ptype and parm1, without a level filter.
    /// </summary>
    public static List<proto.AwardReference> GetAwardReferencesByTypeAndParm1(int type, int parm1)
    {
        List<proto.AwardReference> awards = new List<proto.AwardReference>();
        foreach (KeyValuePair<int, proto.AwardReference> kv in AwardReference)
        {
            if (kv.Value.ptype == type && kv.Value.parm1 == parm1)
            {
                awards.Add(kv.Value);
            }
        }
        return awards;
    }

    /// <summary>
    /// Like GetAwardReferencesByTypeAndParm1, but also requires the level to match.
    /// </summary>
    public static List<proto.AwardReference> GetOpenServerAwardReference(int ptype, int conditionType, int level)
    {
        List<proto.AwardReference> awardList = new List<proto.AwardReference>();
        foreach (KeyValuePair<int, proto.AwardReference> kv in AwardReference)
        {
            if (kv.Value.ptype == ptype && kv.Value.parm1 ==  conditionType && kv.Value.level == level)
            {
                awardList.Add(kv.Value);
            }
        }
        return awardList;
    }

    /// <summary>
    /// Distinct prize_type values among awards of the ptype, in the order first seen.
    /// </summary>
    public static List<int> GetAwardReferencePrizeType(int ptype)
    {
        List<int> list = new List<int>();
        foreach (KeyValuePair<int, proto.AwardReference> kv in AwardReference)
        {
            if (kv.Value.ptype == ptype)                
            {
                if (!list.Contains(kv.Value.prize_type))
                {
                    list.Add(kv.Value.prize_type);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// First row in load order with the rank type whose begin_rank to end_rank range, ends
    /// included, holds the ranking; rows 1–3 and 4–10 put ranking 5 in the second.
    /// </summary>
    public static proto.SKingRankReference GetSkingRankReference(int type, int ranking)
    {
        proto.SKingRankReference reference = null;
        foreach (var table in SKingRankReference)
        {
            if (table.ranktype == type && ranking >= table.begin_rank && ranking <= (int)table.end_rank)
            {
                reference = table;
                break;
            }
        }

        return reference;
    }

    /// <summary>
    /// Every rank row of the given rank type, in load order.
    /// </summary>
    public static List<proto.SKingRankReference> GetSkingRankReferenceByType(int type)
    {
        List<proto.SKingRankReference> references = new List<proto.SKingRankReference>();

        foreach (var table in SKingRankReference)
        {
            if (table.ranktype == type)
            {
                references.Add(table);
            }
        }

        return references;

    }
    /// <summary>
    /// Picks the gold cost column from the levelup row for the next level: the skill's interval is
    /// ranked among all distinct intervals, so with intervals 2, 5 and 9, a skill with interval 5
    /// is index 1 and pays skill2_gold. An index of 3 or more leaves the cost at 0, and a missing
    /// next-level row gives -1.
    /// </summary>
    public static int GetSkillLevelUpCost(ClientSkill skill)
    {
        int cost = 0;
        List<int> intervallist = GlobalConfig.GetSkillIntervalList();//从小到大
        intervallist.Sort();
        int index = -1;
        for (int i = 0; i < intervallist.Count; i++)
        {
            if (skill.Reference.interval == intervallist[i])//找第几个技能 interval
            {
                index = i;
                break;
            }
        }
        proto.LevelupReference reference = GlobalConfig.GetLevelUpReference(skill.Level + 1);

        if (reference != null)
        {
            switch (index)
            {
                case 0:
                    cost = reference.skill1_gold;
                    break;
                case 1:
                    cost = reference.skill2_gold;
                    break;
                case 2:
                    cost = reference.skill3_gold;
                    break;
            }
        }
        else
        {
            cost = -1;//是满级
        }

        return cost;
    }

    /// <summary>
    /// get pvp
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static List<proto.pvpchatReference> GetPvpChatReference(int type)
    {
        // Every pvp chat entry whose msgtype matches, in load order.
        List<proto.pvpchatReference> pvpReferenceList = new List<proto.pvpchatReference>();
        foreach (var pvpReference in PvpChatReference)
        {
            if (type == pvpReference.msgtype)
            {
                pvpReferenceList.Add(pvpReference);
            }
        }
        return pvpReferenceList;
    }
    /// <summary>
    /// getpvpbyid
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static proto.pvpchatReference GetPvpChatReferenceById(int id)
    {
        // Scans all entries without stopping, so the last entry with the id is returned; null when
        // none match.
        proto.pvpchatReference pvpReferenceList = null;
        foreach (var pvpReference in PvpChatReference)
        {
            if (id == pvpReference.id)
            {
                pvpReferenceList = pvpReference;
            }
        }
        return pvpReferenceList;
    }

    /// <summary>
    /// Returns the last special section with the id in load order, or null.
    /// </summary>
    public static proto.SpecialSectionReference GetSpecialSectionReference(int id)
    {
        proto.SpecialSectionReference specialReference = null;
        foreach (var pvpReference in SpecialSectionReference)
        {
            if (id == pvpReference.id)
            {
                specialReference = pvpReference;
            }
        }
        return specialReference;
    }

    /// <summary>
    /// RankConfig is keyed by begin_rank, so a lookup by id has to scan every row; the last match
    /// wins.
    /// </summary>
    public static proto.RankReference GetRankReference(int id)
    {
        proto.RankReference rankReference = null;
        foreach (KeyValuePair<int, proto.RankReference> kv in RankConfig)
        {
            if (id == kv.Value.id)
            {
                rankReference = kv.Value;
            }
        }
        return rankReference;
    }

    /// <summary>
    /// Number of rank rows, which equals the number of distinct begin_rank keys.
    /// </summary>
    public static int GetRankReferenceCount()
    {
        return RankConfig.Count;
    }

    /// <summary>
    /// Casts sysfunction to int for the comparison and keeps the last matching row in load order.
    /// </summary>
    public static proto.FunctionParmReference GetFunctionParmReferenceByType(int type)
    {
        proto.FunctionParmReference functionParmReference = null;
        foreach(var _reference in FunctionParmReferences)
        {
            if ((int)_reference.sysfunction == type)
                functionParmReference = _reference;
        }
        return functionParmReference;
    }

    /// <summary>
    /// Last activity in load order whose condition equals the given type; null when none match.
    /// </summary>
    public static proto.NGSActivityReference GetNgsActivityReferenceByCondition(proto.NGSActivityReference.NGSAType conditionType)
    {
        proto.NGSActivityReference activityReference = null;
        foreach(var reference in NGSActivityReference)
        {
            if (reference.condition == conditionType)
                activityReference = reference;
        }
        return activityReference;
    }

    /// <summary>
    /// Last row with the id in load order, or null.
    /// </summary>
    public static proto.DraugAttrReference GetDraugAttrReference(int id)
    {
        proto.DraugAttrReference referece = null;
        foreach(var _ref in DraugAttrReference)
        {
            if (_ref.id == id)
                referece = _ref;
        }
        return referece;
    }

    /// <summary>
    /// Last level-up row matching both the up type and the level.
    /// </summary>
    public static proto.DraugLevelUpReference GetDraugLeveLUpReferenceByTypeAndLevel(proto.DraugUpType type, int level)
    {
        proto.DraugLevelUpReference referece = null;
        foreach(var _ref in DraugLevelUpReference)
        {
            if (_ref.uptype == type && _ref.level == level)
                referece = _ref;
        }
        return referece;
    }

    /// <summary>
    /// Counts level-up rows with uptype 0; when grade is not -1, it counts only those whose
    /// draugparm equals grade, so -1 counts them all.
    /// </summary>
    public static int GetMaxDraugLeveLUpNumByGrade(int grade = -1)
    {
        int result = 0;
        foreach(var reference in DraugLevelUpReference)
        {
            if(grade != -1)
            {
                //grade只是用于计算等级是否满足，不能直接和Draug.DraugGrade比较
                if (reference.uptype == 0 && reference.draugparm == grade)
                    result += 1;
            }else if(reference.uptype == 0)
                result += 1;
        }
        return result;
    }

    /// <summary>
    /// Counts the level-up rows whose uptype is Grade.
    /// </summary>
    public static int GetMaxDraugGradeNum()
    {
        int result = 0;
        foreach(var reference in DraugLevelUpReference)
        {
            if (reference.uptype == proto.DraugUpType.Grade)
                result += 1;
        }
        return result;
    }

    /// <summary>
    /// Last stronghold row in load order whose hour equals the argument; null when none match.
    /// </summary>
    public static proto.StrongHoldParmReference GetStrongHoldReferenceByHours(int hours)
    {
        proto.StrongHoldParmReference reference = null;
        foreach(var _ref in StrongHoldReference)
        {
            if (_ref.hour == hours)
                reference = _ref;
        }
        return reference;
    }
    /// <summary>
    /// Every open-time row of the given f_type, in load order.
    /// </summary>
    public static List<proto.OpenTimeReference> GetOpenTimeReferencesByType(int type)
    {
        List<proto.OpenTimeReference> references = new List<proto.OpenTimeReference>();
        foreach(var reference in OpenTimeReference)
        {
            if (reference.f_type == type)
                references.Add(reference);
        }
        return references;
    }

    /// <summary>
    /// Finds the VipDaily misc row for the level and returns the gift rows for its item_id; null
    /// when the level has no row, and an empty list when the item has no gifts.
    /// </summary>
    public static List<proto.GiftReference> GetVipDailyByVipLevel(int Level)
    {
        proto.MiscReference misc;
        VipDailyReference.TryGetValue(Level, out misc);
        if (misc == null)
            return null;
        else
        {
            var config = GlobalConfig.GetGiftItem(misc.item_id);
            return config;
        }
    }
}
