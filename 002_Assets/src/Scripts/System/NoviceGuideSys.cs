/*
 * Decides when each beginner tutorial step and each feature-unlock notice may run. It reads the
 * player's progress from PlayerSys (completed guides, finished maps, account level and roles) and
 * static tables from Global and GlobalConfig. CheckNoviceType is the main entry point: it takes a
 * GuideType and returns whether that guide should start now, handing off to the rune, equipment,
 * Draug and level helpers below. Most checks only read state. CheckNewFeatures and four
 * CheckNoviceType branches also mark features or guides complete through PlayerSys, so calling
 * them changes what later calls return.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using proto;

public class NoviceGuideDef
{
    // 引导条件的目标（CheckNoviceGuide 的 conditionValue）
    public static class NoviceGuideTarget
    {
        public const string DungeonPanel = "DungeonPanel", StagesButton = "StagesButton", MonsterinfomationPanel = "MonsterinfomationPanel", StrongHoldBoss = "StrongHoldBoss";
    }

    /// <summary>
    /// The numeric values matter, not just the names. CheckNewFeatures walks every integer from 200
    /// to 4300, and CheckNoviceType gates the range from 1100 up to All, so renumbering a member
    /// changes which checks apply to it. Members are not declared in ascending order: OpenBox
    /// (4300) appears before HeroLevelUp (4000).
    /// </summary>
    public enum GuideType
    {
        None                   = 0,

        CreateRole             = 100,		    // 创建角色
        NormalDungeon1         = 200,           // 普通副本1
        Fight1				   = 300,		    // 战斗1
        HeroSynthesis		   = 400,           // 英雄合成
        NormalDungeon2		   = 500,           // 普通副本2
        Fight2                 = 600,           // 战斗2
        CombatEvaluation       = 610,           // 战斗评价
        NormalDungeon3         = 700,           // 普通副本3
        Box                    = 800,           // 宝箱
        Box2                   = 810,           // 宝箱2
        Altar				   = 900,           // 祭坛
        NormalDungeon7         = 950,           // 普通副本7
        NormalDungeon4         = 1000,          // 普通副本4
        EliteDungeon           = 1100,          // 精英副本
        HeroSynthesis2		   = 1110,          // 英雄合成2
        EquipRefining		   = 1200,		    // 装备精炼
        EquipRefining_2		   = 1205,		    // 装备精炼2
        EquipRefining_3		   = 1210,		    // 装备精炼3
        EquipRefining_4        = 1211,          // 装备精炼4
        NormalDungeon6         = 1250,          // 普通副本6
        RuneCompound1		   = 1300,		    // 符文炼金1
        RuneCompound2		   = 1310,		    // 符文炼金2
        RuneCompound3		   = 1320,		    // 符文炼金3
        RuneCompound4		   = 1330,		    // 符文炼金4
        RuneUpgrade		       = 1400,		    // 符文升级
        HeroStarUp             = 1500,          // 英雄升星
        MainQuest              = 1700,          // 主线任务
        SkillLevelUp		   = 1800,		    // 技能升级
        SkillLevelUp2		   = 1805,		    // 技能升级2
        SkillLevelUp3		   = 1806,		    // 技能升级3
        SkillLevelUp4		   = 1810,		    // 技能升级4
        SkillLevelUp5		   = 1811,		    // 技能升级5
        NormalDungeon5         = 1850,          // 普通副本5
        Exp                    = 1900,          // 经验
        NormalDungeon8         = 1930,          // 普通副本8
        NormalDungeon9         = 1950,          // 普通副本9
        NormalDungeon10        = 1960,          // 普通副本10
        NormalDungeon11        = 1970,          // 普通副本11
        Store                  = 2000,          // 商店
        Forest                 = 2100,          // 迷雾森林
        RandomFightting        = 2200,          // 随机乱斗
        KingOfTheWar           = 2300,          // 王者之战
        Abyss                  = 2400,          // 深渊回廊
        Guild                  = 2500,          // 公会
        Arena                  = 2600,          // 竞技场
        NewHeroFormation       = 2800,          // 开启新的英雄编队功能
        LookForMaterial        = 2900,          // 有新奖励材料时，引导玩家查看背包中的材料
        LookForMaterial_2      = 2905,          // 有新奖励材料时，引导玩家查看背包中的材料2
        AutoFight              = 3000,          // 自动战斗功能
        Chat                   = 3200,          // 聊天
        MultiWaveFight         = 3300,          // 多波战斗
        DungeonBox             = 3400,          // 副本宝箱
        Thief                  = 3500,          // 盗贼
        Terrorist              = 3600,          // 恐怖分子
        HoldBoss               = 3700,          // 抱着BOSS不放
        Draug                  = 3800,          // 德鲁格
        OpenBox                = 4300,          // 开启宝箱
        HeroLevelUp            = 4000,          // 英雄升级
        EquipRefining2         = 4100,          // 装备精炼2

        /// <summary>
        /// All = 1971 falls between NormalDungeon11 (1970) and Store (2000). It is the exclusive
        /// upper bound of CheckNoviceType's NormalDungeon4 prerequisite, so Store and every later
        /// value bypass that gate.
        /// </summary>
        All                    = 1971,          // 关闭所有新手引导
    }

    // 检查是否是新功能开启
    public static bool CheckNewFeatures(UILabel label)
    {
        // The loop steps through every integer from NormalDungeon1 (200) to OpenBox (4300), not
        // only declared members. TryGetValue leaves info null for values with no table entry, and
        // those values are skipped. Lower values come first, and the method returns at the first
        // feature whose level is reached and which has not been announced, so each call writes at
        // most one notice.
        for (GuideType i = NoviceGuideDef.GuideType.NormalDungeon1; i <= NoviceGuideDef.GuideType.OpenBox; i++)
        {
            NewFeaturesInfo info;
            Global.NewFeaturesInfoList.TryGetValue(i, out info);
            if (info == null)
            {
                continue;
            }
            if (PlayerSys.GetLevel() >= info.NeedLevel && !PlayerSys.IsCompleteNewFeatures(i))
            {
                label.text = info.OpenNoticeContent;
                // Marking the feature complete here is what stops the same notice from being
                // chosen again on the next call.
                PlayerSys.SetCompleteNewFeatures(i);
                return true;
            }
        }
        return false;
    }

    // 检查某功能是否开启
    public static bool CheckNoviceLevel(GuideType type, bool bShowNotice = true)
    {   
        // Compares the account level with the feature's NeedLevel. type must have an entry in
        // NewFeaturesInfoList for info to be set. With bShowNotice false it is a silent test,
        // which is how CheckNoviceType uses it.
        NewFeaturesInfo info;
        Global.NewFeaturesInfoList.TryGetValue(type, out info);
        if (PlayerSys.GetLevel() < info.NeedLevel)
        {
            if (bShowNotice)
            {
                Global.Instance.SetNotice(info.CantUseNoticeContent);
            }
            return false;
        }
        return true;
    }

    // 检查某功能是否开启(RoleId开启等级)
    public static bool CheckNoviceRoleLevel(GuideType type, int RoleId, bool bShowNotice = true)
    {
        // Same rule as CheckNoviceLevel, but it compares the level of the role looked up by RoleId
        // instead of the account level. CheckDraug calls it once per role.
        NewFeaturesInfo info;
        Global.NewFeaturesInfoList.TryGetValue(type, out info);
        if (PlayerSys.GetRoleByRefid(RoleId).Level < info.NeedLevel)
        {
            if (bShowNotice)
            {
                Global.Instance.SetNotice(info.CantUseNoticeContent);
            }
            return false;
        }
        return true;
    }

    // 检查是否开启某种新手玩法
    public static bool CheckNoviceType(GuideType type)
    {
        // This branch handles guides already marked complete, which normally give false. The
        // listed dungeon guides and LookForMaterial_2 give true again while their map is
        // unfinished. For example, NormalDungeon3 completed with map 3 not finished returns true,
        // and it keeps passing until that map is finished.
        if (PlayerSys.IsCompleteGuide(type))
        {
            if (type == GuideType.NormalDungeon3)
            {
                if (!PlayerSys.IsMapFinished(3))
                {
                    return true;
                }
            }
            else if (type == GuideType.NormalDungeon4)
            {
                if (!PlayerSys.IsMapFinished(4))
                {
                    return true;
                }
            }
            else if (type == GuideType.NormalDungeon5)
            {
                if (!PlayerSys.IsMapFinished(6))
                {
                    return true;
                }
            }
            else if (type == GuideType.NormalDungeon6)
            {
                if (!PlayerSys.IsMapFinished(7))
                {
                    return true;
                }
            }
            else if (type == GuideType.NormalDungeon7)
            {
                if (!PlayerSys.IsMapFinished(10))
                {
                    return true;
                }
            }
            else if (type == GuideType.NormalDungeon8)
            {
                if (!PlayerSys.IsMapFinished(12))
                {
                    return true;
                }
            }
            else if (type == GuideType.NormalDungeon9)
            {
                if (!PlayerSys.IsMapFinished(14))
                {
                    return true;
                }
            }
            else if (type == GuideType.NormalDungeon10)
            {
                if (!PlayerSys.IsMapFinished(15))
                {
                    return true;
                }
            }
            else if (type == GuideType.LookForMaterial_2)
            {
                if (!PlayerSys.IsMapFinished(9))
                {
                    return true;
                }
            }
            return false;
        }

        // Every guide from EliteDungeon (1100) through NormalDungeon11 (1970) also needs
        // NormalDungeon4 complete. Values at or above All, such as Store, Chat or Arena, skip this
        // gate.
        if (type >= GuideType.EliteDungeon && type < GuideType.All)
        {
            if (!PlayerSys.IsCompleteGuide(GuideType.NormalDungeon4))
            {
                return false;
            }
        }

        // Fetched once here and used only by the RuneCompound cases.
        ClientRole[] roles = PlayerSys.GetAllRoles();

        // Cases that break fall through to the final return true, so such a case only has to
        // reject. Types with no case at all, such as Chat or AutoFight, pass once the two checks
        // above are cleared.
        switch (type)
        {
            // OpenBox, KingOfTheWar and HeroLevelUp always return false from this method.
            case GuideType.OpenBox:
                return false;
            case GuideType.Draug:
                return CheckDraug();
            case GuideType.Terrorist:
                return BattleSys.IsTerroristMap();
            case GuideType.Thief:
                return BattleSys.IsThiefMap();
            case GuideType.DungeonBox:
                {
                    MapInfo mapInfo = PlayerSys.GetNowMap();
                    // Passes only when the current map's reference has map_type 15 and section 2.
                    if (mapInfo.Reference.map_type == 15 && mapInfo.Reference.section == 2)
                    {
                        return true;
                    }
                    return false;
                }
            case GuideType.MultiWaveFight:
                if (!BattleSys.IsMultiWave())
                {
                    return false;
                }
                break;
            case GuideType.CombatEvaluation:
                // Open only in the window after Fight2 is complete and before NormalDungeon3 is
                // complete.
                if (!PlayerSys.IsCompleteGuide(GuideType.Fight2) || PlayerSys.IsCompleteGuide(GuideType.NormalDungeon3))
                {
                    return false;
                }
                break;
            case GuideType.NormalDungeon4:
                if (!PlayerSys.IsCompleteGuide(GuideType.HeroSynthesis))
                {
                    return false;
                }
                break;
                
            case GuideType.NormalDungeon10:
                if (!PlayerSys.IsCompleteGuide(GuideType.HeroSynthesis2))
                {
                    return false;
                }
                break;
            case GuideType.Altar:
                // Needs account level 3 and the EquipRefining2 guide (4100, satisfied by map 9),
                // not the EquipRefining chain at 1200.
                if (PlayerSys.GetLevel() < 3)
                {
                    return false;
                }
				if (!PlayerSys.IsCompleteGuide(GuideType.EquipRefining2))
				{
					return false;
				}
				break;
            case GuideType.NormalDungeon7:
                if (!PlayerSys.IsCompleteGuide(GuideType.Altar))
                {
                    return false;
                }
                break;
            // Box2 is available only until Altar is complete.
            case GuideType.Box2:
                if (PlayerSys.IsCompleteGuide(GuideType.Altar))
                {
                    return false;
                }
                break;
            // The opening chain runs NormalDungeon1, Fight1, NormalDungeon2, Fight2,
            // NormalDungeon3, then Box. Each case requires the guide before it to be complete.
            case GuideType.Box:
                if (!PlayerSys.IsCompleteGuide(GuideType.NormalDungeon3))
                {
                    return false;
                }
                break;
            case GuideType.NormalDungeon3:
                if (!PlayerSys.IsCompleteGuide(GuideType.Fight2))
                {
                    return false;
                }
                break;
            case GuideType.Fight2:
                if (!PlayerSys.IsCompleteGuide(GuideType.NormalDungeon2))
                {
                    return false;
                }
                break;
            case GuideType.NormalDungeon2:
                if (!PlayerSys.IsCompleteGuide(GuideType.Fight1))
                {
                    return false;
                }
                break;
            case GuideType.Fight1:
                if (!PlayerSys.IsCompleteGuide(GuideType.NormalDungeon1))
                {
                    return false;
                }
                break;
            // These cases decide on map progress alone and return directly. Besides the
            // NormalDungeon4 gate above, no other guide prerequisite applies.
            case GuideType.EliteDungeon:
                return PlayerSys.IsMapFinished(30);
            case GuideType.EquipRefining:
                return PlayerSys.IsMapFinished(6);
            // Open only after EquipRefining and before EquipRefining_3.
            case GuideType.EquipRefining_2:
                if (!PlayerSys.IsCompleteGuide(GuideType.EquipRefining))
                {
                    return false;
                }
                if (PlayerSys.IsCompleteGuide(GuideType.EquipRefining_3))
                {
                    return false;
                }
                break;
            // Passes once EquipRefining_2 is complete. Otherwise, if EquipRefining is complete and
            // the hero details panel is absent or hidden, it marks EquipRefining_2 complete itself
            // and passes, so that step is skipped. While the panel is showing, the check fails.
            case GuideType.EquipRefining_3:
                if (PlayerSys.IsCompleteGuide(GuideType.EquipRefining_2))
                {
                    return true;
                }
                if (PlayerSys.IsCompleteGuide(GuideType.EquipRefining) &&
                    !PlayerSys.IsCompleteGuide(GuideType.EquipRefining_2))
                {
                    if (HeroDetailsPanel.Instance == null || (HeroDetailsPanel.Instance != null && !HeroDetailsPanel.Instance.GetActiveSelf()))
                    {
                        PlayerSys.SetCompleteGuide(GuideType.EquipRefining_2);
                        return true;
                    }
                }
                return false;
            case GuideType.EquipRefining_4:
                if (!PlayerSys.IsCompleteGuide(GuideType.EquipRefining_3))
                {
                    return false;
                }
                break;
            case GuideType.NormalDungeon5:
                {
                    // 技能升级引导
                    if (PlayerSys.IsCompleteGuide(GuideType.SkillLevelUp5))
                    {
                        return true;
                    }
                    if (PlayerSys.IsCompleteGuide(GuideType.SkillLevelUp4) &&
                        !PlayerSys.IsCompleteGuide(GuideType.SkillLevelUp5))
                    {
                        if (HeroDetailsPanel.Instance == null || (HeroDetailsPanel.Instance != null && !HeroDetailsPanel.Instance.GetActiveSelf()))
                        {
                            PlayerSys.SetCompleteGuide(GuideType.SkillLevelUp5);
                            return true;
                        }
                    }
                    return false;
                }
            // Each rune step maps to rune slot index 0 to 3. The roles overload of CheckRuneGuide
            // passes if any role can fill that slot.
            case GuideType.RuneCompound1:
                return CheckRuneGuide(roles, 0);
            case GuideType.RuneCompound2:
                return CheckRuneGuide(roles, 1);
            case GuideType.RuneCompound3:
                return CheckRuneGuide(roles, 2);
            case GuideType.RuneCompound4:
                return CheckRuneGuide(roles, 3);
            case GuideType.RuneUpgrade:
                return CheckRuneUpgrade();
            case GuideType.HeroSynthesis:
                return PlayerSys.IsMapFinished(3);
            case GuideType.HeroSynthesis2:
                return PlayerSys.IsMapFinished(14);
            case GuideType.HeroStarUp:
                {
                    // Passes whenever Global.CheckAllRolesSoulStone returns anything other than
                    // -1.
                    return Global.CheckAllRolesSoulStone() != -1;
                }
            case GuideType.MainQuest:
                return PlayerSys.IsMapFinished(15);
            case GuideType.NormalDungeon11:
                {
                    if (!PlayerSys.IsCompleteGuide(GuideType.MainQuest))
                    {
                        return false;
                    }
                    break;
                }
            case GuideType.SkillLevelUp:
                {
                    // A silent account-level check, then map 4 must be finished. SkillLevelUp2,
                    // SkillLevelUp3 and SkillLevelUp5 each require the step before them.
                    if (!CheckNoviceLevel(type, false))
                    {
                        return false;
                    }
                    if (!PlayerSys.IsMapFinished(4))
                    {
                        return false;
                    }
                    break;
                }
            case GuideType.SkillLevelUp2:
                if (!PlayerSys.IsCompleteGuide(GuideType.SkillLevelUp))
                {
                    return false;
                }
                break;
            case GuideType.SkillLevelUp3:
                if (!PlayerSys.IsCompleteGuide(GuideType.SkillLevelUp2))
                {
                    return false;
                }
                break;
            case GuideType.SkillLevelUp4:

                // Uses the same self-completing pattern, but the prerequisite is SkillLevelUp
                // rather than SkillLevelUp2, and the step it marks complete is SkillLevelUp3.
                if (PlayerSys.IsCompleteGuide(GuideType.SkillLevelUp3))
                {
                    return true;
                }
                if (PlayerSys.IsCompleteGuide(GuideType.SkillLevelUp) &&
                    !PlayerSys.IsCompleteGuide(GuideType.SkillLevelUp3))
                {
                    if (HeroDetailsPanel.Instance == null || (HeroDetailsPanel.Instance != null && !HeroDetailsPanel.Instance.GetActiveSelf()))
                    {
                        PlayerSys.SetCompleteGuide(GuideType.SkillLevelUp3);
                        return true;
                    }
                }
                return false;
            case GuideType.SkillLevelUp5:
                if (!PlayerSys.IsCompleteGuide(GuideType.SkillLevelUp4))
                {
                    return false;
                }
                break;
            case GuideType.Exp:
                // A silent level check and map 10. NormalDungeon8 then requires Exp, and
                // NormalDungeon9 requires NormalDungeon8.
                if (!CheckNoviceLevel(type, false))
                {
                    return false;
                }
                if (!PlayerSys.IsMapFinished(10))
                {
                    return false;
                }
                break;
            case GuideType.NormalDungeon8:
                if (!PlayerSys.IsCompleteGuide(GuideType.Exp))
                {
                    return false;
                }
                break;
            case GuideType.NormalDungeon9:
                if (!PlayerSys.IsCompleteGuide(GuideType.NormalDungeon8))
                {
                    return false;
                }
                break;
            case GuideType.KingOfTheWar:
                return false;
			case GuideType.Store:
			case GuideType.RandomFightting:
            case GuideType.Abyss:
			case GuideType.Guild:
			case GuideType.Arena:
				// These features depend only on the account level from NewFeaturesInfoList, with
				// no notice shown.
				return CheckNoviceLevel(type, false);
            case GuideType.Forest:
                // Also requires that no UI is open, or that the only open UI is named
                // FogForestPanel.
                return CheckNoviceLevel(type, false) && (UIManager.GetNowUINum() <= 0 || (UIManager.GetNowUINum() == 1 && UIManager.GetLastUIName() == "FogForestPanel"));
			case GuideType.NewHeroFormation:
				// Needs at least four heroes.
				if (PlayerSys.GetPlayerHeroCount() < 4)
				{
					return false;
				}
				break;
            case GuideType.LookForMaterial:
                // LookForMaterial follows NormalDungeon6, and LookForMaterial_2 follows
                // LookForMaterial.
                if (!PlayerSys.IsCompleteGuide(GuideType.NormalDungeon6))
                {
                    return false;
                }
                break;
            case GuideType.LookForMaterial_2:
                if (!PlayerSys.IsCompleteGuide(GuideType.LookForMaterial))
                {
                    return false;
                }
                break;
            case GuideType.NormalDungeon6:
                // Passes once EquipRefining_4 is complete. After EquipRefining_3, with the hero
                // details panel absent or hidden, it marks EquipRefining_4 complete itself and
                // passes.
                if (PlayerSys.IsCompleteGuide(GuideType.EquipRefining_4))
                {
                    return true;
                }
                if (PlayerSys.IsCompleteGuide(GuideType.EquipRefining_3) &&
                    !PlayerSys.IsCompleteGuide(GuideType.EquipRefining_4))
                {
                    if (HeroDetailsPanel.Instance == null || (HeroDetailsPanel.Instance != null && !HeroDetailsPanel.Instance.GetActiveSelf()))
                    {
                        PlayerSys.SetCompleteGuide(GuideType.EquipRefining_4);
                        return true;
                    }
                }
                return false;
            case GuideType.HeroLevelUp:
                return false;
            case GuideType.EquipRefining2:    // 精炼宝箱(2)
                return PlayerSys.IsMapFinished(9);
        }
        return true;
    }

    // 检查装备能否精炼
    public static bool CheckEquipRefining(ClientItem equip, int roleLevel)
    {
        // Looks up the equipment's current grade row by item id and level, then all rows that
        // share its refid. The last index of that list is treated as the top level.
        EquipGradeReference current = GlobalConfig.GetEquipGradeReference(equip.Id, equip.Level);
        List<EquipGradeReference> gradeList = GlobalConfig.GetEquipGradeReference(current.refid);
        int maxLevel = gradeList.Count - 1;
        // Below the top level, the next row is level + 1 of nextrefid; at the top it is level 0 of
        // nextrefid. For example, 4 rows give maxLevel 3, so level 1 checks level 2 and level 3
        // checks level 0.
        EquipGradeReference next = GlobalConfig.GetEquipGradeReference(current.nextrefid, equip.Level < maxLevel ? equip.Level + 1 : 0);
        bool bEnough = true;
        // Each of the three cost slots is checked only when both its item refid and its amount are
        // positive. Once one slot is short, bEnough stays false and the later slots are skipped.
        if (next.cost_refid1 > 0 && next.cost_num1 > 0)
        {
            bEnough = PackageSys.SingleCountEnough(next.cost_refid1, next.cost_num1);
        }
        if (bEnough && next.cost_refid2 > 0 && next.cost_num2 > 0)
        {
            bEnough = PackageSys.SingleCountEnough(next.cost_refid2, next.cost_num2);
        }
        if (bEnough && next.cost_refid3 > 0 && next.cost_num3 > 0)
        {
            bEnough = PackageSys.SingleCountEnough(next.cost_refid3, next.cost_num3);
        }
        // Materials alone are not enough: the wearer's level must also reach the next row's
        // levellimit.
        return bEnough && roleLevel >= next.levellimit;
    }

    // 检查角色可精炼的装备位置
    public static int CheckEquipRefining(ClientRole role)
    {
        // Returns the index of the first equipment slot that can be refined. Returns -1 for a null
        // role, or when every slot is empty or unaffordable.
        if (role == null)
        {
            return -1;
        }
        ClientItem[] equips = role.Equips;
        for (int i = 0; i < equips.Length; i++)
        {
            if (equips[i] == null)
            {
                continue;
            }
            if (CheckEquipRefining(equips[i], role.Level))
            {
                return i;
            }
        }
        return -1;
    }

    // 检查装备精炼
    private static bool CheckEquipRefining(ClientRole[] roles)
    {
        if (roles == null)
        {
            return false;
        }
        // True as soon as any non-null role has a refinable slot.
        for (int i = 0; i < roles.Length; i++)
        {
            if (roles[i] == null)
            {
                continue;
            }
            if (CheckEquipRefining(roles[i]) >= 0)
            {
                return true;
            }
        }
        return false;
    }

    // 检查符文镶嵌引导
    private static bool ChecnRuneGuideStep(int index)
    {
        // 检查符文是否完成
        if (index == 0)
        {
            // Rune steps unlock strictly in order. Index n passes only while its own RuneCompound
            // guide is incomplete and, for n above 0, the previous RuneCompound guide is complete.
            // Any index outside 0 to 3 gives false.
            if (!PlayerSys.IsCompleteGuide(GuideType.RuneCompound1))
            {
                return true;
            }
        }
        else if (index == 1)
        {
            if (!PlayerSys.IsCompleteGuide(GuideType.RuneCompound2) &&
                PlayerSys.IsCompleteGuide(GuideType.RuneCompound1))
            {
                return true;
            }
        }
        else if (index == 2)
        {
            if (!PlayerSys.IsCompleteGuide(GuideType.RuneCompound3) &&
                PlayerSys.IsCompleteGuide(GuideType.RuneCompound2))
            {
                return true;
            }
        }
        else if (index == 3)
        {
            if (!PlayerSys.IsCompleteGuide(GuideType.RuneCompound4) &&
                PlayerSys.IsCompleteGuide(GuideType.RuneCompound3))
            {
                return true;
            }
        }

        return false;
    }

    // 检查是否符文镶嵌
    public static bool CheckRuneMosaic(ClientRole role, List<GradeReference> gradeList, int index)
    {
        // Fails unless the rune step order allows this index.
        if (!ChecnRuneGuideStep(index))
        {
            return false;
        }

        if (role == null)
        {
            return false;
        }
        ClientItem[] runes = role.Runes;
        // The index must be a real rune slot that is still empty, and gradeList must have a row at
        // that same position.
        if (index >= runes.Length)
        {
            return false;
        }
        if (runes[index] != null)
        {
            return false;
        }
        if (index >= gradeList.Count)
        {
            return false;
        }
        GradeReference grade = gradeList[index];
        // The grade row's cost_refid names the rune this slot needs. The player must hold at least
        // one of it, and the role's level must reach that item's role_level.
        ClientItem item = new ClientItem(grade.cost_refid);
        bool bHaveRune = PackageSys.GetRuneCount(item.Id) > 0;
        ItemReference itemReference = GlobalConfig.GetItemReference(grade.cost_refid);
        bool bOpen = role.Level >= itemReference.role_level;
        if (bHaveRune && bOpen)
        {
            return true;
        }
        return false;
    }

    // 检查符文合成
    public static bool CheckRuneCompound(ClientRole role, List<GradeReference> gradeList, int index)
    {
        if (!ChecnRuneGuideStep(index))
        {
            return false;
        }

        if (role == null)
        {
            return false;
        }
        ClientItem[] runes = role.Runes;
        if (index >= runes.Length)
        {
            return false;
        }
        if (runes[index] != null)
        {
            return false;
        }
        if (index >= gradeList.Count)
        {
            return false;
        }
        GradeReference grade = gradeList[index];
        ClientItem item = new ClientItem(grade.cost_refid);
        // Same slot checks as CheckRuneMosaic, but it looks for that rune's fragment item and
        // needs at least effect2_value of them. For example, effect2_value 10 with 9 fragments
        // fails.
        ClientItem fragment = PackageSys.GetRuneFragment(item.Id);
        bool bHaveFragment = fragment != null && PackageSys.GetCount(fragment.Id) >= fragment.Reference.effect2_value;
        ItemReference itemReference = GlobalConfig.GetItemReference(grade.cost_refid);
        bool bOpen = role.Level >= itemReference.role_level;
        if (bHaveFragment && bOpen)
        {
            return true;
        }
        return false;
    }

    // 检查符文引导
    public static bool CheckRuneGuide(ClientRole role, int index)
    {
        if (role == null)
        {
            return false;
        }
        // Uses the grade rows for the role's next grade (Grade + 1), sorted with
        // GradeReferenceCompare. The sorted position is what index selects, alongside
        // runes[index]. Socketing a held rune is tried before crafting one from fragments.
        List<GradeReference> gradeList = GlobalConfig.GetGradeReference(role.Grade + 1);
        gradeList.Sort(new GradeReferenceCompare());
        if (CheckRuneMosaic(role, gradeList, index))
        {
            return true;
        }

        if (CheckRuneCompound(role, gradeList, index))
        {
            return true;
        }
        return false;
    }

    // 检查符文引导
    private static bool CheckRuneGuide(ClientRole[] roles, int index)
    {
        if (roles == null)
        {
            return false;
        }

        // Passes for the first non-null role that qualifies for this slot index.
        for (int i = 0; i < roles.Length; i++)
        {
            if (roles[i] == null)
            {
                continue;
            }
            ClientRole role = roles[i];

            if (CheckRuneGuide(role, index))
            {
                return true;
            }
        }
        return false;
    }

    // 检查符文升级
    public static bool CheckRuneUpgrade(ClientRole role)
    {
        // Open only after the fourth rune step and before the upgrade guide itself is complete.
        if (!PlayerSys.IsCompleteGuide(GuideType.RuneCompound4) || PlayerSys.IsCompleteGuide(GuideType.RuneUpgrade))
        {
            return false;
        }
        if (role == null)
        {
            return false;
        }
        // Only the role whose reference id is 1 can qualify.
        if (role.Reference.id != 1)
        {
            return false;
        }
        // Counts filled rune slots and passes when the count reaches the number of grade rows for
        // the next grade. For example, 4 rows with 4 runes socketed gives true, and 3 runes gives
        // false.
        int count = 0;
        ClientItem[] runes = role.Runes;
        for (int i = 0; i < runes.Length; i++)
        {
            if (runes[i] != null)
            {
                count++;
            }
        }
        List<GradeReference> gradeList = GlobalConfig.GetGradeReference(role.Grade + 1);
        return count >= gradeList.Count ? true : false;
    }

    // 检查符文升级
    private static bool CheckRuneUpgrade()
    {
        // Used by CheckNoviceType's RuneUpgrade case; passes if any role qualifies.
        ClientRole[] roles = PlayerSys.GetAllRoles();
        for (int i = 0; i < roles.Length; i++)
        {
            if (roles[i] == null)
            {
                continue;
            }
            if (CheckRuneUpgrade(roles[i]))
            {
                return true;
            }
        }
        return false;
    }

    // 检查英雄合成
    private static bool CheckHeroSynthesis()
    {
        // Needs account level 2. Then, for each reference returned by GetNotHaveRoleReference, it
        // passes if the player holds at least effect2_value of that role's fragment item.
        if (PlayerSys.GetLevel() < 2)
        {
            return false;
        }
        List<RoleReference> rolesRef = GlobalConfig.GetNotHaveRoleReference();
        for (int i = 0; i < rolesRef.Count; i++)
        {
            RoleReference roleRef = rolesRef[i];
            ItemReference refs = GlobalConfig.GetRoleFragment(roleRef.id);
            if (refs != null && PackageSys.GetCount(refs.id) >= refs.effect2_value)
            {
                return true;
            }
        }
        return false;
    }

    // 检查任务
    private static bool CheckQuest(bool bDailyAward)
    {
        List<ClientQuest> quests = null;
        // bDailyAward selects the daily quest list. Otherwise the main quest list is used, but
        // only when map 9 exists and is finished. Passes if any non-null quest has Finish set.
        if (bDailyAward)
        {
            quests = QuestSys.GetEverydayQuests();
        }
        else
        {
            quests = QuestSys.GetMainQuests();
            MapInfo mapInfo = PlayerSys.GetMap(9);
            if (mapInfo == null)
            {
                return false;
            }
            if (!mapInfo.Finished)
            {
                return false;
            }
        }
        
        for (int i = 0; i < quests.Count; i++)
        {
            if (quests[i] == null)
            {
                continue;
            }
            ClientQuest quest = quests[i];
            if (quest.Finish)
            {
                return true;
            }
        }
        return false;
    }

    // 检查是否需要德鲁格引导
    private static bool CheckDraug()
    {
        // Passes if any non-null role meets the Draug level requirement; notices are suppressed.
        ClientRole[] roles = PlayerSys.GetAllRoles();

        for (int i = 0; i < roles.Length; i++)
        {
            if (roles[i] == null)
            {
                continue;
            }
            if (CheckNoviceRoleLevel(GuideType.Draug, roles[i].Id, false))
            {
                return true;
            }
        }
        return false;
    }
}
