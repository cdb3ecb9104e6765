/*
 * Sums the absolute damage dealt per in-fight id for one battle. SetFightTeam must run first to
 * reset the table and register both teams. Later, GetMVP picks the top dealer on the player's side
 * and GetMaxDamage the top across everyone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FightRecorder
{
	private Dictionary<int, int> DamageRecodrer_ = new Dictionary<int, int>();

	public FightRecorder()
	{}

	public static readonly FightRecorder Instance = new FightRecorder();

	public void SetFightTeam(Team myTeam, Team EnemyTeam)
	{
		DamageRecodrer_.Clear();
		// Reads five slots from each team, so both Roles arrays need at least five entries. A
		// repeated inFightId makes Add throw.
		for (int i = 0; i < 5; i++)
		{
			ClientRole role = myTeam.Roles[i];
			if (role != null)
			{
				DamageRecodrer_.Add(role.inFightId, 0);
			}
			role = EnemyTeam.Roles[i];
			if (role != null)
			{
				DamageRecodrer_.Add(role.inFightId, 0);
			}
		}
	}

	public void UpdateRecoder(int id, int damage)
	{
		// Negative values count by size, and an id not registered by SetFightTeam throws
		// KeyNotFoundException.
		DamageRecodrer_[id] += Math.Abs(damage);
	}

	public int GetDamageByFightID(int id)
	{
		return DamageRecodrer_[id];
	}

	public int GetMVP()
	{
		int id = 0;
		int damage = 0;
		foreach (KeyValuePair<int, int> Record in DamageRecodrer_)
		{
			// Only ids below EnemyTeamPrefix count. The strict > keeps the first record that
			// reaches the top value.
			if(Record.Key < BattleSys.EnemyTeamPrefix && Record.Value > damage)
			{
				id = Record.Key;
				damage = Record.Value;
			}
		}
		// Converts back to a team-relative index. If nobody dealt damage, id stays 0 and the
		// result is -MyTeamPrefix.
		return id - BattleSys.MyTeamPrefix;
	}

	public int GetMaxDamage()
	{
		int damage = 0;
		foreach(KeyValuePair<int ,int > Record in DamageRecodrer_)
		{
			if (Record.Value > damage)
			{
				damage = Record.Value;
			}
		}
		return damage;
	}
}
