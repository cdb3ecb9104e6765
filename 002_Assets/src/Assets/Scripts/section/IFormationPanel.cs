using System.Collections.Generic;
using proto;

/// <summary>
/// 打开布阵界面（FormationPanel）的界面：提供可上阵的英雄、敌方阵型，并处理换阵和开战。
/// </summary>
public interface IFormationPanel
{
    ClientRole[] GetRoles();

    Team GetEnemies();

    void SetBattleIndex(int roleindex, int battleindex);

    void SetBattleIndexAll(List<ClientRole> roles);

    // ok: 开战；否则关闭布阵界面
    void OnFormationFinished(bool ok);

    // 英雄已阵亡（显示遮罩）
    bool Dead(ClientRole role);

    // 英雄已上阵
    bool Battle(ClientRole role);

    // 显示血条、怒气条
    bool ShowBar();

    BattleType GetBattleType();

    MapReference MapReference();

    SectionReference SectionReference();

    // 开战按钮的文字用系统提示 500349（否则 500348）
    bool ShowFightText();
}
