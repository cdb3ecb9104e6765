/// <summary>
/// 战斗表现节点的种类（FightNode.AnimationType）。
/// </summary>
public enum FightEventType
{
    Skill,
    Buff,
}
