/// <summary>
/// 主城功能建筑，建筑物体名即此编号（UICityManager.ShowPanelByFuncId）。
/// </summary>
public enum FuncBuildType
{
    E_Build_Store = 0,
    E_Build_StrongestKing = 1,
    E_Build_Colosseum = 2,
    E_Build_Abysm = 3,
    E_Build_FogForest = 4,
    E_Build_Guild = 5,
    E_Build_Altar = 6,
}
