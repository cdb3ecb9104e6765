/// <summary>
/// PlayerSys 的事件类型。
/// </summary>
public delegate void Reset();

public delegate void LoginResult(proto.S2CLogin.ErrorCode errorCode);

public delegate void SetBattleIndexResult(int opType, int roleIndex, int oldBattleIndex, int newBattleIndex);

public delegate void SetRoleEquipResult(int roleIndex);
