namespace BasicProto
{
    /// <summary>
    /// Item kinds named the way the BasicProto protocol names them (StrongHoldSys reads stronghold
    /// rewards with them); the values are those of namespace proto.
    /// </summary>
    public static class ItemReference
    {
        public const int Type_IT_Matreial = (int)proto.PrizeType.ITEM;
        public const int Type_IT_Jades = (int)proto.PrizeType.GOLD;
        public const int Type_IT_Coins = (int)proto.PrizeType.COIN;
        public const int Type_MG_Exp = 7;
    }
}
