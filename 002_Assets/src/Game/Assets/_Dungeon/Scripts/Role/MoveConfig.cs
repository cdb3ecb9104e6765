using UnityEngine;

/// <summary>
/// 战斗中英雄移动的参数（RoleDungeonDisplay）。
/// </summary>
public static class MoveConfig
{
    public const float Move_Distance = 0.1f;        // 离目标点小于此距离即算到达
    public const float RotateSpeed = 10f;           // 每帧最多转的角度
    public const float SphereRadius = 0.5f;         // 探地球半径
    public static readonly int GroundLayer = LayerMask.NameToLayer("Ground");
}
