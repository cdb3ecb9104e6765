/*
 * Keeps, for team slots 0 to 4, each dungeon party member's display object and unit, together with
 * the party's Team. Callers fill slots with SetDisplay and SetUnit, and Clear destroys every
 * placed display and starts over with empty slots and a new Team.
 */
using UnityEngine;

// 队伍关卡显示队列
public class TeamDungeonDisplay
{
    // 队伍
    private Team Team_;
    // 冒险队显示队列
    private RoleDungeonDisplay[] DisplayList_ = new RoleDungeonDisplay[5];
    // 冒险队伍单位队列
    private RoleUnit[] UnitList_ = new RoleUnit[5];

    // 清除
    public void Clear()
    {
        for (int i = 0; i < 5; ++i)
        {
            // Empty slots are skipped, so only placed displays are torn down.
            if (!DisplayList_[i])
                continue;

            // Each display's role is destroyed first, then its game object, and both slots are
            // emptied.
            DisplayList_[i].DestroyRole();
            GameObject.Destroy(DisplayList_[i].gameObject);
            DisplayList_[i] = null;
            UnitList_[i] = null;
        }
        DisplayList_ = new RoleDungeonDisplay[5];
        UnitList_ = new RoleUnit[5];
        Team_ = new Team();
    }

    // 取得显示队列
    public RoleDungeonDisplay GetDisplay(int index)
    {
        // The index must be 0 to 4, or the array access throws IndexOutOfRangeException; an
        // unfilled slot returns null.
        return DisplayList_[index];
    }

    // 取得单位
    public RoleUnit GetUnit(int index)
    {
        return UnitList_[index];
    }

    // 取得队伍
    public Team GetTeam()
    {
        // Returns null until Clear has run once, because Team_ is created only there.
        return Team_;
    }

    // 设定显示队列
    public void SetDisplay(int index, RoleDungeonDisplay display)
    {
        DisplayList_[index] = display;
    }

    // 设定单位
    public void SetUnit(int index, RoleUnit unit)
    {
        UnitList_[index] = unit;
    }

    // 销毁所有特效
    public void DestoryAllFx()
    {
        // Null slots are skipped, and each display removes its own effects.
        foreach (RoleDungeonDisplay display in DisplayList_)
        {
            if (display != null)
                display.DestoryAllFx();
        }
    }
}
