/// <summary>
/// 公会资源（迷雾森林共享英雄）的阵型操作类型，FogForest 与 C2SSetBattleIndex.OperatType.FogForest_Setup 同值。
/// </summary>
public enum GuildResType
{
    FogForest = 5,
}
