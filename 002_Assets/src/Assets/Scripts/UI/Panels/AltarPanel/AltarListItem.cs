using proto;

/// <summary>
/// 祭坛英雄列表的一项：已有的英雄，或只收集了魂魄、可以合成的英雄。
/// </summary>
public class AltarListItem
{
    public const int HAVE = 0;              // 已拥有
    public const int CAN_SYNTHESIS = 1;     // 未拥有，魂魄够了可以合成

    public AltarListItem(RoleReference reference)
    {
        Reference = reference;
        Status_ = CAN_SYNTHESIS;
    }

    public AltarListItem(ClientRole role)
    {
        Role = role;
        Reference = role.Reference;
        Status_ = HAVE;
    }

    private readonly int Status_;

    public RoleReference Reference { get; private set; }

    public ClientRole Role { get; private set; }

    public int GetId()
    {
        return Reference.id;
    }

    public int GetStatus()
    {
        return Status_;
    }

    // 背包里这个英雄的魂魄数
    public int GetCount()
    {
        ClientItem fragment = PackageSys.GetHeroFragment(Reference.id);
        return fragment == null ? 0 : PackageSys.GetCount(fragment.Id);
    }

    // 合成需要的魂魄数
    public int GetMaxCount()
    {
        ItemReference fragment = GlobalConfig.GetItemReference(Reference.fragment_id);
        return fragment == null ? 0 : fragment.effect2_value;
    }
}
