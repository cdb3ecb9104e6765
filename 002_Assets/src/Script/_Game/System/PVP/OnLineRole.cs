/// <summary>
/// Holds a ClientRole together with a Def.QQOpenInfo value.
/// </summary>
public class OnLineRole 
{
    public ClientRole role;
    public Def.QQOpenInfo info;
}
