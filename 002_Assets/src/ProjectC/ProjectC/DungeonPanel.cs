/*
 * Drives the dungeon chapter screen: it shows one section's stages as map icons, switches between
 * normal and elite sections, and routes stage and stronghold clicks to info panels or battle
 * entry. OnAwake binds 15 stage slots plus a stronghold slot and caches the section lists. OnShow
 * picks the section and calls Refresh, which sorts the section's maps into lists, then places and
 * styles each slot from the player's map progress before updating the stronghold views. Refresh,
 * SetBossInformation and OnFightClick share NowStatus_ and AllStatus_, which hold the id of the
 * map the player should play next. StrongHoldOfTheSectionIsFinished must run before
 * SetStrongHoldIcon and OpenStrongHold, because it fills the Section field they read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using proto;
using UIElements;

public class DungeonPanel : UIPanelBehaviour {
    /// <summary>
    /// Stage slots are children named "0" to "14" under Monsterlist; the stronghold slot is the
    /// child named with this value, "15", which is why ClickId_ == 15 means the stronghold was last
    /// clicked.
    /// </summary>
    private const int MAX_NOT_STRONG_HOLD_STAGES = 15;
    private const int MAX_ELITE_STAGES = 5;
    /// <summary>
    /// Compared against MapReference.map_type to keep stronghold maps out of NotStrongHoldMaps and
    /// out of the should-play search.
    /// </summary>
    private const int MAP_TYPE_STRONG_HOLD = 14;
    /// <summary>
    /// Maps of this map_type get the box sprites and are entered directly by BattleSys.EnterMap
    /// instead of opening the monster info panel.
    /// </summary>
    private const int MAP_TYPE_STORE_BOX = 15;
    private GameObject Main_;
    private UIItem StrongHold_;
    private GarrisonInformation GarrisonInformation_;
    private MyselfHeroInvite MyselfHeroInvite_;
    /// <summary>
    /// Refresh fills AllMaps_ in config order and splits it three ways; the i-th normal slot pairs
    /// with the i-th entry of NotBossMaps and the i-th boss slot with the i-th entry of BossMaps.
    /// </summary>
    private List<MapReference> AllMaps_ = new List<MapReference>();
    private List<MapReference> NotStrongHoldMaps = new List<MapReference>();
    private List<MapReference> NotBossMaps = new List<MapReference>();    
    private List<MapReference> BossMaps = new List<MapReference>();
    /// <summary>
    /// Icon controllers for the five boss slots, built on the same child objects as BossMonster_,
    /// so index k in both lists is the same slot.
    /// </summary>
    private List<DragDungeonInfo> MonsterIcon_ = new List<DragDungeonInfo>();
    private List<UIBase> NormalMonster_ = new List<UIBase>();
    private List<UIBase> BossMonster_ = new List<UIBase>();
    private UILabel ChapterName_;
    private SectionReference Section_;
    
    private bool IsElite_;
    private GameObject Monsterlist_;
    private UIBase BtnClose_;
    private UIBase NormalStages_;
    private UIBase EliteStages_;
    private MapReference MapReference_ = new MapReference();
    private GameObject NormalBackground_;
    private UISprite NormalBackgroundImage_;
    private GameObject EliteBackground_;
    private UISprite EliteBackgroundImage_;
    /// <summary>
    /// Slot index of the last opened stage, -1 for none; OnShow keeps it only when it equals
    /// MAX_NOT_STRONG_HOLD_STAGES, so the stronghold view reopens after the panel is shown again.
    /// </summary>
    private int ClickId_;
    /// <summary>
    /// Section whose stronghold is shown; for an elite section it is the linked section, and
    /// StrongHoldOfTheSectionIsFinished sets it, while Section_ is the section on screen.
    /// </summary>
    private SectionReference Section;
    private bool BossStrongHoldIsOpen_;
    private bool IsFinished_;
    public Monsterinformation Monsterinformation_;
    private StrongHoldInformation StrongHoldInformation_;
    private GameObject Information_;
    /// <summary>
    /// Id of the current map found so far in a Refresh pass, or -1; Refresh resets it, and it picks
    /// the locked sprite for maps that come after the current one.
    /// </summary>
    private int NowStatus_;
    /// <summary>
    /// Id of the current playable map; OnFightClick uses it to ignore clicks on earlier non-boss
    /// maps. Only OnShow and Change reset it, so a value found by one Refresh can persist into the
    /// next.
    /// </summary>
    private int AllStatus_;
    public static DungeonPanel Instance { get; private set; }
    /// <summary>
    /// True when OnShow got a single argument; false when a target map was also passed, and then
    /// Refresh points an arrow at that map.
    /// </summary>
    private bool NormalEnter_;
    private MapReference MapRef_;
    public SectionReference SectionRef_;
    private UIBase LeftButton_;
    private UIBase RightButton_;
    private SectionReference EnterSection_;
    private List<SectionReference> NormalSectionList_;
    private List<SectionReference> EliteSectionList_;
    /// <summary>
    /// Set by GetShouldPlaySectionIndex when a finished elite map unlocks a map the player has not
    /// reached yet; it changes how elite boss slots are shown and clicked.
    /// </summary>
    private bool EliteIsFinish_;
    private GameObject Canplay_;
    /// <summary>
    /// Finds the UI nodes, wires click handlers and sorts the 15 stage slots. Every third slot ((i
    /// + 1) % 3 == 0) is a boss slot: 2, 5, 8, 11 and 14 are boss slots, and the other ten are
    /// normal slots.
    /// </summary>
    protected override void OnAwake() {        
        Instance = this;

        Transform tran = EventReceiver_.transform;
        Main_ = tran.FindChild("Main").gameObject;
        GarrisonInformation_ = Main_.transform.FindChild("GarrisonShow").gameObject.AddComponent<GarrisonInformation>();
        ChapterName_ = Main_.transform.FindChild("Titletext").GetComponent<UILabel>();
        Monsterlist_ = Main_.transform.FindChild("Monsterlist").gameObject;
        StrongHold_ = new UIElements.UIItem(Monsterlist_.transform.FindChild("15"));
        Canplay_ = Monsterlist_.transform.FindChild("15/CanPlay").gameObject;
        NormalBackground_ = Main_.transform.FindChild("Background").gameObject;
        NormalBackgroundImage_ = NormalBackground_.transform.FindChild("Scene").GetComponent<UISprite>();
        EliteBackground_ = Main_.transform.FindChild("EliteBackground").gameObject;
        EliteBackgroundImage_ = EliteBackground_.transform.FindChild("Scene").GetComponent<UISprite>();
        NormalStages_ = new UIBase(Main_.transform.FindChild("NormalStages"));
        EliteStages_ = new UIBase(Main_.transform.FindChild("EliteStages"));
        NormalStages_.SetClickTrigger(Enter);
        EliteStages_.SetClickTrigger(Enter);
        LeftButton_ = new UIBase(Main_.transform.FindChild("LeftButton"));
        LeftButton_.SetClickTrigger(OnExchangeClick);
        RightButton_ = new UIBase(Main_.transform.FindChild("RightButton"));
        RightButton_.SetClickTrigger(OnExchangeClick);
        IsElite_ = false;
        Information_ = Main_.transform.FindChild("Information").gameObject;
        Monsterinformation_ = Information_.transform.FindChild("Monsterinformation").gameObject.AddComponent<Monsterinformation>();
        StrongHoldInformation_ = Information_.transform.FindChild("StrongHoldInformation").gameObject.AddComponent<StrongHoldInformation>();
        MyselfHeroInvite_ = new MyselfHeroInvite(Main_.transform.FindChild("MyselfHeroInvite"));
        BtnClose_ = new UIBase(Main_.transform.FindChild("Close"));
        BtnClose_.SetClickTrigger(OnBtnClick);
        ClickId_ = -1;
        NormalSectionList_ = GlobalConfig.GetSectionReferenceByType((int)SectionReference.Type.SECTION_NORMAL);
        EliteSectionList_ = GlobalConfig.GetSectionReferenceByType((int)SectionReference.Type.SECTION_ELITE);
        int NormalNumber = 0;
        int BossNumber = 0;
        // Slot i is looked up by the child name i, so the Monsterlist children must be named with
        // plain numbers.
        for(int i = 0; i < MAX_NOT_STRONG_HOLD_STAGES; i++) {
            UIBase dragScrollViewTrigger = new UIBase(Monsterlist_.transform.FindChild(i.ToString()));
            dragScrollViewTrigger.SetClickTrigger(OnClick);
            if ((i + 1) % 3 != 0) {
                NormalMonster_.Add(dragScrollViewTrigger);
                NormalNumber++;
            } else {
                BossMonster_.Add(dragScrollViewTrigger);
                BossNumber++;
            }
        }
        // (i + 1) * 3 - 1 maps icon 0..4 to child 2, 5, 8, 11, 14, the same objects as
        // BossMonster_; for i = 3 the child is "11".
        for(int i = 0; i < MAX_ELITE_STAGES; i++) {
            MonsterIcon_.Add(new DragDungeonInfo(Monsterlist_.transform.FindChild(((i + 1) * 3 - 1).ToString())));
        }
        NowStatus_ = -1;
        AllStatus_ = -1;
        NormalBackground_.SetActive(true);
        EliteBackground_.SetActive(false);
        Main_.SetActive(true);
        GarrisonInformation_.SetActive(false);
        MyselfHeroInvite_.SetActive(false);
        Monsterinformation_.SetActive(false);
        StrongHoldInformation_.SetActive(false);
    }

    /// <summary>
    /// Runs novice guide checks once the open animation ends: for the monster info panel when it is
    /// visible, otherwise for the stronghold boss or for this panel.
    /// </summary>
    protected override void OnActiveAnimationFinished() {
        if(Monsterinformation_.gameObject.activeSelf) {
            NoviceGuide.Instance.CheckNoviceGuide("Open", NoviceGuideDef.NoviceGuideTarget.MonsterinfomationPanel);
        } else {
            // The guide check is the last operand, so it only runs when the stronghold is visible,
            // finished and open; a true result skips the panel guide.
            if (StrongHold_.GetActiveSelf() && IsFinished_ && BossStrongHoldIsOpen_ && NoviceGuide.Instance.CheckNoviceGuide("Check", NoviceGuideDef.NoviceGuideTarget.StrongHoldBoss)) {
                return;
            }
            if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon11)) {
                if (Section_.section_index == 1) {
                    NoviceGuide.Instance.CheckNoviceGuide("Open", this.gameObject.name);
                }
            } else {
                NoviceGuide.Instance.CheckNoviceGuide("Open", this.gameObject.name);
            }
        }
    }

    /// <summary>
    /// args[0] is the section to show, or null to keep the current one; an optional args[1] is a
    /// target map that Refresh marks with an arrow.
    /// </summary>
    protected override void OnShow(params object[] args) {
        SectionRef_ = (SectionReference)args[0];
        NormalEnter_ = args.Length > 1 ? false : true;
        MapRef_ = args.Length > 1 ? (MapReference)args[1] : null;
        AllStatus_ = -1;
        // Leaving ClickId_ at the stronghold value keeps the stronghold choice across shows, and
        // OpenStrongHold runs again once Refresh has recomputed IsFinished_ and Section.
        if (ClickId_ != MAX_NOT_STRONG_HOLD_STAGES) {
            ClickId_ = -1;
            Monsterinformation_.SetActive(false);
        }
        if (SectionRef_ == null) {
            Refresh();
        } else {
            ShowSection(SectionRef_);
        }
        if (ClickId_ == MAX_NOT_STRONG_HOLD_STAGES) {
            OpenStrongHold();            
        }
    }

    /// <summary>
    /// Moves to the neighbouring section by id, minus one for the left button and plus one for the
    /// right button. This relies on section ids of one type being consecutive.
    /// </summary>
    private void OnExchangeClick() {
        if(NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.DungeonExchange)) {
            return;
        }
        if(Section_ == null) {
            return;
        }
        string gameObjectName = UIEventTrigger.current.gameObject.name;
        if(gameObjectName == "LeftButton") {
            Section_ = GlobalConfig.GetSectionReference(Section_.id - 1);
            ClickId_ = -1;
            Refresh();
        } else if(gameObjectName == "RightButton") {
            // During the main quest guide only the left button works.
            if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.MainQuest)) { return; }
            Section_ = GlobalConfig.GetSectionReference(Section_.id + 1);
            ClickId_ = -1;
            Refresh();            
        }
    }

    private void ShowSection(SectionReference sr) {
        Section_ = sr;
        if(NormalEnter_ && (EnterSection_ == null) && (MapRef_ != null)) {
            EnterSection_ = sr;
        }
        // The elite flag follows the section type, so the tabs and backgrounds set in Refresh
        // match the section shown.
        IsElite_ = Section_.s_type == (int)SectionReference.Type.SECTION_ELITE;
        Refresh();
    }

    public SectionReference GetNowSection() {
        return Section_;
    }

    /// <summary>
    /// Only acts while a novice guide runs, so arrows set by Refresh stay visible outside the
    /// guide.
    /// </summary>
    public void HideAllArrows() {
        if(!NoviceGuide.Instance.IsInGuide()) {
            return;
        }
        for (int i = 0; i < MAX_NOT_STRONG_HOLD_STAGES; i++) {
            Monsterlist_.transform.FindChild(i + "/Arrows").gameObject.SetActive(false);
        }
    }

    private void SetStagesBackground() {
        // The selected tab gets "button_8" and the other one gets "button_7".
        NormalStages_.SetSprite(IsElite_ ? "button_8" : "button_7");
        EliteStages_.SetSprite(IsElite_ ? "button_7" : "button_8");
        EliteBackground_.SetActive(IsElite_);
        NormalBackground_.SetActive(!IsElite_);
        Global.SetSprite(IsElite_ ? EliteBackgroundImage_ : NormalBackgroundImage_, Section_.spritefile);
    }

    /// <summary>
    /// Places slots in config order, putting non-boss maps on normal slots and boss maps on boss
    /// slots at their ui_posx and ui_posy, then hides unused normal slots up to 10.
    /// </summary>
    private void SetMonsterPosition() {
        int normal = 0;
        int boss = 0;
        for (int i = 0; i < NotStrongHoldMaps.Count; i++) {
            if (!NotStrongHoldMaps[i].boss) {
                NormalMonster_[normal].SetLocalPosition(new Vector3(NotStrongHoldMaps[i].ui_posx, NotStrongHoldMaps[i].ui_posy, 0));
                normal++;
            } else {
                BossMonster_[boss].SetLocalPosition(new Vector3(NotStrongHoldMaps[i].ui_posx, NotStrongHoldMaps[i].ui_posy, 0));
                boss++;
            }
        }
        for (int i = normal; i < 10; i++) {
            NormalMonster_[i].SetActive(false);
        }
        for(int i = normal; i < MAX_ELITE_STAGES; i++) {
            BossMonster_[i].SetActive(false);
        }
        // The stronghold slot is only positioned when the section has a boss stronghold, using
        // that stronghold map's coordinates.
        if (Section_.sh_boss) {
            MapReference mr = StrongHoldSys.GetBossStrongHoldMapRef(Section_.id);
            StrongHold_.SetLocalPosition(new Vector3(mr.ui_posx, mr.ui_posy, 0));
        }
    }

    /// <summary>
    /// Rebuilds the whole screen for Section_. The map lists must be filled before
    /// SetMonsterPosition and the slot loop, and CanEnterEliteSection must run before
    /// SetBossInformation, because it sets EliteIsFinish_ through GetShouldPlaySectionIndex.
    /// </summary>
    private void Refresh() {
        ChapterName_.text = Section_.name;
        GarrisonInformation_.gameObject.SetActive(false);
        SetStagesBackground();
        NowStatus_ = -1;
        AllMaps_.Clear();
        AllMaps_.AddRange(GlobalConfig.GetMapReferencesBySectionId(Section_.id));
        NotStrongHoldMaps.Clear();
        NotBossMaps.Clear();
        BossMaps.Clear();
        foreach(MapReference mr in AllMaps_) {
            if ((mr.map_type != MAP_TYPE_STRONG_HOLD)) {
                NotStrongHoldMaps.Add(mr);
            }
            if (!mr.boss) {
                NotBossMaps.Add(mr);
            } else if (mr.boss) {
                BossMaps.Add(mr);
            }
        }
        // Cleared here so only the GetShouldPlaySectionIndex call below can set it for this pass.
        EliteIsFinish_ = false;
        if(CanEnterEliteSection()) {
            NormalStages_.SetActive(true);
            EliteStages_.SetActive(true);
        } else {
            NormalStages_.SetActive(false);
            EliteStages_.SetActive(false);
        }
        // The right button is hidden on the section the player should play, so they cannot page
        // past their progress.
        RightButton_.SetActive(Section_.section_index != GetShouldPlaySectionIndex(IsElite_));
        LeftButton_.SetActive(Section_.section_index != 0);
        SetMonsterPosition();
        if (!IsElite_) {
            int normalNumber = 0;
            int bossNumber = 0;            
            // For a normal section each map takes the next normal or boss slot. A map with no
            // MapInfo shows an open sprite until the current map is found and a locked sprite
            // after it. An opened non-boss map becomes the current map. Everything else, boss maps
            // included, goes to SetBossInformation.
            for (int i = 0; i < NotStrongHoldMaps.Count; i++) {
                MapReference mapReference = NotStrongHoldMaps[i];
                MapInfo mapInfo = PlayerSys.GetMap(mapReference.id);
                // NowStatus_ can also be set inside SetBossInformation, so a boss slot that is
                // current earlier in the list makes the later unreached maps show locked.
                if (mapInfo == null && !mapReference.boss && NowStatus_ != -1) {
                    SetNotBossInformation(normalNumber, false, mapReference.map_type == MAP_TYPE_STORE_BOX ? "icon_bx_close" : "icon_gk_2");
                    normalNumber++;
                } else if (mapInfo == null && !mapReference.boss && NowStatus_ == -1) {
                    SetNotBossInformation(normalNumber, false, mapReference.map_type == MAP_TYPE_STORE_BOX ? "icon_bx_open" : "icon_gk_3");
                    normalNumber++;
                } else if (PlayerSys.IsMapOpened(mapReference.id) && !mapReference.boss) {                    
                    SetNotBossInformation(normalNumber, NormalEnter_, (mapReference.map_type == MAP_TYPE_STORE_BOX) ? "icon_bx_close" : "icon_gk_1");
                    NowStatus_ = mapReference.id;
                    AllStatus_ = mapReference.id;
                    normalNumber++;
                } else {
                    SetBossInformation(bossNumber, mapReference, mapInfo);
                    bossNumber++;
                }
            }
            for(int i = normalNumber; i < (NormalMonster_.Count); i++) {
                NormalMonster_[i].SetActive(false);
            }
            for(int i = bossNumber; i < (BossMonster_.Count); i++) {
                BossMonster_[i].SetActive(false);
            }            
        } else if(IsElite_) {
            foreach(UIBase uiBase in NormalMonster_) {
                uiBase.SetActive(false);
            }
            // In an elite section the boss slots are filled from the section's maps in order and
            // the normal slots are all hidden.
            for(int i = 0; i < (BossMonster_.Count); i++) {
                MapReference mapReference = NotStrongHoldMaps[i];
                MapInfo mapInfo = PlayerSys.GetMap(mapReference.id);
                SetBossInformation(i, mapReference, mapInfo);               
            }
            for (int i = (BossMonster_.Count); i < MAX_ELITE_STAGES; i++) {
                BossMonster_[i].SetActive(false);
            }
        }
        // Arrow for the target map passed to OnShow, shown only when the same section and type are
        // on screen. The slot is found by the map's position in NotBossMaps or BossMaps.
        if(!NormalEnter_) {
            if(!IsElite_ && (SectionRef_.s_type == (int)SectionReference.Type.SECTION_NORMAL) &&
                (Section_.id == SectionRef_.id)) {
                GameObject gameObject = null;
                for (int i = 0; i < NotBossMaps.Count; i++) {
                    if(NotBossMaps[i].id == MapRef_.id) {
                        gameObject = NormalMonster_[i].Root;
                    }                    
                }
                for(int i = 0; i < BossMaps.Count; i++) {
                    if(BossMaps[i].id == MapRef_.id) {
                        gameObject = BossMonster_[i].Root;
                    }
                }
                if(gameObject != null) {
                    gameObject.transform.FindChild("Arrows").gameObject.SetActive(true);
                }
            } else if(IsElite_ && (SectionRef_.s_type == (int)SectionReference.Type.SECTION_ELITE) &&
                (Section_.id == SectionRef_.id)) {
                 GameObject gameObject = null;
                 for (int i = 0; i < BossMaps.Count; i++) {
                     if (BossMaps[i].id == MapRef_.id) {
                         // For elite maps the child name comes from the map's own index: an index
                         // of 2 gives child "8".
                         gameObject = Monsterlist_.transform.FindChild(((BossMaps[i].index + 1) * 3 - 1).ToString()).gameObject;
                     }
                 }
                 if (gameObject != null) {
                     gameObject.transform.FindChild("Arrows").gameObject.SetActive(true);
                 }
            }            
        }
        // Computed before SetStrongHoldIcon, which reads both IsFinished_ and the Section field
        // set here.
        IsFinished_ = StrongHoldOfTheSectionIsFinished(Section_);
        if (Section_.s_type == (int)(SectionReference.Type.SECTION_NORMAL) || Section_.s_type == (int)(SectionReference.Type.SECTION_ELITE)) {
            if (Section_.sh_boss) {
                StrongHold_.SetActive(true);
                SetStrongHoldIcon();
            } else {
                StrongHold_.SetActive(false);
            }
        } else {
            StrongHold_.SetActive(false);
        }
        SetStrongHoldInformation();
        HideAllArrows();
        // During this guide the guide is shown only on the section with index 1 and hidden
        // elsewhere.
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon11)) {
            if (Section_.section_index == 1) {
                NoviceGuide.Instance.CheckNoviceGuide("Open", this.gameObject.name);
            } else {
                NoviceGuide.Instance.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// When s_type is 3 the linked section's stronghold data is shown. The information view is then
    /// refreshed every second by a coroutine.
    /// </summary>
    private void SetStrongHoldInformation() {
        SectionReference section;
        if(Section_.s_type == 3) {
            section = GlobalConfig.GetSectionReference(Section_.linksection);
        } else {
            section = Section_;
        }
        StrongHoldInformation_.SetActive(true);
        if(StrongHoldInformation_.gameObject.activeSelf) {
            StrongHoldInformation_.ExchangeSection(section);
            StartCoroutine(RefreshStrongHoldInformation());
        } else {
            StopCoroutine(RefreshStrongHoldInformation());
        }
    }

    /// <summary>
    /// CanPlay is shown only when the stronghold is finished and open and its status has no roles
    /// in it. OnClick is attached to the stronghold slot each time.
    /// </summary>
    private void SetStrongHoldIcon() {
        Canplay_.SetActive(false);
        BossStrongHoldIsOpen_ = StrongHoldSys.BossStrongHoldIsOpen(Section);
        if (IsFinished_ && BossStrongHoldIsOpen_ && StrongHoldSys.GetBossStrongHoldStatus(Section.id) != null && StrongHoldSys.GetBossStrongHoldStatus(Section.id).roles_size() == 0) {
            Canplay_.SetActive(true);
        }        
        StrongHold_.SetClickTrigger(OnClick);
    }

    /// <summary>
    /// Fills boss slot index from the map's state and passes flags to the icon. If the map is
    /// opened and unfinished it becomes the current map, and so does a locked map on the wait-open
    /// list when no current map has been found yet.
    /// </summary>
    private void SetBossInformation(int index, MapReference mr, MapInfo mapInfo) {
        BossMonster_[index].SetActive(true);
        if (mr.boss && !PlayerSys.IsMapOpened(mr.id)) {
            // For an elite section past its progress, the first slot gets a false fourth flag and
            // the others get true, whatever the player level.
            if(EliteIsFinish_ && IsElite_) {
                if(index == 0) {
                    MonsterIcon_[index].SetAllInformation(mr, false, false, false, null);
                } else {
                    MonsterIcon_[index].SetAllInformation(mr, false, false, true, null);
                }
            }else if(index == 0 && PlayerSys.GetLevel() < mr.level) {
                MonsterIcon_[index].SetAllInformation(mr, false, false, false, null);
            } else if(index == 0 && PlayerSys.GetLevel() >= mr.level) {
                MonsterIcon_[index].SetAllInformation(mr, false, false, true, null);
            } else if (index != 0 && PlayerSys.GetLevel() >= mr.level) {
                MonsterIcon_[index].SetAllInformation(mr, false, false, true, null);
            } else if (index != 0 && PlayerSys.GetLevel() < mr.level) {
                // A locked later slot whose id is in PlayerSys.GetWaitOpenMaps() becomes the
                // current map, but only if no earlier map already claimed AllStatus_.
                bool waitOpen = false;
                List<WaitOpenMap> p = PlayerSys.GetWaitOpenMaps();
                for (int i = 0; i < p.Count; i++) {
                    if (p[i].mapid == mr.id) {
                        waitOpen = true;
                    }
                }
                if (waitOpen && AllStatus_ ==-1) {
                    MonsterIcon_[index].SetAllInformation(mr, false, false, true, null);
                    NowStatus_ = mr.id;
                    AllStatus_ = mr.id;
                } else {
                    MonsterIcon_[index].SetAllInformation(mr, false, false, true, null);
                }
            }
            
        } else if (mr.boss && PlayerSys.IsMapOpened(mr.id) && mapInfo != null && mapInfo.Finished) {
            MonsterIcon_[index].SetAllInformation(mr, true, false, false, mapInfo);
        } else if (mr.boss && PlayerSys.IsMapOpened(mr.id) && mapInfo != null && !mapInfo.Finished) {
            MonsterIcon_[index].SetAllInformation(mr, false, NormalEnter_, false, null);
            NowStatus_ = mr.id;            
            AllStatus_ = mr.id;
        }
    }

    /// <summary>
    /// The slot's own UISprite takes the icon and its Arrows child takes the arrow state. With
    /// active false the slot is hidden and nothing else changes.
    /// </summary>
    private void SetNotBossInformation(int index, bool arrowsActive, string spriteName, bool active = true) {
        if (!active) {
            NormalMonster_[index].SetActive(false);
        } else {
            NormalMonster_[index].SetActive(true);
            UISprite iconSprite = NormalMonster_[index].RootTransform.GetComponent<UISprite>();
            NormalMonster_[index].RootTransform.FindChild("Arrows").gameObject.SetActive(arrowsActive);
            Global.SetSprite(iconSprite, spriteName);
        }
    }

    protected override void OnReShow() {
    }
    
    /// <summary>
    /// Handles the normal and elite tab buttons, which UIEventTrigger.current tells apart by name.
    /// Each path is gated by the novice guide checks.
    /// </summary>
    private void Enter() {
        if(Section_ == null) {
            return;
        }
        if(NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.DungeonChangeStage)) {
            return;
        }
        string gameObjectName = UIEventTrigger.current.gameObject.name;        
        if(gameObjectName == "NormalStages") {
            if(NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.DungeonNormalStage)) {
                return;
            }
            if(IsElite_) {
                Change((int)(SectionReference.Type.SECTION_NORMAL));
                NoviceGuide.Instance.CheckNoviceGuide("Open", NoviceGuideDef.NoviceGuideTarget.DungeonPanel);
            }
        } else if(gameObjectName == "EliteStages") {
            if(NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.DungeonEliteStage)) {
                return;
            }
            if(!IsElite_) {
                // IsElite_ is set before the check and put back if elite cannot be entered, so a
                // refused switch leaves the state as it was.
                IsElite_ = true;
                if(CanEnterEliteSection()) {
                    Change((int)(SectionReference.Type.SECTION_ELITE));
                    NoviceGuide.Instance.CheckNoviceGuide("Click", NoviceGuideDef.NoviceGuideTarget.StagesButton);
                } else {
                    IsElite_ = false;
                    Global.Instance.SetNotice(Global.GetSysNotice((int)(NoticeType.SECTION_NO_FINISHED)));
                }
            } else {
                NoviceGuide.Instance.CheckNoviceGuide("Click", NoviceGuideDef.NoviceGuideTarget.StagesButton);
            }
        }     
    }

    /// <summary>
    /// Switches type at the same section_index. Normal returns to EnterSection_ when one is set;
    /// elite falls back to the section the player should play if the matching one is not opened
    /// yet.
    /// </summary>
    private void Change(int sectionType) {        
        UICityManager.CurrentSectionType = sectionType;
        NormalBackground_.SetActive(sectionType == (int)SectionReference.Type.SECTION_NORMAL);
        EliteBackground_.SetActive(sectionType == (int)SectionReference.Type.SECTION_ELITE);        
        AllStatus_ = -1;
        IsElite_ = sectionType == (int)SectionReference.Type.SECTION_ELITE ? true : false;
        ClickId_ = -1;
        Monsterinformation_.SetActive(false);
        SectionReference sectionReference = GlobalConfig.GetSectionReferenceByIndex(sectionType, Section_.section_index);
        if (sectionType == (int)SectionReference.Type.SECTION_NORMAL) {
            if(EnterSection_ == null) {
                Section_ = sectionReference;
            } else {
                Section_ = EnterSection_;
            }
        } else if (PlayerSys.IsSectionOpened(sectionReference.id)) {
            Section_ = sectionReference;
        } else {
            Section_ = GlobalConfig.GetSectionReferenceByIndex(sectionType, GetShouldPlaySectionIndex(IsElite_));
        }
        Refresh();
    }

    /// <summary>
    /// Returns the section_index the player should be on, or -1. A break only leaves the inner map
    /// loop, so later sections in the list can overwrite the result, and the last match wins.
    /// </summary>
    private int GetShouldPlaySectionIndex(bool isElite) {
        int shouldPlaySectionIndex = -1;
                
        if(isElite) {
            foreach(SectionReference sectionRef in EliteSectionList_) {
                MapReference[] maps = GlobalConfig.GetMapReferencesBySectionId(sectionRef.id);
                foreach (MapReference mapRef in maps) {
                    MapInfo mapInfo = PlayerSys.GetMap(mapRef.id);
                    if (mapInfo != null && mapInfo.Finished) {
                        // A finished map with open_map_id 0 marks its own section. Otherwise, if
                        // the unlocked map has no MapInfo yet, its section is chosen and
                        // EliteIsFinish_ is set.
                        if(mapRef.open_map_id == 0) {
                            shouldPlaySectionIndex = GlobalConfig.GetSectionReference(mapRef.section).section_index;
                            break;
                        } else {
                            MapInfo mi = PlayerSys.GetMap(mapRef.open_map_id);
                            if(mi != null) {
                                continue;
                            } else {
                                EliteIsFinish_ = true;
                                shouldPlaySectionIndex = GlobalConfig.GetSectionReference(GlobalConfig.GetMapReference(mapRef.open_map_id).section).section_index;
                                break;
                            }
                        }
                    } else if (mapInfo != null && !mapInfo.Finished) {
                        shouldPlaySectionIndex = GlobalConfig.GetSectionReference(mapRef.section).section_index;
                        break;
                    }
                }
            }
        } else {
            foreach (SectionReference sec in NormalSectionList_) {
                MapReference[] maps = GlobalConfig.GetMapReferencesBySectionId(sec.id);
                foreach (MapReference mapRef in maps) {
                    MapInfo mapInfo = PlayerSys.GetMap(mapRef.id);
                    if (mapInfo == null) {
                        continue;
                    }
                    // For normal sections, the last opened, unfinished, non-stronghold map
                    // decides.
                    if (PlayerSys.IsMapOpened(mapRef.id) && !mapInfo.Finished && (mapInfo.Reference.map_type != MAP_TYPE_STRONG_HOLD)) {
                        shouldPlaySectionIndex = GlobalConfig.GetSectionReference(mapRef.section).section_index;
                    }
                }
            }
        }
        
        // With nothing found, the last wait-open map with a nonzero id gives the section.
        if(shouldPlaySectionIndex == -1) {
            List<WaitOpenMap> w = PlayerSys.GetWaitOpenMaps();
            foreach (WaitOpenMap waitOpenMap in w) {
                if (waitOpenMap.mapid != 0) {
                    shouldPlaySectionIndex = GlobalConfig.GetSectionReference(GlobalConfig.GetMapReference(waitOpenMap.mapid).section).section_index;
                }
            }
        }
        return shouldPlaySectionIndex;
    }

    /// <summary>
    /// Elite needs the first section finished and a should-play elite section. The call can also
    /// set EliteIsFinish_ as a side effect.
    /// </summary>
    private bool CanEnterEliteSection() {
        if (PlayerSys.FirstSectionIsFinished() && GetShouldPlaySectionIndex(true) != -1) {
            return true;
        } 
        return false;        
    }

    /// <summary>
    /// A section counts as finished when its last non-stronghold map, in config order, has a
    /// finished MapInfo.
    /// </summary>
    private bool Finish() {
        bool finish = false;
        MapReference mr = NotStrongHoldMaps[NotStrongHoldMaps.Count - 1];
        MapInfo mapInfo = PlayerSys.GetMap(mr.id);
        if(mapInfo != null && mapInfo.Finished) {
            finish = true;
        }
        return finish;
    }

    /// <summary>
    /// Sets the Section field as a side effect: the section itself when normal, its linked section
    /// when elite, and unchanged for other types, which return false.
    /// </summary>
    private bool StrongHoldOfTheSectionIsFinished(SectionReference section) {
        int id = section.id;
        SectionReference sec = GlobalConfig.GetSectionReference(id);
        if (sec.s_type == (int)(SectionReference.Type.SECTION_NORMAL)) {
            Section = section;
            return Finish();
        } else if (sec.s_type == (int)(SectionReference.Type.SECTION_ELITE)) {
            // For elite, the finish check uses the last map of the linked section, not of the
            // elite section.
            Section = GlobalConfig.GetSectionReference(GlobalConfig.GetSectionReference(sec.id).linksection);
            MapReference[] ms = GlobalConfig.GetMapReferencesBySectionId(Section.id);
            MapReference mr = GlobalConfig.GetMapReference(ms[ms.Length - 1].id);
            MapInfo mapInfo = PlayerSys.GetMap(mr.id);
            if(mapInfo != null && mapInfo.Finished) {
                return true;
            }
            return false;            
        }
        return false;
    }

    /// <summary>
    /// Resets the type, click and elite state so the next open starts on normal stages.
    /// </summary>
    private void OnBtnClick() {
        if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.DungeonCloseClick)) {
            return;
        }
        UIManager.ClosePanel<DungeonPanel>(true);
        UICityManager.CurrentSectionType = 0;
        ClickId_ = -1;
        IsElite_ = false;
        EnterSection_ = null;
    }
    
    /// <summary>
    /// Sends a click to the stronghold or to a stage. The stage is found by checking which slot
    /// raised the event, and the slot's child name is passed on as its index.
    /// </summary>
    private void OnClick() {        
        if(NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.DungeonMapClick)) {
            return;
        }        
        MapInfo mapInfo = null;
        if (StrongHold_.IsCurrentEventTrigger()) {
            if(!IsFinished_) {
                Global.Instance.SetNotice(Global.GetSysNotice((int)(NoticeType.SECTION_NO_FINISHED)));
                return;
            } else {
                OpenStrongHold();
                // The stronghold child is named "15", so ClickId_ becomes
                // MAX_NOT_STRONG_HOLD_STAGES, which OnShow checks.
                ClickId_ = int.Parse(UIEventTrigger.current.gameObject.name);
                return;
            }            
        } 
        if (!IsElite_) {
            if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EliteDungeon)) { return; }          
            for(int i = 0; i < NormalMonster_.Count; i++) {
                if(NormalMonster_[i].IsCurrentEventTrigger()) {
                    MapReference_ = NotBossMaps[i];                    
                    mapInfo = PlayerSys.GetMap(MapReference_.id);
                }           
            }
            for (int i = 0; i < BossMonster_.Count; i++) {
                if (BossMonster_[i].IsCurrentEventTrigger()) {
                    MapReference_ = BossMaps[i];
                    mapInfo = PlayerSys.GetMap(MapReference_.id);
                }                
            }            
            // While the guide points at a slot under Monsterlist, the path suffix after the prefix
            // is the slot name, and clicks on any other slot are ignored. For example, a target
            // ending in "/4" only accepts slot "4".
            if(NoviceGuide.Instance.IsInGuide()) {
                GuideInfo info = NoviceGuide.Instance.GetNowInfo();
                if(info != null && info.ArrowTarget.Contains("DungeonPanel/EventReceiver/Main/Monsterlist/")) {
                    string s = info.ArrowTarget.Replace("DungeonPanel/EventReceiver/Main/Monsterlist/", string.Empty);                 
                    if(s.Length > 0) {                        
                        int i = int.Parse(s);                        
                        if(int.Parse(UIEventTrigger.current.gameObject.name) != i) {                            
                            return; 
                        }
                    } 
                }
            }
            OnFightClick(MapReference_, mapInfo, int.Parse(UIEventTrigger.current.gameObject.name));
        } else if(IsElite_) {
            // In elite mode the slot index is passed as is, and OnFightClick uses it to detect the
            // first slot.
            for (int i = 0; i < BossMonster_.Count; i++) {
                if (BossMonster_[i].IsCurrentEventTrigger()) {
                    MapReference_ = AllMaps_[i];                    
                    mapInfo = PlayerSys.GetMap(MapReference_.id);
                    OnFightClick(MapReference_, mapInfo, i);
                }    
            }
        }                                                                                                                                                                                                    
    }

    /// <summary>
    /// A closed stronghold shows a notice with its required level. A stronghold with roles opens
    /// the garrison view and its one-second refresh. Otherwise the invite view opens for Section.
    /// </summary>
    public void OpenStrongHold() {
        if (!BossStrongHoldIsOpen_) {
            int level = StrongHoldSys.GetBossStrongHoldMapRef(Section_.id).level;
            Global.Instance.SetNotice(string.Format(Global.GetSysNotice((int)NoticeType.BOSS_HOLD_NOT_OPEN), level));
            return;
        } else if (StrongHoldSys.GetBossStrongHoldStatus(Section_.id) != null && StrongHoldSys.GetBossStrongHoldStatus(Section_.id).roles_size() != 0) {
            GarrisonInformation_.SetActive(true);
            MyselfHeroInvite_.SetActive(false);            
            GarrisonInformation_.GarrisonInformationChanged(Section);
            StartCoroutine(RefreshGarrisonInformation());
        } else if (StrongHoldSys.GetBossStrongHoldStatus(Section_.id) == null || StrongHoldSys.GetBossStrongHoldStatus(Section_.id).roles_size() == 0) {            
            GarrisonInformation_.SetActive(false);
            MyselfHeroInvite_.SetActive(true);
            MyselfHeroInvite_.SetInformation(Section);
            NoviceGuide.Instance.CheckNoviceGuide("Open", NoviceGuideDef.NoviceGuideTarget.StrongHoldBoss);
        }        
    }

    /// <summary>
    /// do-while updates at least once, then once a second until the reward for Section can be
    /// received.
    /// </summary>
    private IEnumerator RefreshStrongHoldInformation() {
        do {
            StrongHoldInformation_.SetStrongHoldInformation(IsFinished_);
            yield return new WaitForSeconds(1);            
        } while (!StrongHoldSys.CanReceive(Section.id));
    }

    /// <summary>
    /// Stops when the reward can be received or when the garrison view is hidden.
    /// </summary>
    private IEnumerator RefreshGarrisonInformation() {
        while(!StrongHoldSys.CanReceive(Section.id) && GarrisonInformation_.gameObject.activeSelf) {
            GarrisonInformation_.SetGarrisonInformation();
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Non-boss clicks need a current map and are ignored below it. For example, with AllStatus_ =
    /// 1005, map 1003 is ignored, and so is an unplayed 1006 with no MapInfo.
    /// </summary>
    private void OnFightClick(MapReference mr, MapInfo mapInfo, int index) {
        if (!mr.boss) {            
            if (AllStatus_ == -1 || mr.id < AllStatus_) {                
                return;
            }             
        }                         
        if (AllStatus_ != -1 && mapInfo == null && !mr.boss && mr.id > AllStatus_) {                        
            return;
        }        
        if (PlayerSys.IsMapOpened(mr.id) && !mr.boss) {
            ClickId_ = index; 
            // Box maps go straight into battle; other maps open the monster info panel.
            if(mr.map_type == MAP_TYPE_STORE_BOX) {
                BattleSys.EnterMap(mr.id);
            } else {
                Monsterinformation_.SetInformation(mr);
            }                               
        } else if (mr.boss && PlayerSys.IsMapOpened(mr.id)) {
            ClickId_ = index;
            Monsterinformation_.SetInformation(mr);
        } else if (mr.boss && !PlayerSys.IsMapOpened(mr.id)) {            
            if(IsElite_ && EliteIsFinish_ && index == 0) {                
                Global.Instance.SetNotice(Global.GetSysNotice((int)(NoticeType.SECTION_NO_FINISHED)));
            } else if(!IsElite_) {
                int level = GlobalConfig.GetMapReference(mr.id).level;
                if (PlayerSys.GetLevel() < level) {
                    Global.Instance.SetNotice(string.Format(Global.GetSysNotice((int)NoticeType.MAP_IS_NOT_OPEN), level));
                } else {
                    return;
                }
            } else {
                return;
            }               
        }
    }

    /// <summary>
    /// Runs on StrongHoldSys.EventOnStrongHold. It rebuilds the stronghold view and the CanPlay
    /// marker the same way SetStrongHoldIcon does, then reloads the information view for Section_.
    /// </summary>
    private void StrongHoldStatusChanged(S2CStrongHold obj) {
        OpenStrongHold();
        Canplay_.SetActive(false);
        BossStrongHoldIsOpen_ = StrongHoldSys.BossStrongHoldIsOpen(Section);
        if (IsFinished_ && BossStrongHoldIsOpen_ && StrongHoldSys.GetBossStrongHoldStatus(Section.id) != null && StrongHoldSys.GetBossStrongHoldStatus(Section.id).roles_size() == 0) {
            Canplay_.SetActive(true);
        }
        StrongHoldInformation_.ExchangeSection(Section_);        
    }
       
    protected override void OnUpdate() {

    }

    protected override IEnumerator OnStart() {
        yield break;
    }

    protected override void OnBeginDestroy() {
    
    }

    protected override void OnClose() {
    }

    /// <summary>
    /// Each handler added here is removed in OnUnregEvent, so registration and removal stay paired.
    /// </summary>
    protected override void OnRegEvent() {
        StrongHoldSys.EventOnStrongHold += StrongHoldStatusChanged;
        PlayerSys.EventPrizeList += PlayerSys_EventPrizeList;
        PlayerSys.EventOnConsumptionSuccess += AccountSys_EventOnConsumptionSuccess;
    }

    protected override void OnUnregEvent() {
        StrongHoldSys.EventOnStrongHold -= StrongHoldStatusChanged;
        PlayerSys.EventPrizeList -= PlayerSys_EventPrizeList;
        PlayerSys.EventOnConsumptionSuccess -= AccountSys_EventOnConsumptionSuccess;
    }

    public MapReference MapReference() {        
        return MapReference_;
    }

    /// <summary>
    /// Only harvest prize lists handled while Main is visible refresh the screen. The last clicked
    /// map is checked for a waiting unlock first.
    /// </summary>
    private void PlayerSys_EventPrizeList(S2CPrizeList msg) {
        if (Main_.activeSelf && msg.operatetype == (int)(PrizeList.DUNGEON_P_HARVEST)) {
            Global.Instance.CheckWaitOpenMap(MapReference_);
            Refresh();
            Global.PlayUISound("receive");
        }
    }

    /// <summary>
    /// A successful fast harvest counts toward the player's fast harvests and hides the garrison
    /// view, which also ends RefreshGarrisonInformation.
    /// </summary>
    private void AccountSys_EventOnConsumptionSuccess(S2CConsumption obj) {
        if (obj.success && obj.maintype == (int)(PrizeList.DUNGEON_FAST_HARVEST)) {
            PlayerSys.AddFastHarvest();
            GarrisonInformation_.SetActive(false);
        }
    }

    public bool GetGarrisonInformationActive() {
        return GarrisonInformation_.gameObject.activeSelf;
    }
}
