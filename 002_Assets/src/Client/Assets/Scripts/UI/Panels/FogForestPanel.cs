/*
 * Drives a fog forest screen with two views: a main list of five section buttons, and a detail
 * view for one section with up to six difficulty slots, reward icons, attempts left, a cooldown
 * timer and fight, sweep and buy-attempt buttons. OnAwake binds the child widgets and loads the
 * sorted section references. OnShow starts a repeating refresh of the section list. Picking a
 * section runs ShowSection, which sets TabIndex, Maps_ and the difficulty statics that the fight,
 * sweep and formation callbacks then read. Fighting opens FormationPanel with this panel as its
 * IFormationPanel, and OnFormationFinished enters the battle.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UIElements;
using proto;

public class FogForestPanel : UIPanelBehaviour, IFormationPanel {
  /// <summary>
  /// Number of difficulty slots and of reward item slots built in OnAwake; both lists are indexed 0
  /// to 5.
  /// </summary>
  const int DIFFICULT_COUNT = 6;

  GameObject CloseButton_;
  GameObject SectionGo_;

  UILabel SectionTitle_;
  GameObject Labels_;
  UIBase FightButton_;
  UILabel Residue_;
  UILabel Refresh_;
  UIBase BuyTimeButton_;
  UILabel Energy_;

  UILabel Explain_;
  Transform Left_;
  Transform Right_;

  UILabel Name_;
  UILabel Price_;
  UILabel Comment_;

  UILabel Label_;

  public List<UISection> UISections_ = new List<UISection>();
  List<UIFogForest> FogForests_ = new List<UIFogForest>();
  List<UIItem> Items_ = new List<UIItem>();

  /// <summary>
  /// Fog forest sections sorted in OnAwake; position i here pairs with UISections_[i], so ShowMain
  /// and SetSection need at least five entries.
  /// </summary>
  List<SectionReference> Sections_ = new List<SectionReference>();
  /// <summary>
  /// Maps of the selected section in sorted order; Difficult_ indexes into this list.
  /// </summary>
  List<MapReference> Maps_ = new List<MapReference>();
  List<MapRewardReference> MapRewards_ = new List<MapRewardReference>();

  /// <summary>
  /// Index into Sections_ of the open section, set by OnSectionClick and read by the fight, buy and
  /// formation methods.
  /// </summary>
  int TabIndex;
  /// <summary>
  /// Static, so the chosen difficulty outlives a panel instance; -1 means no difficulty is
  /// selectable.
  /// </summary>
  static int Difficult_;
  /// <summary>
  /// Highest unlocked difficulty index, worked out in ShowSection; -1 when the player's level
  /// unlocks no map.
  /// </summary>
  static int MaxDifficult_;

  /// <summary>
  /// Attempts left in the open section, set by ShowFogForestTimes; fight, sweep and the buy button
  /// all depend on it.
  /// </summary>
  uint ResidueTime_;
  /// <summary>
  /// Time to the next allowed challenge, refreshed every 0.5s by ShowNextChallengeTime;
  /// OnFightButtonClick needs it under one second.
  /// </summary>
  TimeSpan TimeSpan_;

  UIBase WipeOutButton_;

  public FogForestPanel() {
  }

  public static FogForestPanel Instance { get; private set; }

  protected override void OnAwake() {
    // Cleared again in OnCloseClick.
    Instance = this;

    Transform mainTrans = EventReceiver_.transform.FindChild("Main");
    CloseButton_ = mainTrans.FindChild("CloseButton").gameObject;
    UIBase button = new UIBase(CloseButton_.transform);
    button.SetClickTrigger(OnCloseClick);
    // Each section button gets its index so OnSectionClick can read it back through
    // UISection.Current.Index.
    for (int i = 0; i < 5; ++i) { // 5个章节
      UISection section = new UISection(mainTrans.FindChild("Section/" + i));
      UISections_.Add(section);
      section.SetIndex(i);
      EventDelegate.Add(section.OnSectionClick, OnSectionClick);
    }

    Transform tr = EventReceiver_.transform.FindChild("Section");
    SectionGo_ = tr.gameObject;
    SectionTitle_ = tr.FindChild("Title").GetComponent<UILabel>();
    BuyTimeButton_ = new UIBase(tr.FindChild("BuyTimes"));
    BuyTimeButton_.SetClickTrigger(OnBuyTimeButtonClick); // 购买次数

    Labels_ = tr.FindChild("Labels").gameObject;
    Residue_ = Labels_.transform.FindChild("Residue").GetComponent<UILabel>();
    Refresh_ = Labels_.transform.FindChild("Refresh").GetComponent<UILabel>();
    Energy_ = Labels_.transform.FindChild("Energy").GetComponent<UILabel>();

    Explain_ = tr.FindChild("Explain").GetComponent<UILabel>();
    Left_ = Explain_.transform.FindChild("Left");
    Right_ = Explain_.transform.FindChild("Right");

    Label_ = tr.FindChild("Reward/Label").GetComponent<UILabel>();

    FightButton_ = new UIBase(tr.FindChild("FightButton"));
    FightButton_.SetClickTrigger(OnFightButtonClick);

    // 章节 关闭按钮
    button = new UIBase(tr.FindChild("CloseButton"));
    button.SetClickTrigger(OnCloseSectionClick);

    WipeOutButton_ = new UIBase(tr.FindChild("WipeOut"));
    WipeOutButton_.SetClickTrigger(OnWipeOutClick);

    // Each slot builds a difficulty button and a reward icon together; the indices set here are
    // what OnDifficultButtonClick and OnItemButtonPress read back to index Maps_ and MapRewards_.
    for (int i = 0; i < DIFFICULT_COUNT; ++i) {
      UIFogForest ff = new UIFogForest(tr.FindChild("Difficult/" + i));
      FogForests_.Add(ff);
      ff.SetDifficult(i);
      EventDelegate.Add(ff.OnDifficultClick, OnDifficultButtonClick);

      UIItem item = new UIItem(tr.FindChild("Reward/Items/" + i));
      Items_.Add(item);
      item.SetIndex(i);
      EventDelegate.Add(item.OnIconPress, OnItemButtonPress);
      EventDelegate.Add(item.OnIconRelease, OnItemButtonRelease);
    }

    // Replaced by a fresh list from config and sorted so its order matches the section buttons.
    Sections_.Clear();
    Sections_ = GlobalConfig.GetSectionReferenceByType((int)SectionType.SECTION_TYPE_FOGFOREST);
    Sections_.Sort(new SectionReferenceCompare());
  }

  protected override IEnumerator OnStart() {
    yield break;
  }

  protected override void OnShow(params object[] args) {
    // With no arguments, or a true first argument, the panel opens on the section list; a false
    // first argument reopens the detail view of the current TabIndex.
    bool firstShow = (args.Length == 0) || (bool)args[0];
    // Refreshes section attempt and lock labels every 0.5s until OnCloseClick cancels it.
    InvokeRepeating("SetSection", 0, 0.5f);

    UpdateList(firstShow);
  }

  protected override void OnReShow() {
    UpdateList(false);
  }

  protected override void OnRegEvent() {
    // Paired with OnUnregEvent; a successful fog reset purchase refreshes the attempt count.
    PlayerSys.EventOnConsumptionSuccess += AccountSys_EventOnConsumptionSuccess;
  }

  protected override void OnUnregEvent() {
    PlayerSys.EventOnConsumptionSuccess -= AccountSys_EventOnConsumptionSuccess;
  }

  void UpdateList(bool firstShow) {
    // A refresh passes false to ShowSection so the previously chosen Difficult_ is kept.
    if (firstShow) {
      SectionGo_.SetActive(false);
    } else {
      ShowFogForestTimes(TabIndex);
      ShowSection(TabIndex, false);
    }

    ShowMain();
  }

  void AccountSys_EventOnConsumptionSuccess(S2CConsumption obj) {
    switch (obj.maintype) {
      case (int)Global.PT_FOG_RESET: {
          ShowFogForestTimes(TabIndex);
          break;
        }
    }
  }

  /// <summary>
  /// A section counts as unlocked when the player's level reaches its lowest map level, the first
  /// map after sorting; unlocked sections get warm colours and stretch_t18, locked ones grey and
  /// stretch_t40.
  /// </summary>
  void ShowMain() {
    for (int i = 0; i < UISections_.Count; ++i) {
      UISection sectionE_ = UISections_[i];
      sectionE_.SetSection(Sections_[i]);
      List<MapReference> maps = GlobalConfig.GetMapReferenceByName(Sections_[i].name);
      maps.Sort(new MapReferenceCompare());
      if (PlayerSys.GetLevel() >= maps[0].level) {
        sectionE_.SetImageActive(true);
        sectionE_.SetLabelEffectColor(new Color(70 / 255f, 9 / 255f, 1 / 255f, 1));
        sectionE_.SetGradientColor(new Color(254 / 255f, 245 / 255f, 191 / 255f, 1), new Color(211 / 255f, 148 / 255f, 75 / 255f, 1));
        sectionE_.SetBackground("stretch_t18");
      } else {
        sectionE_.SetImageActive(false);
        sectionE_.SetLabelEffectColor(new Color(72 / 255f, 70 / 255f, 73 / 255f, 1));
        sectionE_.SetGradientColor(FontColor.TextColor.One, new Color(191 / 255f, 192 / 255f, 194 / 255f, 1));
        sectionE_.SetBackground("stretch_t40");
      }
      sectionE_.SetLabelColor(new Color(1, 1, 1, 1));
    }
  }

  /// <summary>
  /// Called every 0.5s through InvokeRepeating; the loop bound of 5 matches the buttons built in
  /// OnAwake.
  /// </summary>
  void SetSection() {
    for (int i = 0; i < 5; ++i) {
      UISection section = UISections_[i];
      // For unlocked sections the residue marker shows only when attempts remain and
      // ShowChangeTimes returned true; locked sections always show their required level instead.
      bool hasCalc = section.ShowChangeTimes(Sections_[i], Residue(i));
      List<MapReference> maps = GlobalConfig.GetMapReferenceByName(Sections_[i].name);
      maps.Sort(new MapReferenceCompare());
      if (PlayerSys.GetLevel() >= maps[0].level) {
        section.SetResidueLabel(Global.GetSysNotice(500353) + " " + Residue(i));
        section.SetResidueActive((Residue(i) > 0) && hasCalc);
      } else {
        section.SetResidueLabel(Global.GetSysNotice(500354) + " " + maps[0].level);
        section.SetResidueActive(true);
      }
    }
  }

  /// <summary>
  /// Attempts left are maxtimes minus the used count in FogForestSys.FogForestTimes, where a
  /// missing section id counts as zero used; for example maxtimes 3 with 1 used gives 2.
  /// </summary>
  uint Residue(int index) {
    Dictionary<int, uint> dic = FogForestSys.FogForestTimes;
    uint times = 0;
    if (dic.ContainsKey(Sections_[index].id)) {
      dic.TryGetValue(Sections_[index].id, out times);
    }

    return (uint)Sections_[index].maxtimes - times;
  }

  void ShowSection(int index, bool firstShow) {
    Maps_.Clear();
    Maps_ = GlobalConfig.GetMapReferenceByName(Sections_[index].name);
    Maps_.Sort(new MapReferenceCompare());
    // The map count the player's level allows, minus one; 4 allowed maps give 3, none gives -1.
    MaxDifficult_ = GlobalConfig.GetMapReferenceCount(Sections_[index].name, PlayerSys.GetLevel()) - 1;

    // Below the entry level the notice is shown and the method returns before the detail view is
    // activated.
    if (PlayerSys.GetLevel() < Maps_[0].level) {
      string noticeLevel = string.Format(Global.GetSysNotice(500326), Maps_[0].level);
      Global.Instance.SetNotice(noticeLevel);
      return;
    }

    // A fresh section pick defaults to the hardest unlocked difficulty.
    if (firstShow) {
      Difficult_ = MaxDifficult_;
    }

    // Slots past the map count are locked. Within range, slots above MaxDifficult_ are locked, the
    // slot equal to Difficult_ is lit, and stars appear only on unlocked slots of non-Artifact
    // sections.
    for (int n = 0; n < DIFFICULT_COUNT; ++n) {
      if (n < Maps_.Count) {
        if (MaxDifficult_ == -1) {
          FogForests_[n].SetLockActive(true);
          FogForests_[n].SetLightActive(false);
          FogForests_[n].SetStarsActive(false);
        } else {
          FogForests_[n].SetLockActive(n > MaxDifficult_);
          FogForests_[n].SetLightActive(n == Difficult_);
          if (Sections_[index].special != (int)BattleType.Artifact) {
            if (n <= MaxDifficult_) {
              FogForests_[n].SetStars(Maps_[n]);
              FogForests_[n].SetStarsActive(true);
            } else {
              FogForests_[n].SetStarsActive(false);
            }
          } else {
            FogForests_[n].SetStarsActive(false);
          }
        }
      } else {
        FogForests_[n].SetLockActive(true);
        FogForests_[n].SetLightActive(false);
        FogForests_[n].SetStarsActive(false);
      }
      // 奖励
      ShowMapReward(index, Difficult_ > -1 ? Maps_[Difficult_].id : -1);
      // 一键扫荡
      ShowWipeOutButton(Maps_[Difficult_]);

      // Uses TabIndex rather than index; every caller passes TabIndex, so both name the same
      // section.
      SectionTitle_.text = Sections_[TabIndex].name;

      Labels_.SetActive(true);

      ShowFogForestTimes(index);

      // Starts the 0.5s cooldown and fight button refresh, which OnCloseClick cancels.
      InvokeRepeating("ShowNextChallengeTime", 0, 0.5f);
    }

    // Hides the main close button while the detail view is open; OnCloseSectionClick shows it
    // again.
    CloseButton_.SetActive(false);
    SectionGo_.SetActive(true);
  }

  /// <summary>
  /// Fills the six reward slots from the sorted rewards of mapId and hides unused ones; mapId -1
  /// means no difficulty is chosen and leaves the energy label empty.
  /// </summary>
  void ShowMapReward(int index, int mapId) {
    MapRewards_.Clear();
    MapRewards_ = GlobalConfig.GetMapRewardsByName(Sections_[index].name, mapId);
    MapRewards_.Sort(new MapRewardReferenceCompare());
    for (int i = 0; i < Items_.Count; ++i) {
      if (i < MapRewards_.Count) {
        ItemReference item = GlobalConfig.GetItemReference(MapRewards_[i].refid);
        Items_[i].SetIconActive(true);
        Items_[i].SetItem(item, true);
      } else {
        Items_[i].SetIconActive(false);
      }
    }

    // Picks one notice when the map has no rewards and another when it has some.
    Label_.text = Global.GetSysNotice((MapRewards_ == null || MapRewards_.Count == 0) ? 500133 : 500134);

    // The explanation notice id is offset by section index, so section 0 reads 500128 and section
    // 2 reads 500130. The side ornaments sit 50 units past each half of the label width, so a
    // width of 200 puts them at -150 and 150.
    Explain_.text = Global.GetSysNotice(500128 + index);
    Left_.localPosition = new Vector3(-Explain_.width / 2f - 50, 0, 0);
    Right_.localPosition = new Vector3(Explain_.width / 2f + 50, 0, 0);

    Energy_.text = (mapId == -1) ? string.Empty : string.Format(Global.GetSysNotice(500140), Maps_[Difficult_].energy_cost);
  }

  void ShowFogForestTimes(int index) {
    Dictionary<int, uint> dic = FogForestSys.FogForestTimes;
    uint times = 0;
    if (dic.ContainsKey(Sections_[index].id)) {
      dic.TryGetValue(Sections_[index].id, out times);
    }
    ResidueTime_ = (uint)Sections_[index].maxtimes - times;
    Residue_.text = string.Format(Global.GetSysNotice(500139), ResidueTime_);

    // The buy-attempts button appears only when no attempts remain.
    BuyTimeButton_.SetActive(!(ResidueTime_ != 0));
  }

  /// <summary>
  /// Sweeping is enabled only for a map scored 3 or more in a non-Artifact section; otherwise the
  /// button is greyed and its collider switched off so clicks do not reach it.
  /// </summary>
  void ShowWipeOutButton(MapReference mp) {
    MapInfo map = PlayerSys.GetMap(mp.id);
    if (Sections_[TabIndex].special != (int)BattleType.Artifact && map.Score >= 3) {
      WipeOutButton_.SetLabelColor(new Color(212 / 255f, 189 / 255f, 130 / 255f, 1));
      WipeOutButton_.SetLabelEffectColor(new Color(132 / 255f, 100 / 255f, 67 / 255f, 1));
      WipeOutButton_.SetBoxCollider(true);
      WipeOutButton_.SetSprite("button_4");
    } else {
      WipeOutButton_.SetLabelColor(FontColor.ReceiveLabelColor.CannotReceive);
      WipeOutButton_.SetLabelEffectColor(FontColor.ReceiveLabelColor.CannotReceiveEffect);
      WipeOutButton_.SetBoxCollider(false);
      WipeOutButton_.SetSprite("button_6");
    }
  }

  /// <summary>
  /// Runs every 0.5s. A section with no entry in FogForestTicks uses 1970 as its next time, which
  /// gives a negative span and counts as ready.
  /// </summary>
  void ShowNextChallengeTime() {
    if (Refresh_ == null) {
      return;
    }
    int sectionId = Sections_[TabIndex].id;
    DateTime next = FogForestSys.FogForestTicks.ContainsKey(sectionId) ? FogForestSys.FogForestTicks[sectionId] : new DateTime(1970, 1, 1);
    TimeSpan ts = next - Global.GetServerTime();
    TimeSpan_ = ts;
    string text1, text2;
    if (ts.TotalSeconds > 1) {
      // Builds two-digit fields by hand, so 5 minutes 7 seconds shows as "05" and "07"; only the
      // minutes part is used, so whole hours are not shown.
      text1 = ts.Minutes / 10 + string.Empty + ts.Minutes % 10;
      text2 = ts.Seconds / 10 + string.Empty + ts.Seconds % 10;
    } else {
      text1 = "00";
      text2 = "00";
    }

    // The fight button looks active under the same three conditions that OnFightButtonClick
    // checks: attempts left, cooldown under a second and a difficulty chosen.
    if (ResidueTime_ > 0 && ts.TotalSeconds < 1 && Difficult_ > -1) {
      FightButton_.SetLabelColor(FontColor.Brown);
      FightButton_.SetLabelEffectColor(new Color(254 / 255f, 198 / 255f, 2 / 255f, 1));
      FightButton_.SetSprite("button_3");
    } else {
      FightButton_.SetLabelColor(FontColor.ReceiveLabelColor.CannotReceive);
      FightButton_.SetLabelEffectColor(FontColor.ReceiveLabelColor.CannotReceiveEffect);
      FightButton_.SetSprite("button_6");
    }

    // The countdown hides once under a second, and its text is empty when no attempts remain.
    Refresh_.gameObject.SetActive(ts.TotalSeconds > 1);
    Refresh_.text = ResidueTime_ > 0 ? string.Format(Global.GetSysNotice(500142), text1 + ":" + text2) : string.Empty;
  }

  void OnDifficultButtonClick() {
    if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.FogForest)) {
      return;
    }

    // A slot past the section's map count only shows a notice.
    int index = UIFogForest.Current.Index;
    if (index >= Maps_.Count) {
      Global.Instance.SetNotice(Global.GetSysNotice(8003));
      return;
    }
    int id = Sections_[TabIndex].id;
    DateTime next = FogForestSys.FogForestTicks.ContainsKey(id) ? FogForestSys.FogForestTicks[id] : new DateTime(1970, 1, 1);
    TimeSpan ts = next - Global.GetServerTime();
    MapReference map = GlobalConfig.GetMapReference(Maps_[index].id);
    // A reachable level selects the slot and moves the highlight, the sweep button state and the
    // rewards to it; otherwise a notice gives the required level.
    if (PlayerSys.GetLevel() >= map.level) {
      Difficult_ = index;
      for (int i = 0; i < DIFFICULT_COUNT; ++i) {
        FogForests_[i].SetLightActive(i == index);
      }

      ShowWipeOutButton(Maps_[index]);
      ShowMapReward(TabIndex, (int)Maps_[index].id);
    } else {
      Global.Instance.SetNotice(string.Format(Global.GetSysNotice(8009), map.level));
    }
  }

  void OnSectionClick() {
    // TabIndex is set before the guide check, so a blocked click still changes it.
    TabIndex = UISection.Current.Index;
    if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.FogForestSection, TabIndex.ToString())) {
      return;
    }
    ShowSection(TabIndex, true);

    if (TabIndex == 0) {
      NoviceGuide.Instance.CheckNoviceGuide("Show", "FogForestPanel");
    }
  }

  void OnItemButtonPress() {
    int index = UIBase.Current.Index;
    // The pressed icon's index selects the reward; the tooltip rises with the printed size of its
    // comment, so size 22 gives an offset of 0.4 and size 44 gives 0.46.
    ItemReference refer = GlobalConfig.GetItemReference(MapRewards_[index].refid);
    if (refer == null) {
      return;
    }
    UICityManager.Instance.TipNotice.SetItem(refer);
    UICityManager.Instance.TipNotice.SetPosition(new Vector3(UIEventTrigger.current.transform.position.x, UIEventTrigger.current.transform.position.y + (UICityManager.Instance.TipNotice.CommentPrintedSize() / 22.0f - 1) * 0.06f + 0.4f, 0));
    UICityManager.Instance.TipNotice.SetBackground();
    UICityManager.Instance.TipNotice.SetActive(true);
  }

  void OnItemButtonRelease() {
    UICityManager.Instance.TipNotice.SetActive(false);
  }

  void OnFightButtonClick() {
    // Repeats the fight button's conditions, since a click arrives whatever the button looks like.
    if (ResidueTime_ <= 0 || TimeSpan_.TotalSeconds >= 1 || Difficult_ == -1) {
      return;
    }

    MapReference map = GlobalConfig.GetMapReference(Maps_[Difficult_].id);
    MapInfo minfo = PlayerSys.GetMap(map.id);

    if (minfo == null) {
      return;
    }
    int sectionId = map.section;
    SectionReference section = GlobalConfig.GetSectionReference(sectionId);
    Dictionary<int, uint> dic = FogForestSys.FogForestTimes;
    uint times = 0;
    if (dic.ContainsKey(sectionId)) {
      dic.TryGetValue(sectionId, out times);
    }

    // An energy shortfall opens the buy-energy prompt, a used count equal to maxtimes shows a
    // notice, and only otherwise is FormationPanel opened with this panel as its source.
    int energy = PlayerSys.GetEnergy();
    if (energy < map.energy_cost) {
      Global.ShowBuyEnergyNotice();
    } else if (times == (uint)section.maxtimes) {
      UINotice.Instance.ShowNotice(Global.GetSysNotice(500057));
    }
    else {
      NoviceGuide.Instance.CheckNoviceGuide("Start", "Forest");
      UIManager.ShowPanel<FormationPanel>(new object[] { this });
    }
  }

  void OnBuyTimeButtonClick() {
    int id = Sections_[TabIndex].id;
    if (!FogForestSys.FogForestResetTimes.ContainsKey(id)) {
      return;
    }
    // Resets already bought for this section choose the next price tier, count + 1; buying is
    // refused once count reaches section_index.
    int count = (int)FogForestSys.FogForestResetTimes[id];
    int index = Sections_[TabIndex].section_index;
    ConsumptionReference refer = GlobalConfig.GetConsumptionReference(Global.PT_FOG_RESET, count + 1);
    if (refer == null) {
      Global.Instance.SetNotice(Global.GetSysNotice(500122));
      return;
    }
    int havecount = PackageSys.GetCount(refer.sub_item);

    if (count < index) {
      // With enough items one prompt states the item cost; with none, the cost is amount times
      // sub_item_count; with some, only the shortfall is priced, so amount 10, need 3 and have 1
      // gives 20.
      if (havecount >= refer.sub_item_count) {  // 符石够
        int c = refer.sub_item_count;
        string notice = string.Format(Global.GetSysNotice(500262), c, GlobalConfig.GetItemReference(refer.sub_item).name);
        UINotice.Instance.ResetFogForest(notice, _OperateType.ReSetFogForest, count, id);
      } else {
        if (havecount == 0) {
          int nahc = refer.amount * refer.sub_item_count;
          string no = string.Format(Global.GetSysNotice(500263), nahc, count);
          UINotice.Instance.ResetFogForest(no, _OperateType.ReSetFogForest, count, id);
        } else {
          int n4 = refer.amount * (refer.sub_item_count - havecount);
          string noti = string.Format(Global.GetSysNotice(500264), havecount, GlobalConfig.GetItemReference(refer.sub_item).name, n4);
          UINotice.Instance.ResetFogForest(noti, _OperateType.ReSetFogForest, count, id);
        }
      }
    } else {
      UINotice.Instance.ShowNotice(Global.GetSysNotice(500122));
    }
  }

  void OnCloseSectionClick() {
    if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.FogForest)) {
      return;
    }

    // Returns to the section list and restyles the section buttons.
    SectionGo_.SetActive(false);
    CloseButton_.SetActive(true);
    ShowMain();
    NoviceGuide.Instance.CheckNoviceGuide();
  }

  void OnCloseClick() {
    if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.FogForest)) {
      return;
    }

    // Clears the instance and stops both repeating refreshes before closing, so neither keeps
    // firing on a closed panel.
    Instance = null;
    CancelInvoke("ShowNextChallengeTime");
    CancelInvoke("SetSection");
    UIManager.ClosePanel<FogForestPanel>();
  }

  #region IFormationPanel implementation
  public ClientRole[] GetRoles() {
    // Uses the roles stored for the open section; otherwise returns a 999-slot array whose entries
    // are all null.
    if (FogForestSys.Roles.ContainsKey(Sections_[TabIndex].id)) {
      return FogForestSys.Roles[Sections_[TabIndex].id].Values.ToArray();
    } else {
      // 战斗阵型最大999(防止出错)
      return new ClientRole[999];
    }
  }

  public Team GetEnemies() {
    // Enemies come from the currently chosen difficulty's map.
    return Maps_[Difficult_].GetTeamOfDungeon();
  }

  public void SetBattleIndex(int roleindex, int battleindex) {
    // Formation slots are saved against the open section's id.
    PlayerSys.SetBattleIndex((int)BattleType.FogForest, roleindex, battleindex, Sections_[TabIndex].id);
  }

  public void SetBattleIndexAll(List<ClientRole> roles) {
    PlayerSys.SetBabbleIndexAll((int)BattleType.FogForestAll, roles, Sections_[TabIndex].id);
  }

  public void OnFormationFinished(bool ok) {
    // On confirm, reads five roles from row difficulty-1 of FogForestSys.BattleRoles; an empty
    // list shows a notice and stays here, otherwise it enters the chosen map, records this panel
    // as the window to return to and saves the section.
    if (ok) {
      ClientRole[] roles = new ClientRole[5];
      SectionReference section = GlobalConfig.GetSectionReference(Sections_[TabIndex].id);
      int difficult = section.difficulty - 1;
      for (int i = 0; i < roles.Length; ++i) {
        roles[i] = FogForestSys.BattleRoles[difficult, i];
      }
      if (PlayerSys.IsBattleListEmpty(roles)) {
        Global.Instance.SetSysNotice(500152);
        return;
      }
      BattleSys.EnterMap(Maps_[Difficult_].id);
      Global.gLastWindType = LastWindowType.FogForest;

      Global.SaveSection(Sections_[TabIndex].id, new Vector3(0, 0, 0));
    } else {
      UIManager.ClosePanel<FormationPanel>();
    }
  }

  /// <summary>
  /// The remaining IFormationPanel answers are fixed: no role is dead, no bar or fight text is
  /// shown, and the map reference is null.
  /// </summary>
  public bool Dead(ClientRole role) {
    return false;
  }

  public bool Battle(ClientRole role) {
    return role.IsOnBattle();
  }

  public bool ShowBar() {
    return false;
  }

  public BattleType GetBattleType() {
    return BattleType.FogForest;
  }

  public MapReference MapReference() {
    return null;
  }

  public SectionReference SectionReference() {
    return Sections_[TabIndex];
  }

  public bool ShowFightText() {
    return false;
  }

  #endregion

  // 一键扫荡
  void OnWipeOutClick() {
    // The attempt check runs first; the sweep panel opens only for a chosen map scored 3 or more,
    // matching ShowWipeOutButton.
    if (NoviceGuide.CheckCantOperate(NoviceGuide.OperateType.FogForest)) {
      return;
    }

    if (ResidueTime_ <= 0) {
      Global.Instance.SetNotice(Global.GetSysNotice(500057));
      return;
    }

    MapInfo minfo = PlayerSys.GetMap(Maps_[Difficult_].id);

    if (minfo.Score >= 3) {
      UIManager.ShowPanel<WipeOut>(new object[] { Maps_[Difficult_] });
    }
  }
}
