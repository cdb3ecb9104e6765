/// <summary>
/// 一项消耗材料：道具和需要的数量。
/// </summary>
public class MaterialInfo
{
    public proto.ItemReference Reference;
    public int Count;
}
