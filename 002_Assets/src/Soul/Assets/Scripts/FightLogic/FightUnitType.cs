/// <summary>
/// 行动单位的种类，与 proto.FightUnitInfo.FightUnitType 同值。
/// </summary>
public enum FightUnitType
{
    NONE = 0,
    HERO = 1,
    BUFF = 2,
}
