/*
 * Runs the result panel shown after a lost fight and picks one of three layouts. Online PVP type 1
 * shows the colosseum reward panel. Other online PVP types show the player's head icon. All other
 * battles show the normal failure layout with a retry button, except Absysm and Arena battles.
 * OnAwake binds every child widget once, and each button routes through OnButtonClick. Retry
 * stores the current map in ReadyForMap_ and opens FormationPanel. The IFormationPanel members
 * then read or enter that stored map, so they depend on Retry having run first. The statistics
 * button fills a separate overlay with per-side damage totals and role rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using proto;

public class CombatFailed : UIPanelBehaviour, IFormationPanel
{
    /// <summary>
    /// Number of award slots built in OnAwake; SetColosseumInformation only ever fills slot 0.
    /// </summary>
    const int MAX_AWARD_ITEM = 5;
    
    private UIElements.UIBase BtnExit_;
    private UIElements.UIBase BtnRetry_;
    private UIElements.UIBase BtnGetNewHero_;
    private UIElements.UIBase BtnLevelupHero_;
    private UIElements.UIBase BtnSkillLevelup_;
	private GameObject NormalFailed_;
	private OnlinePVPEvaluation ColosseumEvaluation_;

    private UIElements.UIRole Role_;

	/// <summary>
	/// Null until the Retry button is clicked; GetEnemies and OnFormationFinished(true) dereference
	/// it, so they only work after a retry.
	/// </summary>
	private MapReference ReadyForMap_ = null;

	//竞技场奖励
	private GameObject ColosseumPanel_;
	private UILabel PlayerExp_;
	private UISprite PlayerExpIcon_;
	private UILabel PlayerGold_;
	private UISprite PlayerGoldIcon_;
	/// <summary>
	/// Five hero slots, filled in order from the five player positions BattleSys.GetPlayer(0..4).
	/// </summary>
	private readonly UIElements.UIRoleCE[] Roles_ = new UIElements.UIRoleCE[5];
	private readonly UIElements.UIProp[] Items_ = new UIElements.UIProp[MAX_AWARD_ITEM];
	/// <summary>
	/// Parallel to Items_: entry i describes the prop shown in Items_[i], and OnItemPress uses that
	/// index to pick the tooltip item.
	/// </summary>
	private List<ItemReference> ItemList_ = new List<ItemReference>();

    //战斗统计
    private UIElements.UIBase StatisticsButton_;
	private GameObject StatisticsPanel_;
    private UIElements.UIBase StatisticsBackGround_;
    private UIElements.UIBase StatisticsOk_;
	private UIElements.UIRoleInStatistics[] RolesInStatistics_ = new UIElements.UIRoleInStatistics[5];
	private UIElements.UIRoleInStatistics[] EnemyInStatistics_ = new UIElements.UIRoleInStatistics[5];
	private UILabel RolesDamage_;
	private UILabel EnemyDamage_;
    private UISprite Win_;
    private UISprite EnemyWin_;

	/// <summary>
	/// Set in OnAwake and cleared in OnBeginDestroy, so it is null before the panel wakes and after
	/// it is destroyed.
	/// </summary>
	public static CombatFailed Instance { get; private set; }

    protected override void OnAwake()
    {
        Instance = this;

        Transform t = transform;

        BtnExit_ = new UIElements.UIBase( t.FindChild("Exit") );
        BtnRetry_ = new UIElements.UIBase( t.FindChild("Retry") );
		StatisticsButton_ = new UIElements.UIBase( t.FindChild("StatisticsButton") );
        BtnGetNewHero_ = new UIElements.UIBase( t.FindChild("Normal/GetNewHero") );
        BtnLevelupHero_ = new UIElements.UIBase( t.FindChild("Normal/LevelupHero") );
        BtnSkillLevelup_ = new UIElements.UIBase( t.FindChild("Normal/SkillupHero") );

		ColosseumPanel_ = t.FindChild("Colosseum").gameObject;
		// Kept hidden until SetColosseumInformation has filled it.
		ColosseumPanel_.SetActive( false );
		for( int i = 0 ; i < 5 ; ++i )
		{
			Roles_[i] = new UIElements.UIRoleCE( ColosseumPanel_.transform.FindChild( "Heros/" + i ) );
			Roles_[i].SetActive (false);
		}
		for( int i = 0 ; i < MAX_AWARD_ITEM ; ++i )
		{
			// Each slot's object is named by its digit, which lets OnItemPress parse the pressed
			// object's name back into an index.
			Items_[i] = new UIElements.UIProp( ColosseumPanel_.transform.FindChild( "Items" ).transform.FindChild( i.ToString() ) );
			Items_[i].SetPressTrigger( OnItemPress );
			Items_[i].SetReleaseTrigger( OnItemRelease );
			Items_[i].SetActive( false );
		}
		PlayerExp_ = ColosseumPanel_.transform.FindChild( "Awards/0/Num" ).GetComponent<UILabel>();
		PlayerGold_ = ColosseumPanel_.transform.FindChild( "Awards/1/Num" ).GetComponent<UILabel>();

		PlayerExpIcon_ = ColosseumPanel_.transform.FindChild("Awards/0/Icon").GetComponent< UISprite >();
		PlayerGoldIcon_ = ColosseumPanel_.transform.FindChild ("Awards/1/Icon").GetComponent< UISprite >();

        NormalFailed_ = transform.FindChild("Normal").gameObject;

		ColosseumEvaluation_ = new global::OnlinePVPEvaluation( t.FindChild("Special"));
		ColosseumEvaluation_.SetActive( false );

        Role_ = new UIElements.UIRole( t.FindChild("Special/Icon") );

        BtnExit_.SetClickTrigger( OnButtonClick );
        BtnRetry_.SetClickTrigger( OnButtonClick );
        BtnGetNewHero_.SetClickTrigger( OnButtonClick );
        BtnLevelupHero_.SetClickTrigger( OnButtonClick );
        BtnSkillLevelup_.SetClickTrigger( OnButtonClick );
        StatisticsButton_.SetClickTrigger( OnButtonClick );

        StatisticsPanel_ = t.FindChild("Statistics").gameObject;
        StatisticsPanel_.SetActive( false );
        StatisticsBackGround_ = new UIElements.UIBase(StatisticsPanel_.transform.FindChild("Background"));
        StatisticsBackGround_.SetClickTrigger(OnStatisticsBackGroundClick);
        StatisticsOk_ = new UIElements.UIBase(StatisticsPanel_.transform.FindChild("OK"));
        StatisticsOk_.SetClickTrigger(OnStatisticsBackGroundClick);
        RolesDamage_ = StatisticsPanel_.transform.FindChild("Player/Damage").GetComponent<UILabel>();
        EnemyDamage_ = StatisticsPanel_.transform.FindChild("Enemy/Damage").GetComponent<UILabel>();
        Win_ = StatisticsPanel_.transform.FindChild("Player/Win").GetComponent<UISprite>();
        EnemyWin_ = StatisticsPanel_.transform.FindChild("Enemy/Win").GetComponent<UISprite>();

        for(int i = 0; i < 5; i++)
        {
            RolesInStatistics_[i] = new UIElements.UIRoleInStatistics(StatisticsPanel_.transform.FindChild("Player/"+i));
            RolesInStatistics_[i].SetActive(false);
        }

        for (int i = 0; i < 5; i++)
        {
            EnemyInStatistics_[i] = new UIElements.UIRoleInStatistics(StatisticsPanel_.transform.FindChild("Enemy/" + i));
            EnemyInStatistics_[i].SetActive(false);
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
        Instance = null;
    }

    protected override void OnShow(params object[] args)
    {
        // Online PVP never shows the normal failure buttons or retry; only the evaluation and
        // type-specific content are shown.
        if ( BattleSys.CurrentMap.IsOnlinePVP() )
        {
			ColosseumEvaluation_.ShowOnlinePVPCommbatEvaluation( BattleSys.LastFightResult, PVPManager.Instance.PvPType );

            // PvPType 1 shows the colosseum rewards; any other online type shows only the player's
            // head icon.
            if (PVPManager.Instance.PvPType == 1)
            {
				NormalFailed_.SetActive( false );
				BtnRetry_.SetActive( false );

				SetColosseumInformation();
            }
			else
			{
                Role_.SetIcon(Global.GetHeadIconName());

				NormalFailed_.SetActive( false );
				BtnRetry_.SetActive( false );
			}

			// For PvPType 2, the flag is set on CompetitionProgress only when an instance exists.
			if (PVPManager.Instance.PvPType == 2 && null != CompetitionProgress.instance)
			{
				CompetitionProgress.instance.ShowNotice_ = true;
			}
        }
        else
        {
			NormalFailed_.SetActive( true );
			BtnRetry_.SetActive( true );

			ColosseumEvaluation_.SetActive( false );
			
			// Absysm and Arena battles cannot be retried from here, so the retry button shown just
			// above is hidden again.
			if ( BattleSys.CurBattleType == BattleType.Absysm || BattleSys.CurBattleType == BattleType.Arena )
			{
				BtnRetry_.SetActive( false );
			}
			else
			{
				Dictionary<string, string> customsettinglist = PlayerSys.GetCustomSettingList();
				// Adds the LookForMaterial setting with value "0" only when it is missing, so an
				// existing value is never overwritten.
				if (!customsettinglist.ContainsKey("LookForMaterial"))
				{
					PlayerSys.SetCustomSetting("LookForMaterial", "0");
				}
			}
        }
    }

	private void SetColosseumInformation()
	{
		// Compacts the present players into the first slots: with players at positions 0, 2 and 3,
		// slots 0–2 are filled and slots 3 and 4 are hidden.
		int index = 0;
		for( int i = 0 ; i < 5 ; ++i )
		{
			ClientRole pClientRole = BattleSys.GetPlayer( i );
			if( null == pClientRole )
				continue;

			Roles_[index].SetRole( pClientRole );
			Roles_[index].SetActive (true);
			++index;
		}
		for( int i = index ; i < 5 ; ++i ) Roles_[i].SetActive (false);


		// Reward values come from the rank entry for the current colosseum level, using the win_
		// or fail_ field depending on the fight result.
		ColosseumRankReference pSubsection = GlobalConfig.GetColosseumRankReference( ColosseumSys.ColosseumLevel );

		Global.SetSprite(PlayerExpIcon_, "icon_ldb", false);
		StartCoroutine(Utility.NguiRollingIntLabel(PlayerExp_, 0, BattleSys.IsFightWin() ? pSubsection.win_score : pSubsection.fail_score, 1.0f));
		
		// Gold takes priority over coin. If both are zero, the second award label and icon keep
		// whatever they showed before.
		if ( (BattleSys.IsFightWin() ? pSubsection.win_gold : pSubsection.fail_gold) != 0 )
		{
            Global.SetSprite(PlayerGoldIcon_, "icon_jb", false);
            StartCoroutine(Utility.NguiRollingIntLabel(PlayerGold_, 0, BattleSys.IsFightWin() ? pSubsection.win_gold : pSubsection.fail_gold, 1.0f));
		}
		else if ( (BattleSys.IsFightWin() ? pSubsection.win_coin : pSubsection.fail_coin) != 0 )
		{
            Global.SetSprite(PlayerGoldIcon_, "icon_zs", false); 
            StartCoroutine(Utility.NguiRollingIntLabel(PlayerGold_, 0, BattleSys.IsFightWin() ? pSubsection.win_coin : pSubsection.fail_coin, 1.0f));
		}
		
		// Cleared before refilling so that indices from an earlier showing can't point at stale
		// items.
		ItemList_.Clear();
		ItemReference itemReference = GlobalConfig.GetItemReference( pSubsection.itemid );
		if( null != itemReference )
		{
			ItemList_.Add( itemReference );
			Items_[0].SetProp ( itemReference, BattleSys.IsFightWin() ? pSubsection.win_num : pSubsection.fail_num );
			Items_[0].SetActive (true);
		}

		ColosseumPanel_.SetActive( true );
	}

    private void OnButtonClick()
    {
        // Picks the action by comparing the object that fired the event with each button's root.
        // Exit and the three hero buttons all return to the main town.
        if (UIEventTrigger.current.gameObject == BtnExit_.Root)
        {
            Global.LoadMainTown();
        }
        else if (UIEventTrigger.current.gameObject == BtnRetry_.Root)
        {
			ReadyForMap_ = BattleSys.CurrentMap;

            UIManager.ShowPanel<FormationPanel>( FormationPanel.LastFormation );
        }
        else if (UIEventTrigger.current.gameObject == BtnGetNewHero_.Root)
        {
            Global.LoadMainTown();
        }
        else if (UIEventTrigger.current.gameObject == BtnLevelupHero_.Root)
        {
			Global.LoadMainTown();
        }
        else if (UIEventTrigger.current.gameObject == BtnSkillLevelup_.Root)
        {
            Global.LoadMainTown();
        }
		
		else if( UIEventTrigger.current.gameObject == StatisticsButton_.Root )
		{
            SetStatistics();
		}
    }

	void OnItemPress()
	{
		// Slots whose index is at or beyond ItemList_.Count have no item and are ignored.
		int index = int.Parse(UIEventTrigger.current.name);
		if( index >= ItemList_.Count )
			return;
		
		UIDungeonManager.Instance.TipNotice.SetItem( ItemList_[ index ] );
		UIDungeonManager.Instance.TipNotice.SetFrameActive( true );
		UIDungeonManager.Instance.TipNotice.SetGoldActive( true );
		
		UIDungeonManager.Instance.TipNotice.SetBackground( );
		
		// The tooltip is raised by its printed comment size. For example, a size of 44 gives
		// (44/22 − 1) × 0.06 + 0.4 = 0.46 above the item, and a size of 22 gives 0.4.
		UIDungeonManager.Instance.TipNotice.SetPosition
			(
				new Vector3( 
				            UIEventTrigger.current.transform.position.x, 
				            UIEventTrigger.current.transform.position.y + ( UIDungeonManager.Instance.TipNotice.CommentPrintedSize( ) / 22.0f - 1.0f ) * 0.06f + 0.4f, 
				            0.0f 
				            )
				);
		UIDungeonManager.Instance.TipNotice.SetActive( true );
	}
	
	void OnItemRelease()
	{
		UIDungeonManager.Instance.TipNotice.SetActive( false );
	}

	private void SetStatistics()
	{
		// Sums damage recorded for each present player, looked up by battle index plus the
		// own-team prefix.
		int damage = 0;
		for( int i = 0; i < 5 ; ++i )
		{
			ClientRole role = BattleSys.GetPlayer( i );
			if( null == role )
				continue;
			damage += FightRecorder.Instance.GetDamageByFightID( role.BattleIndex + BattleSys.MyTeamPrefix );
        }
        StartCoroutine(DamageLabelAnimation(RolesDamage_, 0, damage, 1.0f));

		damage = 0;
		for( int i = 0; i < 5 ; ++i )
		{
			// The enemy wave index is the current wave, reduced by one in online PVP.
			ClientRole role = BattleSys.GetEnemy( BattleSys.GetNowWave() - (BattleSys.IsOnLinePVP() ? 1 : 0), i );
			if( null == role )
				continue;
			damage += FightRecorder.Instance.GetDamageByFightID( role.BattleIndex + BattleSys.EnemyTeamPrefix );
        }
        StartCoroutine(DamageLabelAnimation(EnemyDamage_, 0, damage, 1.0f));

        S2CFightResult.Result result = BattleSys.LastFightResult;
        // The player side shows the win icon only on Win, and the enemy side only on Fail; any
        // other result shows the lost icon on both.
        Global.SetSprite( Win_, ( result == S2CFightResult.Result.Win ) ? "icon_win" : "icon_LOST", false);
        Global.SetSprite( EnemyWin_, ( result == S2CFightResult.Result.Fail ) ? "icon_win" : "icon_LOST", false);

		// Same compaction as the colosseum heroes: present roles fill rows from 0, and the
		// remaining rows are hidden.
		int index = 0;
		for( int i = 0 ; i < 5 ; ++i )
		{
			ClientRole role = BattleSys.GetPlayer( i );
			if( null == role )
				continue;

		    RolesInStatistics_[index].SetRole(role, false);
            RolesInStatistics_[index].SetActive(true);
            index++;
		}

		for( int i = index; i < 5 ; ++i )
		{
		    RolesInStatistics_[i].SetActive(false);   
		}

		index = 0;
		for( int i = 0 ; i < 5 ; ++i )
		{
			ClientRole role = BattleSys.GetEnemy( BattleSys.GetNowWave() - (BattleSys.IsOnLinePVP() ? 1 : 0), i );
			if( null == role )
				continue;
            EnemyInStatistics_[index].SetRole(role, true);
            EnemyInStatistics_[index].SetActive(true);
            index++;
		}

        for (int i = index; i < 5; ++i)
        {
            EnemyInStatistics_[i].SetActive(false);
        }

		StatisticsPanel_.SetActive(true);
	}

    /// <summary>
    /// Counts a label up over elapse seconds, updating once per frame. Callers here always pass
    /// start 0.
    /// </summary>
    public static IEnumerator DamageLabelAnimation(UILabel label, int start, int end, float elapse)
    {
        float startTime = 0.0f;
        label.text = start.ToString();
        yield return null;

        while (startTime < elapse)
        {
            startTime += Time.deltaTime;
            // Shows the fraction of the range reached so far, with group separators. For example,
            // end 12000 halfway through shows "6,000".
            label.text = (start == end) ? end.ToString() : ((end - start) * (startTime / elapse)).ToString("##,###");
            yield return null;
        }

        // Ends on the exact value. When start equals end, plain ToString is used, so a zero total
        // prints "0" rather than the empty text the "##,###" format gives for zero.
        label.text = (start == end) ? end.ToString() : end.ToString("##,###");


    }

    private void OnStatisticsBackGroundClick()
    {
        // Shared by the background and OK buttons, so either one closes the overlay.
        StatisticsPanel_.SetActive(false);
    }

    public ClientRole[] GetRoles()
    {
        return PlayerSys.GetAllRoles();
    }

    public Team GetEnemies()
    {
        return ReadyForMap_.GetTeamOfDungeon();
    }

    public void SetBattleIndex(int roleindex, int battleindex)
    {
        PlayerSys.SetBattleIndex(1, roleindex, battleindex, -1);
    }

    public void SetBattleIndexAll(List<ClientRole> roles)
    {
        PlayerSys.SetBabbleIndexAll(21, roles, -1);
    }

    public void OnFormationFinished(bool ok)
    {
        // Confirming with an empty battle list only shows notice 500152 and stays on the
        // formation; otherwise it enters the map stored by Retry.
        if (ok)
        {
            // 防止服务器验证出错
            if (PlayerSys.IsBattleListEmpty(PlayerSys.GetBattleList()))
            {
                Global.Instance.SetSysNotice(500152);
                return;
            }

            BattleSys.EnterMap(ReadyForMap_.id, -1, null);
        }
        else
        {
            // Cancelling closes the formation panel and returns to the main town.
            UIManager.ClosePanel<FormationPanel>(true);
            Global.LoadMainTown();
        }
    }

    public bool Dead(ClientRole role)
    {
        // Roles are reported dead only in Absysm battles; every other battle type treats all roles
        // as alive.
        if( BattleSys.CurBattleType == BattleType.Absysm )
            return role.IsDead();

        return false;
    }

    public bool Battle(ClientRole role)
    {
        return role.IsOnBattle();
    }

    /// <summary>
    /// These remaining members return fixed values: no bar, an Unknow battle type, null map and
    /// section references, and no fight text.
    /// </summary>
    public bool ShowBar()
    {
        return false;
    }

    public BattleType GetBattleType()
    {
        return BattleType.Unknow;
    }

    public MapReference MapReference()
    {
        return null;
    }

    public SectionReference SectionReference()
    {
        return null;
    }

    public bool ShowFightText()
    {
        return false;
    }
}
