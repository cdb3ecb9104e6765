/// <summary>
/// 查询玩家的阵容(StrongestKingSys.SendSKingRank)。与 proto.SKingOp 用同一个查询类型字段，取值不与之重复。
/// </summary>
public enum SKingQueryType
{
    Rank64To32 = 5,
    Rank32To16 = 6,
}
