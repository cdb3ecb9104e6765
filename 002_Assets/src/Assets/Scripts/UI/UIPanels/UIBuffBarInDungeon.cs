using System.Collections.Generic;
using UnityEngine;
using proto;

/// <summary>
/// 战斗界面一侧的增益/减益栏: 每个身上有buff的角色一行, 头像加buff名
/// </summary>
public class UIBuffBarInDungeon : MonoBehaviour
{
	private const int ROW_COUNT = 5;

	private readonly UISprite[] Icons_ = new UISprite[ROW_COUNT];
	private readonly UILabel[] Labels_ = new UILabel[ROW_COUNT];
	private readonly List<ClientRole> Roles_ = new List<ClientRole>();
	private readonly Dictionary<ClientRole, List<BuffReference>> Buffs_ = new Dictionary<ClientRole, List<BuffReference>>();

	void Awake()
	{
		for (int i = 0; i < ROW_COUNT; i++)
		{
			Transform row = transform.FindChild(i.ToString());
			Icons_[i] = row.FindChild("Icon").GetComponent<UISprite>();
			Labels_[i] = row.FindChild("Label").GetComponent<UILabel>();
		}
		Refresh();
	}

	public void AddRoleGetBuff(BuffReference buff, ClientRole role)
	{
		if (!Buffs_.ContainsKey(role))
		{
			Buffs_.Add(role, new List<BuffReference>());
			Roles_.Add(role);
		}
		Buffs_[role].Add(buff);
		Refresh();
	}

	public void AddRoleRemoveBuff(BuffReference buff, ClientRole role)
	{
		List<BuffReference> buffs;
		if (!Buffs_.TryGetValue(role, out buffs))
			return;

		buffs.Remove(buff);
		if (buffs.Count == 0)
		{
			Buffs_.Remove(role);
			Roles_.Remove(role);
		}
		Refresh();
	}

	private void Refresh()
	{
		for (int i = 0; i < ROW_COUNT; i++)
		{
			bool shown = i < Roles_.Count;
			Icons_[i].transform.parent.gameObject.SetActive(shown);
			if (!shown)
				continue;

			ClientRole role = Roles_[i];
			Global.SetSprite(Icons_[i], role.Reference.icon_res);
			List<string> names = new List<string>();
			foreach (BuffReference buff in Buffs_[role])
			{
				names.Add(buff.name);
			}
			Labels_[i].text = string.Join(" ", names.ToArray());
		}
	}
}
