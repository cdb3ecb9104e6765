/*
 * Drives the in-battle HUD of a dungeon fight: the hero portrait and up to four skill slots, the
 * buff bars, the chat bubbles, the countdown, the scenario dialogs and the damage-to-gold counter.
 * OnAwake looks up every child widget once, caches it in fields and hides most of them. Battle
 * code then calls in through the static Instance. ShowSkillBar or SemiautoSelectSkill fill the
 * skill slots for the unit about to act. A press on a slot shows that skill's details, and a drag
 * commits it through SelectSkill to BattleSys.ToNextRound. Scenario and chat dialogs run as
 * coroutines on this behaviour, so StopAllCoroutines in OnSkillTrigger also ends any that are
 * running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using proto;
using UIElements;


public class UIDungeonPanel : UIPanelBehaviour
{
	private readonly List<UISkill> SkillList_ = new List<UISkill>();

	private GameObject SkillUseIndicator_;
	private UISprite  SkillActivedEffect_;
	private GameObject SkillSelected_;
	private GameObject RoleBackGround_;
	private UISprite  RoleIcon_;
	private GameObject Action_; 
	private GameObject SkillInfo_; 
	private UILabel SkillName_;
	private UILabel SkillLevel_;
	private UILabel SkillExplain_;
	private Transform CacheTrans_;
	private Transform TopAnchor_;
	public GameObject EnemyDialog;
	public GameObject PlaySpeedButton;
	public GameObject PlayerDialog;
	public GameObject TypewriterGo_;

	private UILabel TimeLabel_;
	private Transform SkillAnchor_;
	public GameObject SkipFightButton;
	private UISkill SelectedSkill_;
	private ClientRole Role_;
	private ClientSkill ClientSkill_;

	private UICountDown CountDown_;

	/// <summary>
	/// Minimum number of seconds between two chat messages; Time_ starts at this value so the first
	/// message is allowed at once.
	/// </summary>
	private const float TIME_COUNT = 5f;

	/// <summary>
	/// Seconds since the last chat message was sent, advanced in OnUpdate and reset to zero by
	/// SetLeftDialog.
	/// </summary>
	private float Time_ = TIME_COUNT;

	private UIBuffBarInDungeon LeftBuffBar_;
	private UIBuffBarInDungeon RightBuffBar_;

	private BattleControlerPanel ControlerPanel_;
	private List<GameObject> ActionBarList_ = new List<GameObject>();
	GameObject ActionGo_;
	UIBase DialogButton_;
	UIBase RoleIconBtn_;
	UIDialogInDungeon DialogGo_;

	UITweener LeftDialog_;
	UITweener RightDialog_;

	UIDungeonActionBar ActionBar_;

	TweenPosition ClockPosition_;
	TweenRotation ClockRotation_;

    GameObject HurtGoldPanelGo_;
	UILabel TotalGold_;
	UILabel CurAddCold_;
	/// <summary>
	/// Running sum of absolute damage since OnAwake; UpdateGoldAmount converts it to gold on every
	/// call.
	/// </summary>
	int TotalDamage_;

	/// <summary>
	/// Assigned in OnAwake, so it holds whichever panel woke most recently.
	/// </summary>
	public static UIDungeonPanel Instance { get; private set;}

	protected override void OnAwake()
	{
		Instance = this;

		CacheTrans_ = transform;

		Action_ = CacheTrans_.FindChild("Bottom_Anchor/Action").gameObject;

		SkillActivedEffect_ = CacheTrans_.FindChild("Bottom_Anchor/SkillActivedEffect").GetComponent<UISprite>();
		SkillActivedEffect_.enabled = false;


		RoleIcon_ = Action_.transform.FindChild ("HeroInfo/Icon").GetComponent<UISprite>();
		RoleBackGround_ = Action_.transform.FindChild ("HeroInfo/Round").gameObject;

		RoleIconBtn_ = new UIBase(Action_.transform.FindChild ("HeroInfo/Icon"));
		RoleIconBtn_.SetPressTrigger(OnRoleIconPress);

		SkillAnchor_ = Action_.transform.FindChild ("Skills");
		SkillInfo_ = SkillAnchor_.FindChild("SkillInfo").gameObject;
		SkillName_ = SkillInfo_.transform.FindChild("Name").GetComponent<UILabel>();
		SkillLevel_ = SkillInfo_.transform.FindChild("Level").GetComponent<UILabel>();
		SkillExplain_ = SkillInfo_.transform.FindChild("Explain").GetComponent<UILabel>();

		// Skill slots are children named "0" to "3"; OnSkillPress parses the pressed object's name
		// back into this index, so the names and the list order must match.
		for (int i = 0; i < 4; i++)
		{
			UISkill skill = new UISkill(SkillAnchor_.FindChild(i.ToString()));
			skill.SetDragTrigger(OnSkillTrigger);
			EventDelegate.Add (skill.OnSkillPress ,OnSkillPress);
			SkillList_.Add(skill);
		}

		SkillUseIndicator_ = SkillAnchor_.FindChild("arrow").gameObject;
		SkillUseIndicator_.SetActive(false);

		SkillSelected_ = SkillAnchor_.FindChild("selected").gameObject;
		SkillSelected_.SetActive(false);

		TopAnchor_ = CacheTrans_.FindChild("Top_Anchor");

		ActionBar_ = new UIDungeonActionBar(TopAnchor_.FindChild("ActionBar"));
		TimeLabel_ = TopAnchor_.FindChild("ActionBar/TimeLabel").GetComponent<UILabel>();

		CountDown_ = new UICountDown(CacheTrans_.FindChild("Countdown"));
		CountDown_.SetActive(false);

		LeftBuffBar_ = CacheTrans_.FindChild("LeftBuff").gameObject.AddComponent<UIBuffBarInDungeon>();
		RightBuffBar_ = CacheTrans_.FindChild("RightBuff").gameObject.AddComponent<UIBuffBarInDungeon>();

		TypewriterGo_ = CacheTrans_.FindChild("Center_Anchor/TypeWriter").gameObject;
		
		PlayerDialog = CacheTrans_.FindChild("Bottom_Anchor/PlayerDialog").gameObject;
		
		// Dialogs slide in horizontally from off-screen, the player's from the left (-880 to -265)
		// and the enemy's from the right (880 to 265). ShowScenarioDialog replays these tweens
		// from the beginning.
		TweenPosition moveT = PlayerDialog.AddComponent<TweenPosition>();
		moveT.from = new Vector3(-880, 82, 0);
		moveT.to = new Vector3(-265, 82, 0);
		moveT.duration = 0.2f;
		
		EnemyDialog = CacheTrans_.FindChild("Bottom_Anchor/EnemyDialog").gameObject;
		moveT = EnemyDialog.AddComponent<TweenPosition>();
		moveT.from = new Vector3(880, 82, 0);
		moveT.to = new Vector3(265, 82, 0);
		moveT.duration = 0.2f;
		
		RoleBackGround_.SetActive(false);
		RoleIcon_.gameObject.SetActive(false);
		Action_.SetActive(false);
		SkillInfo_.gameObject.SetActive(false);
		SkillAnchor_.gameObject.SetActive(false);
		TypewriterGo_.SetActive(false);
		EnemyDialog.SetActive(false);
		PlayerDialog.SetActive(false);

		ControlerPanel_ = new BattleControlerPanel(CacheTrans_.FindChild("Bottom_Anchor"));
		ControlerPanel_.SetActive(false);

		Transform actionAnchor = CacheTrans_.FindChild ("Left_Anchor");
		ActionGo_ = actionAnchor.gameObject;
		// Hero1 to Hero5 give five action-bar entries.
		for (int i = 1; i < 6; ++i)
		{
			ActionBarList_.Add (actionAnchor.FindChild ("Hero" + i).gameObject);
		}
		ActionGo_.SetActive (false);

		LeftDialog_ = CacheTrans_.FindChild("LeftDialog").GetComponent<TweenScale>();
		RightDialog_ = CacheTrans_.FindChild("RightDialog").GetComponent<TweenScale>();

		LeftDialog_.gameObject.SetActive(false);
		RightDialog_.gameObject.SetActive(false);

		DialogButton_ = new UIBase(CacheTrans_.FindChild ("Bottom_Anchor/DialogButton"));
		
		DialogButton_.SetClickTrigger(OnDialogClick);

		DialogGo_ = new UIDialogInDungeon(CacheTrans_.FindChild("Center_Anchor/Dialog"));

		// The chat button is shown only in online PVP.
		DialogButton_.SetActive(BattleSys.IsOnLinePVP());
		DialogGo_.SetActive(false);

		ClockPosition_ = CacheTrans_.FindChild ("Clock").GetComponent<TweenPosition>();
		ClockRotation_ = CacheTrans_.FindChild ("Clock/Pointer").GetComponent<TweenRotation>();
		ClockPosition_.gameObject.SetActive(false);

        gameObject.GetComponent<UIPanel>().depth = 1;

        HurtGoldPanelGo_ = TopAnchor_.FindChild("HurtToGold").gameObject;
        TotalGold_ = HurtGoldPanelGo_.transform.FindChild("Gold").GetComponent<UILabel>();
		TotalGold_.text = string.Empty;
        CurAddCold_ = HurtGoldPanelGo_.transform.FindChild("AddGold").GetComponent<UILabel>();
		CurAddCold_.text = string.Empty;

		// The damage-to-gold counter is shown only on gold maps; UpdateGoldAmount returns early
		// while it is hidden.
		if(BattleSys.CurrentMap.IsGoldMap())
		{
            HurtGoldPanelGo_.SetActive(true);
		}
		else
		{
            HurtGoldPanelGo_.SetActive(false);
		}

		ExplainPanel = CacheTrans_.FindChild("Center_Anchor/Explain").gameObject;
		UIBase giveUpButton = new UIBase(ExplainPanel.transform.Find("GiveUp"));
		giveUpButton.SetClickTrigger(OnGiveUpClick);

		UIBase blackground = new UIBase(ExplainPanel.transform.Find("Blackground"));
		blackground.SetClickTrigger(OnCloseExplainPanel);

		UIBase backBtn = new UIBase(ExplainPanel.transform.Find("Back"));
		backBtn.SetClickTrigger(OnCloseExplainPanel);

		ExplainPanel.SetActive(false);

	}

	GameObject ExplainPanel;

	protected override void OnUpdate ()
	{
		// Runs every frame with no upper limit, so the comparison in OnDialogClick stays true once
		// five seconds have passed.
		Time_ += Time.deltaTime;
	}

	protected override IEnumerator OnStart()
	{
		yield break;
    }


	protected override void OnBeginDestroy()
	{

	}
 
	protected override void OnShow(params object[] args)
	{

	}


	protected override void OnReShow()
	{

	}

	protected override void OnClose()
	{

	}

	protected override void OnRegEvent()
	{
		// Chat results from the opponent arrive here and play in the right-hand bubble.
		// OnUnregEvent removes the same handler.
		PVPManager.EventOnPvpChatResult += PVPManager_EventOnPvpChatResult;
	}

	protected override void OnUnregEvent()
	{
		PVPManager.EventOnPvpChatResult -= PVPManager_EventOnPvpChatResult;
	}

    /// <summary>
    /// Retries the last pillage only if the player still has pillage points and the last logic info
    /// is a PillageInfo. Otherwise it does nothing.
    /// </summary>
    public void OnAgainClick(GameObject go)
	{
		if(PlayerSys.GetPillagePiont() <= 0)
		{

			return;
		}

		if(Global.gLastLogicInfo is PillageInfo)
		{
			PillageInfo info = Global.gLastLogicInfo as PillageInfo;

			PlayerSys.PillageTarget(info.mTargetName, info.mItemID);

		}

	}

	/// <summary>
	/// Fills the skill info box for ClientSkill_, so OnSkillPress must set that field first. The
	/// text is a damage or heal line chosen by skill_type and damage_type, then a target line whose
	/// notice id is 200010 plus target_type (a target_type of 3 reads notice 200013), then an
	/// optional buff prefix and the generated detail description. It also highlights the targets of
	/// the unit that acts next.
	/// </summary>
	void ShowSkillinfo()
	{
		ClientSkill skill = ClientSkill_;

		SkillName_.text = skill.Reference.name;

		SkillLevel_.text = "Lv." + skill.Level;

		System.Text.StringBuilder tempString = new System.Text.StringBuilder(10);



		// When skill_type is 1, a damage line is added only if damage_rate is positive; otherwise
		// the builder stays empty before the target text is appended.
		if (skill.Reference.skill_type == 1)
		{
			if(skill.Reference.damage_rate>0)
			{
				tempString =  new System.Text.StringBuilder(Global.GetSysNotice(200002));
			}
		}
		else
		{
			tempString = new System.Text.StringBuilder(Global.GetSysNotice( (skill.Reference.damage_type == 1)?200000:200001), 10);
		}

        tempString.Append(Global.GetSysNotice(200010 + skill.Reference.target_type));

		if (skill.Reference.effect_type > 0)
		{
			tempString.Append("\n");

		}

		string str = string.Empty;

		if(skill.Reference.buff1 > 0)
		{
			if(skill.Reference.skill_type != 1)
			{
				str = Global.GetSysNotice(500365);
			}
			else
            {
				str = Global.GetSysNotice(500364);
            }
		}

        str += Global.Instance.GenerateSkillDetailDesc(skill, FontColor.Normal, FontColor.BlackGreenHex, false);

		SkillExplain_.text = FontColor.Normal + tempString.ToString() + str;

		SkillInfo_.gameObject.SetActive(true);

		DungeonSceneDisplay.Instance.SetOnTargets(BattleSys.NextControlUnitId, skill.Reference);
	}

	void HideSkillInfo()
	{
		SkillInfo_.gameObject.SetActive(false);
	}

	/// <summary>
	/// Online PVP turn timer started by name in ShowSkillBar. It forces normal time scale and waits
	/// five silent seconds, then shows 10 down to 1, one per second. If the player commits a skill
	/// first, StopCountDown hides the widget and stops this routine.
	/// </summary>
	private IEnumerator CountDown()
	{
		Time.timeScale = 1;
		for (int i = 0; i < 5; ++i)
		{
			yield return new WaitForSeconds(1f);
		}

		for (int i = 0; i < 10; ++i )
		{
			CountDown_.SetActive(true);
			CountDown_.Show((10 - i).ToString());
			yield return new WaitForSeconds(1f);

			// Hiding the countdown widget from elsewhere ends the timer without auto-selecting a
			// skill.
			if (!CountDown_.GetActiveSelf()) yield break;
		}

		// On timeout it restores the saved play speed (default 1.2) and commits the skill in slot
		// 1.
		Time.timeScale = PlayerPrefs.GetFloat("playspeed", 1.2f);
		SelectSkill(SkillList_[1].GetSkill());
	}

	private void StopCountDown()
	{
		CountDown_.SetActive(false);

		Time.timeScale = PlayerPrefs.GetFloat("playspeed", 1.2f);

		// Stopping by name works only because ShowSkillBar starts this routine by its string name.
		StopCoroutine("CountDown");
	}

	int LastSelectedIndex_ = -1;
	/// <summary>
	/// Drag handler for a skill slot. It commits the dragged skill, cancels the PVP timer and all
	/// other coroutines on this panel, and clears the press state so the next unit's slots start
	/// fresh.
	/// </summary>
	void OnSkillTrigger()
	{
        UISkill skill = UISkill.Current;
		SelectedSkill_ = skill;

		StopCountDown();
		StopAllCoroutines();

		SelectSkill(skill.GetSkill());

		NoviceGuide.Instance.CheckNoviceGuide("SkillTrigger", skill.Skill.Reference.id.ToString());
		HideSkillInfo();
		DungeonSceneDisplay.Instance.HideAllOnTargets();
		LastSelectedIndex_ = -1;

		ShowSkillActivedEffect(skill.Root.transform.position, skill.Skill.Reference);
	}


	/// <summary>
	/// Moves the activation icon to a world position, sets its sprite and replays its tweens.
	/// ShowOnStageSkillActivedEffect does the same at local (0, 500, 0) instead.
	/// </summary>
	public void ShowSkillActivedEffect(Vector3 position, SkillReference skill)
	{
		SkillActivedEffect_.transform.position = position;
		Global.SetSprite(SkillActivedEffect_, skill.icon_res);
		Utility.ResetAndPlayTweeners(SkillActivedEffect_.gameObject);
	}

	public void ShowOnStageSkillActivedEffect(SkillReference skill)
	{
		SkillActivedEffect_.transform.localPosition = new Vector3(0, 500, 0);
		Global.SetSprite(SkillActivedEffect_, skill.icon_res);
		Utility.ResetAndPlayTweeners(SkillActivedEffect_.gameObject);
	}


	/// <summary>
	/// Press handler for a skill slot. Pressing the slot that is already selected is ignored.
	/// During the novice guides only certain slots respond: in Fight1 at the click-first-skill step
	/// only slot 1 works and it advances the guide, and earlier steps ignore all presses. In Fight2
	/// at the XiaoAiRageMax step only slot 2 works.
	/// </summary>
	void OnSkillPress()
	{
		int index = int.Parse(UIEventTrigger.current.gameObject.name);
		if (LastSelectedIndex_ == index) return;
		if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Fight1))
		{
			if (DungeonSceneDisplay.Instance.GetDungeonNoviceStep() == DungeonNoviceStep.NeedClickFirstSkill)
			{
				if (index != 1) return;
				DungeonSceneDisplay.Instance.SetDungeonNoviceStep (DungeonNoviceStep.NeedDragFirstSkill);
				NoviceGuide.Instance.CheckNoviceGuide("ShowSkillTip", string.Empty);
			}
			else if (DungeonSceneDisplay.Instance.GetDungeonNoviceStep() < DungeonNoviceStep.NeedController)
			{
				return;
			}
		}
		else if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Fight2))
		{
			if (DungeonSceneDisplay.Instance.GetDungeonNoviceStep() == DungeonNoviceStep.XiaoAiRageMax)
			{
				if (index != 2) return;
			}
		}

		LastSelectedIndex_ = index;

		ClientSkill_ = UISkill.Current.Skill;

		ShowSkillinfo();

		SkillUseIndicator_.transform.position = UISkill.Current.Root.transform.position;
		SkillUseIndicator_.SetActive(true);
		Utility.ResetAndPlayTweeners(SkillUseIndicator_, true);

		// The selection frame is re-parented under the pressed slot, so resetting its local scale
		// and position centers it on that slot.
		SkillSelected_.transform.parent = UISkill.Current.Root.transform;

		SkillSelected_.transform.localScale = Vector3.one;
		SkillSelected_.transform.localPosition = Vector3.zero;

		SkillSelected_.SetActive(true);
	}

	/// <summary>
	/// Commits a skill for BattleSys.NextControlUnitId. It hides the skill bar, portrait and target
	/// markers, then advances the battle round.
	/// </summary>
	void SelectSkill(int skillId)
	{
		HideSkillInfo();
		if (!DungeonSceneDisplay.Instance.IsShowHPBar)
		{
			DungeonSceneDisplay.Instance.ShowAllHpBar(false);
		}
		RoleBackGround_.SetActive(false);
		RoleIcon_.gameObject.SetActive(false);
		SkillAnchor_.gameObject.SetActive(false);
		
		DungeonSceneDisplay.Instance.SetOnAction(BattleSys.NextControlUnitId, false);
		DungeonSceneDisplay.Instance.HideAllOnTargets();
		BattleSys.ToNextRound(BattleSys.NextControlUnitId, skillId);
	}

	public void ShowSkillBar(ClientRole role)
	{
		SetRoleSkillInfo(role);

		if(BattleSys.CurrentMap.IsOnlinePVP())
		{
			StartCoroutine("CountDown");
		}
	}

	/// <summary>
	/// Binds a role to the skill bar. Only skills with caster_type 0 fill slots, in role.Skills
	/// order, up to the four slots; unused slots stay hidden. Locked skills are still shown but
	/// passed as not usable.
	/// </summary>
	void SetRoleSkillInfo(ClientRole role)
	{
		Role_ = role;
		LastSelectedIndex_ = -1;

		SkillUseIndicator_.SetActive(false);
		SkillSelected_.SetActive(false);
		Action_.SetActive(true);
		for (int i = 0; i < SkillList_.Count; i++) SkillList_[i].SetActive(false);
		int index = 0;
		foreach (ClientSkill skill in role.Skills)
		{
			if (index >= SkillList_.Count) break;
            if (skill.Reference.caster_type == 0)
			{
				SkillList_[index].SetSkill(skill.Id, !skill.Lock);
				SkillList_[index].SetClientSkill(skill);
				SkillList_[index].SetActive(true);
				index++;
			}
		}
		SkillAnchor_.gameObject.SetActive(true);

		Global.SetSprite(RoleIcon_, role.Reference.icon_res);
		RoleBackGround_.SetActive(true);
		RoleIcon_.gameObject.SetActive(true);

		SelectedSkill_ = null;
	}
	
	/// <summary>
	/// Fills the bar and then lets slot 1 run its own semiauto selection coroutine. The routine is
	/// kept so that OnRoleIconPress can cancel it.
	/// </summary>
	public void SemiautoSelectSkill(ClientRole role)
	{
		SetRoleSkillInfo(role);
		SemiautoRoutine_ = SkillList_[1].SemiautoSelect();
		StartCoroutine(SemiautoRoutine_);
	}

	private IEnumerator SemiautoRoutine_;
	
	/// <summary>
	/// Cancels a running semiauto selection and puts every slot back in its place. It is ignored on
	/// scenario maps.
	/// </summary>
	public void OnRoleIconPress()
	{
		if (BattleSys.CurrentMap.IsScenarioMap()) return;
		
		if (SemiautoRoutine_ != null) StopCoroutine(SemiautoRoutine_);
		for (int i = 0; i < SkillList_.Count; i++ )
		{
			SkillList_[i].RestorePosition();
		}
	}
	
	public void MoveFightTickForward(int frame, int total)
	{
	}

	/// <summary>
	/// Returns the scenario for this stage only in a Normal battle on a known map whose scenario
	/// the player has not yet completed; otherwise it returns null.
	/// </summary>
	ScenarioReference GetScenario(int stage)
	{
		if(BattleSys.CurBattleType != BattleType.Normal)
			return null;

		if(BattleSys.CurrentMap == null)
		{
			UnityEngine.Debug.Log("something error");
			return null ;
		}
		UnityEngine.Debug.Log("now map id:" + BattleSys.CurrentMap.id + ",name:" +  BattleSys.CurrentMap.name + ",stage:" + stage);
		if (PlayerSys.IsDoneScenario(BattleSys.CurrentMap.id, stage)) return null;

		return GlobalConfig.GetScenarioReference(BattleSys.CurrentMap.id, stage);
	}

	/// <summary>
	/// Shows a single line for the given role in the player dialog if one is configured, waits for
	/// a mouse release, then hides both dialogs.
	/// </summary>
	public IEnumerator StartScenario(ClientRole role)
	{
		PlayerDialog.SetActive(false);
		EnemyDialog.SetActive(false);
		
		string content = Global.GetScenarioDialog(role.Reference.name);

		if (!string.IsNullOrEmpty(content))
		{
			yield return StartCoroutine ( ShowScenarioDialog ( true ,role.Reference, content));
			
			while (!Input.GetMouseButtonUp(0))
			{
				yield return null;
			}
			
			PlayerDialog.SetActive(false);
			EnemyDialog.SetActive(false);
		}
	}

	/// <summary>
	/// Returns null and leaves resultList untouched when there is no scenario; otherwise it
	/// replaces resultList with the configured action list.
	/// </summary>
	public ScenarioReference CheckScenarioActionList(int stage,ref LinkedList<ScenarioActionReference> resultList)
	{
		ScenarioReference scenario = GetScenario(stage);
		if (scenario == null)
			return scenario;

		resultList = GlobalConfig.GetScenarioActionReference(scenario.id);

		return scenario;
	}

	/// <summary>
	/// Plays a stage's scenario with a one-second lead-in and a half-second tail. Completion is
	/// recorded only on maps that are not scenario maps, so those maps can replay it.
	/// </summary>
	public IEnumerator StartScenario(int stage)
	{
		LinkedList<ScenarioActionReference> resultList = new LinkedList<ScenarioActionReference>();
		ScenarioReference scenario = CheckScenarioActionList(stage, ref resultList);
		if (scenario == null) yield break;
		Action_.SetActive(false);
		
		yield return new WaitForSeconds(1.0f);
		
		yield return StartCoroutine(ScenarioDialog(stage, resultList));
		
		yield return new WaitForSeconds(0.5f);
		
		if (!BattleSys.CurrentMap.IsScenarioMap())
		{
			PlayerSys.DoneScenario(scenario);
		}
	}
	
	/// <summary>
	/// Consumes the action list from the front until it is empty, one line per action, waiting for
	/// a mouse release after each line. An index of -1 is narration in the typewriter box, indexes
	/// up to 1000 are player side, and larger ones are enemy side.
	/// </summary>
	private IEnumerator ScenarioDialog(int stage,LinkedList<ScenarioActionReference> actionList)
	{
		
		while (actionList.Count > 0)
		{
			TypewriterGo_.SetActive(false);
			PlayerDialog.SetActive(false);
			EnemyDialog.SetActive(false);
			
			ScenarioActionReference actionReference = actionList.First.Value;
			actionList.RemoveFirst();
			
			if (actionReference.target_battle_index == -1)
			{
				DungeonSceneDisplay.Instance.ShowRoleDialog(-1, false);
				yield return StartCoroutine ( ShowTypeWritter (actionReference.dialogue, true) );
			}
			else
			{
				bool bPlayer = actionReference.target_battle_index <= 1000;

				int roleId = actionReference.target_battle_index;
				RoleReference dialogRole = null;

				// Index 0 means the strongest player unit on the field: the first non-null unit of
				// the five is taken, then replaced by any later unit with higher Power.
				if (roleId == 0)
				{
					ClientRole role = null;
					for (int i = 0; i < 5; ++i)
					{
						RoleUnit tempRole = DungeonSceneDisplay.Instance.GetPlayerUnit(i);
						if (tempRole == null)
							continue;
						
						if (dialogRole != null)
						{
							if (tempRole.Role.Power > role.Power)
							{
								role = tempRole.Role;
								dialogRole = role.Reference;
							}
						}
						else
						{
							role = tempRole.Role;
							dialogRole = role.Reference;
						}
					}
					
				}
				else
				{
					dialogRole = GlobalConfig.GetRoleReference(roleId);
				}

				if (dialogRole == null)
				{
					Debug.Log("ScenarioDialog, target not found:" + actionReference.target_battle_index);
					// An unresolved speaker skips the line, including the wait for a mouse
					// release.
					continue;
				}

				// On even stages, an enemy speaker who is present but not yet active first plays a
				// debut effect and is activated, with one-second pauses, before it speaks.
				if (!bPlayer && (stage % 2 == 0))
				{
					bool bFind = false;
					int battleIndex = -1;
					for (int i = 0; i < 5; ++i)
					{
						RoleDungeonDisplay tempRole = DungeonSceneDisplay.Instance.GetEnemyByIndex(i);
						if (tempRole == null)
							continue;
						
						if (tempRole.Role.Reference.id != roleId)
							continue;
						
						bFind = true;
						battleIndex = i;
						break;
					}
					
					if (bFind)
					{
						RoleDungeonDisplay displayRole = DungeonSceneDisplay.Instance.GetEnemyByIndex(battleIndex);
						
						if (!displayRole.GetRoleActive())
						{
							displayRole.PlayDebutEffect(Vector3.zero);
							yield return new WaitForSeconds(1.0f);
							displayRole.SetRoleActive(true);
							yield return new WaitForSeconds(1.0f);
						}
					}
				}
				
				DungeonSceneDisplay.Instance.ShowRoleDialog(roleId, bPlayer);
				yield return StartCoroutine(ShowScenarioDialog(bPlayer, dialogRole, actionReference.dialogue));
			}
			
			while (!Input.GetMouseButtonUp(0))
			{
				yield return null;
			}
			
			// Narration slides the typewriter box out to the left before the next action.
			if (actionReference.target_battle_index == -1)
			{
				yield return StartCoroutine (ShowTypeWritter(string.Empty, false));
			}
		}

		DungeonSceneDisplay.Instance.ShowRoleDialog(-1, false);
		
		TypewriterGo_.SetActive(false);
		PlayerDialog.SetActive(false);
		EnemyDialog.SetActive(false);
	}

	/// <summary>
	/// Forward slides the typewriter box in from x 1200 to 0, clears it and then types str at the
	/// rate argument 60. Backward slides it out from 0 to -1200 and ignores str. Both wait for the
	/// tween plus half a second.
	/// </summary>
	private IEnumerator ShowTypeWritter(string str, bool bForward)
	{
		TweenPosition node = TypewriterGo_.transform.FindChild("Node").GetComponent<TweenPosition>();
		UILabel content = TypewriterGo_.transform.FindChild("Node/Content").GetComponent<UILabel>();

		if (bForward) content.text = string.Empty;

		TypewriterGo_.SetActive(true);

		if (bForward)
		{
			node.from = new Vector3(1200, 120, 0);
			node.to = new Vector3(0, 120, 0);
		}
		else
		{
			node.from = new Vector3(0, 120, 0);
			node.to = new Vector3(-1200, 120, 0);
		}

		node.ResetToBeginning();
		node.PlayForward();

		yield return new WaitForSeconds(node.duration + 0.5f);

		if (bForward) yield return StartCoroutine(Global.TypewriterDialog(content, str, 60));
	}

	/// <summary>
	/// Slides in the player or enemy dialog with the role's name and icon, plays str through a
	/// RichTextProcessing component that is added on first use and reset each time, and shows the
	/// notice marker only after the text is done.
	/// </summary>
	public IEnumerator ShowScenarioDialog(bool bPlayer, RoleReference role, string str)
	{
		GameObject go = bPlayer ? PlayerDialog : EnemyDialog;
		
		
		UISprite icon = go.transform.FindChild("Icon").GetComponent<UISprite>();
		UILabel content = go.transform.FindChild("Content").GetComponent<UILabel>();
		content.text = string.Empty;

		RichTextProcessing processing = content.gameObject.GetComponent<RichTextProcessing>();
		if (processing == null)
		{
			processing = content.gameObject.AddComponent<RichTextProcessing>();
		}
		processing.Reset();

		UILabel name = go.transform.FindChild("Name").GetComponent<UILabel>();
		GameObject notice = go.transform.FindChild("Notice").gameObject;
		notice.SetActive(false);
		
		name.text = Global.GetRoleName(role);
		Global.SetSprite(icon, role.icon_res);
		
		TweenPosition position = go.GetComponent<TweenPosition>();
		
		position.ResetToBeginning();
		position.PlayForward();
		
		go.SetActive(true);
		
		yield return new WaitForSeconds(position.duration + 0.2f);

		yield return StartCoroutine ( processing.ShowStr (str, true) );

		notice.SetActive(true);
	}
	
	
	/// <summary>
	/// Player roles go to the left buff bar and enemies to the right; AddRoleRemoveBuff uses the
	/// same split.
	/// </summary>
	public void AddRoleGetBuff(BuffReference buff, ClientRole role, bool isPlayer)
	{
		if (isPlayer)
		{
			LeftBuffBar_.AddRoleGetBuff(buff, role);
		}
		else
		{
			RightBuffBar_.AddRoleGetBuff(buff, role);
		}
	}
	
	public void AddRoleRemoveBuff(BuffReference buff, ClientRole role, bool isPlayer)
	{
		if (isPlayer)
		{
			LeftBuffBar_.AddRoleRemoveBuff(buff, role);
		}
		else
		{
			RightBuffBar_.AddRoleRemoveBuff(buff, role);
		}
	}

	/// <summary>
	/// The battle controller is never shown on scenario maps.
	/// </summary>
	public void ShowBattleControler(bool active)
	{
		if (!BattleSys.CurrentMap.IsScenarioMap())
		{
			ControlerPanel_.SetActive(active);
		}
		
	}

	/// <summary>
	/// Rate-limits chat: within five seconds of the last sent message it shows a notice instead of
	/// opening the chat list.
	/// </summary>
	void OnDialogClick()
	{
		if (Time_ < TIME_COUNT)
		{
			Global.Instance.SetSysNotice(500319);
			return;
		}

		DialogGo_.SetActive(true);
	}

	/// <summary>
	/// In online PVP quitting is always offered. Elsewhere it is offered only once the player
	/// reaches the level set by function parameter type 14; below that level a notice shows the
	/// required level.
	/// </summary>
	void OnGiveUpClick()
	{
		if( BattleSys.CurrentMap.IsOnlinePVP() )
		{
			UINotice.Instance.ShowQuitFight(Global.GetSysNotice(400301));
		}
		else
		{
			int level = GlobalConfig.GetFunctionParmReferenceByType(14).playerlevel;
			if( PlayerSys.GetLevel() < level )
			{
				Global.Instance.SetNotice(string.Format(Global.GetSysNotice(500026), level));
			}
			else
			{
				UINotice.Instance.ShowQuitFight(Global.GetSysNotice(400300));
			}
		}
	}

	void OnCloseExplainPanel()
	{
		ExplainPanel.SetActive(false);
	}

	public void ShowExplainPanle()
	{
		ExplainPanel.SetActive(true);
	}

	/// <summary>
	/// Shows the local player's chat bubble and restarts the five-second chat cooldown.
	/// </summary>
	public void SetLeftDialog(int id)
	{
		Time_ = 0;
		LeftDialog_.ResetToBeginning();
		StartCoroutine(ShowDialog(LeftDialog_, id));
	}

	void PVPManager_EventOnPvpChatResult (int id)
	{
		RightDialog_.ResetToBeginning();
		StartCoroutine(ShowDialog(RightDialog_, id));
	}

	/// <summary>
	/// Waits one frame, shows the bubble with the configured chat text, sizes its background to the
	/// label width plus 20, plays the tween and hides it after two seconds.
	/// </summary>
	IEnumerator ShowDialog(UITweener tweener, int id)
	{
		yield return null;

		tweener.gameObject.SetActive(true);

		pvpchatReference pvpChat = GlobalConfig.GetPvpChatReferenceById(id);

		UILabel label = tweener.GetComponentInChildren<UILabel>();

		label.text = pvpChat.content;

		UISprite sprite = tweener.GetComponent<UISprite>();
		sprite.width = label.width + 20;

		Debug.Log(sprite.width);
		tweener.PlayForward();

		yield return new WaitForSeconds(2.0f);

		tweener.gameObject.SetActive(false);
	}

	public void SetClockPlay()
	{
		ClockPosition_.PlayForward();
		ClockRotation_.PlayForward();
	}

	/// <summary>
	/// Rewinds both clock tweens when hiding, so SetClockPlay starts from the beginning next time.
	/// </summary>
	public void SetClockActive(bool active)
	{
		if(!active)
		{
			ClockPosition_.ResetToBeginning();
			ClockRotation_.ResetToBeginning();
		}

		ClockPosition_.gameObject.SetActive(active);
	}

	public void UpdateAttempCount(int num)
	{
		TimeLabel_.text = num.ToString ();
	}

	/// <summary>
	/// Damage is taken as absolute and scaled by the map's multiple divided by 10000 in integer
	/// math. With a multiple of 15000, a hit of 300 shows +450, and after a second hit of 100 the
	/// total reads 400 * 15000 / 10000 = 600.
	/// </summary>
	public void UpdateGoldAmount(int curDamage)
	{
		if(!HurtGoldPanelGo_.activeSelf)
		{
			return;
		}

		curDamage = Mathf.Abs(curDamage);
        CurAddCold_.text = "+" + (curDamage * BattleSys.CurrentMap.multiple / 10000).ToString();
		TotalDamage_ += curDamage;
        TotalGold_.text = (TotalDamage_ * BattleSys.CurrentMap.multiple / 10000).ToString();
	}

}
