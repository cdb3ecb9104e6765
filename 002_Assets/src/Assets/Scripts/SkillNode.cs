/*
 * Fight event records: FightNode holds the tick, event type and owning unit; SkillNode adds the
 * spell and per-target effects and sets its type to Skill; BuffNode adds a value and timer type.
 */
using System.Collections.Generic;
using ZalbeVik.Moblie;
using proto;
public class FightNode
{
	public int UnitId;
	public int Tick;
	public FightEventType AnimationType;
	public int OwnerId;
	public RoleUnit OwnerRole;
	public RoleDungeonDisplay OwnerDisplay;
}


public class SkillNode : FightNode
{
	public List<BuffEffect> Buffs = new List<BuffEffect>();
	public int Rage;
	public int SkillId;
	public Spell Spell;
	public List<SkillEffect> TargetList;

    public SkillNode()
    {
        AnimationType = FightEventType.Skill;
    }
}


public class BuffNode : FightNode
{
	public int Value;
	public BuffOnTimer.TimerType TimerType;
}
