/// <summary>
/// PackageSys.OnUpdatePackage：背包格子 index 有变化。
/// </summary>
public delegate void UpdatePackage(int index);
