/// <summary>
/// Integer codes for the target outcome that an AI scoring parameter applies to.
/// </summary>
public static class AIConditionType
{
    //目标死亡
    public static int TargetDie = 0;
    //目标免疫
    public static int TargetImmu = 1;
    //目标存活
    public static int TargetAlive = 2;

}
