/// <summary>
/// Integer keys under which SetupAIParames files each AI scoring weight, and by which
/// AISkillSelector reads the weights back. One key can be read from several maps: TargetFullRage
/// and the Pro keys are read from the kill, survive and cure maps alike, while CureEffectDec is
/// read from the survive map. The values are mutable static fields, so changing one changes the
/// entry that every lookup uses.
/// </summary>
public static class AIParamesType
{
    public static int None = 0;

    //目标死亡条件分数
    public static int Die = 1;
    public static int DieStoleHP = 2;
    public static int TargetFullRage = 3;
    public static int TargetImmu = 4;

    //目标存活维度分数
    public static int DamageValue = 5;
    public static int Dizziness = 6;
    public static int Silence = 7;
    public static int MinusRageEffect = 8;
    public static int StoleHpEffect = 9;
    public static int CriticalEffect = 10;
    public static int OtherEffect = 11;
    public static int MinusHPRate = 12;
    public static int ProArcher = 13;
    public static int ProAssassin = 14;
    public static int ProAssist = 15;
    public static int ProMage = 16;
    public static int ProWarrior = 17;
    public static int ProTank = 18;

    //友方治疗分数
    public static int CureValue = 19;
    public static int HPShield = 20;
    public static int AllImmuBuff = 21;
    public static int PhyImmuBuff = 22;
    public static int MageImmuBuff = 23;

    public static int PhyAlive20 = 24;
    public static int PhyAlive50 = 25;
    public static int PhyAliveGreater50 = 26;
    public static int MagAlive20 = 27;
    public static int MagAlive50 = 28;
    public static int MagAliveGreater50 = 29;

    public static int MinusHpLow20 = 30;
    public static int MinusHpLow55 = 31;
    public static int MinusHpLGeater55 = 32;
    
    //治疗被削弱
    public static int CureEffectDec = 33;

}
