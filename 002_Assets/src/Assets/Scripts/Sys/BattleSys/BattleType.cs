/// <summary>
/// 战斗类型（BattleSys.CurBattleType）。
/// 作为阵型操作类型发给服务器的几项（PlayerSys.SetBattleIndex）取 C2SSetBattleIndex.OperatType 的值。
/// </summary>
public enum BattleType
{
    Unknow = 0,
    Normal = 1,
    Map = 1,                // NormalMap_Setup
    Absysm = 2,             // Abysim_Setup
    Colosseum = 3,          // Colosseum_Setup
    StrongestKing = 4,      // StrongestKing_Setup
    COLOSSEUM = 4,          // 角斗场换阵通知：ColosseumPanel 只处理 opType 4
    FogForest = 5,          // FogForest_Setup
    Artifact = 6,           // SectionReference.special：神器章节（无星级、不能扫荡）
    Arena = 8,              // Arena_NormalAttack_Setup
    Challenge = 10,
    Adventure = 11,
    Pillage = 12,
    FogForestAll = 25,      // FogForest_SetupAll
}
