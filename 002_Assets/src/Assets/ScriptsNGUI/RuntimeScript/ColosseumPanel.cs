/*
 * Drives the colosseum screen: it shows the arena score, remaining attempts and win record, lists
 * up to eight candidate heroes and a five-slot team, and lets the player move heroes into or out
 * of the team by clicking or dragging. OnAwake wires every widget once, and OnShow and OnReShow
 * refresh the display from ColosseumSys. Team edits never redraw anything directly. Each one goes
 * through PlayerSys.SetBattleIndex with operation type 4, and the panel redraws when PlayerSys
 * raises its battle-index event for that type. Most buttons are ignored while the RandomFightting
 * novice guide is running.
 */
using System.Collections.Generic;
using proto;
using UIElements;
using UnityEngine;

public class ColosseumPanel : UIPanelBehaviour
{
	UIElements.UIBase BtnClose_;
	UIElements.UIBase BackgroundClose_;
	GameObject Main_;
	UIElements.UIBase BtnRule_;
	UIElements.UIBase BtnPlay_;
	/// <summary>
	/// The five team slots, built from Main/Player/0 to 4; slot i is drawn from
	/// ColosseumSys.Roles[i].
	/// </summary>
	UIElements.UIRole[] FightRoles_;
	const int MAX_TEAM_MEMBERS = 5;
	const int MAX_ALL_ROLES = 8;
	/// <summary>
	/// Candidate widgets from Main/RandHeros/0 to 7, drawn from ColosseumSys.AllRoles by the same
	/// index.
	/// </summary>
	List<UIElements.UIRole> AllRoles_ = new List<UIElements.UIRole>();
	GameObject Rule_;
	UIElements.UIBase BtnStore_;
	UILabel Score_;
    UILabel Times_;
    UILabel WinTimes_;
	UIElements.UIBase BtnCloseRule_;

	/// <summary>
	/// Check buttons kept in the same order as AllRoles_, so a button's index selects the hero to
	/// inspect.
	/// </summary>
	List<UIBase> RoleCheckButtons = new List<UIBase>();

	protected override void OnAwake()
	{
		var eventReciver = this.EventReceiver_.transform;
		BtnClose_ = new UIElements.UIBase(eventReciver.FindChild("CloseButton"));
		BtnClose_.SetClickTrigger(OnCloseBtnClick);

		Main_ = eventReciver.FindChild("Main").gameObject;
		var main = Main_.transform;
		BtnPlay_ = new UIElements.UIBase(main.FindChild("PlayButton"));
		BtnPlay_.SetClickTrigger(OnPlayButtonClick);
		BtnRule_ = new UIElements.UIBase(main.FindChild("RuleButton"));
		BtnRule_.SetClickTrigger(OnRuleButtonClick);

        BtnStore_ = new UIElements.UIBase(main.FindChild("Store"));
        BtnStore_.SetClickTrigger(OnStoreButtonClick);

		Rule_ = eventReciver.FindChild("Rule").gameObject;
		// Both the rule background and its OK button are wired to OnBackToMain, so tapping either
		// one hides the rule view.
		BtnCloseRule_ = new UIElements.UIBase(eventReciver.FindChild("Rule/Background"));
		BtnCloseRule_.SetClickTrigger(OnBackToMain);

		BtnCloseRule_ = new UIElements.UIBase(eventReciver.FindChild("Rule/OK"));
		BtnCloseRule_.SetClickTrigger(OnBackToMain);

		Score_ = Main_.transform.FindChild("Score").GetComponent<UILabel>();
        Times_ = Main_.transform.FindChild("Times").GetComponent<UILabel>();
		WinTimes_ = Main_.transform.FindChild("WinTimes").GetComponent<UILabel>();

		// 5 个出战角色
		FightRoles_ = new UIRole[MAX_TEAM_MEMBERS];
		for (int i = 0; i < MAX_TEAM_MEMBERS; ++i)
		{
			var roleTrans = main.FindChild("Player/" + i);
			UIRole role = new UIElements.UIRole(roleTrans);
			role.SetIndex(i);
			EventDelegate.Add(role.OnRoleClick, OnBattleRoleClick);
			FightRoles_[i] = role;
			// Each slot drags a clone and records its slot index, which OnDropRelease reads back
			// through UIDragDropRoleInFormation.Current.
			UIDragDropRoleInFormation org = FightRoles_[i].Root.AddComponent<UIDragDropRoleInFormation>();

			org.cloneOnDrag = true;
			EventDelegate.Add(org.OnRelease, OnDropRelease);
			org.Index = i;
		}

		// 选择出战人物 8 个
		for (int i = 0; i < MAX_ALL_ROLES; ++i)
		{
			UIRole role = new UIElements.UIRole(main.FindChild("RandHeros/" + i));
			role.SetIndex(i);
			role.SetClickTrigger(OnAllRoleClick);
			AllRoles_.Add(role);
		}

		for (int i = 0; i < 8; ++i)
		{
			// Assumes AllRoles_ already holds eight entries, which the loop above guarantees.
			var eBtn = new UIBase(AllRoles_[i].RootTransform.FindChild("Check"));
			eBtn.SetIndex(i);
			eBtn.SetClickTrigger(OnCheckClick);
			RoleCheckButtons.Add(eBtn);
		}
	}

	void OnDropRelease()
	{
		// The dragged slot's index picks the team member, and an empty slot ends the drop with no
		// change.
		var role = ColosseumSys.Roles[UIDragDropRoleInFormation.Current.Index];
		if (role == null)
			return;

		// A drop on a slot background named Background0 to Background4 moves the role to slot 0 to
		// 4; for example, a drop on Background2 sends slot 2.
		if (UIDragDropRoleInFormation.ReleaseSurface.name == "Background0")
		{
			PlayerSys.SetBattleIndex(4, ColosseumSys.RoleTabel[role.Id], 0, -1);
		}
		else if (UIDragDropRoleInFormation.ReleaseSurface.name == "Background1")
		{
			PlayerSys.SetBattleIndex(4, ColosseumSys.RoleTabel[role.Id], 1, -1);
		}
		else if (UIDragDropRoleInFormation.ReleaseSurface.name == "Background2")
		{
			PlayerSys.SetBattleIndex(4, ColosseumSys.RoleTabel[role.Id], 2, -1);
		}
		else if (UIDragDropRoleInFormation.ReleaseSurface.name == "Background3")
		{
			PlayerSys.SetBattleIndex(4, ColosseumSys.RoleTabel[role.Id], 3, -1);
		}
		else if (UIDragDropRoleInFormation.ReleaseSurface.name == "Background4")
		{
			PlayerSys.SetBattleIndex(4, ColosseumSys.RoleTabel[role.Id], 4, -1);
		}

		// A drop on another fighter's root object also moves the role to that fighter's slot,
		// while a drop on its own slot sends nothing.
		for (int i = 0; i < 5; i++)
		{
			if (FightRoles_[i].Root.gameObject.name == UIDragDropRoleInFormation.ReleaseSurface.name)
			{
				if (UIDragDropRoleInFormation.Current.Index != i)
				{
					PlayerSys.SetBattleIndex(4, ColosseumSys.RoleTabel[role.Id], i, -1);
				}
				break;
			}
		}
	}

	protected override void OnRegEvent()
	{
		// Paired with OnUnregEvent so both handlers are removed again when the panel unregisters.
		PlayerSys.EventBattleIndexChanged += UpdateRoleInfo;
        PlayerSys.EventOnConsumptionSuccess += AccountSys_EventOnConsumptionSuccess;
	}

	protected override void OnUnregEvent()
	{
		PlayerSys.EventBattleIndexChanged -= UpdateRoleInfo;
        PlayerSys.EventOnConsumptionSuccess -= AccountSys_EventOnConsumptionSuccess;
	}

	protected override void OnShow(params object[] args)
	{
		Main_.SetActive(true);
		Rule_.SetActive(false);

		UpdateMainGUI();
	}

	protected override void OnReShow()
	{
		OnShow();
	}

    void AccountSys_EventOnConsumptionSuccess(S2CConsumption obj)
    {
        // Only a successful ColosseumReset purchase clears the used attempts, so the counter reads
        // 3/3 again.
        if (obj.success
         && obj.maintype == (int)C2SConsumption.MainType.ColosseumReset)
        {
            ColosseumSys.ColosseumTimes = 0;
            Times_.text = (3 - ColosseumSys.ColosseumTimes).ToString() + "/3";
        }
    }
	
	void UpdateMainGUI()
	{
		Score_.text = ColosseumSys.ColosseumScore.ToString();
		// Shows the attempts left out of three; with ColosseumTimes 1 the label reads 2/3.
		Times_.text = (3 - ColosseumSys.ColosseumTimes).ToString() + "/3";
		WinTimes_.text = ColosseumSys.WinTimes.ToString() + "/" + ColosseumSys.FightTimes.ToString();

		UpdateRole();
	}

	void UpdateRoleInfo(int opType, int roleIndex, int oldBattleIndex, int newBattleIndex)
	{
		// Only operation type 4, the type this panel sends, triggers a redraw.
		if (opType != 4)
			return;

		UpdateRole();
	}

	void UpdateRole()
	{
		// 玩家全部武将，用来选择
		for (int i = 0; i < ColosseumSys.AllRoles.Count && i < MAX_ALL_ROLES; ++i)
		{
			ClientRole role = ColosseumSys.AllRoles[i];
			AllRoles_[i].SetIcon(role.Reference.icon_res);
			AllRoles_[i].SetName(role.Reference.name);
			bool flag = false;
			for (int j = 0; j < MAX_TEAM_MEMBERS; j++)
			{
				if (ColosseumSys.Roles[j] == null)
					continue;

				if (role.Id == ColosseumSys.Roles[j].Id)
				{
					flag = true;
					break;
				}
			}

			AllRoles_[i].SetLightActive(flag);
			AllRoles_[i].SetActive(true);
		}

		// Hides unused candidate widgets; with 5 roles, widgets 5 to 7 are hidden, and with more
		// than eight roles the loop does not run.
		for (int i = ColosseumSys.AllRoles.Count; i < MAX_ALL_ROLES; i++)
		{
			AllRoles_[i].SetActive(false);
		}

		for (int i = 0; i < MAX_TEAM_MEMBERS; ++i)
		{
			ClientRole role = ColosseumSys.Roles[i];
			// Empty team slots are hidden rather than cleared.
			if (role == null)
			{
				FightRoles_[i].SetActive(false);
				continue;
			}
			FightRoles_[i].SetRole(role);
			FightRoles_[i].SetStarPosition(role, -36, 10f);
			FightRoles_[i].SetActive(true);
		}
	}

	void OnCloseBtnClick()
	{
		if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.RandomFightting))
			return;

		UIManager.ClosePanel<ColosseumPanel>(true);
		// Closing the screen also leaves the PVP session.
		PVPManager.Instance.LoginOutPVP();
	}

	void OnRuleButtonClick()
	{
		if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.RandomFightting))
			return;

		Rule_.SetActive(true);
	}

	void OnPlayButtonClick()
	{
		if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.RandomFightting))
			return;

		int i;
		// Stops at the first empty slot, so i equals MAX_TEAM_MEMBERS only when all five slots are
		// filled.
		for (i = 0; i < MAX_TEAM_MEMBERS; ++i)
		{
			if (ColosseumSys.Roles[i] == null)
				break;
		}

		NoviceGuide.Instance.CheckNoviceGuide("Click", "ColosseumEnterMap");	// 竞技场“战斗”按钮，关闭当前界面，弹出出征动画前需要调用

		// With fewer than three attempts used, the team must be full before entering PvP.
		// Otherwise the player is shown a reset notice with the next reset count, ResetTimes + 1.
		if (ColosseumSys.ColosseumTimes < 3)
		{
			if (i < MAX_TEAM_MEMBERS)
			{
				Global.Instance.SetNotice(Global.GetSysNotice(500311));
				return;
			}

            PVPManager.Instance.EnterPvP(1);
			Global.gLastWindType = LastWindowType.Colosseum;
		}
		else
		{
            UINotice.Instance.SetColosseumConsumptionNotice(C2SConsumption.MainType.ColosseumReset, ColosseumSys.ResetTimes + 1);
		}
	}

	void OnBackToMain()
	{
		Rule_.SetActive(false);
	}

	void OnAllRoleClick()
	{
		// During the guide, this click advances the guide step instead of being blocked, unlike
		// the other handlers.
		if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.RandomFightting))
		{
			NoviceGuide.Instance.CheckNoviceGuide("Check", "ClickBattleRole");
		}

		int index = UIRole.Current.Index;
		var role = ColosseumSys.AllRoles[index];
		if (role == null)
			return;

		// 此处无需判断战斗位置是否有效
		int battleIndex = GetEmptyBattleIndex();
		// When every slot is filled, GetEmptyBattleIndex returns -1 and the click does nothing;
		// otherwise the hero goes to the lowest empty slot.
		if (battleIndex != -1)
		    PlayerSys.SetBattleIndex(4, ColosseumSys.RoleTabel[role.Reference.id], battleIndex, -1);
	}

	void OnBattleRoleClick()
	{
		if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.RandomFightting))
			return;

		int index = UIRole.Current.Index;
		var role = ColosseumSys.Roles[index];
		if (role == null)
			return;

		// Sends slot -1 for the clicked fighter's role, the same value GetEmptyBattleIndex uses
		// for no slot; the redraw comes from the battle-index event.
		PlayerSys.SetBattleIndex(4, ColosseumSys.RoleTabel[role.Reference.id], -1, -1);
	}

	void OnCheckClick()
	{
		if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.RandomFightting))
			return;

		int index = UIBase.Current.Index;
		var role = ColosseumSys.AllRoles[index];
		// Opens the hero panel in Colosseum mode, passing the Id of the candidate whose Check
		// button was clicked.
		UIManager.ShowPanel<AltarHeroPanel>(new object[] { role.Id, (int)AltarHeroPanel.OpenType.Colosseum });
	}

	void OnStoreButtonClick()
	{
		if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.RandomFightting))
			return;

		UIManager.ShowPanel<ColosseumStorePanel>();
	}

	/// <summary>
	/// Returns the lowest empty team slot, or -1 when all five are filled; with slots 0 and 1
	/// filled and slot 2 empty, it returns 2.
	/// </summary>
	int GetEmptyBattleIndex()
	{
		var roles = ColosseumSys.Roles;
		for (int i = 0; i < MAX_TEAM_MEMBERS; ++i)
		{
			if (roles[i] == null)
				return i;
		}
		return -1;
	}
}
