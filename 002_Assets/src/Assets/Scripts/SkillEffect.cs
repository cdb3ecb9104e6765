/*
 * Plain data record of a skill's result on one target, with its values, flags, buffs and target
 * display.
 */
using System.Collections.Generic;
using proto;

public class SkillEffect
{
	public List<BuffEffect> Buffs = new List<BuffEffect>();
	public bool Crit;
	public int Damage;
	public int DmgReflect;
	public int Hp;
	public int HpStolen;
	public int UnitId;
	public bool Miss;
    public bool Imu;
	public int Rage;
	public RoleDungeonDisplay Target;
}
