/*
 * Base timed unit for the fight timeline. ElapseTime spends PauseTime first and lets only the
 * excess reduce RemainTime, clamped at 0; ResetTime refills RemainTime from ActionTime.
 */
using System;

public class FightUnit
{
    public FightUnit()
    {
        ID = 0;
        UnitType = FightUnitType.NONE;
        ActionTime = 0;
        RemainTime = 0;
    }
    
    public int ID{get; protected set;}
    public FightUnitType UnitType{get; set;}
    public void ResetTime()
    {
        RemainTime = ActionTime;
    }
    public int ActionTime{get; set;}
    public int RemainTime{get; set;}
    public int PauseTime{get; set;}
    
    protected FightUnitType Type;
    public virtual void ElapseTime(int time)
    {
        // For example, PauseTime 3 and time 5 clear the pause and take 2 from RemainTime.
        if(PauseTime >= time)
        {
            PauseTime -= time;
            return;
        }
        else if(PauseTime <= time)
        {
            time -= PauseTime;
            PauseTime = 0;
        }
        RemainTime -= time;
        if(RemainTime <= 0)
        {
            RemainTime = 0;
        }
    }
}
