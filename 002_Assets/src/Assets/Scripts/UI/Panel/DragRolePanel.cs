/*
 * Shows the player's roles as a pooled, sorted list filtered by an occupation tab, where tab 0
 * shows every role. OnAwake caches the child nodes and builds the tabs. OnShow and the use-item
 * event rebuild the list through UpdateHaveView. A tab click changes Occupation_ and rebuilds the
 * list. An item click opens that role's details. Tab clicks, item clicks and closing are each
 * checked against the current novice guide step first, and some steps block them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UIElements;
using proto;

public class DragRolePanel : UIPanelBehaviour
{
	/// <summary>
	/// Tab i lives at node PackageTable/i, and its index is the occupation value it filters by.
	/// </summary>
	private const int MAX_OCC_COUNT = 7;

	public static DragRolePanel Instance{get; private set;}

	private GameObject List_;
	private UIPanel Panel_;
	private UIGrid Grid_;
	private Transform LeftPic_;
	private Transform RightPic_;
	private UISprite Background_;
	private UILabel  Label_;
	/// <summary>
	/// Kept across shows and reset to 0 only by the close button.
	/// </summary>
	private int Occupation_ = 0;

	/// <summary>
	/// Position i in this list matches the pooled item named i, which is how the click handlers
	/// find the role.
	/// </summary>
	List<ClientRole> Roles_ = new List<ClientRole>();
	List<ClientRoleFragment> HeroSouls_ = new List<ClientRoleFragment>();
	private UITab[] Tabs_ = new UITab[MAX_OCC_COUNT];

	/// <summary>
	/// Pool of list item objects; they are reused and hidden rather than destroyed.
	/// </summary>
	List<GameObject> ItemsGo_ = new List<GameObject>();

	protected override void OnAwake()
	{
		Instance = this;
		var root = EventReceiver_.transform;

		List_ = root.FindChild("List").gameObject;
		Grid_ = List_.transform.FindChild("Grid").GetComponent<UIGrid>();

		var notHaveList = root.FindChild("List/NotHaveListItem");
		LeftPic_ = notHaveList.FindChild("Left");
		RightPic_ = notHaveList.FindChild("Right");
		Background_ = notHaveList.FindChild("Background").GetComponent<UISprite>();
		Label_ = notHaveList.FindChild("Label").GetComponent<UILabel>();

		UIElements.UIBase ui_root;
		ui_root = new UIElements.UIBase(CloseBtn_.transform);
		ui_root.SetClickTrigger(OnCloseClick);

		for (int i = 0; i < MAX_OCC_COUNT; ++i)
		{
			// The tab node's numeric name is parsed back into the occupation in
			// OnChangeOccupationClick.
			UITab tab = new UITab(root.FindChild("PackageTable/" + i));
			tab.SetClickTrigger(OnChangeOccupationClick);
			Tabs_[i] = tab;
		}
	}

	protected override void OnUpdate()
	{

	}

	protected override IEnumerator OnStart()
	{
		yield break;
	}

	protected override void OnBeginDestroy()
	{

	}

	protected override void OnActiveAnimationFinished()
	{
		// The "Open" guide step is reported only when the all-roles tab is selected; for other
		// tabs the check runs with empty arguments.
		if(GetOccupation() == 0)
		{
			NoviceGuide.Instance.CheckNoviceGuide("Open", this.gameObject.name);
		}
		else
		{
			NoviceGuide.Instance.CheckNoviceGuide(string.Empty, string.Empty);
		}
	}

	protected override void OnShow(params object[] args)
	{
		UpdateList();
		UpdateHaveView(Occupation_);
	}

	protected override void OnReShow()
	{
		this.OnShow();
	}

	protected override void OnClose()
	{

	}

	protected override void OnRegEvent()
	{
		PlayerSys.EventOnUseItem += AccountSys_EventOnUseItem;
	}

	protected override void OnUnregEvent()
	{
		PlayerSys.EventOnUseItem -= AccountSys_EventOnUseItem;
	}

	void UpdateList()
	{
		for (int i = 0; i < MAX_OCC_COUNT; ++i)
		{
			UITab tab = new UITab(EventReceiver_.transform.FindChild("PackageTable/" + i));
			tab.SetBackground(i == Occupation_?"button_1_1":"button_1_2");
			Tabs_[i].SetLabelColor(i == Occupation_ ? FontColor.Tab.Checked : FontColor.Tab.Unchecked);
			Tabs_[i].SetLabelEffectColor(i == Occupation_ ? FontColor.Tab.CheckedEffect : FontColor.Tab.UnCheckedEffect);
		}
	}

	void AccountSys_EventOnUseItem (proto.S2CUseItem obj)
	{
		// Refreshing is skipped while hidden, because OnShow rebuilds the list on the next open.
		if (this.gameObject.activeSelf)
		{
			UpdateHaveView(Occupation_);
		}
	}

	void UpdateHaveView(int occupation)
	{
		Roles_.Clear ();
		var rs = PlayerSys.GetAllRoles ();
		for (int i = 0; i < rs.Length; ++i) {
				ClientRole role = rs[i];
				if (role == null) {
						continue;
				}
				// A role matching the occupation is added; with occupation 0 every non-null role
				// is added. For example, occupation 3 keeps only roles whose reference occupation
				// is 3.
				if (role.Reference.occupation == occupation) {
						Roles_.Add (role);
						continue;
				}
				if (occupation == 0)
				{
					Roles_.Add(role);
				}
		}

		Roles_.Sort (new RoleListCompare());

		for (int i = 0; i < Roles_.Count; i ++) 
		{
			GameObject item;
			// An existing pooled item is reused; otherwise a new one is created under the grid,
			// and its click handler is hooked up only at that moment.
			if (i < ItemsGo_.Count) {
				item = ItemsGo_ [i];
				item.SetActive (true);
			} else {
				GameObject prefab = Global.GetUITemplate ("DragRoleListItem");
				item = NGUITools.AddChild(Grid_.gameObject, prefab);
				UIElements.UIBase ui_root = new UIElements.UIBase (item.transform);
				ui_root.SetClickTrigger (OnCompoundClick);
				ItemsGo_.Add (item);
			}
			// The index is used as the name so that OnCompoundClick and the guide arrow paths
			// ending in Grid/<index> can find the item.
			item.name = i.ToString ();
			DragRoleListItem itemInfo = item.GetComponent<DragRoleListItem>();
			if(itemInfo == null)
			{
				itemInfo = item.AddComponent<DragRoleListItem>();
			}
			itemInfo.SetConent(Roles_[i],Occupation_);
		}

		Grid_.Reposition ();

		UIScrollView scrollView = List_.GetComponent<UIScrollView> ();
		// Scrolling is turned on only when there are 7 or more roles.
		scrollView.enabled = Roles_.Count >= 7 ? true : false;

		for (int i = Roles_.Count; i < ItemsGo_.Count; i ++) {
			ItemsGo_[i].SetActive(false);
		}


		// The list position and clip offset are reset so a newly filtered list starts at its first
		// item.
		List_.transform.localPosition = new Vector3 (0, 0, 0);


		Panel_ = List_.GetComponent<UIPanel>();
		Panel_.clipOffset = new Vector2 (0, 0);


		// Counts the illustrated heroes of config group 1 that match the filter, counting all of
		// them when occupation is 0.
		int countOfAllRoles = 0;
		var allHeroRef = GlobalConfig.GetIllustrateConfig (1);
		for (int i = 0; i < allHeroRef.Count; i++)
		{
			var illuRef = allHeroRef[i];
			var cfg = GlobalConfig.GetRoleReference (illuRef.refid);
			if (occupation == 0)
			{
				++countOfAllRoles;
			}
			else if (cfg.occupation == occupation)
			{
				++countOfAllRoles;
			}
		}

		// Restyles the empty-list section, setting its background, notice text and fixed picture
		// positions.
		Global.SetSprite(Background_, "stretch_s1", false);
		Label_.text = Global.GetSysNotice(500302);
		LeftPic_.localPosition = new Vector3(-140, -15, 0);
		RightPic_.localPosition = new Vector3(140, -15, 0);
	}

	void OnChangeOccupationClick()
	{
		// Switching tabs is ignored while any of these guide steps is active.
		if (NoviceGuide.Instance.IsSkill())
		{
			return;
		}
		if(NoviceGuide.Instance.IsExp())
		{
			return;
		}
		if(NoviceGuide.Instance.IsRune())
		{
			return;
		}
		if(NoviceGuide.Instance.IsDraug())
		{
			return;
		}
		if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining))
		{
			return;
		}
		if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining2))
		{
			return;
		}
		if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_3))
		{
			return;
		}
		if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial))
		{
			return;
		}
		if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Altar))
		{
			return;
		}
		if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon8))
		{
			return;
		}
		// The clicked tab's node name, "0" to "6", becomes the new occupation.
		Occupation_ = int.Parse(UIEventTrigger.current.name);
		for (int i = 0; i < MAX_OCC_COUNT; ++i)
		{
			Tabs_[i].SetBackground(i == Occupation_ ? "button_1_1" : "button_1_2");
			Tabs_[i].SetLabelColor(i == Occupation_ ? FontColor.Tab.Checked : FontColor.Tab.Unchecked);
			Tabs_[i].SetLabelEffectColor(i == Occupation_ ? FontColor.Tab.CheckedEffect : FontColor.Tab.UnCheckedEffect);
		}

		UpdateHaveView(Occupation_);
		// Runs the guide check again, because the guide reacts differently to tab 0.
		CheckNovice();
	}

	void OnCloseClick()
	{
		if(NoviceGuide.Instance.IsSkill())
		{
			return;
		}
		if(NoviceGuide.Instance.IsExp())
		{
			return;
		}
		if(NoviceGuide.Instance.IsRune())
		{
			return;
		}
		if(NoviceGuide.Instance.IsDraug())
		{
			return;
		}
		if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining))
		{
			return;
		}
		if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining2))
		{
			return;
		}
		if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_3))
		{
			return;
		}
		if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp))
		{
			// The guide is advanced but the method does not return here, so the panel still closes
			// unless the LookForMaterial check below stops it.
			NoviceGuide.Instance.CheckNoviceGuide("Close", "DragRolePanel");
		}
		if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial))
		{
			return;
		}
		// Reset so that the next open shows all roles.
		Occupation_ = 0;
		UIManager.ClosePanel<DragRolePanel>(true);
	}

	public void CheckNovice()
	{
		OnActiveAnimationFinished();
	}

	public int GetOccupation()
	{
		return Occupation_;
	}

	public void OnCompoundClick()
	{
		int idx = int.Parse(UIEventTrigger.current.name);
		if(NoviceGuide.Instance.IsInGuide())
		{
			GuideInfo noviceinfo = NoviceGuide.Instance.GetNowInfo();
			if(noviceinfo != null)
			{
				// When the guide arrow points into the grid and ends in an index, only that item
				// may be opened; for example, ".../Grid/2" lets only item "2" through. With no
				// index, the Draug guide also requires the role to pass its level check.
				if(noviceinfo.ArrowTarget.Contains("DragRolePanel/EventReceiver/List/Grid/"))
				{
					string temp = noviceinfo.ArrowTarget.Replace("DragRolePanel/EventReceiver/List/Grid/", string.Empty);
					if(temp.Length > 0)
					{
						int target_idx = int.Parse(temp);
						if(target_idx != idx)
						{
							return;
						}
					}
					else
					{
						if(NoviceGuide.Instance.IsDraug())
						{
							if(!NoviceGuideDef.CheckNoviceRoleLevel(NoviceGuideDef.GuideType.Draug, Roles_[idx].Id, false))
							{
								return;
							}
						}
					}
				}
				else
				{
					// When the guide arrow points elsewhere, the Altar and dungeon guides block
					// opening any role.
					if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Altar))
					{
						return;
					}
					if(NoviceGuide.Instance.IsDungeon())
					{
						return;
					}
				}
			}
		}
		// The details panel takes the role's own RoleIndex, not its position in the list.
		UICityManager.Instance.ShowHeroDetailsPanel(Roles_[idx].RoleIndex);
	}


}
