/*
 * Lets the player arrange up to five roles into numbered battle slots, shown against a five-slot
 * enemy lineup, before starting a fight. OnShow takes an IFormationPanel from args[0] and stores
 * it in the static Interface. It then builds the scrollable role list, both lineups, the power
 * labels and the title text for the current battle type. Clicks and drags never move roles
 * themselves: they ask Interface.SetBattleIndex or SetBattleIndexAll for a change. The view is
 * redrawn when PlayerSys raises its battle-index events. Operate_ blocks a second single-slot
 * request until that event arrives, and many handlers return early while certain novice guides are
 * running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using proto;

public class FormationPanel : UIPanelBehaviour
{
    /// <summary>
    /// Set by OnShow and read by every handler and helper, so they all assume OnShow has already
    /// run with a valid interface.
    /// </summary>
    public static IFormationPanel Interface;

    private UIElements.UIBase BtnClose_;

    private UIElements.UIBase RuleButton_;

    private UIElements.UIBase RuleCloseButton_;

    private GameObject RulePanel_;

    /// <summary>
    /// Player slots, indexed by battle index 0 to 4. OnBattleListClick parses the child object
    /// names "0" to "4", and OnDropRelease compares them with the release surface name.
    /// </summary>
    private readonly UIElements.UIRoleOnAction[] LeftRoles_ = new UIElements.UIRoleOnAction[5];

    /// <summary>
    /// Add markers behind the player slots. OnShow and BattleIndexChanged switch on only the marker
    /// at the first empty slot.
    /// </summary>
    private readonly UIElements.UIAdd[] RoleAdds_ = new UIElements.UIAdd[5];

    /// <summary>
    /// Enemy slots, indexed by battle index in the same way as the player slots.
    /// </summary>
    private readonly UIElements.UIRoleOnAction[] RightRoles_ = new UIElements.UIRoleOnAction[5];

    /// <summary>
    /// List items keyed by RoleIndex. UpdateRoleList rebuilds them, and BattleIndexChanged looks
    /// each role up here, so every role from GetRoles needs an entry.
    /// </summary>
    private readonly Dictionary<int, UIElements.UIRoleFormation> Roles_ = new Dictionary<int, UIElements.UIRoleFormation>();

    /// <summary>
    /// Scratch candidate list for OnRecommendClick, cleared at the start of each recommendation.
    /// </summary>
    private List<ClientRole> RecommendRoles = new List<ClientRole>();

    private UIScrollView ScrollView_;

    private UIGrid Grid_;

    private UILabel PlayerPower_;

    private UILabel EnemyPower_;

	private UILabel Title_;

    private UILabel PromptLabel_;

    private UILabel CountDownLabel_;

	private Transform BossSignPos_;

    private UIElements.UIBase BtnFight_;

    private UILabel FightLabel_;

    private UIElements.UIBase BtnShowOccupation_;

    /// <summary>
    /// Starts as shown; OnShow replaces it with the persisted setting when one has been saved.
    /// </summary>
    private bool ShowOccupation_ = true;

    private UIElements.UIBase BtnRecommend_;

    /// <summary>
    /// Allows only one pending single-slot request. A handler clears it just before calling
    /// SetBattleIndex, and it is set again by OnBattleIndexChanged or the next OnShow.
    /// SetBattleIndexAll does not use it.
    /// </summary>
    private bool Operate_;

    /// <summary>
    /// The argument array of the most recent OnShow call, whose first entry is the interface.
    /// </summary>
    public static object[] LastFormation;

    private const int StrongestKing_TIME_FRAGMENT_NUM = 5;

    /// <summary>
    /// Assigned in OnAwake.
    /// </summary>
    public static FormationPanel Instance = null;

    protected override void OnAwake()
    {
        FormationPanel.Instance = this;
        // Every widget below is found by a fixed hierarchy path under the event receiver. A
        // renamed prefab child makes FindChild return null, and the chained GetComponent or
        // gameObject call then throws.
        Transform eventReceiver = EventReceiver_.transform;

        this.BtnClose_ = new UIElements.UIBase(CloseBtn_.transform);
        this.BtnClose_.SetClickTrigger(this.OnCloseClick);

        this.RuleButton_ = new UIElements.UIBase(eventReceiver.FindChild("Formation/RuleButton"));
        this.RuleButton_.SetClickTrigger(this.OnRuleClick);

        this.RulePanel_ = eventReceiver.FindChild("Rule").gameObject;

        this.RuleCloseButton_ = new UIElements.UIBase(this.RulePanel_.transform.FindChild("Black"));
        this.RuleCloseButton_.SetClickTrigger(this.OnCloseRuleClick);

        Transform roleRoot = eventReceiver.FindChild("Role");
        ScrollView_ = roleRoot.FindChild("List").GetComponent<UIScrollView>();
        Grid_ = roleRoot.FindChild("List/Grid").GetComponent<UIGrid>();
        Title_ = roleRoot.FindChild("Title").GetComponent<UILabel>();

        Transform formationRoot = eventReceiver.FindChild("Formation");

        this.BtnFight_ = new UIElements.UIBase(formationRoot.FindChild("Fight"));
        this.BtnFight_.SetClickTrigger(this.OnFightClick);
        this.FightLabel_ = formationRoot.FindChild("Fight/Label").GetComponent<UILabel>();

        PromptLabel_ = formationRoot.FindChild("PromptLabel").GetComponent<UILabel>();
        CountDownLabel_ = formationRoot.FindChild("CountDownLabel").GetComponent<UILabel>();

        this.BtnShowOccupation_ = new UIElements.UIBase(formationRoot.FindChild("ShowOccupation"));
        this.BtnShowOccupation_.SetClickTrigger(this.OnShowOccupationClick);

        this.BtnRecommend_ = new UIElements.UIBase(formationRoot.FindChild("Recommend"));
        this.BtnRecommend_.SetClickTrigger(this.OnRecommendClick);

        PlayerPower_ = formationRoot.FindChild("Player/Power").GetComponent<UILabel>();
        EnemyPower_ = formationRoot.FindChild("Enemy/Power").GetComponent<UILabel>();
		BossSignPos_ = formationRoot.FindChild("Enemy/BossSign");

        // Wires each of the five player slots and the enemy slot at the same index.
        for (int iRole = 0; iRole < 5; ++iRole)
        {
            LeftRoles_[iRole] = new UIElements.UIRoleOnAction(formationRoot.FindChild("Player/" + iRole));
            // Clicking a filled player slot takes that role off the formation (see
            // OnBattleListClick).
            LeftRoles_[iRole].SetClickTrigger(this.OnBattleListClick);
            RoleAdds_[iRole] = new UIElements.UIAdd(formationRoot.FindChild("Player/Background" + iRole));

                // Each player slot gets a drag component whose release callback is OnDropRelease.
                UIElements.UIDragDropRoleInFormation dragSystem
                    = LeftRoles_[iRole].Root.AddComponent<UIElements.UIDragDropRoleInFormation>();
                dragSystem.cloneOnDrag = true;
                EventDelegate.Add(dragSystem.OnRelease, this.OnDropRelease);
                // Records the slot the drag starts from; OnDropRelease reads it back through
                // Current.Index.
                dragSystem.Index = iRole;
            

            RightRoles_[iRole] = new UIElements.UIRoleOnAction(formationRoot.FindChild("Enemy/" + iRole));
            // Enemy slots react to press rather than click, and open the enemy info notice.
            RightRoles_[iRole].SetPressTrigger(this.OnEnemyListClick);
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

    /// <summary>
    /// Runs novice-guide checks once the opening animation ends. For Normal battles, an elite
    /// section checks only when the EliteDungeon guide type applies, while a normal section always
    /// checks. Abyss battles check only when the Abyss guide type applies.
    /// </summary>
    protected override void OnActiveAnimationFinished()
    {
        if (FormationPanel.Interface.GetBattleType() == BattleType.Normal)
        {
            // When no DungeonPanel exists, no guide check is made for Normal battles.
            if (DungeonPanel.Instance != null)
            {
                if (DungeonPanel.Instance.GetNowSection().s_type == (int)proto.SectionType.SectionElite)
                {
                    if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.EliteDungeon))
                    {
                        NoviceGuide.Instance.CheckNoviceGuide("Open", base.gameObject.name);
                    }
                }
                else if (DungeonPanel.Instance.GetNowSection().s_type == (int)proto.SectionType.SectionNormal)
                {
                    NoviceGuide.Instance.CheckNoviceGuide("Open", base.gameObject.name);
                }


            }
        }
        else if (FormationPanel.Interface.GetBattleType() == BattleType.Absysm)
        {
            if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.Abyss))
            {
                NoviceGuide.Instance.CheckNoviceGuide("Check", "AbyssFormationPanel");
            }
        }
    }

    protected override void OnShow(params object[] args)
    {
        // The rule overlay starts hidden on every show.
        RulePanel_.SetActive(false);

        LastFormation = args;

        this.Operate_ = true;

        // If args[0] is not an IFormationPanel, the error is logged and the panel's widgets are
        // left as the previous show set them.
        FormationPanel.Interface = args[0] as IFormationPanel;
        if (FormationPanel.Interface == null)
        {
            Debug.LogError("Invalid IFormationPanel Interface");
            return;
        }

        // Null entries are dropped, and the rest are sorted by RoleOperateCompare before the list
        // items are built.
        ClientRole[] allRoles = FormationPanel.Interface.GetRoles();
        List<ClientRole> allRolesList = new List<ClientRole>();
        for (int i = 0; i < allRoles.Length; i++)
        {
            if (allRoles[i] == null)
            {
                continue;
            }

            allRolesList.Add(allRoles[i]);
        }
        allRolesList.Sort(new RoleOperateCompare());
        this.UpdateRoleList(allRolesList);

        // A five-entry array indexed by battle index, with null for each empty slot.
        ClientRole[] battleRoles = this.GetBattleRoles();
        Team enemyTeam = FormationPanel.Interface.GetEnemies();
        int playerPower = 0;
        int enemyPower = 0;
        // Example: slots 0, 1 and 3 filled and slots 2 and 4 empty give firstNullIndex 2, so only
        // RoleAdds_[2] shows its marker.
        int firstNullIndex = -1;

		bool bBoss = false;
		bool bFoundBoss = false;
        for (int iRole = 0; iRole < 5; ++iRole)
        {
            ClientRole role = battleRoles[iRole];
            if (role == null)
            {
                if (firstNullIndex == -1)
                {
                    firstNullIndex = iRole;
                }

                this.LeftRoles_[iRole].SetEmpty();
                this.LeftRoles_[iRole].ShowBar(false);
            }
            else
            {
                playerPower += role.Power;
                this.LeftRoles_[iRole].SetRole(role);
                this.LeftRoles_[iRole].ShowBar(FormationPanel.Interface.ShowBar());
            }
            this.RoleAdds_[iRole].SetAddActive(firstNullIndex == iRole);

            // With no enemy team, every enemy slot shows the unknown flag and the boss sign stays
            // hidden.
            if (enemyTeam == null)
            {
                this.RightRoles_[iRole].SetUnKnowFlag();
                this.RightRoles_[iRole].ShowBar(false);

				BossSignPos_.gameObject.SetActive(false);
            }
            else
            {
                role = enemyTeam.GetRoleFromBattleIndex(iRole);
                if (role == null)
                {
                    this.RightRoles_[iRole].SetEmpty();
                    this.RightRoles_[iRole].ShowBar(false);
                }
                else
                {
                    enemyPower += role.Power;
                    this.RightRoles_[iRole].SetRole(role);
                    this.RightRoles_[iRole].ShowBar(FormationPanel.Interface.ShowBar());

					// The boss sign needs a map reference flagged boss and an enemy role flagged
					// Boss. It is then moved to that enemy slot's local position offset by (-40,
					// 50).
					if(FormationPanel.Interface.MapReference() != null)
					{
						bBoss = FormationPanel.Interface.MapReference().boss;
						if(bBoss && role.Boss)
						{
							bFoundBoss = role.Boss;
							BossSignPos_.localPosition = RightRoles_[iRole].Root.transform.localPosition + new Vector3(-40, 50, 0);
						}
					}
                }

				// This is evaluated on every enemy slot. bFoundBoss never goes back to false
				// inside the loop, so once a boss slot has been seen the sign stays active for the
				// remaining slots.
				BossSignPos_.gameObject.SetActive(FormationPanel.Interface.MapReference() != null && bBoss && bFoundBoss);
				
            }
        }

        // Player power is the sum of Power over the filled slots, after a localized prefix.
        this.PlayerPower_.text = Global.GetSysNotice(400001) + "：" + playerPower;
        // The enemy power line is shown only for Arena. Normal battles show the map's recommended
        // power when it is non-zero, and every other type hides the line. The Normal branch relies
        // on MapReference being non-null.
        if (FormationPanel.Interface.GetBattleType() == BattleType.Arena)
        {
            this.EnemyPower_.text = Global.GetSysNotice(400001) + enemyPower;
            this.EnemyPower_.gameObject.SetActive(true);
        }
        else if (FormationPanel.Interface.GetBattleType() == BattleType.Normal)
        {
            //显示模式为关卡显示推荐战力
            int recommend = GlobalConfig.GetMapReference(FormationPanel.Interface.MapReference().id).recommend;
            if (recommend != 0)
            {
                this.EnemyPower_.text = Global.GetSysNotice(400111) + recommend;
                this.EnemyPower_.gameObject.SetActive(true);
            }
            else
            {
                this.EnemyPower_.gameObject.SetActive(false);
            }
        }
        else
        {
            this.EnemyPower_.gameObject.SetActive(false);
        }

        PromptLabel_.text = string.Empty;
        CountDownLabel_.text = string.Empty;

        if (FormationPanel.Interface.GetBattleType() == BattleType.FogForest)
        {
            if (FormationPanel.Interface.SectionReference() != null)
            {
                SpecialSectionReference reference = GlobalConfig.GetSpecialSectionReference(FormationPanel.Interface.SectionReference().special);
                if (reference != null && reference.enemytype > 0)
                {
                    this.Title_.text = Global.GetSysNotice(500328);
                }
                else
                {
                    this.Title_.text = string.Empty;
                }
            }
        }
        else if (FormationPanel.Interface.GetBattleType() == BattleType.Absysm)
        {
            // The Abyss title is a localized format string filled with the rolelevel of function
            // parameter type 6.
            this.Title_.text = string.Format(Global.GetSysNotice(500220), GlobalConfig.GetFunctionParmReferenceByType(6).rolelevel);
        }
        else if (FormationPanel.Interface.GetBattleType() == BattleType.StrongestKing && Global.GetServerTime().DayOfWeek == DayOfWeek.Sunday)
        {
            // On a server-time Sunday, the Strongest King coroutine is started by name so that
            // StopRefreshStrongestKingTime can stop it by the same string.
            base.StartCoroutine("RefreshStrongestKingTime");
        }
        else
        {
            this.Title_.text = string.Empty;
        }

        // This repeats the condition above. On a Strongest King Sunday only the fight label text
        // is set, and the button's enabled state is left to the coroutine. Otherwise the button is
        // put back into its enabled look, because the coroutine may have disabled it during an
        // earlier show.
        if (FormationPanel.Interface.GetBattleType() == BattleType.StrongestKing && Global.GetServerTime().DayOfWeek == DayOfWeek.Sunday)
        {
            this.FightLabel_.text = Global.GetSysNotice(500386);
        }
        else
        {
            this.BtnFight_.SetBoxCollider(true);
            this.BtnFight_.SetLabelColor(FontColor.Brown);
            this.BtnFight_.SetLabelEffectColor(new Color(254f / 255f, 198f / 255f, 2f / 255f));
            this.BtnFight_.SetSprite("button_3", false);
            // ShowFightText chooses between two localized fight-button labels.
            this.FightLabel_.text = Global.GetSysNotice(FormationPanel.Interface.ShowFightText() ? 500349 : 500348);
        }

        // The persisted setting is "1" or "0". When nothing has been saved yet, "1" is written and
        // the default true is kept.
        string showOccupation = Global.GetShowOccupation();
        if (showOccupation == string.Empty)
        {
            Global.WriteShowOccupation("1");
        }
        else
        {
            this.ShowOccupation_ = showOccupation == "1";
        }
        this.SetShowOccupation();
        // The recommend button is hidden for battle types that BattleSys treats as online PVP.
        this.BtnRecommend_.SetActive(!BattleSys.IsOnLinePVP(FormationPanel.Interface.GetBattleType()));
    }

    public void StopRefreshStrongestKingTime()
    {
        // Unity's string overload stops only coroutines that were started with the same name
        // string, which is how OnShow starts this one.
        StopCoroutine("RefreshStrongestKingTime");
    }

    /// <summary>
    /// Yields one frame per loop and never ends by itself, so it runs until stopped by name or
    /// until the panel's object is disabled or destroyed. Each frame it reads the Strongest King
    /// status and sets the title, prompt, countdown and fight-button state to match.
    /// </summary>
    IEnumerator RefreshStrongestKingTime()
    {
        for (; ; )
        {
            yield return null;

            StrongestKingSys.NowTimeStatus nowTimeStatus = StrongestKingSys.GetNowTimeStatus();

            // Outside Sunday all three labels are cleared; the fight button is left as it is.
            if (nowTimeStatus == StrongestKingSys.NowTimeStatus.NotSunday)
            {
                Title_.text = string.Empty;
                PromptLabel_.text = string.Empty;
                CountDownLabel_.text = string.Empty;
            }
            else if (nowTimeStatus == StrongestKingSys.NowTimeStatus.OpenTimeBefore ||
                     nowTimeStatus == StrongestKingSys.NowTimeStatus.PrepareToFight)
            {
                // Before opening and during preparation, the fight button is disabled (no
                // collider, greyed sprite and label colors).
                BtnFight_.SetBoxCollider(false);
                BtnFight_.SetSprite("button_6", false);
                BtnFight_.SetLabelColor(FontColor.ReceiveLabelColor.CannotReceive);
                BtnFight_.SetLabelEffectColor(FontColor.ReceiveLabelColor.CannotReceiveEffect);

                TimeSpan span = StrongestKingSys.GetSpanTime(StrongestKingSys.SpanTimeType.ToBegin);
                // Example: 1 day, 2 hours, 3 minutes and 4 seconds to start display as 1, 2, 3 and
                // 4, each followed by its own localized unit text.
                Title_.text = span.Days + Global.GetSysNotice(500257) + span.Hours + Global.GetSysNotice(500258) + 
                                span.Minutes + Global.GetSysNotice(500259) + span.Seconds + Global.GetSysNotice(500260);
                Title_.color = new Color(211f / 255f, 189f / 255f, 130f / 255f);
                PromptLabel_.text = Global.GetSysNotice(500388);
                CountDownLabel_.text = string.Empty;
            }
            else if (nowTimeStatus == StrongestKingSys.NowTimeStatus.Fighting)
            {
               
                // While fighting is open, the button gets the same enabled look that OnShow
                // applies for other modes.
                BtnFight_.SetBoxCollider(true);
                BtnFight_.SetLabelColor(FontColor.Brown);
                BtnFight_.SetLabelEffectColor(new Color(254f / 255f, 198f / 255f, 2f / 255f));
                BtnFight_.SetSprite("button_3", false);

                TimeSpan span = StrongestKingSys.GetSpanTime(StrongestKingSys.SpanTimeType.BeginToEnd);
                // Seconds is only the seconds part of the span, so exactly 60 seconds would read
                // as 0. That one case writes 60 explicitly.
                if (span.TotalSeconds == 60)
                {
                    Title_.text = string.Format(Global.GetSysNotice(500260), 60);
                    CountDownLabel_.text = "60";
                }
                else
                {
                    Title_.text = string.Format(Global.GetSysNotice(500260), span.Seconds);
                    CountDownLabel_.text = span.Seconds.ToString();
                }
                Title_.color = FontColor.Red;

                PromptLabel_.text = Global.GetSysNotice(500387);
            }
            else if (nowTimeStatus == StrongestKingSys.NowTimeStatus.OverOpenTime)
            {
                // After the open time, the button is disabled again and all three labels are
                // cleared.
                BtnFight_.SetBoxCollider(false);
                BtnFight_.SetSprite("button_6", false);
                BtnFight_.SetLabelColor(FontColor.ReceiveLabelColor.CannotReceive);
                BtnFight_.SetLabelEffectColor(FontColor.ReceiveLabelColor.CannotReceiveEffect);

                Title_.text = string.Empty;
                PromptLabel_.text = string.Empty;
                CountDownLabel_.text = string.Empty;
            }
        }
    }

    protected override void OnReShow()
    {

    }

    protected override void OnClose()
    {

    }

    protected override void OnRegEvent()
    {
        // These events are the path by which slot changes made through the interface reach this
        // view; they are removed in the same pairs on unregister.
        PlayerSys.EventBattleIndexChanged += this.OnBattleIndexChanged;
        PlayerSys.EventBattleIndexAllChanged += this.PlayerSys_EventBattleIndexAllChanged;
    }

    protected override void OnUnregEvent()
    {
        PlayerSys.EventBattleIndexChanged -= this.OnBattleIndexChanged;
        PlayerSys.EventBattleIndexAllChanged -= this.PlayerSys_EventBattleIndexAllChanged;
    }

    /// <summary>
    /// Rebuilds the role list. Old items are destroyed and the dictionary cleared, then one item is
    /// created from the "FormationListItem" template per non-null role. Each item object is named
    /// after RoleIndex, which OnRoleListClick later parses back.
    /// </summary>
    private void UpdateRoleList(List<ClientRole> allRoles)
    {
        foreach (Transform child in this.Grid_.gameObject.transform)
        {
            // Unity defers Destroy until the end of the frame, so the old children are still
            // present here; the grid is only flagged for repositioning below.
            GameObject.Destroy(child.gameObject);
        }
        Roles_.Clear();

        GameObject template = Global.GetUITemplate("FormationListItem");
        foreach (ClientRole role in allRoles)
        {
            if (role == null)
            {
                continue;
            }

            GameObject obj = NGUITools.AddChild(this.Grid_.gameObject, template);
            obj.name = role.RoleIndex.ToString();
            UIElements.UIRoleFormation formationRole = new UIElements.UIRoleFormation(obj.transform);
            formationRole.SetClickTrigger(this.OnRoleListClick);
            formationRole.SetRole(role);
            // The mask comes from the interface's Dead check, and the on-battle marker from its
            // Battle check.
            formationRole.SetMask(FormationPanel.Interface.Dead(role));
            formationRole.SetOnBattle(FormationPanel.Interface.Battle(role));
            // Rage is shown against a fixed maximum of 300.
            formationRole.UpdateRage(role.Rage, 300);
            formationRole.ShowBar(FormationPanel.Interface.ShowBar());

            // Dictionary.Add throws if two roles share a RoleIndex.
            this.Roles_.Add(role.RoleIndex, formationRole);
        }

        this.Grid_.repositionNow = true;
        this.ScrollView_.ResetPosition();
    }

    /// <summary>
    /// Handles the end of a drag from a player slot. If the source slot is empty, nothing happens.
    /// </summary>
    private void OnDropRelease()
    {
        ClientRole role = this.GetBattleRole(UIElements.UIDragDropRoleInFormation.Current.Index);
        if (role == null)
        {
            return;
        }

        // Dropping onto the object named "Role" (the role-list root found in OnAwake) asks for the
        // role to be taken off with index -1.
        if (UIElements.UIDragDropRoleInFormation.ReleaseSurface.name == "Role")
        {
            if (!this.Operate_)
            {
                return;
            }
            this.Operate_ = false;
            FormationPanel.Interface.SetBattleIndex(role.RoleIndex, -1);
        }

        // Dropping onto another player slot, matched by object name, asks to move the role there.
        // Dropping onto its own slot does nothing.
        for (int i = 0; i < 5; ++i)
        {
            if (this.LeftRoles_[i].Root.gameObject.name == UIElements.UIDragDropRoleInFormation.ReleaseSurface.name)
            {
                if (UIElements.UIDragDropRoleInFormation.Current.Index != i)
                {
                    if (!this.Operate_)
                    {
                        return;
                    }
                    this.Operate_ = false;
                    FormationPanel.Interface.SetBattleIndex(role.RoleIndex, i);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Closing is blocked while any of several guides runs. Otherwise the interface is told the
    /// formation was not confirmed.
    /// </summary>
    private void OnCloseClick()
    {
        if (NoviceGuide.Instance.IsDungeon() || NoviceGuide.Instance.IsFight() || NoviceGuide.Instance.IsBox())
        {
            return;
        }
        if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon4))
        {
            return;
        }
        if (NoviceGuide.Instance.IsAbysm())
        {
            return;
        }
        if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial_2))
        {
            return;
        }

        FormationPanel.Interface.OnFormationFinished(false);

        // The Strongest King coroutine is stopped only when the span to the start is non-zero and
        // longer than 60 seconds; otherwise it keeps running.
        TimeSpan span = StrongestKingSys.GetSpanTime(StrongestKingSys.SpanTimeType.ToBegin);
        if (span != TimeSpan.Zero && span.TotalSeconds > 60)
        {
            StopRefreshStrongestKingTime();
        }
    }

    private void OnRuleClick()
    {
        // Uses the same guide guards as closing, so the rules can't be opened during those guides.
        if (NoviceGuide.Instance.IsDungeon() || NoviceGuide.Instance.IsFight() || NoviceGuide.Instance.IsBox())
        {
            return;
        }
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon4))
        {
            return;
        }
        if (NoviceGuide.Instance.IsAbysm())
        {
            return;
        }
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial_2))
        {
            return;
        }

        RulePanel_.SetActive(true);
    }

    private void OnCloseRuleClick()
    {
        RulePanel_.SetActive(false);
    }

    /// <summary>
    /// Confirms the formation directly, without the guide and slot-count checks that OnFightClick
    /// makes.
    /// </summary>
    public void EnterMap()
    {
        FormationPanel.Interface.OnFormationFinished(true);
    }

    private void OnFightClick()
    {
		// During a guide, fighting is allowed only at the expected step. NormalDungeon4 needs the
		// DropRelease condition with an empty value, and the Abyss guide needs its arrow on the
		// Fight button. NormalDungeon7 and NormalDungeon10 need the RecommendFinish condition with
		// an empty value.
		if(NoviceGuide.Instance.IsInGuide())
		{
			GuideInfo gInfo = NoviceGuide.Instance.GetNowInfo();
			if (gInfo != null)
			{
				if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon4))
				{
					if(gInfo.ConditionType != "DropRelease" || gInfo.ConditionValue != string.Empty)
					{
						return;
					}
				}
                else if (NoviceGuide.Instance.IsAbysm())
                {
                    if(gInfo.ArrowTarget != "FormationPanel/EventReceiver/Formation/Fight")	
                        return;
                }
                else if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon7) || NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon10))
                {
                    if (gInfo.ConditionType != "RecommendFinish" || gInfo.ConditionValue != string.Empty)
                    {
                        return;
                    }
                }
			}
		}

        // Counts filled slots and usable roles; in Abyss battles, dead roles are not counted as
        // usable.
        int formationLength = 0;
        int rolesLength = 0;
        ClientRole[] battleRoles = GetBattleRoles();
        for (int i = 0; i < battleRoles.Length; i++)
        {
            if (battleRoles[i] == null)
            {
                continue;
            }
            formationLength++;
        }

        ClientRole[] roles = FormationPanel.Interface.GetRoles();
        for (int i = 0; i < roles.Length; i++)
        {
            if (roles[i] == null)
            {
                continue;
            }
            if (FormationPanel.Interface.GetBattleType() == BattleType.Absysm)
            {
                if (roles[i].IsDead())
                {
                    continue;
                }
            }
            rolesLength++;
        }

        // With fewer than five usable roles, all of them must be placed: 3 roles with 2 placed
        // shows the first notice. With five or more, all five slots must be filled: 7 roles with 4
        // placed shows the second notice.
        if (rolesLength < 5 && formationLength < rolesLength)
        {
            UINotice.Instance.SetFight(Global.GetSysNotice(500347), UIWidget.Pivot.Center);
            return;
        }
        if (formationLength < 5 && rolesLength >= 5)
        {
            UINotice.Instance.SetFight(Global.GetSysNotice(500315), UIWidget.Pivot.Left);
            return;
        }
        FormationPanel.Interface.OnFormationFinished(true);
    }

    private void OnShowOccupationClick()
    {
        // The toggle is persisted as "1" or "0" and applied at once.
        ShowOccupation_ = !ShowOccupation_;
        Global.WriteShowOccupation(ShowOccupation_ ? "1" : "0");
        this.SetShowOccupation();
    }

    private void OnRecommendClick()
    {
        // Dungeon guides block recommendation except NormalDungeon7 and NormalDungeon10. Several
        // other guides block it outright.
        if (NoviceGuide.Instance.IsDungeon() && 
            !NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon7) &&
            !NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon10))
        {
            return;
        }
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon4))
        {
            return;
        }
        if (NoviceGuide.Instance.IsFight())
        {
            return;
        }
        if (NoviceGuide.Instance.IsBox())
        {
            return;
        }
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial_2))
        {
            return;
        }

        // During the Abyss guide, recommendation runs only at the step whose condition is "Check"
        // with the value "AbyssFormationPanel".
        if (NoviceGuide.Instance.IsAbysm())
        {
            GuideInfo gInfo = NoviceGuide.Instance.GetNowInfo();
            if (gInfo != null)
            {
                if (gInfo.ConditionType != "Check" || gInfo.ConditionValue != "AbyssFormationPanel")
                {
                    return;
                }
            }
        }

        // Pressing recommend completes the NewHeroFormation guide.
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NewHeroFormation))
        {
            NoviceGuide.Instance.FinishGuide();
        }

        ClientRole[] roles = FormationPanel.Interface.GetRoles();
        // roleNum counts the non-null roles. Below it limits how many slots are filled: slot n is
        // filled only when roleNum is above n.
        int roleNum = roles.Where(role => role != null).ToList().Count;
        if (roleNum <= 0)
        {
            return;
        }

        List<ClientRole> sendRoles = new List<ClientRole>();
        RecommendRoles.Clear();
        int roleCount = 0;

        List<ClientRole> list = new List<ClientRole>();
        foreach (ClientRole role in FormationPanel.Interface.GetRoles())
        {
            if (role == null)
            {
                continue;
            }
            list.Add(role);
        }

        // First pass keeps roles whose level plus 10 reaches the player's level, skipping dead
        // roles in Abyss. Example: at player level 40, a level 29 role (39) is skipped and a level
        // 30 role (40) is kept.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null)
            {
                continue;
            }
            if (list[i].Level + 10 < PlayerSys.GetLevel())
            {
                continue;
            }
            if (FormationPanel.Interface.GetBattleType() == BattleType.Absysm)
            {
                if (list[i].IsDead())
                {
                    continue;
                }
            }
            RecommendRoles.Add(list[i]);
        }

        // If fewer than five were kept, the list is topped up with the highest-Power remaining
        // roles until the count reaches five.
        if (RecommendRoles.Count < 5)
        {
            list.Sort((r1, r2) => r2.Power - r1.Power);
            roleCount = RecommendRoles.Count;
            for (int i = 0; i < list.Count; i++)
            {
                if (roleCount >= 5)
                {
                    break;
                }
                if (RecommendRoles.Contains(list[i]))
                {
                    continue;
                }
                if (FormationPanel.Interface.GetBattleType() == BattleType.Absysm)
                {
                    if (list[i].IsDead())
                    {
                        continue;
                    }
                }
                RecommendRoles.Add(list[i]);
                roleCount++;
            }
        }

        // Orders candidates by MaxHp, highest first. On equal MaxHp, r1 is placed after r2 when
        // r1's occupation is one of 1, 2, 5, 4, 6 or 3 (checked in that order) and r2's occupation
        // differs from it. Otherwise the result is the MaxHp difference, which is then zero.
        RecommendRoles.Sort((r1, r2) =>
        {
            if (r1.MaxHp == r2.MaxHp)
            {
                if (r1.Reference.occupation == 1 && r2.Reference.occupation != 1)
                {
                    return 1;
                }

                if (r1.Reference.occupation == 2 && r2.Reference.occupation != 2)
                {
                    return 1;
                }

                if (r1.Reference.occupation == 5 && r2.Reference.occupation != 5)
                {
                    return 1;
                }

                if (r1.Reference.occupation == 4 && r2.Reference.occupation != 4)
                {
                    return 1;
                }

                if (r1.Reference.occupation == 6 && r2.Reference.occupation != 6)
                {
                    return 1;
                }

                if (r1.Reference.occupation == 3 && r2.Reference.occupation != 3)
                {
                    return 1;
                }
            }

            return r2.MaxHp - r1.MaxHp;
        });

        // Slots 0 and 1 take the first two candidates by the MaxHp order. Each pick is a
        // ClientRole.Clone of the candidate carrying the target BattleIndex, and the pick is
        // removed from the candidates.
        if (roleNum > 0 && RecommendRoles.Count > 0)
        {
            ClientRole tmpRole = ClientRole.Clone(RecommendRoles[0]);
            tmpRole.BattleIndex = 0;
            sendRoles.Add(tmpRole);
            RecommendRoles.RemoveAt(0);
        }
        if (roleNum > 1 && RecommendRoles.Count > 0)
        {
            ClientRole tmpRole = ClientRole.Clone(RecommendRoles[0]);
            tmpRole.BattleIndex = 1;
            sendRoles.Add(tmpRole);
            RecommendRoles.RemoveAt(0);
        }
        if (roleNum > 2 && RecommendRoles.Count > 0)
        {
            // Re-sorting by Power picks the strongest remaining role for slot 2 and leaves the
            // rest in Power order for slots 3 and 4.
            RecommendRoles.Sort((r1, r2) => r2.Power - r1.Power);
            ClientRole tmpRole = ClientRole.Clone(RecommendRoles[0]);
            tmpRole.BattleIndex = 2;
            sendRoles.Add(tmpRole);
            RecommendRoles.RemoveAt(0);
        }
        // Slot 3 takes the first remaining candidate that is neither TANK nor MACHANIC, and falls
        // back to the first remaining candidate when all of them are.
        if (roleNum > 3 && RecommendRoles.Count > 0)
        {
            ClientRole tmpRole = null;
            for (int i = 0; i < RecommendRoles.Count; i++)
            {
                if (RecommendRoles[i].Reference.occupation == (int)proto.OccupationType.TANK)
                {
                    continue;
                }
                if (RecommendRoles[i].Reference.occupation == (int)proto.OccupationType.MACHANIC)
                {
                    continue;
                }
                tmpRole = ClientRole.Clone(RecommendRoles[i]);
                tmpRole.BattleIndex = 3;
                sendRoles.Add(tmpRole);
                RecommendRoles.RemoveAt(i);
                break;
            }

            if (tmpRole == null && RecommendRoles.Count > 0)
            {
                tmpRole = ClientRole.Clone(RecommendRoles[0]);
                tmpRole.BattleIndex = 3;
                sendRoles.Add(tmpRole);
                RecommendRoles.RemoveAt(0);
            }
        }
        // Slot 4 uses the same occupation preference, after which the candidate list is cleared.
        if (roleNum > 4 && RecommendRoles.Count > 0)
        {
            ClientRole tmpRole = null;
            for (int i = 0; i < RecommendRoles.Count; i++)
            {
                if (RecommendRoles[i].Reference.occupation == (int)proto.OccupationType.TANK)
                {
                    continue;
                }
                if (RecommendRoles[i].Reference.occupation == (int)proto.OccupationType.MACHANIC)
                {
                    continue;
                }
                tmpRole = ClientRole.Clone(RecommendRoles[i]);
                tmpRole.BattleIndex = 4;
                sendRoles.Add(tmpRole);
                break;
            }

            if (tmpRole == null && RecommendRoles.Count > 0)
            {
                tmpRole = ClientRole.Clone(RecommendRoles[0]);
                tmpRole.BattleIndex = 4;
                sendRoles.Add(tmpRole);
            }
            RecommendRoles.Clear();
        }

        this.SetShowOccupation();
        // Sends the whole proposed lineup at once. The view refreshes when PlayerSys raises
        // EventBattleIndexAllChanged.
        FormationPanel.Interface.SetBattleIndexAll(sendRoles);
    }

    /// <summary>
    /// Shows occupation icons on filled player slots, on enemy slots whose entry in the enemy Roles
    /// array is non-null, and on every list item's "Occupation" child. The toggle button itself is
    /// hidden on each call.
    /// </summary>
    private void SetShowOccupation()
    {
        ClientRole[] battleRoles = this.GetBattleRoles();

        ClientRole[] enemies = null;
        Team team = FormationPanel.Interface.GetEnemies();
        if (team != null)
        {
            enemies = FormationPanel.Interface.GetEnemies().Roles;
        }

        for (int iRole = 0; iRole < this.LeftRoles_.Length; ++iRole)
        {
            this.LeftRoles_[iRole].SetOccupationActive(this.ShowOccupation_ && battleRoles[iRole] != null);
            this.RightRoles_[iRole].SetOccupationActive(this.ShowOccupation_ && enemies != null && enemies[iRole] != null);
        }

        foreach (Transform item in this.Grid_.GetChildList())
        {
            item.FindChild("Occupation").gameObject.SetActive(this.ShowOccupation_);
        }
        this.BtnShowOccupation_.SetActive(false);
    }

    private void OnRoleListClick()
    {
        // Guide guards. During NormalDungeon4, only the list item named "1" may be clicked.
        if (NoviceGuide.Instance.IsAbysm())
        {
            return;
        }
        
        if (NoviceGuide.Instance.IsDungeon())
        {
            return;
        }
        if (NoviceGuide.Instance.IsFight())
        {
            return;
        }
        if (NoviceGuide.Instance.IsBox())
        {
            return;
        }
        if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial_2))
        {
            return;
        }
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon4))
        {
            GuideInfo gInfo = NoviceGuide.Instance.GetNowInfo();
            if (gInfo != null)
            {
                if (gInfo.ArrowTarget != "FormationPanel/EventReceiver/Role/List/Grid/1")
                {
                    return;
                }
            }
        }


        // The clicked item's name is the RoleIndex written by UpdateRoleList.
        int roleIndex = int.Parse(UIEventTrigger.current.gameObject.name);
        ClientRole role = this.GetRole(roleIndex);
        // Roles already in a slot, and dead roles in Abyss battles, are ignored.
        if (role.IsOnBattle())
        {
            return;
        }

        if (FormationPanel.Interface.GetBattleType() == BattleType.Absysm)
        {
            if (role.IsDead())
            {
                return;
            }
        }

        // The role goes into the lowest empty slot; when all five are full the click does nothing.
        int battleIndex = this.GetEmptyBattleIndex();
        if (battleIndex == -1)
        {
            return;
        }

        if (!this.Operate_)
        {
            return;
        }
        this.Operate_ = false;
        FormationPanel.Interface.SetBattleIndex(role.RoleIndex, battleIndex);
    }

    /// <summary>
    /// Removes the role in the clicked player slot, after the same kinds of guide guards as the
    /// list click.
    /// </summary>
    private void OnBattleListClick()
    {
        if (NoviceGuide.Instance.IsAbysm())
        {
            return;
        }
        if (NoviceGuide.Instance.IsDungeon())
        {
            return;
        }
        if (NoviceGuide.Instance.IsFight())
        {
            return;
        }
        if (NoviceGuide.Instance.IsBox())
        {
            return;
        }
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon4))
        {
            return;
        }
        if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial_2))
        {
            return;
        }

        int battleIndex = 0;
        // The slot object's name is its battle index; a name that does not parse is ignored.
        if (int.TryParse(UIEventTrigger.current.gameObject.name, out battleIndex))
        {
            ClientRole role = this.GetBattleRole(battleIndex);
            if (role == null)
            {
                return;
            }

            if (!this.Operate_)
            {
                return;
            }
            this.Operate_ = false;
            FormationPanel.Interface.SetBattleIndex(role.RoleIndex, -1);
        }
    }

    /// <summary>
    /// Opens the hero info notice for the pressed enemy slot, unless a blocking guide runs or there
    /// is no enemy team.
    /// </summary>
    private void OnEnemyListClick()
    {
        if (NoviceGuide.Instance.IsAbysm())
        {
            return;
        }

        if (NoviceGuide.Instance.IsDungeon())
        {
            return;
        }
        if (NoviceGuide.Instance.IsFight())
        {
            return;
        }
        if (NoviceGuide.Instance.IsBox())
        {
            return;
        }
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon4))
        {
            return;
        }
        if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial_2))
        {
            return;
        }

        if (FormationPanel.Interface.GetEnemies() == null)
        {
            return;
        }
        // The pressed slot's name is used as an index into the team's Roles array.
        int index = int.Parse(UIEventTrigger.current.name);
        ClientRole enemy = FormationPanel.Interface.GetEnemies().Roles[index];
        if (enemy == null)
        {
            return;
        }
        HeroNotice.Instance.SetHero(index, enemy, FormationPanel.Interface.MapReference(), FormationPanel.Interface.GetBattleType());
        HeroNotice.Instance.SetActive(true);
    }

    /// <summary>
    /// Handles a single role's slot change. The view is redrawn first, then the change is reported
    /// to the novice guide. A role placed from outside the formation reports "ClickFormation" with
    /// its RoleIndex, and a role moved out of slot 0 to another slot reports "DropRelease".
    /// </summary>
    public void OnBattleIndexChanged(int opType, int roleIndex, int oldBattleIndex, int newBattleIndex)
    {
		this.BattleIndexChanged();
        if(oldBattleIndex == -1 && newBattleIndex != -1)
        {
            NoviceGuide.Instance.CheckNoviceGuide("ClickFormation", roleIndex.ToString());
        }
        else if(oldBattleIndex == 0 && newBattleIndex != -1)
        {
            NoviceGuide.Instance.CheckNoviceGuide("DropRelease", string.Empty);
        }

        // Re-enables single-slot requests that a handler blocked before calling SetBattleIndex.
        this.Operate_ = true;
    }

    private void PlayerSys_EventBattleIndexAllChanged()
    {
        this.BattleIndexChanged();
        // Reports "RecommendFinish", the condition that OnFightClick waits for during
        // NormalDungeon7 and NormalDungeon10.
        NoviceGuide.Instance.CheckNoviceGuide("RecommendFinish", string.Empty);
    }

    /// <summary>
    /// Redraws the player side after any slot change. It updates each list item's mask and
    /// on-battle marker, then the five player slots, their occupation icons, the add marker at the
    /// first empty slot and the player power text. The enemy side is not touched.
    /// </summary>
    private void BattleIndexChanged()
    {
		foreach (ClientRole role in FormationPanel.Interface.GetRoles())
        {
            if (role == null)
            {
                continue;
            }

            // The dictionary indexer throws if a role has no list item, for example one added
            // after the last UpdateRoleList.
            this.Roles_[role.RoleIndex].SetMask(FormationPanel.Interface.Dead(role));
            this.Roles_[role.RoleIndex].SetOnBattle(FormationPanel.Interface.Battle(role));
        }

        ClientRole[] battleRoles = this.GetBattleRoles();
        int power = 0;
        int firstNullIndex = -1;
        for (int iRole = 0; iRole < battleRoles.Length; ++iRole)
        {
            ClientRole role = battleRoles[iRole];

            this.LeftRoles_[iRole].SetRole(role);
            if (role != null)
            {
                power += role.Power;
                this.LeftRoles_[iRole].ShowBar(FormationPanel.Interface.ShowBar());
                this.LeftRoles_[iRole].SetOccupationActive(this.ShowOccupation_);
            }
            else
            {
                if (firstNullIndex == -1)
                {
                    firstNullIndex = iRole;
                }
                this.LeftRoles_[iRole].ShowBar(false);
                this.LeftRoles_[iRole].SetOccupationActive(false);
            }
        }
        for (int iRole = 0; iRole < battleRoles.Length; ++iRole)
        {
            this.RoleAdds_[iRole].SetAddActive(firstNullIndex == iRole);
        }
        this.PlayerPower_.text = Global.GetSysNotice(400001) + "：" + power;
    }

    /// <summary>
    /// Linear search by RoleIndex; returns null when no role matches.
    /// </summary>
    private ClientRole GetRole(int roleIndex)
    {
        foreach (ClientRole role in FormationPanel.Interface.GetRoles())
        {
            if (role != null && role.RoleIndex == roleIndex)
            {
                return role;
            }
        }
        return null;
    }

    /// <summary>
    /// Linear search by slot; returns the first role whose BattleIndex matches, or null.
    /// </summary>
    private ClientRole GetBattleRole(int battleIndex)
    {
        foreach (ClientRole role in FormationPanel.Interface.GetRoles())
        {
            if (role != null && role.BattleIndex == battleIndex)
            {
                return role;
            }
        }
        return null;
    }

    private ClientRole[] GetBattleRoles()
    {
        // Roles that report IsOnBattle are placed at their BattleIndex, which must be within 0 to
        // 4 for this array. If two roles share an index, the later one wins.
        ClientRole[] battleRoles = new ClientRole[5];

        ClientRole[] roles = FormationPanel.Interface.GetRoles();
        foreach (ClientRole role in roles)
        {
            if (role == null)
            {
                continue;
            }

            if (role.IsOnBattle())
            {
                battleRoles[role.BattleIndex] = role;
            }
        }
        return battleRoles;
    }

    /// <summary>
    /// Returns the lowest empty slot, or -1 when all five are filled.
    /// </summary>
    private int GetEmptyBattleIndex()
    {
        ClientRole[] battleRoles = this.GetBattleRoles();
        for (int iRole = 0; iRole < 5; ++iRole)
        {
            if (battleRoles[iRole] == null)
            {
                return iRole;
            }
        }
        return -1;
    }
}
