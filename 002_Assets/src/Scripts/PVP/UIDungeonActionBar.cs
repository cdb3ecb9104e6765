/*
 * Shows the battle action bar, with five ticker widgets per side, found as Player/0-4 and
 * Enemy/0-4, each following one unit's remaining time. AddUnit fills the slot given by the unit's
 * BattleIndex, and later calls find that slot again from the unit id. ElapseUnit advances a
 * ticker, and SortUnits stacks each side so the unit acting soonest draws on top. The constructor
 * also sets the static Instance.
 */
using UnityEngine;
using System;

public class UIDungeonActionBar
{
    UIElements.UITicker[] Player_ = new UIElements.UITicker[5];
    UIElements.UITicker[] Enemy_ = new UIElements.UITicker[5];
    UIElements.UITicker[] PlayerForSort_ = new UIElements.UITicker[5];
    UIElements.UITicker[] EnemyForSort_ = new UIElements.UITicker[5];

    UILabel TimeLabel_;
    GameObject RootGameObject_;

    public UIDungeonActionBar(Transform root)
    {
        Instance = this;
        RootGameObject_ = root.gameObject;
        TimeLabel_ = root.FindChild("TimeLabel").GetComponent<UILabel>();

        for (int i = 0; i < 5; ++i)
        {
            Player_[i] = new UIElements.UITicker(root.FindChild("Player/" + i));
            Enemy_[i] = new UIElements.UITicker(root.FindChild("Enemy/" + i));
        }
    }

    public static UIDungeonActionBar Instance
    {
        get;
        private set;
    }

    public void SetActive(bool actived)
    {
        RootGameObject_.SetActive(actived);
    }

    public void Reset()
    {
        // Hides every ticker and moves it to x -220 as its starting position.
        Vector3 offset = new Vector3(-220, 0, 0);
        for (int i = 0; i < 5; ++i)
        {
            Player_[i].SetActive(false);
            Player_[i].Root.transform.localPosition = offset;

            Enemy_[i].SetActive(false);
            Enemy_[i].Root.transform.localPosition = offset;
        }
    }

    public void AddUnit(RoleUnit unit)
    {
        UIElements.UITicker ui = BattleSys.IsMyTeamMember(unit.ID) ? Player_[unit.Role.BattleIndex] : Enemy_[unit.Role.BattleIndex];
        ui.SetActive(true);
        ui.SetRole(unit.Role.Reference);
        ui.SetIndex(unit.ID);
    }

    public void RemoveUnit(int unitId)
    {
        UIElements.UITicker ui = GetUIRole(unitId);
        ui.SetActive(false);
    }

    UIElements.UITicker GetUIRole(int unitId)
    {
        // Maps an id back to its slot by subtracting the team prefix, so an id must equal its
        // prefix plus the BattleIndex used in AddUnit.
        return BattleSys.IsMyTeamMember(unitId) ? Player_[unitId - BattleSys.MyTeamPrefix] : Enemy_[unitId - BattleSys.EnemyTeamPrefix];
    }

    public void ElapseUnit(RoleUnit unit, int tick)
    {
        UIElements.UITicker ui = GetUIRole(unit.ID);

        ui.Begin(unit.RemainTime, unit.ActionTime, unit.PauseTime);
        ui.ElapseTick(tick);
        // The skill-ready mark turns on at 300 rage or more.
        ui.SkillReady(unit.Role.Rage >= 300);
    }

    public void SetActionUnit(int unitId)
    {
        UIElements.UITicker ui = GetUIRole(unitId);
        ui.PlayOnAction();
        // Depth 10 lifts the acting ticker above the depths 1 to 5 that SortUnits assigns.
        ui.SetDepth(10);
    }

    public void SortUnits()
    {
        //actionbar上，人物的前后关系按照行动顺序排列
        Array.Copy(Player_, PlayerForSort_, 5);
        Array.Copy(Enemy_, EnemyForSort_, 5);

        Array.Sort<UIElements.UITicker>(PlayerForSort_, UnitDepthCompare);
        Array.Sort<UIElements.UITicker>(EnemyForSort_, UnitDepthCompare);

        for (int i = 0; i < 5; ++i)
        {
            // The first ticker after sorting gets depth 5, so remaining ticks of 10 and 30 give
            // depths 5 and 4.
            PlayerForSort_[i].SetDepth(5 - i);
            EnemyForSort_[i].SetDepth(5 - i);
        }
    }

    /// <summary>
    /// Equal remaining ticks fall back to ascending Index, so the order is deterministic.
    /// </summary>
    static int UnitDepthCompare(UIElements.UITicker e1, UIElements.UITicker e2)
    {
        if (e1.RemainTick == e2.RemainTick)
        {
            return e1.Index - e2.Index;
        }
        else
        {
            return e1.RemainTick - e2.RemainTick;
        }
    }
}
