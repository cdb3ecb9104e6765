/*
 * Plays a dungeon battle on the client. It loads the scene and spawns role models for the player
 * team and for every enemy wave. It turns each batch of fight events from BattleSys into a queue
 * of timed skill and buff nodes, then plays them in tick order. OnEnable resets state and starts
 * InitBattleScene, which clones the roles into TeamDungeonDisplay slots, starts the fight, builds
 * the models, runs the opening scenario and calls BeginPlay. Each non-final OnFightResult rebuilds
 * AllAnimationList_ through AnalyzeBattle, and PlayOnStageSkill and PlayOneStep consume it,
 * applying HP, rage and buff changes before each animation. The novice step is shared state:
 * coroutines poll it, and guide-dialog callbacks set it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using proto;
using ZalbeVik.Moblie;

/// <summary>
/// Steps of the fight tutorial. PlayOneStep compares them with "&lt;", so the numeric order is the
/// order in which the tutorial advances. None (-1) is below every step, so each check can fire once
/// from the start.
/// </summary>
public enum DungeonNoviceStep
{
	None = -1,
	// 检查英雄是否可以攻击
	CheckOurHeroCanAttack = 0,
	// 我方英雄可以攻击
	OurHeroCanAttack = 1,
	// 检查是否被攻击了
	CheckXiaoAiAttacked = 2,
	// 检查是否被攻击
	XiaoAiAttacked = 3,
	// 检查是否怒气满
	CheckXiaoAiRageMax = 4,
	// 检查是否怒气满
	XiaoAiRageMax = 5,
	CheckNeedClickFirstSkill = 6,
	// 需要打开技能栏
	NeedClickFirstSkill = 7,
	// 需要拖出第一个技能
	NeedDragFirstSkill = 8,
	DragFirstSkillFinished = 9,
	// 玩家自由操作
	NeedController = 10,
}

/// <summary>
/// One entry of the playback queue. AnimationType decides whether PlayOneStep and ApplyFightResults
/// treat it as a SkillNode or a BuffNode.
/// </summary>
public class FightNode
{
	public FightEventType AnimationType;
	/// <summary>
	/// Fight time in milliseconds, copied from the event. PlayOneStep advances FightTick_ to this
	/// value, or for buffs to the next skill's tick, before applying the node.
	/// </summary>
	public int Tick;
	/// <summary>
	/// Unit id of the event. For buff nodes it is the key into BuffUnits_. For skill nodes,
	/// IsMyTeamMember on it decides whether damage is credited to the gold counter.
	/// </summary>
	public int UnitId;
	public int MaxTick;
	/// <summary>
	/// Resolved when the event is analysed: from the player team, or from the enemy team of the
	/// wave current at that moment.
	/// </summary>
	public RoleUnit OwnerRole;
	public RoleDungeonDisplay OwnerDisplay;
}

/// <summary>
/// Result of one skill cast. Rage is the caster's rage after the cast and is assigned, not added.
/// Buffs in this node's own list are applied to the caster. Buffs on targets live in each
/// SkillEffect.
/// </summary>
public class SkillNode : FightNode
{
	public int OwnerId;
	public int Rage;
	public int SkillId;
	/// <summary>
	/// One entry per effect target. AnalyzeSkill adds extra entries for buff owners that the skill
	/// did not hit.
	/// </summary>
	public List<SkillEffect> TargetList;
	public List<proto.BuffEffect> Buffs = new List<proto.BuffEffect>();
	public proto.ClientSpellControl Spell;
}

/// <summary>
/// What one cast did to one unit. Damage goes straight to ChangeHP, and only negative values are
/// sent to FightRecorder. Rage replaces the target's rage. HpStolen and DmgReflect are applied to
/// the caster's HP, not the target's.
/// </summary>
public class SkillEffect
{
	public int UnitId;
	public RoleDungeonDisplay Target;
	public int Rage;
	public int Damage;
	public bool Crit;
	public bool Miss;
	public bool Imu;
	public int HpStolen;
	public int DmgReflect;
	/// <summary>
	/// Taken from the event. For buff-only entries it is the role's current Hp instead.
	/// </summary>
	public int Hp;
	public List<proto.BuffEffect> Buffs = new List<proto.BuffEffect>();
}

/// <summary>
/// A timer tick on a buff that already exists. When TimerType is buff_remove, the buff's effect is
/// reversed. Otherwise the buff's effect is applied again with Value.
/// </summary>
public class BuffNode : FightNode
{
	public int Value;
	public BuffOnTimer.TimerType TimerType;
	public int OwnerId;
}

public class DungeonSceneDisplay: MonoBehaviour
{
	/// <summary>
	/// Attempt counter shown on the dungeon panel. BeginFight sets it to 30 on gold maps and 80
	/// otherwise. PlayAnimation lowers it by one for each skill whose caster_type is neither 3 nor
	/// 4.
	/// </summary>
	public static int AttemptsNum = 0;

	/// <summary>
	/// Set in Awake, so it points to the most recently awakened instance.
	/// </summary>
	public static DungeonSceneDisplay Instance
	{
		get;
		private set;
	}

	private GameObject EffectCamera_;
	public GameObject EnemyCenterGo;
	public GameObject PlayerCenterGo;

	/// <summary>
	/// Shared between PlayOneStep, which loops frame by frame until this reaches an expected value,
	/// and NoviceGuide_EventCloseDialog, which advances it when guide dialogs close.
	/// </summary>
	private DungeonNoviceStep DungeonNoviceStep_ = DungeonNoviceStep.None;
	/// <summary>
	/// Playback queue. Index 0 is always the next node. AnalyzeBattle clears and refills it for
	/// each fight result, and consumers remove the front only after it has played.
	/// </summary>
	private readonly List<FightNode> AllAnimationList_ = new List<FightNode>();
	private TeamDungeonDisplay PlayerTeam = new TeamDungeonDisplay();
	/// <summary>
	/// One team per wave, indexed by BattleSys.GetNowWave(). ResetData must have filled it before
	/// any GetNowEnemyTeam call.
	/// </summary>
	private List<TeamDungeonDisplay> EnemyTeamList = new List<TeamDungeonDisplay>();
	/// <summary>
	/// Live buffs keyed by the buff unit id from BuffEffect.unitid. Buff timer nodes whose id is
	/// not here are skipped with a warning.
	/// </summary>
	private Dictionary< int, BuffUnit > BuffUnits_ = new Dictionary< int, BuffUnit >();
	private GameObject RoleHeadUITemplate_;
	private GameObject mParent;
	/// <summary>
	/// Playback clock in milliseconds. It only moves forward, in MoveTickForward.
	/// </summary>
	private int FightTick_ = 0;
	public bool AutoFight = false;
	private TargetingEffect TargetingEffect_;
	public bool IsShowHPBar = false;
	private bool InFight_ = false;
	/// <summary>
	/// Index of the next scenario passed to StartScenario. It goes up by one after each scenario
	/// played, which matches the two stages per wave that CreateEnemy reads (0, 2, 4, ...).
	/// </summary>
	private int ScenarioStep_ = 0;
	/// <summary>
	/// Time.timeScale for offline playback, toggled between 1.2 and 1.5 and kept in PlayerPrefs
	/// under "playspeed". Online PVP always uses 1.2.
	/// </summary>
	private float PlaySpeed_ = 1.2f;
	private GameObject AwardBoxGo_;

	/// <summary>
	/// Looks up the team of the current wave, so every enemy lookup that goes through here follows
	/// BattleSys's wave, not the wave a model was created for.
	/// </summary>
	TeamDungeonDisplay GetNowEnemyTeam()
	{
		return EnemyTeamList[BattleSys.GetNowWave()];
	}

	/// <summary>
	/// Run from OnEnable before InitBattleScene. The team objects must exist here, because
	/// InitFightService and the model loaders write into them by slot.
	/// </summary>
	void ResetData()
	{
		ScenarioStep_ = 0;
		PlayerTeam = new TeamDungeonDisplay();
		PlayerTeam.Clear();
		for ( int i = 0; i < BattleSys.MAX_WAVE; i++ )
		{
			EnemyTeamList.Add( new TeamDungeonDisplay() );
			EnemyTeamList[i].Clear();                                         
		}				
		BuffUnits_.Clear();
		AllAnimationList_.Clear();
		FightTick_ = 0;
		PlaySpeed_ = 1.2f;
		UIDungeonActionBar.Instance.Reset();
	}

	public RoleUnit GetPlayerUnit( int index )
	{
		return PlayerTeam.GetUnit( index );
	}

	public DungeonNoviceStep GetDungeonNoviceStep()
	{
		return DungeonNoviceStep_;
	}

	public void SetDungeonNoviceStep( DungeonNoviceStep step )
	{
		DungeonNoviceStep_ = step;
	}

	/// <summary>
	/// A roleId of -1 hides every dialog. Otherwise exactly the matching role on the side chosen by
	/// bPlayer shows its dialog. A role with the same Id on the other side stays hidden, because
	/// the other side's condition includes the negated flag.
	/// </summary>
	public void ShowRoleDialog(int roleId , bool bPlayer = false) 
	{
		if (roleId == -1 )
		{
			for (int i = 0; i < 5; i++)
			{
				if (PlayerTeam.GetDisplay(i) == null)
					continue;

				RoleHeadUI roleHeadUI = PlayerTeam.GetDisplay(i).mHeadUI;
				if (roleHeadUI)
					roleHeadUI.ShowDialog(false);
			}
			for (int i = 0; i < 5; i++)
			{
				if (GetNowEnemyTeam().GetDisplay(i) == null)
					continue;

				RoleHeadUI roleHeadUI = GetNowEnemyTeam().GetDisplay(i).mHeadUI;
				if (roleHeadUI)
					roleHeadUI.ShowDialog(false);
			}
		}
		else
		{
			for (int i = 0; i < 5; i++)
			{
				if (PlayerTeam.GetDisplay(i) == null)
					continue;

				RoleHeadUI roleHeadUI = PlayerTeam.GetDisplay(i).mHeadUI;
				if (roleHeadUI)
					roleHeadUI.ShowDialog(bPlayer && PlayerTeam.GetDisplay(i).Role.Id == roleId);
			}
			for (int i = 0; i < 5; i++)
			{
				if (GetNowEnemyTeam().GetDisplay(i) == null)
					continue;

				RoleHeadUI roleHeadUI = GetNowEnemyTeam().GetDisplay(i).mHeadUI;
				if (roleHeadUI)
					roleHeadUI.ShowDialog(!bPlayer && GetNowEnemyTeam().GetDisplay(i).Role.Id == roleId );
			}
		}
	}

	/// <summary>
	/// The order matters. Grid positions are updated before CreateCenter and the model loaders read
	/// them. InitFightService fills the teams before UpdateActionBar and BeginFight read them. The
	/// models are created before the loading panel opens. CheckScenario starts only after a further
	/// second.
	/// </summary>
	public IEnumerator InitBattleScene()
	{
		SetDungeonNoviceStep( DungeonNoviceStep.None );

		yield return StartCoroutine( CombatLoadingPanel.Instance.PreloadResources() );

		var go = AssetLoader.PlayEffect(GlobalEffectPath.TargetingEffect);
		TargetingEffect_ = go.AddComponent<TargetingEffect>();
		TargetingEffect_.Reset();

		AttemptsNum = 80;
		// Must run before CreateCenter, CreatePlayer and CreateEnemy, all of which read BattleGrid
		// positions.
		BattleGrid.UpdatePositions(BattleSys.CurBattlePosition);
		CreateCenter();
		InitFightService();
		UpdateActionBar();

		BeginFight();

		yield return StartCoroutine(CreatePlayer());
		yield return StartCoroutine(CreateEnemy());

		Resources.UnloadUnusedAssets();

		yield return new WaitForSeconds(1);

		// 加载完毕开门
		CombatLoadingPanel.Instance.PlayOpen();

		yield return new WaitForSeconds( 1 );

		StartCoroutine( CheckScenario() );
	}
	
	/// <summary>
	/// Adds living player units and the current wave's enemy units to the action bar. An enemy slot
	/// is added only when BattleSys still reports a role there. CheckContinueFight calls this again
	/// after resetting the bar for the next wave.
	/// </summary>
	void UpdateActionBar()
	{
		for ( int i = 0; i < 5; i++ )
		{
			RoleUnit playerRole = PlayerTeam.GetUnit( i );
			if ( playerRole != null && !playerRole.Role.IsDead() )
			{
				UIDungeonActionBar.Instance.AddUnit( PlayerTeam.GetUnit( i ) );
			}

			ClientRole enemyRole = BattleSys.GetEnemy( i );
			if ( enemyRole != null )
			{
				UIDungeonActionBar.Instance.AddUnit( GetNowEnemyTeam().GetUnit( i ));
			}
		}				
	}

	/// <summary>
	/// Builds the two teams for the fight service and the recorder. Player roles are cloned, and
	/// dead ones are left out, so a continued wave starts with survivors only. Enemy roles from
	/// BattleSys are passed as they are. In online PVP, FightService is not started here, and
	/// BeginPlay only signals readiness.
	/// </summary>
	void BeginFight()
	{
		var psuedoTeamA = new Team();
		var psuedoTeamB = new Team();

		PlayerTeam.DestoryAllFx();

		for ( int i = 0; i < 5; i++ )
		{
			var playerRole = PlayerTeam.GetUnit(i);
			if ( playerRole != null && !playerRole.Role.IsDead() )
			{
				psuedoTeamA.AddRole(playerRole.Role.BattleIndex, ClientRole.Clone(playerRole.Role));
			}
			
			ClientRole enemyRole = BattleSys.GetEnemy(i);
			if (enemyRole == null)
			{
				continue;
			}

			psuedoTeamB.AddRole(enemyRole.BattleIndex, enemyRole);
		}
		// Gold maps get 30 attempts and other maps 80. The same number goes to the panel and to
		// FightService.BeginFight.
		if (BattleSys.CurrentMap.IsGoldMap()) {
			AttemptsNum = 30;
		} else {
			AttemptsNum = 80;
		}

		UIDungeonPanel.Instance.UpdateAttempCount(AttemptsNum);

		if ( !BattleSys.IsOnLinePVP() )
		{
			FightService.Instance.BeginFight( psuedoTeamA, psuedoTeamB, BattleSys.MyTeamPrefix, BattleSys.EnemyTeamPrefix, AttemptsNum);
		}

		FightRecorder.Instance.SetFightTeam( psuedoTeamA, psuedoTeamB );
	}
	
	/// <summary>
	/// Clones every player role and every wave's enemy roles into RoleUnits. The slot index i or j
	/// keys the unit in the display team, while AddRole uses the role's BattleIndex.
	/// </summary>
	void InitFightService()
	{
		// 友方
		for ( int i = 0; i < 5; i++ )
		{
			ClientRole c = BattleSys.GetPlayer( i );
			if ( c != null )
			{
				ClientRole role = ClientRole.Clone( c );
				PlayerTeam.SetUnit( i, new RoleUnit( role ) );
				PlayerTeam.GetTeam().AddRole( role.BattleIndex, role );
			}
		}

		for ( int i = 0; i < BattleSys.MAX_WAVE; i++ )
		{
			for ( int j = 0; j < 5; j++ )
			{
				ClientRole c = BattleSys.GetEnemy( i, j );
				if ( c != null )
				{
					ClientRole role = ClientRole.Clone( c );
					EnemyTeamList[ i ].SetUnit( j, new RoleUnit(role) );
					EnemyTeamList[i].GetTeam().AddRole( role.BattleIndex, role );
				}
			}
		}
	}
	
	/// <summary>
	/// Empty marker objects at the two team centers. Displays get them as CenterGameObject, and
	/// SetOnTargets uses their positions as the target-team center.
	/// </summary>
	void CreateCenter()
	{		
		PlayerCenterGo = new GameObject( "LeftCenter" );
		PlayerCenterGo.transform.position = BattleGrid.GetLeftCenter();
		
		EnemyCenterGo = new GameObject( "RightCenter" );
		EnemyCenterGo.transform.position = BattleGrid.GetRightCenter();
	}

	/// <summary>
	/// Creates the DungeonUI object and makes sure it has a UIDungeonManager before its Instance is
	/// read. UICamera.fallThrough routes unhandled NGUI events, such as OnClick below, to this
	/// object. When GetNextMapName() returns "11", the battle object and its UI are switched off
	/// and the city UI is shown instead.
	/// </summary>
	void Awake()
	{
		Instance = this;
		
		UICamera.fallThrough = gameObject;
		
		// 创建UI
		var go = Global.CreateUI("DungeonUI", null);
		go.name = "DungeonUI";
		if (go.GetComponent<UIDungeonManager>() == null) {
			go.AddComponent<UIDungeonManager>();
		}

		mParent = UIDungeonManager.Instance.gameObject;
		RoleHeadUITemplate_ = Global.GetUITemplate( "PlayerHeadUI" );

		IsShowHPBar = true;
		if ("11" == Global.GetNextMapName()) {
			UICityManager.Instance.gameObject.SetActive(true);
			this.gameObject.SetActive(false);
			go.SetActive(false);
		}

	}

	/// <summary>
	/// Event subscriptions here are matched one for one in OnDisable. ResetData runs before
	/// InitBattleScene starts, so the coroutine sees fresh teams and queues.
	/// </summary>
	void OnEnable()
	{
		DungeonCamera.Instance.SetTargetPosition( BattleSys.CurBattlePosition );

		BattleSys.EventOnEnterMap += OnEnterMap;
		BattleSys.EventOnFightResult += OnFightResult;
		BattleSys.EventOnContinueFight += BattleSys_EventOnContinueFight;

		NoviceGuide.EventCloseDialog += NoviceGuide_EventCloseDialog;

		ResetData();		
		UIDungeonActionBar.Instance.SetActive( false );

		Global.CreateNovice();

		StartCoroutine( InitBattleScene() );

		PlaySpeed_ = PlayerPrefs.GetFloat( "playspeed", 1.2f );
		if ( BattleSys.IsOnLinePVP() )
		{
			PlaySpeed_ = 1.2f;
		}
	}

	void OnDisable()
	{
		BattleSys.EventOnEnterMap -= OnEnterMap;
		BattleSys.EventOnFightResult -= OnFightResult;
		BattleSys.EventOnContinueFight -= BattleSys_EventOnContinueFight;

		NoviceGuide.EventCloseDialog -= NoviceGuide_EventCloseDialog;
	}

	/// <summary>
	/// Unit ids carry a team prefix. My-team ids subtract MyTeamPrefix to get the slot. Every other
	/// id is treated as an enemy of the current wave and subtracts EnemyTeamPrefix.
	/// </summary>
	RoleUnit GetUnit( int id )
	{
		if ( BattleSys.IsMyTeamMember( id ) )
		{
			return PlayerTeam.GetUnit( id - BattleSys.MyTeamPrefix );
		}
		else
		{
			return GetNowEnemyTeam().GetUnit( id - BattleSys.EnemyTeamPrefix );
		}
	}

	RoleDungeonDisplay GetRoleDisplayById( int id )
	{
		if ( BattleSys.IsMyTeamMember( id ) )
		{
			return PlayerTeam.GetDisplay( id - BattleSys.MyTeamPrefix );
		}
		else
		{
			return GetNowEnemyTeam().GetDisplay( id - BattleSys.EnemyTeamPrefix );
		}
	}

	/// <summary>
	/// Builds one SkillEffect per effect target. The crit, miss and immune flags count only when
	/// the optional field is present and true. Each buff is then attached to the entry whose UnitId
	/// equals the buff owner. If the owner was not hit, a new entry is added with the owner's
	/// current Hp and Rage, so ApplyFightResults changes HP by 0 and rewrites the same rage for it.
	/// </summary>
	SkillNode AnalyzeSkill( UseSkill skill )
	{
		SkillNode result = new SkillNode();
		int owner = skill.caster;
		int skillCount = skill.buffeffect_size();
		result.AnimationType = FightEventType.Skill;
		result.OwnerId = owner;
		result.Rage = skill.caster_rage;
		result.SkillId = skill.skill_id;
		result.OwnerDisplay = GetRoleDisplayById( owner );
		result.OwnerRole = GetUnit( owner );
		result.TargetList = new List< SkillEffect >();

		RoleDungeonDisplay display = result.OwnerDisplay.GetComponent<RoleDungeonDisplay>();
		result.Spell = display.GetSpell( skill.skill_id );
		
		for ( int i = 0; i < skill.effect_size(); i++ )
		{
			var target = skill.effect( i );
			var res = new SkillEffect();	

			res.UnitId = target.target;	
			res.Target = GetRoleDisplayById( target.target );					
			res.Rage = target.target_rage;					
			res.Damage = target.val;	
			res.Hp = target.hp;
			res.Crit = target.has_critical() && target.critical;	
			res.Miss = target.has_miss() && target.miss;	
			res.Imu = target.has_imu() && target.imu;	
			res.HpStolen = target.hp_stolen;
			res.DmgReflect = target.dmg_reflect;
			result.TargetList.Add( res );
		}

		if ( skillCount > 0 )
		{
			for ( int i = 0; i < skillCount; i++ )
			{
				proto.BuffEffect be = skill.buffeffect( i );
				var target = result.TargetList.Find ( delegate( SkillEffect e ) { 
					return e.UnitId == be.ownerid; } 
				);

				if ( target == null )
				{
					target = new SkillEffect();
					target.UnitId = be.ownerid;
					target.Target = GetRoleDisplayById( be.ownerid );
					RoleUnit role = GetUnit( be.ownerid );
					target.Hp = role.Role.Hp;				
					target.Rage = role.Role.Rage;
					result.TargetList.Add( target );
				}

				target.Buffs.Add( be );
			}
		}

		return result;
	}

	/// <summary>
	/// The owner role and display come from the buff's ownerid. The node's UnitId, set afterwards
	/// by AnalyzeBattle from the event, is the buff key used later.
	/// </summary>
	BuffNode AnalyzeBuff( BuffOnTimer buf, int unitid )
	{
		BuffNode res = new BuffNode();
		res.AnimationType = FightEventType.Buff;
		res.Value = buf.value;
		res.TimerType = buf.timetype;
		res.OwnerId = buf.ownerid;
		res.OwnerRole = GetUnit( buf.ownerid );
		res.OwnerDisplay = GetRoleDisplayById( res.OwnerId );
		return res;
	}

	/// <summary>
	/// Rebuilds the queue from BattleSys's event list in list order. Events that are neither a
	/// skill use nor a buff timer are dropped. PlayOneStep does not sort, so an event whose tick is
	/// behind the clock plays at once.
	/// </summary>
	void AnalyzeBattle()
	{		
		// after enemy is created
		// 处理战斗事件
		AllAnimationList_.Clear();
		List<FightEvent> ls = BattleSys.GetFightEvents();
		foreach ( var ev in ls )
		{
			FightNode node = null;
			if ( ev.has_use_skill() )
			{
				node = AnalyzeSkill( ev.use_skill );
			}
			else
			if ( ev.has_buff_timers() )
			{
				node = AnalyzeBuff( ev.buff_timers, ev.unitid );
			}
			else
			{
				continue;
			}

			if ( node != null )
			{
				node.Tick = ev.tick;
				node.UnitId = ev.unitid;
				AllAnimationList_.Add( node );
			}
		}
	}

	/// <summary>
	/// Places a scenario model on the grid. Players face yaw +90 and enemies -90, the same facing
	/// OnLoadRole gives.
	/// </summary>
	void OnLoadScenarioRole( bool bplayer, bool bmain, int battleindex, GameObject go )
	{
		if ( go == null )
		{
			Debug.Log( "can not instantiate role!" );
			return;
		}
		
		AssetLoader.ReplaceShader( go );
		Utility.SetLayerRecursively( go, GlobalDefine.Layers.Player );
		
		go.transform.position = bplayer ? BattleGrid.GetLeftPosition( battleindex ) : BattleGrid.GetRightPosition( battleindex );
		go.transform.eulerAngles = new Vector3( 0, ( bplayer ? 90 : -90 ),0 );
	}

	/// <summary>
	/// Registers the display in its team by the role's BattleIndex, on the enemy team of the given
	/// wave for enemies. It then fills the display from the unit and creates the head UI with name,
	/// HP, max HP and rage. The model's own scale is multiplied by the character's Scale.
	/// </summary>
	void OnLoadRole( bool bPlayer, Vector3 position, RoleUnit unit, GameObject roleObject, float scale, int wave )
	{
		if ( roleObject == null )
		{
			Debug.Log( "can not instantiate role!" );
			return;
		}
	
		var go = roleObject;
		go.transform.localScale = go.transform.localScale * scale;
		AssetLoader.ReplaceShader( go );
		Utility.SetLayerRecursively( go, GlobalDefine.Layers.Player );
		go.transform.position = position;
		
		var display = go.AddComponent< RoleDungeonDisplay >();
			
		if ( bPlayer )
		{
			go.transform.eulerAngles = new Vector3( 0, 90, 0 );
			PlayerTeam.SetDisplay( unit.Role.BattleIndex, display );
		}
		else
		{
			go.transform.eulerAngles = new Vector3( 0, -90, 0 );
			EnemyTeamList[ wave ].SetDisplay( unit.Role.BattleIndex, display );
		}	
			
		if ( display == null )
		{
			Debug.Log( "can not find RoleDungeonDisplay script!" );
			return;
		}

		display.SetRole( unit.Role );
		display.UnitId = unit.ID;
		display.OriginPosition = position;
		display.TeamCenter = bPlayer ? BattleGrid.GetLeftCenter() : BattleGrid.GetRightCenter();
		display.CenterGameObject = bPlayer ? PlayerCenterGo : EnemyCenterGo;
		display.IsPlayer = bPlayer;
		display.mHeadUI = RoleHeadUI.Create( go, RoleHeadUITemplate_, mParent, Global.GetRoleName( unit.Role.Reference ), unit.Role.Hp, unit.Role.MaxHp, unit.Role.Rage, display.GetRadius() );
		display.mHeadUI.SetHpBarType( !bPlayer );
		
		display.AdjustPosition( bPlayer, wave );
	}

	/// <summary>
	/// Uses an instantiated model when the asset loader has one. Otherwise it preloads the
	/// character and asks again before setting it up. Culling is set to AlwaysAnimate so off-screen
	/// models keep animating.
	/// </summary>
	IEnumerator CreateRole( bool bPlayer, Vector3 position, RoleUnit unit, int wave = 0 )
	{
		Character chr = AssetLoader.GetCharacterDefine( unit.Role.Reference.res_id );
		var chrGo = AssetLoader.GetInstantiatedGameObject( chr.ModelPath );
		if (!chrGo)
		{
			yield return StartCoroutine( AssetLoader.PreloadCharacterModel( chr ) );
			chrGo = AssetLoader.GetInstantiatedGameObject( chr.ModelPath );
		}

		// 生成角色模型
		OnLoadRole( bPlayer, position, unit, chrGo, chr.Scale, wave );
		AssetLoader.SetShowParts( chr, chrGo );

		chrGo.animation.cullingType = AnimationCullingType.AlwaysAnimate;

		yield return null;
	}
	
	/// <summary>
	/// Starts every player model load as a parallel subtask and waits for all of them. The grid
	/// lookup is given BattleIndex + 1.
	/// </summary>
	IEnumerator CreatePlayer()
	{
		var join = new CoroutineJoin(this);
		for (int i = 0; i < 5; i++)
		{
			var playerRole = PlayerTeam.GetUnit(i);
			if (playerRole == null) continue;

			var pos = BattleGrid.GetLeftPosition(playerRole.Role.BattleIndex + 1);
			join.StartSubtask(CreateRole(true, pos, playerRole, 0));
		}
		
		yield return join.WaitForAll();
	}

	/// <summary>
	/// Plays the next-wave effect 20 units below each living, active enemy of the current wave.
	/// Enemies that the scenario deactivated are skipped.
	/// </summary>
	void EnemyEnterMap()
	{
		for (int i = 0; i < 5; i ++)
		{
			RoleDungeonDisplay role = GetNowEnemyTeam().GetDisplay( i );
			if ( role == null )
				continue;

			RoleUnit char_ = GetNowEnemyTeam().GetUnit( i );
			if ( char_ == null || char_.Role.IsDead() )
				continue;
			if(!role.GetRoleActive())continue;
			// 特效
			role.PlayEffect( new Vector3( 0, -20, 0 ), GlobalEffectPath.NextWaveEffect );
		}
	}

	/// <summary>
	/// Lowers every living enemy of every wave by 20 units. ContinueFight calls it one second after
	/// the next-wave effect.
	/// </summary>
	void UpdateEnemyPosition()
	{
		for (int j = 0; j < BattleSys.MAX_WAVE; j++)
		{
			for (int i = 0; i < 5; i++)
			{
				RoleDungeonDisplay role = EnemyTeamList[j].GetDisplay(i);
				if (role == null)
					continue;

				RoleUnit char_ = EnemyTeamList[j].GetUnit(i);
				if (char_ == null || char_.Role.IsDead())
					continue;

				role.gameObject.transform.position -= new Vector3(0, 20, 0);
			}
		}
	}

	/// <summary>
	/// Spawns the living enemies of all waves at once, then reads each wave's scenario action list
	/// at stages 0, 2, 4 and so on. An action whose target_battle_index is 6 or more refers to an
	/// enemy by index minus 6, and that enemy's display is deactivated. For example, index 8 hides
	/// the enemy with BattleIndex 2. Indexes below 6 are ignored here.
	/// </summary>
	IEnumerator CreateEnemy()
	{
		string name = string.Empty;
		var join = new CoroutineJoin(this);
		for (int j = 0; j < BattleSys.MAX_WAVE; j++)
		{
			for (int i = 0; i < 5; i++)
			{
				var enemyRole = EnemyTeamList[j].GetUnit(i);
				if (enemyRole == null)
					continue;
				if ( enemyRole.Role.IsDead() )
					continue;

				if ( string.IsNullOrEmpty( name ) )
				{
					name = enemyRole.Role.Name;
				}

				var pos = BattleGrid.GetRightPosition(enemyRole.Role.BattleIndex + 1);

				join.StartSubtask(CreateRole(false, pos, enemyRole, j));
			}
		}

		yield return join.WaitForAll();

		int actionStage = 0;
		for (int i = 0; i < BattleSys.MAX_WAVE; i++)
		{
			LinkedList<proto.ScenarioActionReference> actionList = new LinkedList<proto.ScenarioActionReference>();
			var reference = UIDungeonPanel.Instance.CheckScenarioActionList( actionStage, ref actionList );
			actionStage += 2;
			if ( actionList.Count > 0 )
			{
				for (int j = 0; j < 5; j++)
				{
					var enemyRole = EnemyTeamList[i].GetUnit(j);
					if (enemyRole == null)
						continue;
					if ( enemyRole.Role.IsDead() )
						continue;

					foreach ( var action in actionList )
					{
						bool bPlayer = action.target_battle_index < 6;
						if ( !bPlayer )
						{
							if ( action.target_battle_index - 6 != enemyRole.Role.BattleIndex )
								continue;
							
							EnemyTeamList[ i ].GetDisplay( enemyRole.Role.BattleIndex ).SetRoleActive(false);
						}
						
					}				
				}
			}
		}
		
		if (BattleSys.CurrentMap != null)
		{
			name = BattleSys.CurrentMap.enemy_name;
		}

		if ( BattleSys.IsOnLinePVP() )
		{
			name = BattleSys.EnemyName;
		}
		else
		if ( BattleSys.CurBattleType == BattleType.Arena )
		{
			name = ArenaSys.EnermyName;
		}
	}

	public RoleDungeonDisplay GetEnemyByIndex(int battleIndex)
	{
		return GetNowEnemyTeam().GetDisplay(battleIndex);
	}

	/// <summary>
	/// Shows a full-screen effect as a child of the ModelCamera object, found on first use and
	/// switched on if inactive. The effect is placed 10 units in front of the camera, and the win
	/// and fail effects are scaled to 0.6.
	/// </summary>
	public void ShowEffect(string path)
	{
		GameObject go = AssetLoader.PlayEffect(path);
		if (go == null)
			return;

		if ( EffectCamera_ == null )
		{
			EffectCamera_ = GameObject.Find("ModelCamera");
		}

		if (!EffectCamera_.activeSelf)
		{
			EffectCamera_.SetActive(true);
		}

		go.transform.parent = EffectCamera_.transform;
		go.transform.localPosition = new Vector3(0, 0, 10);
		if (path == GlobalEffectPath.BattleFailed || path == GlobalEffectPath.BattleWin)
		{
			go.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		}
		else
		{
			go.transform.localScale = Vector3.one;
		}
		go.transform.localEulerAngles = new Vector3(90, 180, 0);

		Utility.SetLayerRecursively(go, "Player");
	}
	
	/// <summary>
	/// Picks the wave banner. A wave after the first that is the last wave gets the boss banner on
	/// elite (map_type 2) and boss maps, and LastFight otherwise. Wave 0 gets the elite banner on
	/// elite maps and BattleStart elsewhere. Other waves get SecondFight. Because of the wave &gt;
	/// 0 test, a first wave never gets a boss or last banner.
	/// </summary>
	private IEnumerator PlayBattleStart()
	{		
		int wave = BattleSys.GetNowWave();
		if (BattleSys.CurrentMap.map_type == 2)
		{
			if (BattleSys.IsLastWave(BattleSys.MAX_WAVE - 1, true) && wave > 0)
			{
				ShowEffect(GlobalEffectPath.BattleBossFight);
			}
			else
			if (wave == 0)
			{
				ShowEffect(GlobalEffectPath.BattleEliteFight);
			}
			else
			{
				ShowEffect(GlobalEffectPath.SecondFight);
			}
		}
		else
		if (BattleSys.CurrentMap.boss)
		{
			if (BattleSys.IsLastWave(BattleSys.MAX_WAVE - 1, true) && wave > 0)
			{
				ShowEffect(GlobalEffectPath.BattleBossFight);
			}
			else
			if (wave == 0)
			{
				ShowEffect(GlobalEffectPath.BattleStart);
			}
			else
			{
				ShowEffect(GlobalEffectPath.SecondFight);
			}
		}
		else
		if (BattleSys.IsLastWave(BattleSys.MAX_WAVE - 1, true) && wave > 0)
		{
			ShowEffect(GlobalEffectPath.LastFight);
		}
		else
		if (wave == 0)
		{
			ShowEffect(GlobalEffectPath.BattleStart);
		}
		else
		{
			ShowEffect(GlobalEffectPath.SecondFight);
		}

		yield return new WaitForSeconds(1);
	}

	/// <summary>
	/// Starts the next round. Online PVP fixes timeScale at 1.2 and tells PVPManager it is ready.
	/// Offline play applies PlaySpeed_ and asks FightService for the next round.
	/// </summary>
	void BeginPlay()
	{
		if ( BattleSys.IsOnLinePVP() )
		{
			Time.timeScale = 1.2f;
			PVPManager.Instance.SendFightReady();
		}
		else
		{
			Time.timeScale = PlaySpeed_;
			FightService.Instance.ToNextRound( -1, 0 );
		}
	}

	void PlaySound(string soundName)
	{
		Global.PlayUISound(soundName, gameObject.transform.position, false);
		Global.Instance.ModifyMusicVolume(0);
	}

	bool CheckHaveFirstAwards()
	{
		S2CMapAward map_reward = PlayerSys.GetMapAward();
		return (map_reward != null && map_reward.firstawards_size() > 0);
	}

	/// <summary>
	/// ScenarioStep_ jumps to MAX_WAVE * 2 - 1, the closing stage after the last wave. Scenario
	/// maps play that stage and open SelectPanel. A win plays it and the following stage, then the
	/// victory effects, and then the first-award box or the evaluation panel. A loss is logged for
	/// story-line maps before the failure screen.
	/// </summary>
	public IEnumerator ShowBattleInfo()
	{
		yield return new WaitForSeconds( 0.5f );
		ScenarioStep_ = BattleSys.MAX_WAVE * 2 - 1;
		if ( BattleSys.CurrentMap.IsScenarioMap() )
		{
			yield return StartCoroutine( UIDungeonPanel.Instance.StartScenario( ScenarioStep_ ) );
			yield return new WaitForSeconds( 1 );
			UIManager.ShowPanel<SelectPanel>();
		}
		else
		if ( BattleSys.IsFightWin() )
		{
			yield return StartCoroutine( UIDungeonPanel.Instance.StartScenario( ScenarioStep_ ) );
			ScenarioStep_++;
			yield return StartCoroutine( UIDungeonPanel.Instance.StartScenario( ScenarioStep_ ) );			
			PlayVictoryAnimations();
			ShowEffect( GlobalEffectPath.BattleWin );
			PlaySound( "zhandoushengli" );
			yield return new WaitForSeconds(2);

			if (CheckHaveFirstAwards()) {
				StartCoroutine(ShowFirstAwardsBox());
			} else {
				if (BattleSys.CurrentMap.IsStoryLineMap()) {
					DCLevels.complete(((BattleSys.CurrentMap.map_type == 0) ? "普通：" : "精英：") + BattleSys.CurrentMap.name);
				}
				UIManager.ShowPanel<CombatEvaluation>(BattleSys.BattleScore);
			}
		}
		else
		{
			if ( BattleSys.CurrentMap.IsStoryLineMap() )
			{
				DCLevels.fail( ( BattleSys.CurrentMap.map_type == 0 ? "普通：" : "精英：" )+ BattleSys.CurrentMap.name , string.Empty );
			}
			yield return StartCoroutine( ShowBattleFailed() );
		}
	}

	IEnumerator ShowBattleFailed()
	{
		ShowEffect( GlobalEffectPath.BattleFailed );
		PlaySound( "zhandoushibai" );
		yield return new WaitForSeconds(2);

        UIManager.ShowPanel<CombatFailed>();
	}

	/// <summary>
	/// Started by name so that OnClick can stop it with StopCoroutine(string). If the box is not
	/// clicked within three seconds, it opens on its own.
	/// </summary>
	private IEnumerator AutoOpenFirstAwardBox()
	{
		yield return new WaitForSeconds(3);

		StartCoroutine(OnBoxClick(AwardBoxGo_));
	}

	/// <summary>
	/// If the box cannot be instantiated, the reward panel opens straight away. Otherwise the box
	/// drops at the enemy center, and the auto-open timer starts only after the drop animation's
	/// length has passed.
	/// </summary>
	private IEnumerator ShowFirstAwardsBox()
	{
		string gold_box_path = "res/effects/ui/gold_box.go";
		yield return StartCoroutine(AssetLoader.PreloadAssets(false, false, new string[] {
			gold_box_path
		}));
		GameObject go = Instantiate(AssetLoader.GetAsset(gold_box_path)) as GameObject;
		if (!go) {
			UIManager.ShowPanel<LevelAccomplishReward>();
			yield break;
		}

		AssetLoader.ReplaceShader( go );
		Utility.SetLayerRecursively( go, GlobalDefine.Layers.Player );

		go.transform.position = BattleGrid.GetRightCenter();
		go.transform.rotation = Quaternion.Euler(0, -90, 0);
		AwardBoxGo_ = go.transform.FindChild("gold_box").gameObject;

		AwardBoxGo_.animation.Play("gold_box_drop");

		yield return new WaitForSeconds( AwardBoxGo_.animation[ "gold_box_drop" ].length  );
		StartCoroutine( "AutoOpenFirstAwardBox" );
	}
	
	/// <summary>
	/// Destroying the collider means later raycasts no longer hit the box, so it opens only once.
	/// </summary>
	IEnumerator OnBoxClick(GameObject go)
	{
		go.animation.Play("gold_box_open");
		Destroy(go.collider);
		yield return new WaitForSeconds(2);

		UIManager.ShowPanel<LevelAccomplishReward>();
	}
	
	/// <summary>
	/// Reached through UICamera.fallThrough. Clicks on the box are ignored while its drop animation
	/// plays. A click afterwards cancels the auto-open timer and opens the box.
	/// </summary>
	void OnClick()
	{
        Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (!Physics.Raycast(ray, out hit, 100))
        {
            return;
        }

		if (hit.transform.gameObject.name == "gold_box")
		{
			if (!hit.transform.animation.isPlaying)
			{
				StopCoroutine("AutoOpenFirstAwardBox");
				StartCoroutine(OnBoxClick(hit.transform.gameObject));
			}
			return;
		}
	}

	/// <summary>
	/// A skill runs CastSpell on the caster's display, and a buff runs CastBuff. The coroutine
	/// waits for the animation to finish. The attempt count drops for skills whose caster_type is
	/// not 3 or 4.
	/// </summary>
	IEnumerator PlayAnimation( FightNode node )
	{		
		var join = new CoroutineJoin(this);

		if ( node.AnimationType == FightEventType.Skill )
		{
			var ca = (SkillNode)node;
			var rd = ca.OwnerDisplay;
			join.StartSubtask(rd.CastSpell( ca ));

			proto.SkillReference sr = GlobalConfig.GetSkillReference( ca.SkillId );
			if(sr.caster_type != 3 && sr.caster_type != 4)
			{
					AttemptsNum--;
			    	UIDungeonPanel.Instance.UpdateAttempCount( AttemptsNum );
			}
		}
		else
		if ( node.AnimationType == FightEventType.Buff )
		{
			var ba = (BuffNode)node;
			var rd = ba.OwnerDisplay;
			join.StartSubtask(rd.CastBuff(ba));
		}
		
		yield return join.WaitForAll();
	}

	/// <summary>
	/// Maps a skill's target_type to battle slots. Type 2 gives all five slots, 3 gives slots 2 to
	/// 4, 4 gives slots 0 and 1, and any other type gives only the caster's own slot.
	/// </summary>
	int[] GetOnBattleSkillPosition( proto.SkillReference skill, int selfBattleIndex )
	{
		switch ( skill.target_type )
		{
		case 2:
			return new int[]{ 0, 1, 2, 3, 4 };

		case 3:
			return new int[]{ 2, 3, 4 };

		case 4:
			return new int[]{ 0, 1 };

		default:
			return new int[]{ selfBattleIndex };
		}
	}
		
	/// <summary>
	/// Advances the clock once per frame by Time.deltaTime in milliseconds, so a higher timeScale
	/// speeds it up. The last step is clamped. For example, with the clock at 990, a target of 1000
	/// and a 33 ms frame, the step becomes 10. A frame shorter than 1 ms adds 0. Roles and the
	/// panel move by the same step.
	/// </summary>
	IEnumerator MoveTickForward( int targetTick )
	{		
		while ( FightTick_ < targetTick )
		{
			yield return null;			

			int frameTick = ( int )( Time.deltaTime * 1000 );
			if ( FightTick_ + frameTick > targetTick )
			{
				frameTick = targetTick - FightTick_;
			}
			
			FightTick_ += frameTick;
			MoveBattleRoleTickForward( frameTick );
			UIDungeonPanel.Instance.MoveFightTickForward( frameTick, FightTick_ );
		}
		
		FightTick_ = targetTick;
	}

	/// <summary>
	/// Passes elapsed time to every player unit and every unit of the current enemy wave, then
	/// sorts the action bar once.
	/// </summary>
	void MoveBattleRoleTickForward( int frameTick )
	{
		for ( int i = 0; i < 5; i++ )
		{
			RoleUnit role = PlayerTeam.GetUnit( i );
			if ( role == null )
				continue;
			role.ElapseTime( frameTick );
			UIDungeonActionBar.Instance.ElapseUnit( role, frameTick );
		}

		for ( int i = 0; i < 5; i++ )
		{
			RoleUnit role = GetNowEnemyTeam().GetUnit( i );
			if ( role == null )
				continue;
			role.ElapseTime( frameTick );
			UIDungeonActionBar.Instance.ElapseUnit( role, frameTick );
		}

		UIDungeonActionBar.Instance.SortUnits();
	}

	/// <summary>
	/// Main playback loop. It advances the clock to each node's tick, applies its data, then
	/// animates it, and for the tutorial waits on guide dialogs. When the queue is empty, it either
	/// ends the battle or hands the next turn to the player, the PVP clock, or the offline fight
	/// service.
	/// </summary>
	IEnumerator PlayOneStep()
	{
		while ( AllAnimationList_.Count > 0 )
		{
			FightNode node = AllAnimationList_[ 0 ];
			var tick = node.Tick;

			if (node.AnimationType == FightEventType.Buff)
			{
				// A buff node plays at the tick of the next skill node, if there is one. For
				// example, with a buff at 500, a skill at 800 and the clock at 300, the clock runs
				// to 800 before the buff is applied.
				for (int i = 1; i < AllAnimationList_.Count; i ++)
				{
					FightNode tempnode = AllAnimationList_[i];
					if (tempnode.AnimationType == FightEventType.Skill)
					{
						tick = tempnode.Tick;
						break;
					}
				}
			}

			if ( FightTick_ < tick )
			{
				yield return StartCoroutine( MoveTickForward( tick ) );
			}
			
			// 执行数据变化
			ApplyFightResults( node );

			if ( node.AnimationType == FightEventType.Skill )
			{
				var snode = ( SkillNode )node as SkillNode;
				proto.SkillReference skillRef = GlobalConfig.GetSkillReference( snode.SkillId);
				// Casters of caster_type 4 keep their timing and do not become the action-bar
				// unit.
				if (skillRef.caster_type != 4 )
				{
					// 角色重新计算下一次行动时间
					node.OwnerRole.ResetTime();
					// 检查是否需要Action
					UIDungeonActionBar.Instance.SetActionUnit( node.OwnerRole.ID );
				}

				if ( NoviceGuide.Instance.IsGuide( NoviceGuideDef.GuideType.Fight1 ))
				{
					// Fires only while the step is still None. It sets the check step and then
					// waits each frame until guide dialog 301 closes and sets OurHeroCanAttack.
					if ( BattleSys.IsMyTeamMember(BattleSys.NextControlUnitId) && GetDungeonNoviceStep() < DungeonNoviceStep.CheckOurHeroCanAttack )
					{
						if ( NoviceGuide.Instance.CheckNoviceGuide( "Check", "CanAttack" ) )
						{
							SetDungeonNoviceStep( DungeonNoviceStep.CheckOurHeroCanAttack );
							while ( GetDungeonNoviceStep() != DungeonNoviceStep.OurHeroCanAttack )
							{
								yield return null;
							}
						}
					}
				}

				yield return StartCoroutine( PlayAnimation( node ) );

				if ( NoviceGuide.Instance.IsGuide( NoviceGuideDef.GuideType.Fight1 ))
				{
					// Same kind of wait after the animation, this time for dialog 302 to set
					// XiaoAiAttacked.
					if (( GetDungeonNoviceStep() < DungeonNoviceStep.CheckXiaoAiAttacked) && BattleSys.IsMyTeamMember(BattleSys.NextControlUnitId) )
					{
						if ( NoviceGuide.Instance.CheckNoviceGuide( "Check", "Attacked" ) )
						{
							SetDungeonNoviceStep( DungeonNoviceStep.CheckXiaoAiAttacked );
							while ( GetDungeonNoviceStep() != DungeonNoviceStep.XiaoAiAttacked )
							{
								yield return null;
							}
						}
					}
				}

				UIDungeonActionBar.Instance.ElapseUnit( node.OwnerRole, 0 );
			}
			else
			if ( node.AnimationType == FightEventType.Buff )
			{	
				var bnode = ( BuffNode )node as BuffNode;
				// Buff removal animations are not awaited, so the next node starts at once.
				if ( bnode.TimerType == BuffOnTimer.TimerType.buff_remove )
				{
					StartCoroutine( PlayAnimation( node ) );
				}
				else
				{
					yield return StartCoroutine( PlayAnimation( node ) );
				}
			}

			// AnalyzeBattle clears the list when a new fight result arrives, so the count is
			// checked before removing the front.
			if (AllAnimationList_.Count != 0)
			{
				AllAnimationList_.RemoveAt (0);
			}

			
		}

		// end of the battle
		// 检测全部死亡否
		bool bAllDieA = true;
		// Slots without a unit are skipped, so a team with no units counts as all dead.
		bool bAllDieB = true;
		for (int i = 0; i < 5; i++)
		{
			var role = PlayerTeam.GetUnit(i);
			if (role == null)
				continue;

			if (!role.Role.IsDead())
			{
				bAllDieA = false;
				break;
			}
		}

		for (int i = 0; i < 5; i++)
		{
			var role = GetNowEnemyTeam().GetUnit(i);
			if (role == null) continue;
			if (!role.Role.IsDead())
			{
				bAllDieB = false;
				break;
			}
		}

		// One side is wiped out, so the round is closed through BattleSys instead of handing
		// control to anyone.
		if ( bAllDieA || bAllDieB )
		{
			InFight_ = false;
			BattleSys.ToNextRound( -1, 0 );
		}
		else
		{
			yield return StartCoroutine( MoveTickForward( BattleSys.NextControlTick ) );

			if (BattleSys.IsMyTeamMember(BattleSys.NextControlUnitId))
			{
				// The unit id modulo 10 is used as the player slot.
				var nextRole = PlayerTeam.GetUnit(BattleSys.NextControlUnitId % 10).Role;
				if ( AutoFight )
				{
					// Auto fight picks a skill and stops here, so neither the skill bar nor the
					// action highlight is shown.
					UIDungeonPanel.Instance.SemiautoSelectSkill( nextRole );
					yield break;
				}
				else
				{
					// 检查是否需要显示镜框 新手教导
					if ( NoviceGuide.Instance.IsGuide( NoviceGuideDef.GuideType.Fight1 ) )
					{
						if ( GetDungeonNoviceStep() < DungeonNoviceStep.CheckXiaoAiRageMax )
						{
							// Jumps straight to XiaoAiRageMax, which is past the check value, so
							// this guide hint fires at most once per battle.
							SetDungeonNoviceStep( DungeonNoviceStep.XiaoAiRageMax );
							NoviceGuide.Instance.CheckNoviceGuide( "RageMax", nextRole.Id.ToString( ) );
						}
					}
					else
					if ( NoviceGuide.Instance.IsGuide( NoviceGuideDef.GuideType.Fight2 ) )
					{
						// The second fight's hint applies only when the acting role's Id is 4.
						if ( nextRole.Id == 4 && GetDungeonNoviceStep() < DungeonNoviceStep.CheckXiaoAiRageMax )
						{
							SetDungeonNoviceStep( DungeonNoviceStep.XiaoAiRageMax );
							NoviceGuide.Instance.CheckNoviceGuide( "RageMax", nextRole.Id.ToString( ) );
						}
					}
				}
				// 友方操作
				UIDungeonPanel.Instance.ShowSkillBar( nextRole );
				SetOnAction( BattleSys.NextControlUnitId, true );
			}
			else
			if ( BattleSys.IsOnLinePVP() )
			{
				UIDungeonPanel.Instance.SetClockActive( true );
				UIDungeonPanel.Instance.SetClockPlay();
				// Against a PVP robot, the enemy turn is taken after a random 0.5 to 3 second
				// delay. Otherwise only the clock is shown here.
				if ( BattleSys.PvPRobot)
				{
					yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 3f));
					BattleSys.ToNextRound( BattleSys.NextControlUnitId, -1 );
				}
			}
			else
			if ( !BattleSys.IsOnLinePVP() )
			{
				// 游戏操作
				BattleSys.ToNextRound( BattleSys.NextControlUnitId, -1 );
			}	
		}
	}

	/// <summary>
	/// Picks a skill automatically for the acting player unit, but only when no animation is left
	/// in the queue.
	/// </summary>
	public void SelectSkill()
	{
		if (Instance.AllAnimationList_.Count <= 0)
		{
			var nextRole = PlayerTeam.GetUnit(BattleSys.NextControlUnitId % 10).Role;
			UIDungeonPanel.Instance.SemiautoSelectSkill( nextRole );	
		}
	}

	/// <summary>
	/// Plays the skills at the head of the queue whose caster_type is 3 before the controls appear.
	/// It stops at the first buff node or other skill type, then shows the action bar, controls and
	/// HP bars and hands over to PlayOneStep.
	/// </summary>
	IEnumerator PlayOnStageSkill()
	{
		// 播放在场技能
		while ( true )
		{
			if ( AllAnimationList_.Count == 0 )
				break;
			
			FightNode node = AllAnimationList_[ 0 ];
			if ( node.AnimationType != FightEventType.Skill )
				break;
			
			var snode = ( SkillNode )node as SkillNode;
			proto.SkillReference skillRef = GlobalConfig.GetSkillReference( snode.SkillId );
			if ( skillRef.caster_type != 3 )
				break;

			// 执行数据变化
			ApplyFightResults( node );
			yield return StartCoroutine( PlayAnimation( node ) );

			AllAnimationList_.RemoveAt( 0 );

			if (AllAnimationList_.Count <= 0)
			{
				break;
			}
		}

		UIDungeonActionBar.Instance.SetActive( true );
		UIDungeonPanel.Instance.ShowBattleControler( true );
		ShowAllHpBar( true );
		yield return StartCoroutine( PlayOneStep() );
	}

	/// <summary>
	/// Only living roles of the player team and the current enemy wave are changed.
	/// </summary>
	public void ShowAllHpBar( bool shown )
	{
	    for ( int i = 0; i < 5; i++ )
	    {
			RoleDungeonDisplay enemy = GetNowEnemyTeam().GetDisplay( i );
			if ( enemy && enemy.Role.IsAlive()  )
			{
				if ( shown )
				{
					enemy.mHeadUI.ShowHpBar();
				}
				else
				{
					enemy.mHeadUI.HideHpBar();
				}
			}

			RoleDungeonDisplay player = PlayerTeam.GetDisplay( i );
			if ( player && player.Role.IsAlive() )
			{
				if ( shown )
				{
					player.mHeadUI.ShowHpBar();
				}
				else
				{
					player.mHeadUI.HideHpBar();
				}
			}
	    }
	}

	/// <summary>
	/// Hides the controls, waits a second, lets the guide react to the end of the fight, restores
	/// timeScale 1, and then shows the result.
	/// </summary>
	IEnumerator OnFinished()
	{
		UIDungeonPanel.Instance.ShowBattleControler( false );
		UIDungeonActionBar.Instance.SetActive( false );
		yield return new WaitForSeconds( 1 );		
		NoviceGuide.Instance.CheckNoviceGuide( "AllDie", string.Empty );
		ResumeNormalPlaySpeed();
		yield return StartCoroutine( ShowBattleInfo() );		
	}

	public void ShowBattleFinishedInfo()
	{
		StartCoroutine( OnFinished() );
	}

	/// <summary>
	/// Any speed above 1.2 goes back to 1.2, and anything else becomes 1.5, so 1.2 and 1.5
	/// alternate. The choice is saved and applied at once.
	/// </summary>
	public void ChangePlaySpeed()
	{
		if ( PlaySpeed_ > 1.2f )
		{
			PlaySpeed_ = 1.2f;
		}
		else
		{
			PlaySpeed_ = 1.5f;
		}

		PlayerPrefs.SetFloat( "playspeed", PlaySpeed_ );
		UpdatePlaySpeed();
	}

	private void UpdatePlaySpeed()
	{
		Time.timeScale = PlaySpeed_;
	}

	public void ResumeNormalPlaySpeed()
	{
		Time.timeScale = 1f;
	}

	private void OnEnterMap(MapReference mapReference)
	{
		StartCoroutine(EnterMap(mapReference));
	}

	/// <summary>
	/// Maps of type 3 load immediately. Others first play the loading panel's closing animation and
	/// wait one second.
	/// </summary>
	private IEnumerator EnterMap(MapReference mapReference)
	{
		if ( mapReference.map_type == 3 )
		{
			Global.LoadSceneByReference(mapReference);
		}
		else
		{
			CombatLoadingPanel.Instance.PlayClose();
			yield return new WaitForSeconds(1);

			Global.LoadSceneByReference(mapReference);
		}
	}

	/// <summary>
	/// Ignored on scenario maps. Dialogs 301, 302 and 305 advance the tutorial step that
	/// PlayOneStep and the skill UI wait for. Dialog 3302 starts the next wave, and the other
	/// listed ids resume play.
	/// </summary>
	void NoviceGuide_EventCloseDialog( int step )
	{
		if ( BattleSys.CurrentMap.IsScenarioMap() )
		{
			return;
		}

		if ( step == 301 ) // 显示小艾可以攻击
		{
			SetDungeonNoviceStep( DungeonNoviceStep.OurHeroCanAttack );
		}
		else
		if ( step == 302 ) // 当等待到小艾受到攻击，并且已经显示受到文字对话之前，可以选择技能
		{
			SetDungeonNoviceStep( DungeonNoviceStep.XiaoAiAttacked );
		}
		else
		if ( step == 305 ) // 显示怒气满文字对话， 并且点击打开技能，弹出镜框
		{
			SetDungeonNoviceStep( DungeonNoviceStep.NeedClickFirstSkill );
		}
		else
		if ( step == 600 ) // 新手药水说明结束， 继续战斗
		{
			BeginPlay();
		}
		else
		if ( step == 3301 )
		{
			// 点击技能窗口关闭触发
			BeginPlay();
		}
		else
		if ( step == 3302 )
		{
			// 开始第二波进攻
			StartCoroutine( ContinueFight() );
		}		
		else
		if ( step == 3500 )
		{
			// 第二场战斗BOSS治愈术
			BeginPlay();
		}
		else
		if ( step == 3600 )
		{
			// 第三场战斗三大天王开始战斗
			BeginPlay();
		}
	}

	/// <summary>
	/// Rebuilds the fight teams for the next wave, then plays the drop-in effect. After a second it
	/// lowers the models, plays the wave's scenario and banner, and finally resumes play.
	/// </summary>
	IEnumerator ContinueFight()
	{
		BeginFight();
		EnemyEnterMap();//敌方角色压下进度条后冲下特效
		yield return new WaitForSeconds( 1 );
		UpdateEnemyPosition();
		yield return new WaitForSeconds( 1 );
		
		//处理剧情
		yield return StartCoroutine( UIDungeonPanel.Instance.StartScenario( ScenarioStep_ ) );
		ScenarioStep_++;
	
		yield return StartCoroutine( PlayBattleStart() );
		yield return new WaitForSeconds( 1 );

		BeginPlay();
	}

	/**
	 * 处理全灭后的续接战斗
	 * */
	IEnumerator CheckContinueFight()
	{
		// Clears and hides the controls before the between-wave scenario, then refills the action
		// bar for the new wave. On other maps, a guide that claims the ContinueFight check for
		// this wave takes over, and dialog 3302 later starts ContinueFight.
		UIDungeonPanel.Instance.ShowBattleControler( false );
		UIDungeonActionBar.Instance.Reset();
		UIDungeonActionBar.Instance.SetActive( false );		
		yield return StartCoroutine( UIDungeonPanel.Instance.StartScenario( ScenarioStep_ ) );
		ScenarioStep_++;
		UpdateActionBar();

		if ( BattleSys.CurrentMap.IsScenarioMap() )
		{
			yield return StartCoroutine( ContinueFight() );				
		}
		else
		{
			// 如果不是新手导引地图，直接进入第二场战斗
			if (  !NoviceGuide.Instance.CheckNoviceGuide( "Check", "ContinueFight" + BattleSys.GetNowWave() ) )
			{
				yield return StartCoroutine( ContinueFight() );
			}
		}
		
	}
	
	/// <summary>
	/// Plays the opening scenario and banner, gives the guide its start hooks (the scenario-map
	/// hook, or the first-battle hook and then the second if the first does not apply), and then
	/// starts the first round.
	/// </summary>
	IEnumerator CheckScenario()
	{
		// order fixed
		yield return StartCoroutine( UIDungeonPanel.Instance.StartScenario( ScenarioStep_ ) );
		ScenarioStep_++;

		yield return StartCoroutine( PlayBattleStart() );
		yield return new WaitForSeconds( 1 );		

		if ( BattleSys.CurrentMap.IsScenarioMap() )
		{
			NoviceGuide.Instance.CheckNoviceGuide( "Init", "ScenarioMap" );
		}
		else
		{
			if ( !NoviceGuide.Instance.CheckNoviceGuide( "Start", "FirstBattle" ) )
			{
				NoviceGuide.Instance.CheckNoviceGuide( "Start", "SecondBattle" );
			}
		}
		BeginPlay();
	}
	
	/// <summary>
	/// A Win or Fail result ends playback and shows the outcome. Any other result is a batch of
	/// events. The events are analysed into the queue, each hero entry's action, pause and
	/// remaining times are copied onto its unit before playback, and buff entries are ignored.
	/// </summary>
	void OnFightResult( S2CFightResult msg )
	{
		if ( msg.result == S2CFightResult.Result.Win || msg.result == S2CFightResult.Result.Fail )
		{
			// at the end, show result, then exit
			InFight_ = false;
			StartCoroutine( OnFinished() );
			return;
		}

		// 播放战斗动画
		InFight_ = true;
		if ( BattleSys.IsOnLinePVP() )
		{
			UIDungeonPanel.Instance.SetClockActive( false );
		}
		AnalyzeBattle();

		var al = new List< FightUnitInfo >();

		for (int i = 0; i < msg.actionsquence_size(); i++)
		{
			FightUnitInfo seq = msg.actionsquence(i);

			if (seq.unittype == FightUnitInfo.FightUnitType.Hero)
			{
				al.Add(seq);

				RoleUnit unit = GetUnit(seq.id);
				unit.ActionTime = seq.acttime;
				unit.PauseTime = seq.pausetime;
				unit.RemainTime = seq.remaintime;
			}
			else
			if (seq.unittype == FightUnitInfo.FightUnitType.Buff)
			{
				// 不显示Buff
			}
		}

		// 设定战斗速度
		UpdatePlaySpeed();
		StartCoroutine( PlayOnStageSkill() );
	}

	void BattleSys_EventOnContinueFight()
	{
		StartCoroutine( CheckContinueFight() );				
	}

	/// <summary>
	/// Only living player roles with a display play the victory animation.
	/// </summary>
	void PlayVictoryAnimations()
	{
		for ( int i = 0; i < 5; i++ )
		{
			RoleDungeonDisplay rd = PlayerTeam.GetDisplay( i );
			if ( rd == null )
			{
				continue;
			}

			if ( rd.Role.IsDead() )
			{
				continue;
			}
			
			rd.PlayVictoryAnimation( false );
		}
	}

	/// <summary>
	/// For a skill, the caster's rage is set and its own buffs are applied. Then for each target:
	/// HP changes by Damage, rage is set, and reflect and stolen HP go to the caster. A player
	/// caster is credited gold equal to Damage capped at the target's post-change Hp. For example,
	/// Damage 500 with 300 Hp left credits 300. A buff node is skipped if its buff is not tracked,
	/// and otherwise reverses or reapplies the buff's effect.
	/// </summary>
	void ApplyFightResults( FightNode node )
	{
		if ( node.AnimationType == FightEventType.Skill )
		{
			SkillNode snode = ( SkillNode )node as SkillNode;
			RoleUnit caster = node.OwnerRole;
			caster.Role.Rage = snode.Rage;

			foreach ( proto.BuffEffect be in snode.Buffs )
			{
				OnNewBuff( caster, be );
			}

			foreach ( SkillEffect te in snode.TargetList )
			{
				RoleUnit target = GetUnit( te.UnitId );
				target.Role.ChangeHP( te.Damage );
				target.Role.Rage = te.Rage;
				caster.Role.ChangeHP( te.DmgReflect );
				caster.Role.ChangeHP( te.HpStolen );

				if ( BattleSys.IsMyTeamMember( node.UnitId ) )
				{
					int totalboss = te.Damage;
					if ( te.Damage > target.Role.Hp )
					{
						totalboss = target.Role.Hp;
					}
					
					UIDungeonPanel.Instance.UpdateGoldAmount( totalboss );
				}
				
				foreach ( proto.BuffEffect be in te.Buffs )
				{
					OnNewBuff( target, be );
				}	

				if ( te.Damage < 0 )
				{
					FightRecorder.Instance.UpdateRecoder( snode.UnitId, te.Damage );
				}
			}
		}
		else 
		if ( node.AnimationType == FightEventType.Buff )
		{
			BuffNode bnode = ( BuffNode )node as BuffNode;
			if ( !BuffUnits_.ContainsKey( bnode.UnitId ) )
			{
				Debug.LogWarning( "BUFF ID 过期 " + bnode.UnitId + " 事件类型"+ bnode.TimerType );
				return;
			}
			if ( bnode.TimerType == BuffOnTimer.TimerType.buff_remove )
			{
				RemoveBuff( bnode.UnitId );
			}
			else
			{
				ApplyBuffEffect( bnode.OwnerRole, BuffUnits_[ bnode.UnitId ], bnode.Value );
			}
		}		
	}
		
	/// <summary>
	/// Immune buffs are neither stored nor applied. A new buff overwrites any entry with the same
	/// id. A nonzero replaceid reverses the replaced buff's effect before the new one is applied.
	/// </summary>
	void OnNewBuff( RoleUnit owner, proto.BuffEffect be )
	{
		if ( be.has_imu() && be.imu )
		{
			return;
		}

		proto.BuffReference buffRef = GlobalConfig.GetBuffReference( be.refid );
				
		var buff = new BuffUnit( new Buff( buffRef, 1 ) { Owner = owner.Role, ID = be.unitid } );
		BuffUnits_[ buff.ID ] = buff;

		if ( be.has_replaceid() && be.replaceid != 0 )
		{
			RemoveBuff( be.replaceid );
		}
					
		ApplyBuffEffect( owner, buff, be.valve );
	}
		
	/// <summary>
	/// bufftype 1 sets pause time, 5 and 6 change HP, and 7 changes rage. Type 2 adds to ActionTime
	/// a rate of its value and keeps that amount in ActSpeedAdjust so RemoveBuff can subtract it.
	/// It also scales RemainTime by the same rate. Type 38 and others have no effect here.
	/// </summary>
	void ApplyBuffEffect( RoleUnit owner, BuffUnit buff, int value )
	{
		switch ( buff.BuffReference.bufftype )
		{
		case 1:
			owner.PauseTime = value;
			break;
		case 5:
		case 6:
			owner.Role.ChangeHP( value );
			break;
		case 7:
			owner.Role.ChangeRage( value );
			break;
		case 2:
			owner.Role.BattleProperty.ActSpeedAdjust = Utility.GetValueByRate( owner.ActionTime, value );
			owner.ActionTime += owner.Role.BattleProperty.ActSpeedAdjust;
			owner.RemainTime += Utility.GetValueByRate( owner.RemainTime, value );
			break;
		
		case 38:
			break;
		
		default:
			break;
		}
	}
		
	/// <summary>
	/// Reverses only type 2, by subtracting the stored speed adjustment, and type 1, by clearing
	/// the pause. Unknown ids do nothing.
	/// </summary>
	void RemoveBuff( int unitid )
	{
		if ( !BuffUnits_.ContainsKey( unitid ) )
		{
			return;
		}
		
		BuffUnit buff = BuffUnits_[ unitid ];
		RoleUnit owner = GetUnit( buff.OwnerID );
		switch ( buff.BuffReference.bufftype )
		{
		case 2:
			owner.ActionTime -= owner.Role.BattleProperty.ActSpeedAdjust;
			break;
			
		case 1:
			owner.PauseTime = 0;
			break;
			
		default:
			break;
		}	
	}

	/// <summary>
	/// Returns null when the id is not tracked.
	/// </summary>
	public BuffUnit GetBuffUnit( int unitid )
	{
		if ( BuffUnits_.ContainsKey( unitid ) )
		{
			return BuffUnits_[ unitid ];
		}
		
		return null;
	}

	/// <summary>
	/// Takes a prefixed unit id, resolved like GetUnit, and switches the action highlight on that
	/// role's display.
	/// </summary>
	public void SetOnAction( int unitId, bool on )
	{
		RoleDungeonDisplay disp = GetRoleDisplayById( unitId );
		disp.SetOnAction( on );
	}

	/// <summary>
	/// skill_type 1 aims at the player's own team and any other type at the current enemy wave. For
	/// target types 5 to 7, every living role on that side is marked as a random target on its head
	/// UI, with liveness read from BattleSys's roles. Other types use the slot list from
	/// LineUp.GetTarget as target positions for the effect.
	/// </summary>
	public void SetOnTargets( int caster, SkillReference skill )
	{
		bool isplayer = skill.skill_type == 1;
		HideAllOnTargets();
		var castrole = GetUnit(caster);
		TargetingEffect_.Reset();
		TargetingEffect_.SetCaster(GetRoleDisplayById(caster).transform.position);
		TargetingEffect_.SetTargetTeamCenter(isplayer ? PlayerCenterGo.transform.position : EnemyCenterGo.transform.position);
		TargetingEffect_.SetTargetType(skill.target_type);

		if (skill.target_type == 5 || skill.target_type == 6 || skill.target_type == 7)
		{
			for (int i = 0; i < 5; ++i)
			{
				var target = isplayer ? BattleSys.GetPlayer(i) : BattleSys.GetEnemy(i);
				if (target != null && target.IsAlive())
				{
					var display = isplayer ? PlayerTeam.GetDisplay(i) : GetNowEnemyTeam().GetDisplay(i);
					display.mHeadUI.SetRandomTarget();
				}
			}
		}
		else
		{
			List<int> ls;

			ls = isplayer
				? LineUp.GetTarget(skill.target_type, PlayerTeam.GetTeam(), PlayerTeam.GetTeam(), castrole.Role)
			    : LineUp.GetTarget(skill.target_type, PlayerTeam.GetTeam(), GetNowEnemyTeam().GetTeam(), castrole.Role);

			foreach (var i in ls)
			{
				var target = isplayer ? PlayerTeam.GetDisplay(i) : GetNowEnemyTeam().GetDisplay(i);
				TargetingEffect_.AddTarget(target.transform.position);
			}
		}
		TargetingEffect_.Show();
	}

	/// <summary>
	/// Resetting the targeting effect is enough to hide every target marker.
	/// </summary>
	public void HideAllOnTargets()
	{
		TargetingEffect_.Reset();
	}
}
