/// <summary>
/// 英雄魂魄（碎片）：还没有的英雄及背包里它的碎片数。
/// </summary>
public class ClientRoleFragment
{
    public int Id;                          // RoleReference id
    public proto.RoleReference Reference;
    public int Count;                       // 碎片数量
    public int Index;                       // 碎片在背包中的位置，没有为 -1
}
