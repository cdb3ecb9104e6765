/*
 * Runs the main city screen. On first wake it attaches the notice components under TopPanel,
 * builds one hidden stronghold title for each child of the scene's "stage" object plus a
 * current-fighting marker, and keeps itself across scene loads. Each enable starts three
 * coroutines: Begin, which plays the intro, opens the city panel or restores the window the player
 * returned from; UpdateStrongHoldTitlePosition, which pins the titles to world points every frame;
 * and UpdateFuncBuildHint, which toggles the building hint markers once a second. Map taps are
 * ignored until Begin sets CanClick_, and button names and tapped scene objects are routed to
 * panels through UIManager.ShowPanel.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using proto;
using UIElements;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UICityManager : UIManager
{
    static public UICityManager Instance { get; private set; }

	/// <summary>
	/// Marker that follows the section whose index equals
	/// CityCloudDisplay.Instance.CurSectionIndex.
	/// </summary>
	public GameObject UICurFightingSectoin;
	/// <summary>
	/// World anchors filled in UpdateStrongHoldTitlePosition: entry i is the "point" child of the
	/// stage child named i, so it runs parallel to UIStrongHoldList_.
	/// </summary>
	public List<Transform> StrongHoldList_ = new List<Transform>();
	/// <summary>
	/// One title per stage child, in stage order; the same index is parsed from a tapped level
	/// object's name in OnMapModelClick.
	/// </summary>
	public List<UIStrongHold> UIStrongHoldList_ = new List<UIStrongHold>();
	GameObject PublicNoticeGo_;

	/// <summary>
	/// Flipped by FuncButton and passed to UICityPanel.ShowButtons; set back to true on every
	/// enable.
	/// </summary>
	static public bool BShowButton = false;
	/// <summary>
	/// Section type handed to GetSectionReferenceByIndex when a level is tapped; OnAwake resets it
	/// to 0.
	/// </summary>
	static public int CurrentSectionType = 0;

	/// <summary>
	/// True until the first enable and again after ResetUImanager; only then can the public notice
	/// be shown.
	/// </summary>
	private bool BFirst_ = true;
	/// <summary>
	/// Cleared on enable and set again at the end of Begin; OnMapModelClick returns early while it
	/// is false.
	/// </summary>
	private bool CanClick_ = true;

	public TipsNotice TipNotice;
	public DefenceRolesTips DefenceRolesTip;

    /// <summary>
    /// Hint objects in the numeric name order of the FuncBuilding objects; UpdateFuncBuildHint
    /// addresses slots 0, 1, 4 and 6 directly, so at least seven such buildings are needed.
    /// </summary>
    private GameObject[] FuncBuildHints_;
    private Transform MapShip_;

	/// <summary>
	/// Registers itself as both Instance and UIManager.Current before building the UI, so later
	/// lookups through either reach this manager.
	/// </summary>
	public override void OnAwake ()
	{
		UIManager.Current = this;
		Instance = this;

		CurrentSectionType = 0;

		// FloatNotice is added only when absent, so repeated calls never stack a second copy.
		Transform trans = FpsLabel_.transform;
		FloatNotice so = trans.GetComponent<FloatNotice>();
		if(so == null)
			trans.gameObject.AddComponent<FloatNotice>();

		//关闭fps
		FpsLabel_.gameObject.SetActive(false);

		//初始化提示
		base.transform.FindChild("TopPanel/PrizeNotice").gameObject.AddComponent<PrizeNotice>();
		base.transform.FindChild("TopPanel/DrawHeroNotice").gameObject.AddComponent<DrawHeroNotice>();
		base.transform.FindChild("TopPanel/StoreNotice").gameObject.AddComponent<StoreNotice>();
		base.transform.FindChild("TopPanel/HeroNotice").gameObject.AddComponent<HeroNotice>();
		// Only TipNotice and DefenceRolesTip keep a reference to their component; the other
		// notices are just attached.
		TipNotice = (base.transform.FindChild("TopPanel/TipsNotice").gameObject.AddComponent<TipsNotice>());
		DefenceRolesTip = (base.transform.FindChild("TopPanel/DefenceRolesTip").gameObject.AddComponent<DefenceRolesTips>());
		base.transform.FindChild("TopPanel/SaleNotice").gameObject.AddComponent<SaleNotice>();
		base.transform.FindChild("TopPanel/WinAHeroNotice").gameObject.AddComponent<WinAHeroNotice>();
		// The public notice starts hidden; OnEnable shows it on the first enable when the player
		// is above level 1.
		PublicNoticeGo_ = base.transform.FindChild("TopPanel/PublicNotice").gameObject;
		PublicNoticeGo_.AddComponent<PublicNotice>();
        PublicNoticeGo_.SetActive(false);
		//主城的界面都要用到新手引导（公告后先签到时不经过 CheckNovice）
		Global.CreateNovice();

		// Keeping this object across loads is what lets UIDungeonManager return to the city by
		// reactivating Instance instead of loading a scene.
		DontDestroyOnLoad(this);

		GameObject go = null;

		//base panel        
		go = (base.transform.FindChild("BasePanel").gameObject);
		go.AddComponent<UICityPanel>();

		//cloud
		CityCloudDisplay.Create();

		// The scene must contain "stage"; its child count fixes how many stronghold titles exist.
		GameObject stage = GameObject.Find("stage");
		int stage_count = stage.transform.childCount;

        //dungeon title panel
		Transform trans1 = base.transform.FindChild("DungeonTitlePanel");
		//根据据点数量，生成相应的据点UI
		for (int i = 0; i < stage_count; i++)
		{
			// Titles start hidden, and index i is given to the title so it matches stage child i.
			GameObject strongHold = Global.CreateUI("StrongHold", trans1.gameObject);
			UIStrongHold ush = new UIStrongHold(strongHold.transform, i);
			UIStrongHoldList_.Add(ush);
			ush.SetActive(false);
		}

		//当前战斗的按钮
		UICurFightingSectoin = Global.CreateUI("Fighting", trans1.gameObject);
	}
    
    /// <summary>
    /// Runs on every activation, including the return from a dungeon. Deactivating the GameObject
    /// stops its coroutines, so each enable starts fresh ones.
    /// </summary>
    void OnEnable()
	{
		UIManager.Current = this;
        CityCloudDisplay.Instance.InitCloudState();

        // The ship stays hidden until ShowCG switches it on and plays it.
        MapShip_ = GameObject.Find("ship_animation").transform.FindChild("map_chuan");
        MapShip_.gameObject.SetActive(false);

		//小喇叭是否关闭
		if (BFirst_
			&& PlayerSys.GetLevel() > 1) {
			PublicNoticeGo_.SetActive(true);
		}
		
		// Begin and the title loop run side by side; map taps stay blocked until Begin finishes.
		CanClick_ = false;
		StartCoroutine(Begin());
		StartCoroutine(UpdateStrongHoldTitlePosition());
		BFirst_ = false;
		
		BShowButton = true;

        InitFuncBuildHint();
	}

    void InitFuncBuildHint()
    {
        // Numeric sort by object name, so the names "10", "2" and "0" order as 0, 2, 10 and not in
        // string order; a tag holder with a non-numeric name makes int.Parse throw.
        GameObject[] tempFuncBuild = GameObject.FindGameObjectsWithTag("FuncBuilding");
        Array.Sort<GameObject>(tempFuncBuild, new Comparison<GameObject>(
            delegate(GameObject e1, GameObject e2)
            {
                return int.Parse(e1.name) - int.Parse(e2.name);
            }
        ));

        FuncBuildHints_ = new GameObject[tempFuncBuild.Length];
        for (int i = 0; i < FuncBuildHints_.Length; ++i)
        {
            FuncBuildHints_[i] = tempFuncBuild[i].transform.FindChild("map_tanhao").gameObject;
            FuncBuildHints_[i].SetActive(false);
        }

        StartCoroutine(UpdateFuncBuildHint());
    }

    /// <summary>
    /// Loops forever at one-second intervals, recomputing each hint from player state and server
    /// time.
    /// </summary>
    IEnumerator UpdateFuncBuildHint()
    {
        while (true)
        {
            // While a guide step is active, the altar hint is suppressed for step types below
            // 1100, except HeroSynthesis and Altar.
            bool bCanShowAltarHint = true;
            if (NoviceGuide.Instance != null && NoviceGuide.Instance.IsInGuide())
            {
                GuideInfo info = NoviceGuide.Instance.GetNowInfo();
                if ((int)info.GuideType < 1100
                    && info.GuideType != NoviceGuideDef.GuideType.HeroSynthesis
                    && info.GuideType != NoviceGuideDef.GuideType.Altar)
                {
                    bCanShowAltarHint = false;
                }
            }

            //限时免费的时间
            DateTime goldCallTime = PlayerSys.GetNextTime(20);
            DateTime coinCallTime = PlayerSys.GetNextTime(17);

            // The altar counts as open when a free call's next time has already passed; the first
            // time also needs fewer than 5 free gold calls used.
            bool bAltarOpen = false;
            if (goldCallTime.Ticks < Global.GetServerTime().Ticks && PlayerSys.GetHeroCallTimesGoldFree() < 5)
                bAltarOpen = true;
            if (coinCallTime.Ticks < Global.GetServerTime().Ticks)
                bAltarOpen = true;

            // Slot 6 needs (altar open or a role hint) and no suppressing guide step, and the
            // player must be at level 10 or above.
            FuncBuildHints_[6].SetActive((bAltarOpen || Global.ShowRoleHint()) && bCanShowAltarHint && PlayerSys.GetLevel() >= 10);

            // Slot 1 is on only when the guide level is reached, the server day is not Sunday,
            // IsOpenStrongest holds and fewer than 5 tries are used; otherwise it is off.
            if (NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.KingOfTheWar, false))
            {
                if (Global.GetServerTime().DayOfWeek != System.DayOfWeek.Sunday 
                    && Global.IsOpenStrongest())
                {
                    FuncBuildHints_[1].SetActive(StrongestKingSys.Times < 5);
                }
                else
                {
                    FuncBuildHints_[1].SetActive(false);
                }
            }
            else
            {
                FuncBuildHints_[1].SetActive(false);
            }

            // The forest hint turns on at the first section with tries left whose level gate
            // passes and whose cooldown tick is missing or already past. For example, maxtimes 3,
            // stored value 1, level met and no tick entry gives true.
            bool fogforestOpen = false;
            if (NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.Forest, false))
            {
                foreach (var challengeTimes in FogForestSys.FogForestTimes)
                {
                    int sectionID = challengeTimes.Key;
                    uint maxTimes = challengeTimes.Value;

                    SectionReference section = GlobalConfig.GetSectionReference(challengeTimes.Key);
                    if (section == null)
                        continue;

                    if (section.maxtimes == maxTimes)
                        continue;

                    List<MapReference> maps = GlobalConfig.GetMapReferenceByName(section.name);
                    // maps[0] is the first entry after sorting with MapReferenceCompare; an empty
                    // list for a section name would throw here.
                    maps.Sort(new MapReferenceCompare());

                    if (PlayerSys.GetLevel() >= maps[0].level && section.maxtimes > maxTimes)
                    {
                        if (FogForestSys.FogForestTicks.ContainsKey(sectionID))
                        {
                            if (FogForestSys.FogForestTicks[sectionID].Ticks < Global.GetServerTime().Ticks)
                            {
                                fogforestOpen = true;
                                break;
                            }
                        }
                        else
                        {
                            fogforestOpen = true;
                            break;
                        }
                    }
                }          
            }
            FuncBuildHints_[4].SetActive(fogforestOpen);

            //商店刷新
            if (NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.Store, false))
            {
                if (!Global.HadOpenShop 
                    && StoreSys.StoreRefresh)
                {
                    if (Global.GetServerTime().Ticks <= PlayerSys.GetNextTime(4).Ticks)
                    {
                        FuncBuildHints_[0].SetActive(true);
                    }
                }
                else
                {
                    FuncBuildHints_[0].SetActive(false);
                }
            }

            // Stronghold titles are refreshed on the same one-second tick.
            for (int i = 0; i < UIStrongHoldList_.Count; i++)
            {
                UIStrongHoldList_[i].onUpdate();
            }

            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Every frame, a point 0.5 units above each anchor is projected to viewport space by the world
    /// camera and back into world space by the UI camera. Local z is then zeroed so the title lies
    /// on the UI plane.
    /// </summary>
    IEnumerator UpdateStrongHoldTitlePosition()
	{
		Camera worldCamera = GameObject.Find("MainCamera").camera;
		Camera uiCamera = GameObject.Find("UICamera").camera;
		Transform stageRoot = GameObject.Find("stage").transform;

		StrongHoldList_.Clear();
		for (int i = 0; i < stageRoot.childCount; i++)
		{
			// Needs stage children named "0", "1", … each holding a "point" child; a missing one
			// leaves a null entry that fails when it is read.
			StrongHoldList_.Add(stageRoot.FindChild(i.ToString() + "/point"));
		}

		while (true)
		{
			yield return null;

			for (int i = 0; i < UIStrongHoldList_.Count; i++)
			{
				// The marker is placed before the activeSelf check, so it follows the current
				// section even when that section's title is hidden.
				if (i == CityCloudDisplay.Instance.CurSectionIndex)
				{
					Transform attachPiont = StrongHoldList_[i];

					Vector3 uiPos = worldCamera.WorldToViewportPoint(attachPiont.position + new Vector3(0, 0.5f, 0));
					UICurFightingSectoin.transform.position = uiCamera.ViewportToWorldPoint(uiPos);

					uiPos = UICurFightingSectoin.transform.localPosition;
					uiPos.z = 0f;
					UICurFightingSectoin.transform.localPosition = uiPos;
				}

				if (!UIStrongHoldList_[i].Root.gameObject.activeSelf)
					continue;

				GameObject go = UIStrongHoldList_[i].Root.gameObject;
				Transform trans = StrongHoldList_[i];

				Vector3 pos = worldCamera.WorldToViewportPoint(trans.position + new Vector3(0, 0.5f, 0));
				go.transform.position = uiCamera.ViewportToWorldPoint(pos);

				pos = go.transform.localPosition;
				pos.z = 0f;
				go.transform.localPosition = pos;
			}
		}
	}

	/// <summary>
	/// Walks every descendant depth first, hiding those whose names contain "title_" or
	/// "map_tanhao"; it still recurses into the children it hides.
	/// </summary>
	void CheckTitle(GameObject go)
	{
		for (int i = 0; i < go.transform.childCount; i++)
		{
			Transform trans = go.transform.GetChild(i);
			if (trans.gameObject.name.Contains("title_"))
			{
				trans.gameObject.SetActive(false);
			}

			if (trans.gameObject.name.Contains("map_tanhao"))
			{
				trans.gameObject.SetActive(false);
			}

			CheckTitle(trans.gameObject);
		}
	}

	/// <summary>
	/// Starts clouds 1 to 6 at cumulative times of 12.5, 13.5, 15.1, 17.1, 19.4 and 20.7 seconds
	/// after the coroutine begins.
	/// </summary>
	IEnumerator ShowCloud()
	{
		yield return new WaitForSeconds(12.5f);
		CGCloudDisplay.Instance.PlayCloud(1);
		yield return new WaitForSeconds(1f);
		CGCloudDisplay.Instance.PlayCloud(2);
		yield return new WaitForSeconds(1.6f);
		CGCloudDisplay.Instance.PlayCloud(3);
		yield return new WaitForSeconds(2f);
		CGCloudDisplay.Instance.PlayCloud(4);
		yield return new WaitForSeconds(2.3f);
		CGCloudDisplay.Instance.PlayCloud(5);
		yield return new WaitForSeconds(1.3f);
		CGCloudDisplay.Instance.PlayCloud(6);
	}

	/// <summary>
	/// StopAllCoroutines ends ShowCG, ShowCloud and Begin, and also the title and hint loops on
	/// this component, before entering the same map that ShowCG ends with.
	/// </summary>
	void SkipCG()
	{
		StopAllCoroutines();
        BattleSys.EnterMap(3001);
	}

	/// <summary>
	/// Intro sequence: hides the city UI and titles, arranges clouds and locks, slides in the top
	/// and bottom bars, and runs the camera animations and typed lines. It ends by entering map
	/// 3001.
	/// </summary>
	IEnumerator ShowCG()
	{
		UICityPanel.Instance.SetInfoPanelActive(false);

		CloseBasePanel(string.Empty);

		//avoid tile block cloud
		GameObject go = GameObject.Find("funcbuild");
		CheckTitle(go);
		CityCloudDisplay.Instance.HideCurSectionEffect();

		//显示云
		Transform cloudParent = GameObject.Find("cloud_fx").transform;
		// Of the cloud_fx children "1" through "24", only "22" is left active.
		for (int i = 1; i < 25; i++)
		{
			Transform trans = cloudParent.FindChild(i.ToString());
			if (i == 22)
			{
				trans.gameObject.SetActive(true);
			}
			else
			{
				trans.gameObject.SetActive(false);
			}
		}
		//锁
		Transform levelParent = GameObject.Find("lock_level").transform;
		for (int i = 1; i < 3; i++)
		{
			Transform trans = levelParent.FindChild(i.ToString());
			trans.gameObject.SetActive(false);
		}

		// Both bars start 100 units off-screen (above and below) and slide to zero after a
		// 3-second delay. The position is set to from first so they do not appear in place during
		// the delay.
		List<UITweener> list = new List<UITweener>();
		//top
		go = (base.transform.FindChild("BasePanel/CG_Anchor/Top_Anchor/Background").gameObject);
		TweenPosition tp = go.AddComponent<TweenPosition>();
		tp.from = new Vector3(0f, 100f, 0f);
		tp.to = Vector3.zero;
		tp.style = UITweener.Style.Once;
		tp.delay = 3f;
		go.transform.localPosition = tp.from;
		list.Add(tp);

		//bottom
		go = (base.transform.FindChild("BasePanel/CG_Anchor/Bottom_Anchor/Background").gameObject);
		tp = go.AddComponent<TweenPosition>();
		tp.from = new Vector3(0f, -100f, 0f);
		tp.to = Vector3.zero;
		tp.style = UITweener.Style.Once;
		tp.delay = 3f;
		go.transform.localPosition = tp.from;
		list.Add(tp);
		base.transform.FindChild("BasePanel/CG_Anchor").gameObject.SetActive(true);

		for (int i = 0; i < list.Count; i++)
		{
			list[i].ResetToBeginning();
			list[i].PlayForward();
		}

		UIBase SkipBtn = new UIBase(base.transform.FindChild("BasePanel/CG_Anchor/Top_Anchor/SkipButton"));
		SkipBtn.SetClickTrigger(SkipCG);
		// The skip button stays hidden for the first 4.5 seconds.
		SkipBtn.SetActive(false);

		Global.MainCamera.animation.Play("first_camera");
		UILabel label = base.transform.FindChild("BasePanel/CG_Anchor/Bottom_Anchor/Label").GetComponent<UILabel>();
		label.text = string.Empty;

		StartCoroutine(ShowCloud());

		yield return new WaitForSeconds(4.5f);
		SkipBtn.SetActive(true);

		// Three consecutive notice ids are typed in turn. The first two are awaited, but the third
		// is not, so the camera switch comes 1.5 seconds after the third starts typing.
		int step = 1999999997;

		yield return StartCoroutine(Global.TypewriterDialog(label, Global.GetSysNotice(step)));
		yield return new WaitForSeconds(1.5f);

		step += 1;
		yield return StartCoroutine(Global.TypewriterDialog(label, Global.GetSysNotice(step)));
		yield return new WaitForSeconds(0.5f);

		step += 1;
		StartCoroutine(Global.TypewriterDialog(label, Global.GetSysNotice(step)));
		yield return new WaitForSeconds(1.5f);

		Global.MainCamera.animation.Stop("first_camera");
		Global.MainCamera.animation.Play("second_camera");

        //显示船的动画
        MapShip_.gameObject.SetActive(true);
        MapShip_.animation.Play();
        // Waits out the length of the second_camera clip before the map is entered.
        yield return new WaitForSeconds(Global.MainCamera.animation["second_camera"].length);
        BattleSys.EnterMap(3001);
	}

	/// <summary>
	/// With gLastWindType None, this is a fresh arrival: it plays the intro or opens the city
	/// panel. Otherwise the player is coming back from a window: it plays the new-section clouds,
	/// shows level-up when the level rose, and reopens that window.
	/// </summary>
	IEnumerator Begin()
	{
		UICityPanel.Instance.UpdateAll();
		base.transform.FindChild("BasePanel/CG_Anchor").gameObject.SetActive(false);

		if (Global.gLastWindType == LastWindowType.None)
		{
			if (PlayerSys.GetPlayCG())
			{
				yield return StartCoroutine(ShowCG());
			}
			else
			{
				if (UICityPanel.Instance != null)
				{
					UICityPanel.Instance.SetInfoPanelActive(true);
					yield return StartCoroutine(UICityPanel.Instance.Show(new object[] {true}));
				}

				// While the public notice is visible, the novice check is skipped here.
				if (!PublicNotice.Instance.gameObject.activeSelf)
				{
					CheckNovice();
				}
			}
		}
		else
		{
			if (DungeonPanel.Instance != null
				&& DungeonPanel.Instance.gameObject.activeSelf)
			{
				UIManager.ClosePanel<DungeonPanel>();
			}

			yield return StartCoroutine(CityCloudDisplay.Instance.ShowNewSection());

			bool bLevelUp = false;
			if (PlayerSys.GetLevel() > PlayerSys.GetBeforeLevel())
			{
				bLevelUp = true;
				UIManager.ShowPanel<LevelUpPanel>();
			}

			RestoreLastPanel(bLevelUp);
		}

		// The type is reset so that the next enable without a new window counts as a fresh
		// arrival.
		Global.gLastWindType = LastWindowType.None;
		CanClick_ = true;
	}

	/// <summary>
	/// Makes sure the guide exists before triggering its "Clear" check.
	/// </summary>
	public void CheckNovice()
	{
		Global.CreateNovice();
        NoviceGuide.Instance.CheckNoviceGuide("Clear", string.Empty);
	}

	/// <summary>
	/// Hides the first child of each opened UI and the guide, then empties the list. Each entry
	/// needs at least one child, and NoviceGuide.Instance must exist.
	/// </summary>
	public void HideChild()
	{
        foreach (GameObject go in OpenedUIList)
        {
            go.transform.GetChild(0).gameObject.SetActive(false);
        }
		NoviceGuide.Instance.gameObject.SetActive(false);
        OpenedUIList.Clear();
    }

    /// <summary>
    /// Restoring BFirst_ lets the next enable show the public notice again.
    /// </summary>
    public void ResetUImanager()
	{
		BFirst_ = true;
		HideChild();
	}

    public override void OnUpdate()
    {

    }

	/// <summary>
	/// Order matters: guide-blocked names return first, then the guide closes (except for energy),
	/// then child panels clear (except for PVP/PVE), then the name is dispatched. Unmatched names
	/// stop after those steps.
	/// </summary>
	public override void ButtonClick(string name)
	{
		//新手引导中不能点的主界面按钮
		if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.MainUIButton, name))
			return;

        if (name != "RestoreEnergyButton")
        {
            //副本加载的时候点界面上的按钮会报错
            NoviceGuide.Instance.CloseGuide();
        }

		if (name != "PVPButton" && name != "PVEButton")
		{
			UICityPanel.Instance.ClearChildPanel();
		}

		// For example, with 2 purchases made and a VIP limit of 5, the consumption entry for
		// purchase 3 gives cost = amount * sub_item_count. At the limit, players below VIP 9 are
		// offered a recharge, and others get a notice.
		if (name == "RestoreEnergyButton")
		{
			int buyEnergyTimes = PlayerSys.GetBuyEnergyTimes();
			int maxBuyEnergyTimes = Global.GetVIPValueByType(4);
			if (buyEnergyTimes < maxBuyEnergyTimes)
			{
				ConsumptionReference r = GlobalConfig.GetConsumptionReference(3, buyEnergyTimes + 1);
				int cost = r.amount * r.sub_item_count;
				string notice = string.Format(Global.GetSysNotice(500013), cost, 50);
                
				UINotice.Instance.BuyThings(notice, _OperateType.buyEnergy);
			}
			else
			{
				if (PlayerSys.GetVipLevel() < 9)
					UINotice.Instance.Recharge(Global.GetSysNotice(500018));
				else
					UINotice.Instance.ShowNotice(Global.GetSysNotice(500189));
			}
		}
        else if (name == "RestoreCoinsButton" || name == "RechargeButton")
        {
			// Once the first-deposit award has been taken, the regular recharge panel opens;
			// before that, the first-recharge panel opens.
			if (PlayerSys.IsGetFirstDepositAward())
			{
                UIManager.ShowPanel<RechargePanel>();
			}
			else
			{
                UIManager.ShowPanel<FirstRechargePanel>();
			}
        }
        else if (name == "RestoreGoldButton")	// 请求购买或者兌換金幣
        {
            UIManager.ShowPanel<ActivityPanel>(ActivityPanel.ActivityPanelType.Activity_BuyGold);
        }
        else if (name == "PlayerButton")
        {
            UIManager.ShowPanel<OptionPanel>();
        }
        else if (name == "HeroButton")
        {
            UIManager.ShowPanel<DragRolePanel>(true);
        }
        else if (name == "PackageButton")
        {
            UIManager.ShowPanel<DragPackagePanel>();
        }
        else if (name == "FuncButton")
        {
            BShowButton = !BShowButton;
            StartCoroutine(UICityPanel.Instance.ShowButtons(BShowButton));
        }
		else if (name == "RewardButton")
		{
			UIManager.ShowPanel<DragQuestPanel>(_QuestType.Everyday);
		} 
		else if(name == "TaskButton")
		{
			UIManager.ShowPanel<DragQuestPanel>(_QuestType.Main);
		}
		else if(name == "SigninButton")
		{
			UIManager.ShowPanel<ActivityPanel>();
		} 
		else if (name == "MailButton")
		{
			UIManager.ShowPanel<MailPanel>();
		}
		else if (name == "ChatButton")
		{
			if (NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.Chat, true))
			{
                UIManager.ShowPanel<ChatPanel>();
			}
		}
        else if (name == "ActivityButton")
        {
            UIManager.ShowPanel<DynamicActivityPanel>();
        }
        else if (name == "SevenDayGiftPanel")
        {
            UIManager.ShowPanel<SevenDayGiftPanel>();
        }
	}

	/// <summary>
	/// Reopens the panel for the window the player came from. Pillage and unlisted types open
	/// nothing, and the dungeon case returns early when no DungeonPanel instance exists.
	/// </summary>
	void RestoreLastPanel(bool bLevelUp)
	{
		switch (Global.gLastWindType)
		{
			case LastWindowType.Dungeon:
				int sectionID = Global.gSectionID;
				SectionReference section = GlobalConfig.GetSectionReference(sectionID);
				if (DungeonPanel.Instance == null)
					return;

                UIManager.ShowPanel<DungeonPanel>(section);
				break;
		
			case LastWindowType.Arena:
                UIManager.ShowPanel<ArenaPanel>();
				break;
			
			case LastWindowType.Pillage:
				break;
			
			case LastWindowType.Abysm:
                UIManager.ShowPanel<AbysmPanel>();
				break;

			case LastWindowType.FogForest:
                UIManager.ShowPanel<FogForestPanel>(false);
				break;

			case LastWindowType.Colosseum:
                UIManager.ShowPanel<ColosseumPanel>();
				break;

			case LastWindowType.Strongest:
                UIManager.ShowPanel<StrongestKingPanel>();
				break;
		}
	}

	public void ShowHeroDetailsPanel(int roleIndex)
	{
        // The leading bool tells HeroDetailsPanel whether the next argument is a role index (true)
        // or a RoleReference (false).
        UIManager.ShowPanel<HeroDetailsPanel>(true, roleIndex);
	}

	public void ShowHeroDetailsPanel(RoleReference reference)
	{
        UIManager.ShowPanel<HeroDetailsPanel>(false, reference);
	}

	public void ShowUpgradePanel(UpgradePanel._ShowType showType, int roleIndex, 
		object subParam, ClientRole OldRole_, bool BShow = false, ClientRoleFragment heroSoul = null)
	{
        UIManager.ShowPanel<UpgradePanel>(showType, roleIndex, subParam, OldRole_, BShow, heroSoul);
	}

	public void ShowEquipPackage()
	{
        UIManager.ShowPanel<DragPackagePanel>();
	}

	/// <summary>
	/// The guards run in order: intro playing, guide model lock, then CanClick_. Level objects open
	/// a dungeon or harvest; FuncBuilding objects go to ShowPanelByFuncId.
	/// </summary>
	public void OnMapModelClick(GameObject go)
	{

		//播CG时不能点地图
		if (PlayerSys.GetPlayCG())
			return;
	
		//Model没有点击的新手引导
		if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.ModelClick))
			return;
		
		if (!CanClick_)
			return;

		if (go.tag.Equals("Level") || go.tag.Equals("LockLevel"))
		{
			//Map没有点击的新手引导
			if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.MapClick))
				return;

			// The object name is both the section index for the current type and the title index.
			// For example, tapping "2" with type 0 looks up GetSectionReferenceByIndex(0, 2) and
			// UIStrongHoldList_[2].
			int name = int.Parse(go.name);
			//不同类型的场景有不同的章节引用
			SectionReference SelectedRefer_ = GlobalConfig.GetSectionReferenceByIndex(CurrentSectionType, name);
            if (SelectedRefer_ == null)
            {
                Debug.LogError("SectionReference not found:" + name + ", SectionType:" + CurrentSectionType);
                return;
            }

			if (!PlayerSys.IsSectionOpened(SelectedRefer_.id))
			{
				Global.Instance.SetSysNotice(100014);
				return;
			}

			// When the title is showing and resources can be received, the tap harvests instead of
			// opening the dungeon.
			if (UIStrongHoldList_[name].Root.gameObject.activeSelf
                && StrongHoldSys.CanReceive(SelectedRefer_.id))
			{
				StrongHoldSys.SendHarvestResource(name);
				return;
			}

			//关闭新手引导
			if (NoviceGuide.Instance != null)
				NoviceGuide.Instance.CloseGuide();
            UIManager.ShowPanel<DungeonPanel>(SelectedRefer_);
        }
        else if (go.tag.Equals("FuncBuilding"))
        {
            if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.OtherModel, go.name))
                return;

            ShowPanelByFuncId(int.Parse(go.name));
        }
	}

    /// <summary>
    /// During the abyss guide, only the abyss building responds. The guide is closed after any id
    /// that did not return early, unknown ids included.
    /// </summary>
    private void ShowPanelByFuncId(int id)
    {
		if (NoviceGuide.Instance.IsAbysm() && id != (int)FuncBuildType.E_Build_Abysm)
			return;

        switch ((FuncBuildType)id)
        {
            case FuncBuildType.E_Build_Store:
				if (!NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.Store, true))
					return;

                UIManager.ShowPanel<StorePanel>();
				Global.HadOpenShop = true;
                break;
            case FuncBuildType.E_Build_StrongestKing:
				if (!NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.KingOfTheWar, true))
					return;
                UIManager.ShowPanel<StrongestKingPanel>();
                break;
            case FuncBuildType.E_Build_Colosseum:
                UIManager.ShowPanel<ChoiceBetweenArenaAndColosseumPanel>();
                break;
            case FuncBuildType.E_Build_Abysm:
				if (!NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.Abyss, true))
					return;
                UIManager.ShowPanel<AbysmPanel>();
                break;
            case FuncBuildType.E_Build_FogForest:
				if (!NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.Forest, true))
					return;
                UIManager.ShowPanel<FogForestPanel>(true);
                break;
            case FuncBuildType.E_Build_Guild:
                Global.Instance.SetSysNotice(500351);
                break;
            case FuncBuildType.E_Build_Altar:
                UIManager.ShowPanel<AltarPanel>();
                break;
            default:
                break;
        }

        if (NoviceGuide.Instance != null)
            NoviceGuide.Instance.CloseGuide();
    }

	/// <summary>
	/// The section id is 1-based here: section 3 uses title and anchor index 2, and -1 does
	/// nothing. The effect is placed at the anchor with unit scale.
	/// </summary>
	public void PlayHarvestEffect(int sectionid, int amount)
	{
		if(sectionid == -1)
			return;

		UIStrongHoldList_[sectionid-1].SetActive(false);
		UIStrongHoldList_[sectionid-1].ShowAwardNum(amount);

		GameObject go = StrongHoldSys.PlayHarvestEffect(sectionid);
		go.transform.position = StrongHoldList_[sectionid-1].transform.position;

		go.transform.localScale = Vector3.one;
	}

}
