/*
 * Holds arena state for the client. Roles is the lineup indexed by battle slot, AllRoles the roles
 * available to place, and RoleTabel maps a role reference id to its arena table id.
 * OnPlayerColosseumSys rebuilds the lineup and store from the player message. OnS2CColosseumRoles
 * (message 204) rebuilds AllRoles and RoleTabel, and OnSetColosseumBattleIndex moves roles between
 * slots and raises the lineup-changed event. Level, grade and star for every role come from the
 * rank entry of the current ColosseumLevel.
 */
using System.Collections.Generic;
using UnityEngine;
using proto;

public static class ColosseumSys
{
	private const int MAX_MEMBER = 5;
	public static ClientRole[] Roles;
	public static List<ClientRole> AllRoles = new List<ClientRole>();
	public static int ColosseumLevel;
	public static int ColosseumScore;
	public static Dictionary<int,int> RoleTabel = new Dictionary<int,int>();
	public static int ColosseumTimes;
	public static int FightTimes;
	public static int ResetTimes;
	public static int WinTimes;
	public static StoreItem[] StoreItems;
	public static int StoreResetTimes;

	/// <summary>
	/// Reuses the existing arrays, only clearing the lineup. FightTimes, WinTimes and
	/// ColosseumLevel are left as they were.
	/// </summary>
	public static void init()
	{
		if (Roles == null)
		{
			Roles = new ClientRole[MAX_MEMBER];
		}
		else
		{
			CleanRoles();
		}
		if (StoreItems == null)
		{
			StoreItems = new StoreItem[8];
		}
		ColosseumScore = 0;
		ColosseumTimes = 0;
		StoreResetTimes = 0;
		ResetTimes = 0;
	}

	public static void RegisterMsg()
	{
		HttpGameNetwork.Register(204, OnS2CColosseumRoles);    //竞技场中可以阵上的英雄列表
	}

	public static void CleanRoles()
	{
		for (int i = 0; i < MAX_MEMBER; ++i)
		{
			Roles[i] = null;
		}
	}

	public static void OnPlayerColosseumSys(Player msg)
	{
		init();
		RoleTabel.Clear();
		ColosseumScore = msg.colosseumscore;
		ColosseumTimes = msg.colosseumtimes;
		StoreResetTimes = msg.colosseumstoreresettimes;
		FightTimes = msg.colosseumfighttimes;
		WinTimes = msg.colosseumwintimes;
		ColosseumLevel = msg.colosseumlevel;
		ResetTimes = msg.colosseumresettimes;
		for (int i = 0; i < msg.colosseumteam_size(); i++)
		{
			// Entries whose table id has no config are skipped. RoleTabel.Add throws if two
			// entries share a roleid.
			ColosseumRoleTableReference r = GlobalConfig.GetColosseumTabelReferenceByTabelId(msg.colosseumteam(i).refid);
			if (r != null)
			{
				RoleTabel.Add(r.roleid,r.id);
			}
			else
			{
				continue;
			}
			ClientRole role = new ClientRole();
			int id = -1;
			// Finds the role id again from the table id just stored, taking the first entry that
			// holds that value.
			foreach (KeyValuePair<int,int> item in RoleTabel)
			{
				if (item.Value == msg.colosseumteam(i).refid)
				{
					id = item.Key;
					break;
				}
			}
			if (id == -1)
			{
				continue;
			}
			role.ReadFromReference(GlobalConfig.GetRoleReference(id));
			role.BattleIndex = msg.colosseumteam(i).battleindex;
			ColosseumRankReference c = GlobalConfig.GetColosseumRankReference(ColosseumLevel);
			role.Level = c.level;
			role.Grade = c.grade;
			role.Star = c.star;
			// The battle index from the message is used directly as the slot, so it must lie
			// within 0 to 4.
			Roles[role.BattleIndex] = role;
		}

		// The array is sized by the item count but filled by each item's own index, so indexes
		// must fall below that count.
		StoreItems = new StoreItem[msg.colosseumstoreitems_size()];
		for (int i = 0; i < msg.colosseumstoreitems_size(); ++i)
		{
			StoreItem info = msg.colosseumstoreitems(i);
			StoreItem item = new StoreItem();
			item.item_table_id = info.item_table_id;
			item.index = info.index;
			item.can_buy = info.can_buy;
			StoreItems[info.index] = item;
		}
	}

	public static bool IsHaveRole()
	{
		for (int i = 0; i < Roles.Length; ++i)
		{
			if (Roles[i] != null)
			{
				return true;
			}
		}
		return false;
	}
	
	public static void OnS2CColosseumRoles(int pid, string sessionId, byte[] data, int size)
	{
		S2CColosseumRoles rsp = new S2CColosseumRoles();
		rsp.Parse(data, 0, size);
		ColosseumLevel = rsp.level;
		AllRoles.Clear();
		// RoleTabel is rebuilt from this response only, which affects later lookups in
		// OnSetColosseumBattleIndex.
		RoleTabel.Clear();
		for (int i = 0; i < rsp.roles_size(); ++i)
		{
			int id = rsp.roles(i);
			ColosseumRoleTableReference t = GlobalConfig.GetColosseumTabelReferenceByTabelId(id);
			if (t != null)
			{
				RoleTabel.Add(t.roleid,id);
			}
			else
			{
				continue;
			}
			RoleReference r = GlobalConfig.GetRoleReference(t.roleid);
			ClientRole role = new ClientRole();
			role.ReadFromReference(r);
			ColosseumRankReference c = GlobalConfig.GetColosseumRankReference(ColosseumLevel);
			role.Level = c.level;
			role.Star = c.star;
			role.Grade = c.grade;
			AllRoles.Add(role);
		}
	}

	public static void OnSetColosseumBattleIndex(int tabelId, int newIndex)
	{
		// Translates the table id into a role id, leaving -1 if no entry matches.
		int id = -1;
		foreach (KeyValuePair<int,int> item in RoleTabel)
		{
			if (item.Value == tabelId)
			{
				id = item.Key;
				break;
			}
		}
		if (newIndex == -1)
		{
			//从阵型上取下英雄
			ClientRole t = GetRole(id);
			Roles[t.BattleIndex] = null;
			t.BattleIndex = newIndex;
		}
		else
		{
			ClientRole NewRole = GetRole(id);
			if (NewRole == null)
			{
				// A role not yet in the lineup is taken from AllRoles by matching Id, while
				// GetRole matches Reference.id.
				foreach (ClientRole item in AllRoles)
				{
					if (item.Id == id)
					{
						NewRole = item;
						NewRole.BattleIndex = newIndex;
						break;
					}
				}
				if (NewRole != null)
				{
					Roles[newIndex] = NewRole;
				}
			}
			else if (Roles[newIndex] != null)         //位置TO不为被替换者 交换位置
			{
				// Swap example: a role at slot 1 moves to slot 3, which holds another role; that
				// role takes slot 1 and the mover takes slot 3.
				ClientRole other = GetRole((Roles[newIndex] as ClientRole).Reference.id);
				int oldIndex = NewRole.BattleIndex;
				other.BattleIndex = oldIndex;
				NewRole.BattleIndex = newIndex;
				Roles[oldIndex] = other;
				Roles[newIndex] = NewRole;
			}
			else                               //位置TO没人   装阵上
			{
				// Moving to an empty slot clears the old one.
				int idx = NewRole.BattleIndex;
				NewRole.BattleIndex = newIndex;
				Roles[idx] = null;
				Roles[newIndex] = NewRole;
			}
		}

		// Raised in every case, including when no role was found to place.
		PlayerSys.RaiseBattleIndexChangedEvent((int)BattleType.COLOSSEUM, tabelId, 0, 0);
	}

	/// <summary>
	/// Searches the lineup by Reference.id and returns the first match, or null.
	/// </summary>
	public static ClientRole GetRole(int refid)
	{
		for (int i = 0; i < Roles.Length; ++i)
		{
			if (Roles[i] == null)
			{
				continue;
			}
			if (refid == Roles[i].Reference.id)
			{
				return Roles[i];
			}
		}
		return null;
	}
}
