/// <summary>
/// 离开主城前打开的窗口，回到主城时由 UICityManager 重新打开（Global.gLastWindType）。
/// </summary>
public enum LastWindowType
{
    None,
    Dungeon,
    Arena,
    Pillage,
    Abysm,
    Colosseum,
    FogForest,
    Strongest,
}
