/*
 * Tracks the buffs currently attached to each role, in the order they were attached. AddRole must
 * register a role before AttachBuff, which indexes the dictionary directly and throws
 * KeyNotFoundException for an unknown role. Queries return the first match in list order, and
 * return null or false for unregistered roles. DeattachBuff only drops the buff from the list; it
 * does not call the buff's own detach logic.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffProcessor
{
	private BuffProcessor()
	{}

	public static readonly BuffProcessor Instance = new BuffProcessor();

	private Dictionary<ClientRole, List<Buff>> mRoleBuffDic = new Dictionary<ClientRole, List<Buff>>();

	public void AddRole(ClientRole Role)
	{
		if (mRoleBuffDic.ContainsKey(Role))
		{
			return;
		}
		List<Buff> buffList = new List<Buff>();
		mRoleBuffDic.Add(Role, buffList);
	}

	public void Clear()
	{
		mRoleBuffDic.Clear();
	}

	public void AttachBuff(ClientRole target, Buff buff)
	{
		// The buff is attached to the role first, then recorded.
		buff.Attach(target);
		mRoleBuffDic[target].Add(buff);
	}

	public void DeattachBuff(ClientRole target, Buff targetbuff)
	{
		if (!mRoleBuffDic.ContainsKey(target))
		{
			return;
		}
		List<Buff> buffList = mRoleBuffDic[target];
		foreach (Buff buff in buffList)
		{
			if (buff == targetbuff)
			{
				// The loop breaks right after Remove, because continuing a foreach over a modified
				// List throws InvalidOperationException.
				buffList.Remove(buff);
				break;
			}
		}
	}

	public bool CheckBuffByRefID(ClientRole taregt, int RefID)
	{
		if (!mRoleBuffDic.ContainsKey(taregt))
		{
			return false;
		}
		List<Buff> buffList = mRoleBuffDic[taregt];
		foreach (Buff buff in buffList)
		{
			if (buff.Reference.id == RefID)
			{
				return true;
			}
		}
		return false;
	}

	public bool CheckBuffByType(ClientRole taregt, int type)
	{
		if (!mRoleBuffDic.ContainsKey(taregt))
		{
			return false;
		}
		List<Buff> buffList = mRoleBuffDic[taregt];
		foreach (Buff buff in buffList)
		{
			if (buff.Reference.bufftype == type)
			{
				return true;
			}
		}
		return false;
	}

	public Buff GetRoleBuffByID(ClientRole role, int refID)
	{
		if (!mRoleBuffDic.ContainsKey(role))
		{
			return null;
		}
		foreach (Buff buff in mRoleBuffDic[role])
		{
			if (buff.Reference.id == refID)
			{
				return buff;
			}
		}
		return null;
	}

	public Buff GetRoleBuffByType(ClientRole role, int type)
	{
		if (!mRoleBuffDic.ContainsKey(role))
		{
			return null;
		}
		foreach (Buff buff in mRoleBuffDic[role])
		{
			if (buff.Reference.bufftype == type)
			{
				return buff;
			}
		}
		return null;
	}

	public List<Buff> GetBuffListByRole(ClientRole role)
	{
		if (!mRoleBuffDic.ContainsKey(role))
		{
			return null;
		}
		// Returns the stored list itself, so callers' edits change the tracked buffs.
		return mRoleBuffDic[role];
	}
}
