using System.Collections.Generic;

/// <summary>
/// 一方的阵型（5 个位置）。战斗中还记录玩家给己方英雄下达的技能指令。
/// </summary>
public class Team
{
    public const int MAX_ROLE = 5;

    public ClientRole[] Roles = new ClientRole[MAX_ROLE];

    private readonly Dictionary<int, int> Commands_ = new Dictionary<int, int>();     // inFightId -> 技能 id

    public void AddRole(int battleIndex, ClientRole role)
    {
        Roles[battleIndex] = role;
    }

    public ClientRole GetRoleFromBattleIndex(int battleIndex)
    {
        return Roles[battleIndex];
    }

    public ClientRole GetRoleFromFightID(int fightId)
    {
        foreach (ClientRole role in Roles)
        {
            if (role != null && role.inFightId == fightId)
                return role;
        }
        return null;
    }

    public bool AllDead()
    {
        foreach (ClientRole role in Roles)
        {
            if (role != null && role.IsAlive())
                return false;
        }
        return true;
    }

    /// <summary>
    /// 下达技能指令（skillId 为 -1 时自动选择）
    /// </summary>
    public void SetCommand(int fightId, int skillId)
    {
        Commands_[fightId] = skillId;
    }

    public bool HaveCommand(ClientRole role)
    {
        return Commands_.ContainsKey(role.inFightId);
    }

    // 已下指令的英雄：它的回合在等待指令时已经计过
    public bool CanCasterSkill(ClientRole role)
    {
        return HaveCommand(role);
    }

    /// <summary>
    /// 取出指令对应的技能；没有指定可用技能时，放第一个怒气够的主动技能，都不够则普通攻击
    /// </summary>
    public ClientSkill QueryCommand(ClientRole role)
    {
        int skillId = -1;
        if (Commands_.TryGetValue(role.inFightId, out skillId))
            Commands_.Remove(role.inFightId);

        ClientSkill auto = null;
        foreach (ClientSkill skill in role.Skills)
        {
            if (skill.Lock || skill.Reference == null || skill.IsNormalAttack())
                continue;
            if (skill.Id == skillId)
                return skill;
            if (auto == null && skill.Reference.caster_type == 0 && skill.Reference.cost_rage <= role.Rage)
                auto = skill;
        }
        return auto != null ? auto : role.Skills[0];
    }
}
