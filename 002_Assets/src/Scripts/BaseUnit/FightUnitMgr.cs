/*
 * Keeps the fight units in one list that serves as the turn order. Units are added and removed by
 * reference or ID, ComputerActionSequence sorts the list in place, and GetNextFightUnit reads its
 * head. After a unit acts, ElapseTime passes that unit's remaining time to the others and resets
 * the actor, so a resort is needed before the next unit is read.
 */
using UnityEngine;
using System.Collections.Generic;
using proto;

public class FightUnitMgr
{
    /// <summary>
    /// The order is meaningful only after ComputerActionSequence has run, because adding or
    /// removing a unit does not resort the list.
    /// </summary>
    private List<FightUnit> mActionSequence = new List<FightUnit>();

    public FightUnitMgr()
    { }

    public void Clear()
    {
        mActionSequence.Clear();
    }

    public void AddFightUnit(FightUnit unit)
    {
        mActionSequence.Add(unit);
    }

    public FightUnit GetFightUnitByID(int id)
    {
        foreach (FightUnit unit in mActionSequence)
        {
            if (unit.ID == id)
            {
                return unit;
            }
        }

        return null;
    }

    public void RemoveFightUnit(int unitID)
    {
        foreach (FightUnit unit in mActionSequence)
        {
            if (unit.ID == unitID)
            {
                // Returning right after the removal matters: changing the list inside foreach
                // makes the enumerator throw on its next step. Only the first unit with that ID is
                // removed.
                RemoveFightUnit(unit);
                return;
            }
        }
    }

    public void RemoveFightUnit(FightUnit unit)
    {
        mActionSequence.Remove(unit);
    }

    public void UpdateActionSequence(FightUnit unit)
    {
        ComputerActionSequence();
    }

    // 根据优先级计算出行动序列
    public void ComputerActionSequence()
    {
        // Sorts ascending by PauseTime, then RemainTime, then BUFF units ahead of others, then ID.
        // Example: with equal PauseTime, RemainTime 3 goes before 5, and with equal times too a
        // BUFF goes before a non-BUFF. List.Sort is not stable, so pairs returning 0 may swap.
        mActionSequence.Sort(
            delegate(FightUnit lhs, FightUnit rhs)
            {
                if (lhs.PauseTime == rhs.PauseTime)
                {
                    if (lhs.RemainTime > rhs.RemainTime)
                    {
                        return 1;
                    }
                    else if (lhs.RemainTime < rhs.RemainTime)
                    {
                        return -1;
                    }
                    else
                    {
                        if (rhs.UnitType == FightUnitType.BUFF && lhs.UnitType != FightUnitType.BUFF)
                        {
                            return 1;
                        }
                        else if (lhs.UnitType == FightUnitType.BUFF && rhs.UnitType != FightUnitType.BUFF)
                        {
                            return -1;
                        }
                        else
                        {
                            {
                                if (lhs.ID > rhs.ID)
                                {
                                    return 1;
                                }
                                else if (lhs.ID < rhs.ID)
                                {
                                    return -1;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (lhs.PauseTime > rhs.PauseTime)
                    {
                        return 1;
                    }
                    else if (lhs.PauseTime < rhs.PauseTime)
                    {
                        return -1;
                    }
                }

                return 0;
            }
        );
    }

    public FightUnit GetNextFightUnit()
    {
        // Returns the head without removing it, or null on an empty list.
        if (mActionSequence.Count == 0)
        {
            return null;
        }

        return mActionSequence[0];
    }

    public List<FightUnit> GetActionSequence()
    {
        // Returns the live list, so any edit by the caller changes the turn order.
        return mActionSequence;
    }

    public List<FightUnit> ColoneSequence()
    {
        // A new list holding the same unit references, so reordering it leaves the turn order
        // alone while unit state stays shared.
        List<FightUnit> clone = new List<FightUnit>();

        foreach (FightUnit unit in mActionSequence)
        {
            clone.Add(unit);
        }

        return clone;
    }

    public void ElapseTime (FightUnit unit)
    {
        foreach (FightUnit fightUnit in mActionSequence)
        {
            // Units are matched by ID, not by reference.
            if (fightUnit.ID != unit.ID)
            {
                fightUnit.ElapseTime (unit.RemainTime);
            }
        }

        unit.ResetTime ();
    }
}
