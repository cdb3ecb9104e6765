/*
 * Holds the client's fog forest state: role entries per section keyed by role Id, a 5x5 grid of
 * deployed roles whose row is the section's difficulty minus one, and per-key ticks and counts.
 * OnPlayerFogForest rebuilds this from a Player message and must run before the other handlers,
 * which index Roles and the grid directly. Later server messages replace role entries or rewrite
 * slots, keeping each role's BattleIndex and its grid cell in step.
 */
using UnityEngine;
using proto;
using System.Collections.Generic;

public static class FogForestSys
{
	public static Dictionary<int, Dictionary<int, ClientRole>> Roles;
    /// <summary>
    /// Sections with the same difficulty share a row, so difficulty must be 1 to 5 and slots 0 to
    /// 4.
    /// </summary>
    public static ClientRole[,] BattleRoles = new ClientRole[5,5];
	public static Dictionary<int, System.DateTime> FogForestTicks;
	public static Dictionary<int,uint> FogForestTimes;
	public static Dictionary<int,uint> FogForestResetTimes;
	private static void Init()
	{
		Roles = new Dictionary<int, Dictionary<int, ClientRole>>();
		FogForestTicks = new Dictionary<int, System.DateTime>();
		FogForestTimes = new Dictionary<int, uint>();
		FogForestResetTimes = new Dictionary<int, uint>();
	}
	public static void OnPlayerFogForest(Player msg)
	{
		// Init replaces every dictionary and discards earlier entries, but BattleRoles is not
		// reset here.
		Init();
		//role 
		for(int i = 0; i < msg.fogforest_size(); i++)
		{
			for(int index = 0; index < msg.fogforest(i).roles_size(); index++)
			{
				int secton = msg.fogforest(i).key;
				RefsRole role = msg.fogforest(i).roles(index);
				// Roles from the message are added first. UpdateRole skips Ids already present, so
				// these entries win over the player's roles that GetAllRole adds later.
				UpdateRole(secton,role);
			}
		}
		//ticks
		for(int i = 0; i < msg.ticks_size(); i++)
		{
			Tick t = msg.ticks(i);
			if(t.ticktype == (int)TickType.FogForest)
			{
				// Only the first tick for each param1 is kept. Its time is counted in seconds from
				// the Unix epoch with 8 hours added.
				if(FogForestTicks.ContainsKey(t.param1))
					continue;
				FogForestTicks.Add(t.param1,new System.DateTime(1970,1,1).AddSeconds(t.nexttick  + 3600 * 8));
			}
		}
		//fogforesttimes
		uint total = 0;
		for(int i = 0; i < msg.fogforesttimes_size(); i++)
		{
			// Dictionary.Add throws on a repeated key. The sum of all values is passed to
			// ChangeTag as text.
			FogForestTimes.Add(msg.fogforesttimes(i).key,msg.fogforesttimes(i).value);
			total += msg.fogforesttimes(i).value;
		}
		PlayerSys.ChangeTag(Global.GetSysNotice(400128),total.ToString());
		//fogforestresettimes
		for(int i = 0; i < msg.fogforestresettimes_size(); i++)
		{
			FogForestResetTimes.Add(msg.fogforestresettimes(i).key,msg.fogforestresettimes(i).value);
		}	


		GetAllRole();
	}

	public static void OnUpdateRoleFogforest(S2CUpdateRole msg)
	{
		foreach (KeyValuePair<int, Dictionary<int,ClientRole>> entry in Roles) 
	    {
			for(int index = 0; index < msg.role_size(); index++)
			{
				ClientRole old = new ClientRole();
				old.ReadFromProto(msg.role(index));
				if(!Roles.ContainsKey(entry.Key))
					continue;
				if(!Roles[entry.Key].ContainsKey(msg.role(index).id))
					continue;

				// The new entry keeps the old BattleIndex, and the grid cell is swapped only when
				// it still holds the old object.
				ClientRole oldClientRole = Roles[entry.Key][msg.role(index).id];
				ClientRole crole = new ClientRole();
				crole.ReadFromProto(msg.role(index));
				crole.RoleIndex = msg.role(index).id;
				crole.BattleIndex = oldClientRole.BattleIndex;
				Roles[entry.Key][msg.role(index).id] = crole;
				if(crole.IsOnBattle())
				{
					SectionReference sef = GlobalConfig.GetSectionReference(entry.Key);
					if(BattleRoles[sef.difficulty - 1, crole.BattleIndex] == oldClientRole)
						BattleRoles[sef.difficulty - 1, crole.BattleIndex] = crole;
				}
			}
		}
	}

	public static void GetAllRole()
	{
		// A section with no special reference reuses the array from the previous section. For the
		// first section that array holds only nulls, so nothing is added.
		ClientRole[] roleArray = new ClientRole[999];
		List<SectionReference> list = GlobalConfig.GetSectionReferenceByType((int)SectionType.FogForest);
		list.Sort(new SectionReferenceCompare());
		for(int i = 0; i < list.Count; i++)
		{
			SectionReference section = GlobalConfig.GetSectionReference(list[i].id);
			var ssf = GlobalConfig.GetSpecialSectionReference(section.special);
			if(ssf != null)
			{
				// The checks run in order and each match overwrites the array, so the last
				// matching field decides which roles are used.
				if(ssf.occupation > 0)
					roleArray = PlayerSys.GetRolesByOccupation(ssf.occupation);
				if(ssf.hero_sex > 0)
					roleArray = PlayerSys.GetRolesByGender(ssf.hero_sex);
				if(ssf.enemytype > 0)
					roleArray = PlayerSys.GetRoles();
				if(ssf.awardtype > 0)
					roleArray = PlayerSys.GetRoles();
					
			}

			for(int j = 0; j < roleArray.Length; j++)
			{
				if(roleArray[j] == null)
					continue;
				UpdateRole(list[i].id,null,roleArray[j]);
			}
		}
	}
	public static ClientRole GetRole(int key, int refid)
	{
		// Roles[key] throws for an unknown section, while a missing refid gives null.
		if(Roles[key].ContainsKey(refid))
			return Roles[key][refid];
		return null;
	}

    public static ClientRole GetBattleRole(int section, int battleIndex)
    {
        // Only the slot is range-checked, not the section row.
        if (battleIndex >= 5 || battleIndex < 0)
        {
            return null;
        }
        return BattleRoles[section, battleIndex];
	}

	public static void OnSetFogForestBattleIndex(int key, int refid, int newIndex)
	{
		ClientRole role = GetRole(key,refid);
		SectionReference sef = GlobalConfig.GetSectionReference(key);
		int idx = sef.difficulty - 1;
		ClientRole newRole = GetBattleRole(idx,newIndex);
		int old = role.BattleIndex;
		// Example: a role in slot 1 moves to slot 3, which X holds. Both cells are cleared, X
		// takes slot 1 with BattleIndex 1, and the role takes slot 3. If the role was off the grid
		// (-1), X gets -1 and leaves it, and a newIndex of -1 takes the role off.
		if(old != -1)
		{
            BattleRoles[idx, old] = null;
		}
		if(newIndex != -1)
		{
            BattleRoles[idx, newIndex] = null;
		}

		if(newRole != null)
		{
			newRole.BattleIndex = old;
			if(old != -1)
			{
                BattleRoles[idx, old] = newRole;
			}
        }
        role.BattleIndex = newIndex;
		if(newIndex != -1)
		{
            BattleRoles[idx, newIndex] = role;
		}

        PlayerSys.RaiseBattleIndexChangedEvent((int)GuildResType.FogForest, role.RoleIndex, old, role.BattleIndex);
    }

	public static void OnSetFogForestBattleIndexAll(S2CSetBattleIndex msg)
	{
        SectionReference sef = GlobalConfig.GetSectionReference((int)msg.parm);
		int idx = sef.difficulty - 1;
        // Clearing the whole row removes roles that the message no longer lists.
        for (int i = 0; i < 5; i++)
        {
            BattleRoles[idx, i] = null;
        }

        Dictionary<int, ClientRole> dr = Roles[msg.parm];



		foreach(KeyValuePair<int, ClientRole> kvp in dr)
		{
			if(kvp.Value == null)
				continue;
			kvp.Value.BattleIndex = -1; //只有自己有变动
			for(int i = 0; i < msg.roles_size(); i++)
			{
				// Each message entry pairs a slot (key) with a role Id (value).
				if(kvp.Value.Id == (long)msg.roles(i).value)
				{
					kvp.Value.BattleIndex = msg.roles(i).key;
                    BattleRoles[idx, kvp.Value.BattleIndex] = kvp.Value;
				}
			}
		}

        PlayerSys.RaiseBattleIndxAllChangedEvent();
    }

	private static void UpdateRole(int key, RefsRole ar = null, ClientRole cr = null)
	{
		// init the guild share role
		ClientRole rrr = ar != null ? PlayerSys.GetRoleByRefid(ar.refid) : cr;
		ClientRole role = ClientRole.Clone(rrr);
		role.RoleIndex = ar != null ? ar.refid : cr.Id;
		role.Rage = ar != null ? ar.rage : cr.Rage;
        role.Hp = ar != null ? Utility.GetValueByRate(role.MaxHp, ar.hppercent) : cr.MaxHp;
        role.BattleIndex = ar != null ? ar.battleindex : -1;
		if(!Roles.ContainsKey(key))
			Roles.Add(key,new Dictionary<int, ClientRole>());
		// The entry is added only when the Id is absent, while the grid cell below is written
		// either way.
		if(!Roles[key].ContainsKey(role.Id))
			Roles[key].Add(role.Id,role);

		SectionReference sef = GlobalConfig.GetSectionReference(key);
		if(role.IsOnBattle())
        {
            BattleRoles[sef.difficulty - 1, role.BattleIndex] = role;
        }
	}
}
