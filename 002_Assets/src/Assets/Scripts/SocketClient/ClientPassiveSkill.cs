/// <summary>
/// Holds one passive skill's id and level and converts them to and from proto.PassiveSkill.
/// ReadFromProto looks up the config reference only for positive ids and leaves it null otherwise.
/// </summary>
public class ClientPassiveSkill
{
    public int Id;
    public int Level;

    public ClientPassiveSkill()
    {
    }

    public proto.PassiveSkillReference Reference { get; private set; }

    //从数据库读出的技能
    public void ReadFromProto(proto.PassiveSkill protoSkill)
    {
        this.Id = protoSkill.id;
        this.Level = protoSkill.level;

        this.Reference = this.Id > 0 ? GlobalConfig.GetPassiveSkillReference(this.Id) : null;
    }

    //将技能信息保存到数据库
    public proto.PassiveSkill SyncToProto()
    {
        proto.PassiveSkill skill = new proto.PassiveSkill();
        skill.id = this.Id;
        skill.level = this.Level;
        return skill;
    }
}
