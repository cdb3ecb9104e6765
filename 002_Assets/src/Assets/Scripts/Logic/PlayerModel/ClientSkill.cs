/// <summary>
/// 英雄的技能：普通攻击或 attack_skill_1~5 之一。
/// </summary>
public class ClientSkill
{
    public int Id;
    public int Level;
    public bool Lock;                   // 品阶未到，技能未解锁

    private bool NormalAttack_;

    public ClientSkill()
    {
    }

    public ClientSkill(int id, int level, bool normalAttack)
    {
        this.Id = id;
        this.Level = level;
        this.NormalAttack_ = normalAttack;
        this.Reference = id > 0 ? GlobalConfig.GetSkillReference(id) : null;
    }

    public proto.SkillReference Reference { get; private set; }

    // 是否为英雄的普通攻击（attack_skill_id）
    public bool IsNormalAttack()
    {
        return this.NormalAttack_;
    }

    public static ClientSkill Clone(int id, int level)
    {
        return new ClientSkill(id, level, false);
    }

    public static ClientSkill Clone(ClientSkill skill)
    {
        ClientSkill clone = new ClientSkill(skill.Id, skill.Level, skill.NormalAttack_);
        clone.Lock = skill.Lock;
        return clone;
    }
}
