/// <summary>
/// Integer codes that separate damage entries from cure entries when AI parameters are loaded.
/// </summary>
public static class AISkillType
{
    //伤害技能
    public static int Damage = 0;
    //治疗技能
    public static int Cure = 1;
}
