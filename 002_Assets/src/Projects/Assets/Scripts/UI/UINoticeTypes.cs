/// <summary>
/// UINotice 显示哪些按钮。
/// </summary>
public enum _ButtonType
{
    all,            // 确定和取消
    onlyOK,
    onlyCancel,
    noButton,       // 不显示按钮
    nothing,        // 不显示按钮，过一会自动关闭
}

/// <summary>
/// UINotice 点确定后执行的操作（UINotice.OnOkClick）。none 为普通的消费确认。
/// </summary>
public enum _OperateType
{
    none,
    invalid,
    notEnoughEnergy,
    resetMap,
    vipRecharge,
    recharge,
    openMagicAll,
    pvpconectnotice,
    fight,
    fightQuit,
    upgradeEquip,
    buyGold,
    buyEnergy,
    buyAdventure,
    buyArena,
    buyPillagePoint,
    openAssistant,
    refreshStoreItem,
    resetAbysm,
    abysmFight,
    ReSetFogForest,
    ColosseumReset,
    StrongestKingFormation,
    draugSave,
    draugAgain,
    Garrison,
    Harvest,
}
