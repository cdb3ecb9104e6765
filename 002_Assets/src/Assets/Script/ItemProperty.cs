/// <summary>
/// 道具的一条属性：效果编号（名称为系统提示 600000 + 编号）和数值。
/// </summary>
public class ItemProperty
{
    public int Name;
    public int Property;
}
