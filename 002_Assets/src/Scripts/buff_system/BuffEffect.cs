/*
 * Maps each buff type number to a handler that applies or reverses that buff on a role. The
 * singleton's constructor fills the table, and CalcBuffEffect looks up the buff's bufftype and
 * calls the matching handler, passing enable true to apply and false to remove. Many handlers add
 * Effect1 or Effect2 to a BattleProperty field on enable and subtract the same amount on disable,
 * so an apply and its removal must see unchanged effect values or the field drifts. Other handlers
 * attach or detach a FightStatus flag, change HP or rage, or rewrite the timing of the role's
 * RoleUnit. What the int result means differs by handler: a duration, the effect value, the HP
 * change, or 0.
 */
using System.Collections.Generic;
using proto;
using UnityEngine;

public class BuffEffect
{
	/// <summary>
	/// The enable flag selects between applying the effect (true) and undoing it (false); callers
	/// get back a handler-specific int.
	/// </summary>
	public delegate int CalcHandle(ClientRole role, Buff buff, bool enable);

	/// <summary>
	/// Keyed by bufftype. Dictionary.Add throws on a repeated key, so giving a type number twice in
	/// the constructor would make building the singleton fail.
	/// </summary>
	public Dictionary<int, CalcHandle> mDelegateDic = new Dictionary<int, CalcHandle>();

	/// <summary>
	/// Types 31, 32 and 33 share one handler, which reads bufftype again to pick its status value.
	/// </summary>
	private BuffEffect()
	{
		mDelegateDic.Add(1, Dizziness);
		mDelegateDic.Add(2, SpeedAdjust);
		mDelegateDic.Add(3, AllHurtAdjust);
		mDelegateDic.Add(4, ResistAdjust);
		mDelegateDic.Add(5, HpAdjustByRate);
		mDelegateDic.Add(6, HpAdjustByValue);
		mDelegateDic.Add(7, RageAdjustByTimer);
		mDelegateDic.Add(8, RageAdjustByAttack);
		mDelegateDic.Add(9, DmgDecAdjust);
		mDelegateDic.Add(10, MDmgDecAdjust);
		mDelegateDic.Add(11, DmgIncAdjust);
		mDelegateDic.Add(12, MDmgIncAdjust);
		mDelegateDic.Add(13, NormalDmgAdjust);
		mDelegateDic.Add(14, NormalMDmgAdjust);
		mDelegateDic.Add(15, HurtAdjust);
		mDelegateDic.Add(16, MHurtAdjust);
		mDelegateDic.Add(17, SkillDmgInc);
		mDelegateDic.Add(18, HitRateAdjust);
		mDelegateDic.Add(19, DodgeAdjust);
		mDelegateDic.Add(20, CriticalRateAdjust);
		mDelegateDic.Add(21, ToughnessAdjust);
		mDelegateDic.Add(22, Cloaking);
		mDelegateDic.Add(23, CurativeAdd);
		mDelegateDic.Add(24, SkillDmgIncByHP);
		mDelegateDic.Add(25, AttackAddHP);
		mDelegateDic.Add(26, AttackAddHpRate);
		mDelegateDic.Add(27, RageSave);
		mDelegateDic.Add(28, Shield);
		mDelegateDic.Add(29, AllDmgAdjust);
		mDelegateDic.Add(30, Silence);
		mDelegateDic.Add(31, Immune);
		mDelegateDic.Add(32, Immune);
		mDelegateDic.Add(33, Immune);
		mDelegateDic.Add(34, SpeedAccumulate);
		mDelegateDic.Add(35, DamageAccumulate);
		mDelegateDic.Add(36, ImmuneControl);
		mDelegateDic.Add(37, FuryTrigger);
		mDelegateDic.Add(38, Fury);
	}

	/// <summary>
	/// Built once when the class is first used, so the table is ready before any CalcBuffEffect
	/// call.
	/// </summary>
	public static readonly BuffEffect Instance = new BuffEffect();

	public int CalcBuffEffect(ClientRole role, Buff buff, bool enable)
	{
		// An unregistered type is logged and yields 0 without touching the role.
		if (!mDelegateDic.ContainsKey(buff.Reference.bufftype))
		{
			Debug.LogError("this is a illegal buff type:" + buff.Reference.bufftype);
			return 0;
		}

		return mDelegateDic[buff.Reference.bufftype].Invoke(role, buff, enable);
	}

	//眩晕
	private int Dizziness(ClientRole role, Buff buff, bool enable)
	{
		// The unit is only used when enabling; removal just clears the STUN flag and leaves
		// PauseTime as it was.
		RoleUnit unit = FightService.Instance.GetFightUnitByID(role.inFightId) as RoleUnit;
		if (enable)
		{
			role.AttachStatus((int)FightStatus.STUN);
			unit.PauseTime = buff.DurationMsTime;
		}
		else
		{
			role.DetachStatus((int)FightStatus.STUN);
		}
		return buff.DurationMsTime;
	}

	//速度调整
	private int SpeedAdjust(ClientRole role, Buff buff, bool enable)
	{
		// A dead role, or one with no RoleUnit in the fight, is left unchanged and yields 0.
		if (role.IsDead())
		{
			return 0;
		}
		RoleUnit unit = FightService.Instance.GetFightUnitByID(role.inFightId) as RoleUnit;
		if (unit == null)
		{
			return 0;
		}
		if (enable)
		{
			// The delta is stored so that removal can subtract exactly what was added to
			// ActionTime. A second enable before a removal overwrites it, so only the latest delta
			// gets undone. RemainTime is scaled here but is not restored on removal.
			role.BattleProperty.ActSpeedAdjust = Utility.GetValueByRate(unit.ActionTime, buff.Effect1);
			unit.ActionTime += Utility.GetValueByRate(unit.ActionTime, buff.Effect1);
			unit.RemainTime += Utility.GetValueByRate(unit.RemainTime, buff.Effect1);
		}
		else
		{
			unit.ActionTime -= role.BattleProperty.ActSpeedAdjust;
			role.BattleProperty.ActSpeedAdjust = 0;
		}
		return buff.Effect1;
	}

	//全伤调整
	private int AllHurtAdjust(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			// Effect1 goes to HurtAdjust and Effect2 to MHurtAdjust, the same fields types 15 and
			// 16 use, so these buffs stack with those.
			role.BattleProperty.HurtAdjust += buff.Effect1;
			role.BattleProperty.MHurtAdjust += buff.Effect2;
		}
		else
		{
			role.BattleProperty.HurtAdjust -= buff.Effect1;
			role.BattleProperty.MHurtAdjust -= buff.Effect2;
		}
		return 0;
	}

	//抗性调整
	private int ResistAdjust(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			// Uses the same fields as types 9 and 10, so the values add together.
			role.BattleProperty.DmgDec += buff.Effect1;
			role.BattleProperty.MDmgDec += buff.Effect2;
		}
		else
		{
			role.BattleProperty.DmgDec -= buff.Effect1;
			role.BattleProperty.MDmgDec -= buff.Effect2;
		}
		return 0;
	}

	//按比率加减血
	private int HpAdjustByRate(ClientRole role, Buff buff, bool enable)
	{
		int val = 0;
		if (enable)
		{
			val = Utility.GetValueByRate(role.MaxHp, buff.Effect1);
			// A loss is dropped entirely while the role has IMMUNE_HP_DIV; gains always apply.
			if (val < 0 && role.CheckStatus((int)FightStatus.IMMUNE_HP_DIV))
			{
				return 0;
			}
			else if(val < 0)
			{
				// A loss is capped by a level-based limit. Example: Level 10 and Effect1 -1000
				// give v = 150*20*6*(-1000)/10000 = -1800. A rate loss of -5000 is below that, so
				// only 1800 HP is taken. Removal changes nothing and returns 0.
				int v = (int)(150 * (role.Level + 10) * (5d + role.Level * 0.1) * buff.Effect1 / 10000d);
				if(val < v)
				{
					val = v;
				}
			}
			role.ChangeHP(val);
		}
		return val;

	}

	//按数值加减血
	private int HpAdjustByValue(ClientRole role, Buff buff, bool enable)
	{
		int val = 0;
		if (enable)
		{
			// Effect1 is the flat HP change, with the same immunity check as the rate version but
			// no level cap.
			val = buff.Effect1;
			if (val < 0 && role.CheckStatus((int)FightStatus.IMMUNE_HP_DIV))
			{
				return 0;
			}
			role.ChangeHP(val);
		}
		return val;

	}

	//时间减怒气
	private int RageAdjustByTimer(ClientRole role, Buff buff, bool enable)
	{
		// Applies Effect1 on every call, whatever enable is, so each firing changes rage again.
		int val = buff.Effect1;
		role.ChangeRage(val);
		return val;
	}

	//攻击怒气
	private int RageAdjustByAttack(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.AttackAddRage += buff.Effect1;
		}
		else
		{
			role.BattleProperty.AttackAddRage -= buff.Effect1;
		}
		return buff.Effect1;
	}

	//增加物理减伤
	private int DmgDecAdjust(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.DmgDec += buff.Effect1;
		}
		else
		{
			role.BattleProperty.DmgDec -= buff.Effect1;
		}
		return buff.Effect1;
	}

	//增加法术减伤
	private int MDmgDecAdjust(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.MDmgDec += buff.Effect1;
		}
		else
		{
			role.BattleProperty.MDmgDec -= buff.Effect1;
		}
		return 0;
	}

	//增加物理伤害
	private int DmgIncAdjust(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.DmgInc += buff.Effect1;
		}
		else
		{
			role.BattleProperty.DmgInc -= buff.Effect1;
		}
		return 0;
	}

	//增加法术伤害
	private int MDmgIncAdjust(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.MDmgInc += buff.Effect1;
		}
		else
		{
			role.BattleProperty.MDmgInc -= buff.Effect1;
		}
		return 0;
	}

	//增加普攻伤害
	private int NormalDmgAdjust(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.NormalDmgAdd += buff.Effect1;
		}
		else
		{
			role.BattleProperty.NormalDmgAdd -= buff.Effect1;
		}
		return buff.Effect1;
	}

	//增加法术普攻伤害
	private int NormalMDmgAdjust(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.NormalMDmgAdd += buff.Effect1;
		}
		else
		{
			role.BattleProperty.NormalMDmgAdd -= buff.Effect1;
		}
		return buff.Effect1;
	}
/// <summary>
/// 增加所受物理伤害
/// </summary>
	private int HurtAdjust(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.HurtAdjust += buff.Effect1;
		}
		else
		{
			role.BattleProperty.HurtAdjust -= buff.Effect1;
		}
		return buff.Effect1;
	}
/// <summary>
/// 增加所受法术伤害
/// </summary>
	private int MHurtAdjust(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.MHurtAdjust += buff.Effect1;
		}
		else
		{
			role.BattleProperty.MHurtAdjust -= buff.Effect1;
		}
		return buff.Effect1;
	}

	//技能伤害增加（宝石）
	private int SkillDmgInc(ClientRole role,Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.SkillDmgAdjust += buff.Effect1;
		}
		else
		{
			role.BattleProperty.SkillDmgAdjust -= buff.Effect1;
		}
		return buff.Effect1;
	}

	//增加命中
	private int HitRateAdjust(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.HitRate += buff.Effect1;
		}
		else
		{
			role.BattleProperty.HitRate -= buff.Effect1;
		}
		return buff.Effect1;
	}

	//增加闪避
	private int DodgeAdjust(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.Dodge += buff.Effect1;
		}
		else
		{
			role.BattleProperty.Dodge -= buff.Effect1;
		}
		return buff.Effect1;
	}

	//增加暴击
	private int CriticalRateAdjust(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.Critical += buff.Effect1;
		}
		else
		{
			role.BattleProperty.Critical -= buff.Effect1;
		}
		return 0;
	}
/// <summary>
/// 增加韧性
/// </summary>
	private int ToughnessAdjust(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.Toughness += buff.Effect1;
		}
		else
		{
			role.BattleProperty.Toughness -= buff.Effect1;
		}
		return 0;
	}

	//隐身
	private int Cloaking(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.AttachStatus((int)FightStatus.CLOAKING);
		}
		else
		{
			role.DetachStatus((int)FightStatus.CLOAKING);
		}
		return 0;
	}

	//增加治疗效果
	private int CurativeAdd(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.CureValueAdd += buff.Effect1;
		}
		else
		{
			role.BattleProperty.CureValueAdd -= buff.Effect1;
		}
		return 0;
	}

	//血量相关技能伤害
	private int SkillDmgIncByHP(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.SkillDmgAdjustByHP += buff.Effect1;
		}
		else
		{
			role.BattleProperty.SkillDmgAdjustByHP -= buff.Effect1;
		}
		return 0;
	}

	/// <summary>
	/// 吸血数值
	/// </summary>
	private int AttackAddHP(ClientRole role,Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.AttackAddHP += buff.Effect1;
		}
		else
		{
			role.BattleProperty.AttackAddHP -= buff.Effect1;
		}
		return 0;
	}

	/// <summary>
	/// 吸血比例
	/// </summary>
	private int AttackAddHpRate(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.BattleProperty.AttackAddHpRate += buff.Effect1;
		}
		else
		{
			role.BattleProperty.AttackAddHpRate -= buff.Effect1;
		}
		return 0;
	}

	/// <summary>
	/// 节省怒气
	/// </summary>
	private int RageSave(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			// The sign is reversed from the other adjusters: enable lowers RageSave by Effect1 and
			// removal raises it back.
			role.BattleProperty.RageSave -= buff.Effect1;
		}
		else
		{
			role.BattleProperty.RageSave += buff.Effect1;
		}
		return 0;
	}
	/// <summary>
	/// 护盾
	/// </summary>
	private int Shield(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.AttachStatus((int)FightStatus.SHIELD);
			// Assigned, not added, so a new shield replaces the current amount, and removal sets
			// it to zero whatever remains.
			role.BattleProperty.Shield = buff.Effect1;
		}
		else
		{
			role.DetachStatus((int)FightStatus.SHIELD);
			role.BattleProperty.Shield = 0;
		}
		return 0;
	}
/// <summary>
/// 全伤害调整
/// </summary>
	private int AllDmgAdjust(ClientRole role,Buff buff, bool enable)
	{
		if (enable)
		{
			// Writes the same NormalDmgAdd and NormalMDmgAdd fields as types 13 and 14, with
			// Effect2 for the magic side.
			role.BattleProperty.NormalDmgAdd += buff.Effect1;
			role.BattleProperty.NormalMDmgAdd += buff.Effect2;
		}
		else
		{
			role.BattleProperty.NormalDmgAdd -= buff.Effect1;
			role.BattleProperty.NormalMDmgAdd -= buff.Effect2;
		}
		return 0;
	}
/// <summary>
/// 沉默
/// </summary>
	private int Silence(ClientRole role, Buff buff, bool enable)
	{
		if (enable)
		{
			role.AttachStatus((int)FightStatus.SILENCE);
		}
		else
		{
			role.DetachStatus((int)FightStatus.SILENCE);
		}
		return buff.DurationMsTime;
	}
/// <summary>
/// 免疫
/// </summary>
	private int Immune(ClientRole role,Buff buff, bool enable)
	{
		// Types 31, 32 and 33 map to status values 8, 16 and 32. Any other type reaching here
		// would pass 0.
		int flag = 0;
		switch(buff.Reference.bufftype)
		{
			case 31:flag = 8;break;
			case 32:flag = 16;break;
			case 33:flag = 32;break;
		}
		if (enable)
		{
			role.AttachStatus(flag);
		}
		else
		{
			role.DetachStatus(flag);
		}
		return buff.DurationMsTime;
	}
/// <summary>
/// 加速
/// </summary>
	private int SpeedAccumulate(ClientRole role,Buff buff, bool enable)
	{
		if (role.IsDead())
		{
			return 0;
		}
		RoleUnit unit = FightService.Instance.GetFightUnitByID(role.inFightId) as RoleUnit;
		if (unit == null)
		{
			return 0;
		}
		// Runs on every call regardless of enable and never reverts. ActionTime has a floor of
		// 300: 500 plus -400 gives 100, which is raised to 300.
		unit.ActionTime += buff.Effect1;
		if (unit.ActionTime < 300)
		{
			unit.ActionTime = 300;
		}
		return buff.Effect1;
	}
/// <summary>
/// 伤害追加
/// </summary>
	private int DamageAccumulate(ClientRole role, Buff buff, bool enable)
	{
		if(role.IsDead())
		{
			return 0;
		}
		// Only adds. Removal leaves DamageAdd as is, so each enable call accumulates further.
		if (enable)
		{
			role.BattleProperty.DamageAdd += buff.Effect1;
		}
		return buff.Effect1;
	}
/// <summary>
/// 免疫控制
/// </summary>
	private int ImmuneControl(ClientRole role,Buff buff, bool enable)
	{
		RoleUnit unit = FightService.Instance.GetFightUnitByID(role.inFightId) as RoleUnit;
		if (enable)
		{
			role.AttachStatus((int)FightStatus.IMMUNE_CONTROL);
		}
		else
		{
			role.DetachStatus((int)FightStatus.IMMUNE_CONTROL);
		}
		return buff.Effect1;
	}
/// <summary>
/// 暴怒触发
/// </summary>
	private int FuryTrigger(ClientRole role, Buff buff, bool enable)
	{
		RoleUnit unit = FightService.Instance.GetFightUnitByID(role.inFightId) as RoleUnit;
		if (enable)
		{
			role.AttachStatus((int)FightStatus.FURY_TRIGGRT);
			// The threshold is fixed from MaxHp at the moment of enabling and reset to 0 on
			// removal.
			role.FuryThreshold = Utility.GetValueByRate(role.MaxHp, buff.Effect1);
		}
		else
		{
			role.DetachStatus((int)FightStatus.FURY_TRIGGRT);
			role.FuryThreshold = 0;
		}
		return buff.Effect1;
	}
/// <summary>
/// 暴怒
/// </summary>
	private int Fury(ClientRole role,Buff buff, bool enable)
	{
		RoleUnit unit = FightService.Instance.GetFightUnitByID(role.inFightId) as RoleUnit;
		if (enable)
		{
			role.AttachStatus((int)FightStatus.FURY);
		}
		else
		{
			role.DetachStatus((int)FightStatus.FURY);
		}
		return buff.Effect1;
	}
}
