namespace G9
{
    /// <summary>
    /// 商店类型，取值同 proto.StoreType (UINotice.SetRefreshStoreNotice)。
    /// </summary>
    public enum eStoreType
    {
        SKing = (int)proto.StoreType.SKing,
    }
}
