/*
 * Shows one hero's details: its equipment and rune slots, stars, name, power, experience bar and a
 * rendered model. It also switches a set of sub-panels on and off, one view at a time, according
 * to ShowType. OnAwake builds every widget and sub-panel from fixed child paths. OnShow collects
 * and sorts the roster, resolves Role_ and calls ReShowRole, which runs Show, then CheckShowWindow
 * and ShowHero, and then starts the model. Tab, slot and arrow clicks and PlayerSys update events
 * all go back through Show or CheckShowWindow. They share Role_, RoleIndex_, SortIndex_, ShowType
 * and the OldLevel_/OldExp_ snapshot used for the experience animation. Most click handlers first
 * ask NoviceGuide whether the click is allowed, and many end with CheckRoleOperate to update tab
 * visibility and guide steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UIElements;
using proto;
using ZalbeVik.Moblie;

public class HeroDetailsPanel : UIPanelBehaviour
{
    /// <summary>
    /// Number of equipment slots and of rune slots built in OnAwake. ShowHeroEquip and ShowHeroRune
    /// index EquipList_ and RuneList_ by the role's array positions, so those role arrays must not
    /// be longer than this.
    /// </summary>
    const int COUNT = 4;
    /// <summary>
    /// Number of tabs under MainProperty/PackageTable, named 0 to 5. It bounds the loops in
    /// UpdateTab and CheckRoleOperate and the range test in CheckShowWindow.
    /// </summary>
    const int TAB_COUNT = 6;
    private List<UIEquip> EquipList_ = new List<UIEquip>();                 // 装备列表
    private List<UIRune> RuneList_ = new List<UIRune>();                    // 符文列表
    private List<UIHeroStar> HeroStars_ = new List<UIHeroStar>();           // 英雄星级
    /// <summary>
    /// Non-null roles from PlayerSys, sorted by RoleListCompare. The left and right arrows step
    /// through this order, and SortIndex_ is a position in this list.
    /// </summary>
    private List<ClientRole> Roles_ = new List<ClientRole>();
    private List<UITab> Tabs_ = new List<UITab>();                          // 标签页
    /// <summary>
    /// Set to the PlayerSys role index when the panel opens from the roster, and to -1 when it
    /// opens from a RoleReference. HeroAdvancePanel_, HeroStarUpPanel_, EquipUpgradePanel and
    /// RuneCompoundPanel receive this index rather than the role object.
    /// </summary>
    private int RoleIndex_ = -1;                                            // 当前选择的英雄ID
    /// <summary>
    /// With OldExp_, this is the experience baseline for the bar animation. Show overwrites both
    /// from the role whenever bLerpExpSlider is false, and SetOldLevel sets them directly.
    /// PlayerSys_EventOnUpdateRole compares the incoming level against OldLevel_ to decide whether
    /// to play the level-up effect.
    /// </summary>
    private int OldLevel_ = -1;                                             // 升级前等级
    private int OldExp_ = -1;                                               // 升级前经验
    /// <summary>
    /// Slot last clicked; both values are reset to -1 by OnShow. OnBackClick and
    /// PlayerSys_EventEquipLevelUp reuse them to reopen the same slot in the slide-out panel.
    /// </summary>
    private int EquipIndex_ = -1;                                           // 当前选择的装备位置
    private int RuneIndex_ = -1;                                            // 当前选择的符文位置

    private UISprite ProfessionSprite_;
    private UILabel NameLabel_;                                             // 名字
    private UISprite HeroNameBackground_;                                   // 名字底板
    private UISprite Frame_;                                                // 框
    private UILabel PowerLabel_;                                            // 战斗力
    private UISlider ExpSlider_;                                            // 经验条
    private UILabel Exp_;                                                   // 经验
    private UILabel LevelLabel_;                                            // 等级
    private UISprite Attack_;                                               // 攻击属性
    private UILabel AttackLabel_;                                           // 攻击标签
    private UILabel AddHp_;                                                 // 增加生命
    private UILabel AddAtt_;                                                // 增加攻击
    private UILabel AddDef_;                                                // 增加防御
    private UILabel AddMDef_;                                               // 增加法防
    private TweenPosition AddHpPos_;                                        // 增加生命位移
    private TweenPosition AddAttPos_;                                       // 增加攻击位移
    private TweenPosition AddDefPos_;                                       // 增加防御位移
    private TweenPosition AddMDefPos_;                                      // 增加法防位移
    private TweenAlpha AddHpAph_;                                           // 增加生命透明
    private TweenAlpha AddAttAph_;                                          // 增加攻击透明
    private TweenAlpha AddDefAph_;                                          // 增加防御透明
    private TweenAlpha AddMDefAph_;                                         // 增加法防透明
    /// <summary>
    /// Highlight object moved onto the clicked equipment or rune slot. It is hidden on show, on
    /// role switch and after a rune update. PlayerSys_EventUpdateRoleRune also uses its position as
    /// the spot where it plays its effect.
    /// </summary>
    public GameObject Light;                                                // 灯光      
    private GameObject LeftButton_;                                         // 左按钮
    private GameObject RightButton_;                                        // 右按钮
    private GameObject Name_;                                               // 名称信息

    private GameObject MainProperty_;                                       // 主要属性面板
    private GameObject OtherProperty_;                                      // 额外属性面板
    
    private HeroDetailsPropertyPanel DetailPropertyPanel_;                  // 详细属性滑出面板
    private HeroLevelUpPanel HeroLevelUpPanel_;                             // 英雄升级面板
    private HeroSkillLevelUpPanel SkillLevelUpPanel_;                       // 英雄技能升级面板
    private HeroAdvancePanel HeroAdvancePanel_;                             // 英雄阶级提升面板
    private HeroStarUpPanel HeroStarUpPanel_;                               // 英雄星级提升面板       
    public MaterialDropoutPanel MaterialDropoutPanel;                       // 材料掉落滑出面板
    public EquipUpgradePanel EquipUpgradePanel;                             // 装备升级滑出面板
    public RuneCompoundPanel RuneCompoundPanel;                             // 符文合成滑出面板
    private CastSoulPage CastSoulPage_;                                     // 英雄命格界面
    public CastSoulPanel CastSoulPanel_;                                    // 抽取命格界面
    public CastSoulAgainPanel CastSoulAgainPanel_;                          // 再次抽取界面
    /// <summary>
    /// Hero currently displayed. It is either taken from PlayerSys or built from a RoleReference,
    /// and every refresh, guide check and stat-gain computation reads it.
    /// </summary>
    private ClientRole Role_;                                               // 当前展示的英雄
    /// <summary>
    /// Position of Role_ in Roles_. It is only reassigned when the panel opens from the roster or
    /// an arrow moves it, and CheckLeftRightButton bases the arrow visibility on it.
    /// </summary>
    private int SortIndex_;                                                 // 英雄List中的编号
    /// <summary>
    /// Role面板显示类型
    /// </summary>
    public _HeroDetailsType ShowType;

    private GameObject ModelEffectPos_;
    /// <summary>
    /// Wraps RoleModelPosition, whose UITexture shows the shared render target set up in OnAwake.
    /// Clicking it plays a voice line through OnModelClick.
    /// </summary>
    private UIElements.UIBase Model_;                                   // UI镜头前方的Model
    /// <summary>
    /// Set by the star-up event so the next ShowHero skips redrawing the stars once and then clears
    /// the flag. This leaves the newest star for SetProperty to reset and animate.
    /// </summary>
    private bool UpgradeStar_;                                          // 是否星级提升
    /// <summary>
    /// Bar positions in level units: the whole part counts levels gained since OldLevel_ and the
    /// fractional part is the fill. For example, 0.5 is half of the old level, and 1.15 is 15% into
    /// the next level.
    /// </summary>
    private float OldValue_;                                            // 老经验值
    private float NowValue_;                                            // 现有经验值

    /// <summary>
    /// When true, SetProperty resets and then plays the star widget for the newest star (index
    /// Role_.Star - 1). The level-up and advance handlers clear it.
    /// </summary>
    private bool PlayStarup_;   // 是否播放升品动画
    private bool ShowAttack;    // 是否显示普通技

    /// <summary>
    /// 实例
    /// </summary>
    public static HeroDetailsPanel Instance { get; private set; }



    /// <summary>
    /// Every FindChild path below must exist in the panel's prefab. A missing child returns null,
    /// and the following GetComponent or gameObject access then throws.
    /// </summary>
    protected override void OnAwake()
    {
        Instance = this;
        Transform EventReceiver = this.EventReceiver_.transform;
        Transform Role = EventReceiver.FindChild("Role");
        Transform Equips = Role.FindChild("Equips");            // 四个装备
        Transform Runes = Role.FindChild("Runes");              // 符文
        MainProperty_ = EventReceiver.FindChild("MainProperty").gameObject;
        OtherProperty_ = EventReceiver.FindChild("OtherProperty").gameObject;

        ModelEffectPos_ = Role.FindChild("ModelEffectPosition").gameObject;
        Model_ = new UIElements.UIBase(Role.FindChild("RoleModelPosition"));
        Model_.SetClickTrigger(OnModelClick);
        // Slots are children named "0" to "3". SetIndex stores the slot number so the click
        // handlers can read it back through UIEquip.Current.Index and UIRune.Current.Index.
        for (int i = 0; i < COUNT; i++)
        {
            UIEquip equip = new UIEquip(Equips.FindChild(i.ToString()));
            equip.SetClickTrigger(OnEquipButtonClick);
            equip.SetIndex(i);
            EquipList_.Add(equip);
            UIRune rune = new UIRune(Runes.FindChild(i.ToString()));
            rune.SetClickTrigger(OnRuneButtonClick);
            rune.SetIndex(i);
            RuneList_.Add(rune);
        }
        // OnTabClick maps the clicked tab's index (0 to 5) to a view type, so the child names here
        // must follow that order.
        for (int i = 0; i < TAB_COUNT; i++)
        {
            UITab tab = new UITab(MainProperty_.transform.FindChild("PackageTable/" + i));
            tab.SetClickTrigger(OnTabClick);
            tab.SetTab(i);
            Tabs_.Add(tab);
        }

        Transform Name = Role.FindChild("Name");
        Name_ = Name.gameObject;
        ProfessionSprite_ = Name.FindChild("FunctionSprite").GetComponent<UISprite>();    //职业 function_balance
        NameLabel_ = Name.FindChild("NameLabel").GetComponent<UILabel>();                 // 英雄名字
        HeroNameBackground_ = Name.FindChild("Background").GetComponent<UISprite>();      // 名字底板

        Frame_ = Role.FindChild("Frame").GetComponent<UISprite>();
        PowerLabel_ = Role.FindChild("FightCapacity/NumLabel").GetComponent<UILabel>();   // 战斗力

        LevelLabel_ = Role.FindChild("LvBar/LvLabel").GetComponent<UILabel>();            // 等级
        ExpSlider_ = Role.FindChild("LvBar").GetComponent<UISlider>();                    // 经验条
        Exp_ = Role.FindChild("LvBar/Exp").GetComponent<UILabel>();                       // 经验

        // Five star widgets. ShowHero lights the first role.Star of them.
        for (int i = 0; i < 5; ++i)
        {
            UIHeroStar star = new UIHeroStar(Role.FindChild("Stars/" + i));
            HeroStars_.Add(star);
        }

        Attack_ = Role.FindChild("Attack").GetComponent<UISprite>();                      // 攻击属性        
        AttackLabel_ = Role.FindChild("Attack/Label").GetComponent<UILabel>();
        // Starts hidden to match ShowAttack being false; OnAttackClick toggles both together.
        this.AttackLabel_.gameObject.SetActive(false);

        this.Light = Role.FindChild("Light").gameObject;
        this.Light.SetActive(false);

        //模型面板
        Transform barContent = Role.FindChild("Property");
        // Labels for stat gains after an upgrade. They start empty and are filled only inside
        // SetProperty.
        this.AddHp_ = barContent.FindChild("Hp").GetComponent<UILabel>();               // 增加生命
        this.AddAtt_ = barContent.FindChild("Att").GetComponent<UILabel>();             // 增加攻击
        this.AddDef_ = barContent.FindChild("Def").GetComponent<UILabel>();             // 增加防御
        this.AddMDef_ = barContent.FindChild("MDef").GetComponent<UILabel>();           // 增加法防
        this.AddHp_.text = string.Empty;
        this.AddAtt_.text = string.Empty;
        this.AddDef_.text = string.Empty;
        this.AddMDef_.text = string.Empty;

        this.AddHpPos_ = this.AddHp_.GetComponent<TweenPosition>();                // 增加生命
        this.AddAttPos_ = this.AddAtt_.GetComponent<TweenPosition>();              // 增加攻击
        this.AddDefPos_ = this.AddDef_.GetComponent<TweenPosition>();              // 增加防御
        this.AddMDefPos_ = this.AddMDef_.GetComponent<TweenPosition>();            // 增加法防
        // Tweens are disabled so they do not play when the panel loads. SetProperty enables them,
        // resets them and plays them forward.
        this.AddHpPos_.enabled = false;
        this.AddAttPos_.enabled = false;
        this.AddDefPos_.enabled = false;
        this.AddMDefPos_.enabled = false;

        this.AddHpAph_ = this.AddHp_.GetComponent<TweenAlpha>();                // 增加生命
        this.AddAttAph_ = this.AddAtt_.GetComponent<TweenAlpha>();              // 增加攻击
        this.AddDefAph_ = this.AddDef_.GetComponent<TweenAlpha>();              // 增加防御
        this.AddMDefAph_ = this.AddMDef_.GetComponent<TweenAlpha>();            // 增加法防
        this.AddHpAph_.enabled = false;
        this.AddAttAph_.enabled = false;
        this.AddDefAph_.enabled = false;
        this.AddMDefAph_.enabled = false;

        // The model is drawn into the render target texture supplied by Global and shown through
        // this UITexture.
        UITexture uiTexture_ = Role.FindChild("RoleModelPosition").GetComponent<UITexture>();

        uiTexture_.mainTexture = Global.Instance.GetUIRenderTargetTextexture();

#region 按钮事件
        // LeftButton_ and RightButton_ keep the root objects so OnShow, CheckLeftRightButton and
        // OnRightButtonClick can show or hide the arrows.
        UIElements.UIBase uiButton_ = new UIElements.UIBase(Role.FindChild("LeftButton"));
        uiButton_.SetClickTrigger(OnLeftButtonClick);
        LeftButton_ = uiButton_.Root;

        uiButton_ = new UIElements.UIBase(Role.FindChild("RightButton"));
        uiButton_.SetClickTrigger(OnRightButtonClick);
        RightButton_ = uiButton_.Root;

        // Clicking the Role background runs OnClosePropertyClick, which hides the detailed
        // property panel.
        uiButton_ = new UIElements.UIBase(Role.FindChild("Background"));
        uiButton_.SetClickTrigger(OnClosePropertyClick);

        uiButton_ = new UIElements.UIBase(this.MainProperty_.transform.FindChild("CloseButton"));
        uiButton_.SetClickTrigger(OnCloseClick);

        // The attack-type sprite is itself the button that toggles its description label.
        uiButton_ = new UIElements.UIBase(this.Attack_.transform);
        uiButton_.SetClickTrigger(OnAttackClick);
#endregion
        //英雄升级
        this.HeroLevelUpPanel_ = this.MainProperty_.transform.FindChild("HeroLevelUp").gameObject.AddComponent<HeroLevelUpPanel>();
        HeroLevelUpPanel_.SetActive(false);

        //英雄技能升级
        this.SkillLevelUpPanel_ = new HeroSkillLevelUpPanel(MainProperty_.transform.FindChild("SkillLevelUp"));
        SkillLevelUpPanel_.SetActive(false);

        //英雄阶级提升
        this.HeroAdvancePanel_ = new HeroAdvancePanel(MainProperty_.transform.FindChild("HeroAdvance"));
        HeroAdvancePanel_.SetActive(false);
        
        //英雄详细属性面板
        this.DetailPropertyPanel_ = new HeroDetailsPropertyPanel(MainProperty_.transform.FindChild("DetailProperty"));
        DetailPropertyPanel_.SetActive(false);
        
        //英雄星级提升
        this.HeroStarUpPanel_ = new HeroStarUpPanel(MainProperty_.transform.FindChild("HeroStarUp"));
        HeroStarUpPanel_.SetActive(false);

#region 其他滑出界面
        //材料掉落界面
        this.MaterialDropoutPanel = new MaterialDropoutPanel(this.OtherProperty_.transform.FindChild("MaterialDropout"));
        MaterialDropoutPanel.SetActive(false);
        //装备升阶界面
        this.EquipUpgradePanel = new EquipUpgradePanel(this.OtherProperty_.transform.FindChild("EquipUpgrade"));
        EquipUpgradePanel.SetActive(false);
        //符文合成界面
        this.RuneCompoundPanel = new RuneCompoundPanel(this.OtherProperty_.transform.FindChild("RuneCompound"));
        RuneCompoundPanel.SetActive(false);
        //英雄命格界面
        this.CastSoulPage_ = new CastSoulPage(this.MainProperty_.transform.FindChild("CastSoulPage"));
        CastSoulPage_.SetActive(false);
        //抽取命格界面
        this.CastSoulPanel_ = new CastSoulPanel(EventReceiver.FindChild("CaseSoul"));
        this.CastSoulPanel_.SetActive(false);
        //再次抽取界面
        this.CastSoulAgainPanel_ = new CastSoulAgainPanel(EventReceiver.FindChild("CaseAgainSoul"));
        this.CastSoulAgainPanel_.SetActive(false);

#endregion
    }

    protected override void OnUpdate()
    {
        // Only the detailed property panel receives per-frame updates from this panel.
        this.DetailPropertyPanel_.OnUpdate();
    }

    protected override System.Collections.IEnumerator OnStart()
    {
        yield break;
    }

    protected override void OnBeginDestroy()
    {
        Instance = null;

        
    }

    protected override void OnActiveAnimationFinished()
    {
        // Once the opening animation ends, refreshes tab visibility and starts any pending guide
        // step.
        CheckRoleOperate();
    }

    /// <summary>
    /// 显示界面
    /// </summary>
    /// <param name="args">[0] 是否从英雄列表进入，用于左右切换；[1] 英雄索引或英雄配置</param>
    protected override void OnShow(params object[] args)
    {
        // Rebuilds the roster each time the panel opens, so roles gained since the last show are
        // included.
        Roles_.Clear();
        Light.SetActive(false);
        EquipIndex_ = -1;
        RuneIndex_ = -1;
        ShowAttack = false;

        // 保存所有英雄
        ClientRole[] roles = PlayerSys.GetAllRoles();
        for (int i = 0; i < roles.Length; ++i)
        {
            if (roles[i] == null)
            {
                continue;
            }

            Roles_.Add(roles[i]);
        }
        // This sort order is what the left and right arrows walk through.
        Roles_.Sort(new RoleListCompare());

        // 保存当前显示的英雄
        bool haveRoles = (bool)args[0];
        if (haveRoles)
        {
            RoleIndex_ = (int)args[1];
            Role_ = PlayerSys.GetRole(RoleIndex_);
            // Linear search for the position of the chosen hero. If no entry matches, SortIndex_
            // keeps its value from the previous show.
            for (int i = 0; i < Roles_.Count; i++)
            {
                if (RoleIndex_ == Roles_[i].RoleIndex)
                    SortIndex_ = i;
            }
        }
        else
        {
            // A hero shown from a RoleReference is not part of the roster. The arrows are hidden
            // below, and RoleIndex_ stays -1 for the sub-panels.
            RoleIndex_ = -1;
            proto.RoleReference role = (proto.RoleReference)args[1];
            Role_ = new ClientRole();
            Role_.ReadFromReference(role);
        }

        // Arrows are first shown or hidden together; CheckLeftRightButton then hides whichever one
        // is at the end of the list.
        LeftButton_.SetActive(haveRoles);
        RightButton_.SetActive(haveRoles);
        if (haveRoles) CheckLeftRightButton();
        // Every fresh show opens on the Property view and clears IsNewRole_.
        ReShowRole(Role_, _HeroDetailsType.Property, false);
    }
    protected override void OnReShow()
    {
        // Restores the view that was active before another panel covered this one.
        ReShowRole(Role_, this.ShowType);
    }
    protected override void OnClose()
    {
    }

    /// <summary>
    /// Subscribes to the same five PlayerSys events and registers the same eight sub-panels that
    /// OnUnregEvent removes, so the two methods must be edited together.
    /// </summary>
    protected override void OnRegEvent()
    {
        PlayerSys.EventUpdateRoleRune += PlayerSys_EventUpdateRoleRune;
        PlayerSys.EventEquipLevelUp += PlayerSys_EventEquipLevelUp;
        PlayerSys.EventOnUpdateRole += PlayerSys_EventOnUpdateRole;
        PlayerSys.EventOnRoleUpgrade += PlayerSys_EventOnRoleUpgrade;
        PlayerSys.EventOnRoleStarup += PlayerSys_EventOnRoleStarup;

        this.HeroLevelUpPanel_.OnRegEvent();
        this.HeroAdvancePanel_.OnRegEvent();
        this.CastSoulAgainPanel_.OnRegEvent();
        this.SkillLevelUpPanel_.OnRegEvent();
        this.HeroStarUpPanel_.OnRegEvent();
        this.RuneCompoundPanel.OnRegEvent();
        this.CastSoulPage_.OnRegEvent();
        this.CastSoulPanel_.OnRegEvent();
    }

    protected override void OnUnregEvent()
    {
        PlayerSys.EventUpdateRoleRune -= PlayerSys_EventUpdateRoleRune;
        PlayerSys.EventEquipLevelUp -= PlayerSys_EventEquipLevelUp;
        PlayerSys.EventOnUpdateRole -= PlayerSys_EventOnUpdateRole;
        PlayerSys.EventOnRoleUpgrade -= PlayerSys_EventOnRoleUpgrade;
        PlayerSys.EventOnRoleStarup -= PlayerSys_EventOnRoleStarup;

        this.HeroLevelUpPanel_.OnUnregEvent();
        this.HeroAdvancePanel_.OnUnregEvent();
        this.SkillLevelUpPanel_.OnUnregEvent();
        this.HeroStarUpPanel_.OnUnregEvent();
        this.RuneCompoundPanel.OnUnregEvent();
        this.CastSoulPage_.OnUnregEvent();
        this.CastSoulPanel_.OnUnregEvent();
        this.CastSoulAgainPanel_.OnUnregEvent();
    }

    // 是否属性界面
    public bool IsMainPropertyActive()
    {
        // True while MainProperty, which holds the tabs and main sub-panels, is active.
        return MainProperty_.activeSelf;
    }

    public ClientRole GetNowRole()
    {
        return Role_;
    }

    /// <summary>
    /// 显示界面
    /// </summary>
    /// <param name="type">界面显示类型</param>
    /// <param name="role">英雄信息</param>
    /// <param name="bLerpExpSlider">是否显示经验条动画</param>
    /// <param name="property">是否属性界面</param>
    public void Show(_HeroDetailsType type, ClientRole role , bool bLerpExpSlider = false, bool property = true)
    {
        // A null role is ignored, and the shown hero stays as it was.
        if (role == null) return;

        // Without animation the baseline is moved to the current level and experience. With
        // animation, the earlier snapshot is kept so ShowHero can animate the bar from it.
        if (!bLerpExpSlider)
        {
            this.OldLevel_ = role.Level;
            this.OldExp_ = role.Exp;
        }

        CheckShowWindow(type, role, bLerpExpSlider, property);
    }
    private void CheckShowWindow(_HeroDetailsType type, ClientRole role, bool bLerpExpSlider, bool property)
    {
        // ShowType must be set before ShowHero, which reads it to decide whether the experience
        // text is shown.
        ShowType = type;
        // 是否显示额外UI
        OtherProperty_.SetActive(type == _HeroDetailsType.Dropout || type == _HeroDetailsType.EquipUpgrade || type == _HeroDetailsType.RuneCompound);
        // 显示英雄
        ShowHero(role, bLerpExpSlider);
        ShowHint();

        // 选中英雄属性界面
        if (property)
        {
            DetailPropertyPanel_.SetActive(false);
            // None is the default view: it highlights the Property tab here and shows the skill
            // panel below.
            if (ShowType == _HeroDetailsType.None)
            {
                UpdateTab(_HeroDetailsType.Property);
            }
        }
        // If the type's integer is at most TAB_COUNT, this runs after the block above and sets the
        // highlight again. UpdateTab only compares against tabs 0 to 5, so a value of 6 leaves
        // every tab unhighlighted.
        if ((int)type <= TAB_COUNT)
        {
            UpdateTab(type);
        }


        // 英雄技能升级
        SkillLevelUpPanel_.SetActive((type == _HeroDetailsType.Skill || type == _HeroDetailsType.None));
        // 英雄等级提升
        HeroLevelUpPanel_.SetActive((type == _HeroDetailsType.LevelUp));
        // 英雄阶级提升
        HeroAdvancePanel_.SetActive((type == _HeroDetailsType.Advance));
        // 英雄星级提升
        HeroStarUpPanel_.SetActive((type == _HeroDetailsType.Starup));
        // 英雄详细属性
        DetailPropertyPanel_.SetActive((type == _HeroDetailsType.Property));
        // 材料掉落
        this.MaterialDropoutPanel.SetActive(type == _HeroDetailsType.Dropout);
        // 装备升阶
        this.EquipUpgradePanel.SetActive(type == _HeroDetailsType.EquipUpgrade);
        // 符文合成
        this.RuneCompoundPanel.SetActive(type == _HeroDetailsType.RuneCompound);
        // 英雄命格
        this.CastSoulPage_.SetActive(type == _HeroDetailsType.CastSoul);

        // Fills only the panel that was just activated. Advance and Starup receive RoleIndex_
        // instead of the role object.
        switch (this.ShowType)
        {
            case _HeroDetailsType.Skill:
            case _HeroDetailsType.None:
                this.SkillLevelUpPanel_.SetUIContent(role, IsNewRole_);
                break;
            case _HeroDetailsType.LevelUp:
                this.HeroLevelUpPanel_.SetUIContent(role);
                break;
            case _HeroDetailsType.Advance:
                this.HeroAdvancePanel_.ShowRole(RoleIndex_);
                break;
            case _HeroDetailsType.Starup:
                this.HeroStarUpPanel_.SetSoulStone(RoleIndex_);
                break;
            case _HeroDetailsType.Property:
                this.DetailPropertyPanel_.SetProperty(role);
                break;
            case _HeroDetailsType.Dropout:
                // The dropout panel remembers which slide-out opened it. The material to show is
                // taken from that slide-out's MaterialInfos at its current MaterialIndex.
                switch (this.MaterialDropoutPanel.ShowType)
                {
                    case _HeroDetailsType.EquipUpgrade:     // 装备升阶
                        this.MaterialDropoutPanel.ShowMaterial(this.EquipUpgradePanel.MaterialInfos[this.EquipUpgradePanel.MaterialIndex], _HeroDetailsType.EquipUpgrade);
                        break;
                    case _HeroDetailsType.RuneCompound:     // 符文合成
                        this.MaterialDropoutPanel.ShowMaterial(this.RuneCompoundPanel.MaterialInfos[this.RuneCompoundPanel.MaterialIndex], _HeroDetailsType.RuneCompound);
                        break;
                }
                break;
            case _HeroDetailsType.CastSoul:
                this.CastSoulPage_.SetInformation(role);
                break;
        }

    }
    /// <summary>
    /// The tab whose index equals the type's integer gets the checked sprite and colours, and every
    /// other tab gets the unchecked style. For example, if the value is 2, tab 2 is checked and
    /// tabs 0, 1, 3, 4 and 5 are not. A value outside 0 to 5 matches no tab and leaves all of them
    /// unchecked.
    /// </summary>
    private void UpdateTab(_HeroDetailsType type)
    {
        for (int i = 0; i < TAB_COUNT; i++)
        {
            Tabs_[i].SetBackground(i == (int)type ? "button_1_1" : "button_1_2");
            Tabs_[i].SetLabelColor(i == (int)type ? FontColor.Tab.Checked : FontColor.Tab.Unchecked);
            Tabs_[i].SetLabelEffectColor(i == (int)type ? FontColor.Tab.CheckedEffect : FontColor.Tab.UnCheckedEffect);
        }

    }

    /// <summary>
    /// 显示英雄
    /// </summary>
    /// <param name="role"></param>
    /// <param name="bLerpExpSlider"></param>
    private void ShowHero(ClientRole role, bool bLerpExpSlider)
    {
        //装备
        ShowHeroEquip(role);
        //符
        ShowHeroRune(role);

        Name_.SetActive(true);
        // 显示职业
        Global.SetOccupation(ProfessionSprite_, role.Reference.occupation);

        List<GradeReference> gradeReference = GlobalConfig.GetGradeReference(role.Grade);
        // Without a grade entry only a debug message is written, and the name label, name
        // background and frame keep whatever they showed before.
        if (gradeReference.Count == 0)
        {
            Debug.Log("以前的老英雄品阶超过了新配置");
        }
        else
        {
            // The grade name's text after '+' becomes a suffix on the hero name. For example, a
            // name of "X+2" gives "Name +2", and a name without '+' gives the bare hero name.
            string[] tmp = gradeReference[0].name.Split('+');
            Global.SetTitleBackground(this.HeroNameBackground_, role.Grade);                // 背景色
            Global.SetHeroFrame(this.Frame_, role.Grade);                                   // 显框
            this.NameLabel_.text = role.Name + (tmp.Length == 1 ? string.Empty : " +" + tmp[1]);    // 名字
        }

        this.PowerLabel_.text = role.Power.ToString();           // 战斗力
        
        // 星级
        if (!this.UpgradeStar_)
        {
            // Lights the first role.Star stars. For example, Star 3 gives stars 0 to 2 "icon_x"
            // and stars 3 to 4 "icon_x_2".
            for (int i = 0; i < HeroStars_.Count; ++i)
                HeroStars_[i].SetStar(i < role.Star ? "icon_x" : "icon_x_2");
        }
        this.UpgradeStar_ = false;

        // 攻击属性
        int skillId = role.Reference.attack_skill_id;
        SkillReference reference = GlobalConfig.GetSkillReference(skillId);
        // A damage_type of 0 selects "icon_wl" with notice 500322; any other value selects
        // "icon_mf" with notice 500323.
        Global.SetSprite(this.Attack_, reference.damage_type == 0 ? "icon_wl" : "icon_mf", false);
        this.AttackLabel_.text = Global.GetSysNotice(reference.damage_type == 0 ? 500322 : 500323);

        // A missing LevelupReference means there is no next level, and the bar is treated as full.
        LevelupReference lastArg = GlobalConfig.GetLevelUpReference(this.OldLevel_ + 1); // 现在等级的最大经验
        LevelupReference nowArg = GlobalConfig.GetLevelUpReference(role.Level + 1);       // 下一级的最大经验
        // The animated path converts both ends to level units. For example, OldLevel_ 5 and
        // OldExp_ 50 out of 100 give OldValue_ 0.5. A new level of 6 with Exp 30 out of 200 gives
        // NowValue_ 30/200 + (6 - 5) = 1.15, so the bar fills, wraps and ends at 0.15.
        if (bLerpExpSlider)
        {
            this.OldValue_ = lastArg == null ? 1.0f : (float)this.OldExp_ / (float)lastArg.role_exp;
            this.NowValue_ = nowArg == null ? 1.0f : (float)this.Role_.Exp / (float)nowArg.role_exp + (Role_.Level - this.OldLevel_);
            // Started by name so StopCoroutine("LerpSlider") can stop it again. ShowModel's
            // StopAllCoroutines also ends it.
            StartCoroutine("LerpSlider");
        }
        else
        {
            // Stops any running animation so it cannot overwrite the values set immediately below.
            StopCoroutine("LerpSlider");
            this.ExpSlider_.value = nowArg == null ? 1.0f : (float)role.Exp / (float)nowArg.role_exp;   // 经验条
            this.Exp_.text = nowArg == null ? "max" : role.Exp + " / " + nowArg.role_exp;               // 经验
            this.Exp_.gameObject.SetActive(this.ShowType == _HeroDetailsType.LevelUp);                  // 经验值显示
            this.LevelLabel_.text = role.Level.ToString();                                              // 等级
        }

    }
    /// <summary>
    /// Each frame advances OldValue_ by deltaTime times 2, so one full level of bar takes about
    /// half a second (0.5 to 1.15 takes about 0.33 s). The slider shows the fractional part, and
    /// the text shows role_exp times that fraction. If OldValue_ already meets NowValue_, the loop
    /// is skipped, the slider keeps its previous value, and only the final text and level are
    /// written.
    /// </summary>
    public System.Collections.IEnumerator LerpSlider()
    {
        if (this.ExpSlider_ == null) yield break;

        float speed = 2.0f;
        int oldLevel = this.OldLevel_;
        // Convert.ToInt32 rounds to the nearest integer, with halves going to even. The level
        // label steps up whenever the rounded OldValue_ is one more than the last counted value,
        // and it stops at Role_.Level.
        int oldvalue = Convert.ToInt32(this.OldValue_);
        LevelupReference nowArg = new LevelupReference();
        while (this.OldValue_ < this.NowValue_)
        {
            if (Convert.ToInt32(this.OldValue_) - oldvalue == 1)
            {
                oldvalue++;
                if (oldLevel < this.Role_.Level)
                    oldLevel++;
            }
            LevelLabel_.text = oldLevel.ToString();
            nowArg = GlobalConfig.GetLevelUpReference(oldLevel + 1);
            this.OldValue_ += Time.deltaTime * speed;
            this.Exp_.text = nowArg == null ? "max" : Convert.ToInt32(nowArg.role_exp * (this.OldValue_ % 1.0f)) + " / " + nowArg.role_exp;

            // On the last step OldValue_ may pass NowValue_, so the slider is clamped to
            // NowValue_'s fraction instead.
            if (this.OldValue_ > this.NowValue_)
            {
                this.ExpSlider_.value = (this.NowValue_) % 1.0f;
            }
            else
            {
                this.ExpSlider_.value = (this.OldValue_) % 1.0f;
            }
            yield return null;
        }
        // exp 完全转换
        nowArg = GlobalConfig.GetLevelUpReference(this.Role_.Level + 1);
        this.Exp_.text = nowArg == null ? "max" : Role_.Exp + " / " + nowArg.role_exp;
        this.LevelLabel_.text = this.Role_.Level.ToString();
    }

    /// <summary>
    /// Lets a caller fix the animation baseline before a Show call with bLerpExpSlider true. The
    /// values stay until a Show call with bLerpExpSlider false replaces them.
    /// </summary>
    public void SetOldLevel(int oldLevel, int oldExp)
    {
        this.OldLevel_ = oldLevel;
        this.OldExp_ = oldExp;
    }

    /// <summary>
    /// 显示模型
    /// </summary>
    private void ShowModel(ClientRole role)
    {
        // Stops every coroutine on this behaviour, including LerpSlider and SetProperty, before
        // the model coroutine starts.
        StopAllCoroutines();
        Character character = AssetLoader.GetCharacterDefine(role.Reference.res_id);

        StartCoroutine(ShowModel(character, new Vector3(0.0f, -0.5f, 7.5f), Vector3.one, new Vector3(0.0f, 180.0f, 0.0f)));
    }

    /// <summary>
    /// 显示装备
    /// </summary>
    /// <param name="role"></param>
    private void ShowHeroEquip(ClientRole role)
    {
        // Empty equipment slots are skipped, and their widgets are not updated by this method.
        ClientItem[] equips = role.Equips;
        for (int i = 0; i < equips.Length; ++i)
        {
            if (equips[i] == null) continue;
            EquipGradeReference equipGrade = GlobalConfig.GetEquipGradeReference(equips[i].Id, equips[i].Level);
            EquipList_[i].SetEquip(role, equips[i], equipGrade);
        }
    }
    /// <summary>
    /// 渲染符文
    /// </summary>
    /// <param name="role"></param>
    private void ShowHeroRune(ClientRole role)
    {
        ClientItem[] runes = role.Runes;
        // Gets the grade entries for the next grade and sorts them so that entry i is the rune
        // required for slot i.
        List<GradeReference> gradeList = GlobalConfig.GetGradeReference(role.Grade + 1);
        gradeList.Sort(new GradeReferenceCompare());
        for (int i = 0; i < runes.Length; ++i)
        {
            if (runes[i] == null)
            {
                // An empty slot only shows a hint when the next grade has an entry for it;
                // otherwise it is shown blank.
                if (i < gradeList.Count)
                {
                    // 下一个阶级装备id
                    ClientItem nextRune = new ClientItem(gradeList[i].cost_refid);
                    // 背包是否有符文
                    bool hasCount = PackageSys.GetRuneCount(nextRune.Id) > 0;
                    // 对应的碎片信息                
                    ClientItem fragment = PackageSys.GetRuneFragment(nextRune.Id);
                    // 是否有足够的碎片
                    bool hasFragment = (fragment != null) ? PackageSys.GetCount(fragment.Id) >= fragment.Reference.effect2_value : false;
                    // 英雄等级
                    ItemReference itemReference = GlobalConfig.GetItemReference(gradeList[i].cost_refid);
                    bool roleLevel = role.Level >= itemReference.role_level;

                    // The flag passed to SetRune is true only when the rune is in the bag, or
                    // enough fragments are held, and the hero also meets the item's role_level.
                    // For example, 12 fragments against a requirement of 10 gives true at hero
                    // level 30 with role_level 25, and false at level 20.
                    bool isRedSprite = true;
                    // 背包里面有这个符文
                    if (hasCount)
                    {
                        // 等级足够
                        isRedSprite = roleLevel;
                    }
                    else if (!hasCount && hasFragment)
                    {
                        isRedSprite = roleLevel;
                    }
                    else
                    {
                        isRedSprite = false;
                    }
                    // 符文标识
                    string icon = Global.GetRuneIcon(i);
                    RuneList_[i].SetRune(icon, isRedSprite);
                }
                else
                {
                    RuneList_[i].SetRune(string.Empty, false);
                }
                continue;
            }
            // A filled slot shows its item without the flag.
            RuneList_[i].SetRune(runes[i], false);
        }
    }
    /// <summary>
    /// 左右箭头切换
    /// </summary>
    private void CheckLeftRightButton()
    {
        // For example, with three roles, SortIndex_ 0 hides the left arrow, and SortIndex_ 2 hides
        // the right arrow.
        this.LeftButton_.SetActive(this.SortIndex_ > 0);
        this.RightButton_.SetActive(this.SortIndex_ < (Roles_.Count - 1));
    }
    /// <summary>
    /// Passed to the skill panel's SetUIContent. ReShowRole sets it, and it is true only when the
    /// right arrow is pressed during the SkillLevelUp3 guide.
    /// </summary>
    private bool IsNewRole_ = false;
    /// <summary>
    /// 重新显示英雄
    /// </summary>
    /// <param name="role"></param>
    /// <param name="showType"></param>
    /// <param name="isNewRole"></param>
    private void ReShowRole(ClientRole role, _HeroDetailsType showType = _HeroDetailsType.Property, bool isNewRole = false)
    {
        this.IsNewRole_ = isNewRole;
        // Show runs with bLerpExpSlider false, so the experience baseline is reset to the hero
        // being shown before its model is loaded.
        Show(showType, role);
        ShowModel(role);
    }
    private void ShowHint()
    {
        // Indexes Tabs_ by the enum's integer value, so Skill, LevelUp, Advance, Starup, Property
        // and Draug must map to tab positions 0 to 5. The Skill, LevelUp and Property hint points
        // are always off; the Advance, Starup and Draug points come from Global checks on Role_.
        Tabs_[(int)_HeroDetailsType.Skill].SetPointActive(false);
        Tabs_[(int)_HeroDetailsType.LevelUp].SetPointActive(false);
        Tabs_[(int)_HeroDetailsType.Advance].SetPointActive(Global.CheckHintAdvance(Role_));
        Tabs_[(int)_HeroDetailsType.Starup].SetPointActive(Global.CheckHintSoulStone(Role_));
        Tabs_[(int)_HeroDetailsType.Property].SetPointActive(false);
        Tabs_[(int)_HeroDetailsType.Draug].SetPointActive(Global.CheckHintDraug(Role_));
    }


    /*******************************UI 触发事件 *****************************/
    /// <summary>
    /// 点击切换Tab
    /// </summary>
    private void OnTabClick()
    {
        int index = UIElements.UITab.Current.Index;
        #region 引导屏蔽
        // While a rune guide is running, only the RuneUpgrade guide lets the Advance tab through,
        // and every other rune guide blocks all tabs. The skill, exp and Draug guides each allow
        // only their own tab.
        if (NoviceGuide.Instance.IsRune())
        {
            if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.RuneUpgrade))
            {
                if (index != (int)_HeroDetailsType.Advance)
                    return;
            }
            else
            {
                return;
            }
        }
        else if (NoviceGuide.Instance.IsSkill())
        {
            if (index != (int)_HeroDetailsType.Skill)
                return;
        }
        else if (NoviceGuide.Instance.IsExp())
        {
            if (index != (int)_HeroDetailsType.LevelUp)
            {
                return;
            }
        }
        else if (NoviceGuide.Instance.IsDraug())
        {
            if (index != (int)_HeroDetailsType.Draug)
            {
                return;
            }
        }
        else if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_3))
        {
            return;
        }
        else if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining))
        {
            return;
        }
        else if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_2))
        {
            return;
        }
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining2))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp3) || NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp5))
            return;
        // These three skill guides allow a tab click only while the guide arrow points at tab 0.
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp)
            || NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp2)
            || NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp4))
        {
            if (NoviceGuide.Instance.GetNowInfo().ArrowTarget != @"HeroDetailsPanel/EventReceiver/MainProperty/PackageTable/0")
            {
                return;
            }

        }
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_4))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Altar))
            return;
        if(NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon8))
            return;
#endregion

        
        // Maps tab positions 0 to 5 to view types; any other index falls back to Skill.
        _HeroDetailsType type = _HeroDetailsType.Skill;
        switch (index)
        {
            case 0:
                type = _HeroDetailsType.Skill;
                break;
            case 1:
                type = _HeroDetailsType.LevelUp;
                break;
            case 2:
                type = _HeroDetailsType.Advance;
                break;
            case 3:
                type = _HeroDetailsType.Starup;
                break;
            case 4:
                type = _HeroDetailsType.Property;
                break;
            case 5:
                type = _HeroDetailsType.CastSoul;
                break;
        }
        // Calls CheckShowWindow directly, so the experience baseline is left unchanged, and
        // property false keeps the detail panel from being hidden before the switch.
        CheckShowWindow(type, Role_, false, false);
        CheckRoleOperate();
    }
    /// <summary>
    /// 切换显示角色： 向左按钮事件
    /// </summary>
    private void OnLeftButtonClick()
    {
        #region 引导屏蔽
        if (NoviceGuide.Instance.IsDraug())
            return;
        if (NoviceGuide.Instance.IsSkill())
            return;
        if (NoviceGuide.Instance.IsExp())
            return;
        if (NoviceGuide.Instance.IsRune())
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_3))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining2))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp5))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_4))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial_2))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Altar))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon8))
            return;
#endregion

        // Already at the first hero, so nothing changes.
        if (SortIndex_ <= 0) return;

        // Switching heroes hides the star-up guide.
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.HeroStarUp))
            NoviceGuide.Instance.SetActive(false);

        // If the previous entry's role no longer exists in PlayerSys, SortIndex_ stays where it
        // is, and the current hero is simply shown again below.
        if (PlayerSys.GetRole(Roles_[SortIndex_ - 1].RoleIndex) != null)
        {
            SortIndex_ -= 1;
            CheckLeftRightButton();
            Role_ = PlayerSys.GetRole(Roles_[SortIndex_].RoleIndex);
            RoleIndex_ = Role_.RoleIndex;
            // The six tab views carry over to the new hero; any other view, such as a slide-out,
            // falls back to None.
            if (ShowType != _HeroDetailsType.Skill
                && ShowType != _HeroDetailsType.LevelUp
                && ShowType != _HeroDetailsType.Advance
                && ShowType != _HeroDetailsType.Starup
                && ShowType != _HeroDetailsType.Property
                && ShowType != _HeroDetailsType.CastSoul)
                ShowType = _HeroDetailsType.None;
        }
        // 检测滑出界面
        ShowSkill();
        // Slide-out views have already been reset by ShowSkill, so the new hero opens on a tab
        // view or on None, which shows the skill panel.
        ReShowRole(Role_, ShowType);

        Light.SetActive(false);
        CheckRoleOperate();
        // Runs after ReShowRole: it stops SetProperty, clears the model camera's children, empties
        // the stat-gain labels and resets the star widgets.
        ResetProperty();
        UpgradeStar_ = false;
    }
    /// <summary>
    /// 切换显示角色： 向右按钮事件
    /// </summary>
    private void OnRightButtonClick()
    {
        #region 引导屏蔽
        if (NoviceGuide.Instance.IsDraug())
            return;

        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp))
            return;
        if (NoviceGuide.Instance.IsExp())
            return;
        if (NoviceGuide.Instance.IsRune())
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_3))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining2))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp5))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_4))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial_2))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Altar))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon8))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp2))
            return;
        // During SkillLevelUp3 the arrow is allowed only while the guide points at the right
        // button.
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp3) &&
            NoviceGuide.Instance.GetNowInfo().ArrowTarget != @"HeroDetailsPanel/EventReceiver/Role/RightButton")
            return;
#endregion
        if (SortIndex_ >= Roles_.Count) return;

        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.HeroStarUp))
            NoviceGuide.Instance.SetActive(false);

        // Moves only while a next entry exists; at the end of the list the right arrow is hidden
        // instead.
        if (SortIndex_ + 1 < Roles_.Count)
        {
            SortIndex_ += 1;
            CheckLeftRightButton();
            Role_ = PlayerSys.GetRole(Roles_[SortIndex_].RoleIndex);
            RoleIndex_ = Role_.RoleIndex;
            if (ShowType != _HeroDetailsType.Skill
                && ShowType != _HeroDetailsType.LevelUp
                && ShowType != _HeroDetailsType.Advance
                && ShowType != _HeroDetailsType.Starup
                && ShowType != _HeroDetailsType.Property
                && ShowType != _HeroDetailsType.CastSoul)
                ShowType = _HeroDetailsType.None;
        }
        else
        {
            RightButton_.SetActive(false);
        }
        // 显示滑出界面check
        ShowSkill();
        // Shows the hero with IsNewRole_ true only while the SkillLevelUp3 guide is running.
        ReShowRole(Role_, ShowType, NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp3));
        // For these two guides, pressing the arrow completes the current step by sending a
        // "Click"/"Next" condition.
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp3) || NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_2))
            NoviceGuide.Instance.CheckNoviceGuide("Click", "Next");
        Light.SetActive(false);
        CheckRoleOperate();
        ResetProperty();
        UpgradeStar_ = false;
    }
    /// <summary>
    /// 重置界面中所有属性
    /// </summary>
    public void ResetProperty()
    {
        // SetProperty was started by name, so it can also be stopped by name here.
        StopCoroutine("SetProperty");
        Global.ClearChild(Global.GetModelCamera());
        ResetText();
        for (int i = 0; i < HeroStars_.Count; i++)
        {
            HeroStars_[i].ResetProperty();
        }
    }
    private void ResetText()
    {
        AddHp_.text = string.Empty;
        AddAtt_.text = string.Empty;
        AddDef_.text = string.Empty;
        AddMDef_.text = string.Empty;
    }

    /// <summary>
    /// 离开滑出界面时重置显示类型
    /// </summary>
    private void ShowSkill()
    {
        // Views that live in OtherProperty revert to None. CheckShowWindow treats None like Skill
        // for the main panel.
        if (this.ShowType == _HeroDetailsType.EquipUpgrade || this.ShowType == _HeroDetailsType.RuneCompound || this.ShowType == _HeroDetailsType.Dropout)
        {
            this.ShowType = _HeroDetailsType.None;
        }
    }
    /// <summary>
    /// 点击关闭界面
    /// </summary>
    private void OnCloseClick()
    {
        #region 引导屏蔽
        if (NoviceGuide.Instance.IsDraug())
            return;
        if (NoviceGuide.Instance.IsSkill())
            return;
        if (NoviceGuide.Instance.IsExp())
            return;
        if (NoviceGuide.Instance.IsRune())
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_3))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_2))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining2))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial_2))
            return;
#endregion
        // Clears animations and labels before the panel is closed, so they do not carry over to
        // the next open.
        ResetProperty();
        UpgradeStar_ = false;
        UIManager.ClosePanel<HeroDetailsPanel>(true);
    }
    /// <summary>
    /// 点击返回按钮
    /// </summary>
    private void OnBackClick()
    {
        // Returning from the dropout view reopens whichever slide-out launched it, for the same
        // slot, and shows that slide-out's current material again. From any other view, this
        // returns to the Skill view.
        if (this.ShowType == _HeroDetailsType.Dropout)
        {
            switch (this.MaterialDropoutPanel.ShowType)
            {
                case _HeroDetailsType.EquipUpgrade:     // 装备升阶
                    this.Show(_HeroDetailsType.EquipUpgrade, this.Role_, false, true);
                    this.EquipUpgradePanel.ShowEquip(this.RoleIndex_, this.EquipIndex_);
                    this.MaterialDropoutPanel.ShowMaterial(this.EquipUpgradePanel.MaterialInfos[this.EquipUpgradePanel.MaterialIndex], _HeroDetailsType.EquipUpgrade);
                    break;
                case _HeroDetailsType.RuneCompound:     // 符文合成
                    this.Show(_HeroDetailsType.RuneCompound, this.Role_, false, true);
                    this.RuneCompoundPanel.ShowRune(this.RoleIndex_, this.RuneIndex_);
                    this.MaterialDropoutPanel.ShowMaterial(this.RuneCompoundPanel.MaterialInfos[this.RuneCompoundPanel.MaterialIndex], _HeroDetailsType.RuneCompound);
                    break;
            }
        }
        else
        {
            this.Show(_HeroDetailsType.Skill, this.Role_, false, true);
        }

        CheckRoleOperate();
    }
    /// <summary>
    /// 显示攻击属性
    /// </summary>
    private void OnAttackClick()
    {
        // Label visibility and the ShowAttack flag are flipped together, so they always match.
        this.AttackLabel_.gameObject.SetActive(!this.ShowAttack);
        this.ShowAttack = !this.ShowAttack;
    }
    /// <summary>
    /// 检测功能开启
    /// </summary>
    /// <returns>是否有新功能开启</returns>
    private bool CheckRoleOperate()
    {
        // Each tab in these cases is shown once its guide is complete or currently running.
        // Advance and Starup are also shown from player level 10, and Draug from level 36. Tabs
        // whose index matches none of these cases keep their current visibility.
        for (int i = 0; i < TAB_COUNT; i++)
        {
            switch (i)
            {
                case (int)_HeroDetailsType.LevelUp:
                    Tabs_[i].SetActive(PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.Exp) || NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Exp));
                    break;
                case (int)_HeroDetailsType.Skill:
                    Tabs_[i].SetActive(PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.SkillLevelUp) || NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp));
                    break;
                case (int)_HeroDetailsType.Advance:
                    Tabs_[i].SetActive(PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.RuneCompound1) || NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.RuneCompound1) || PlayerSys.GetLevel() >= 10);
                    break;
                case (int)_HeroDetailsType.Starup:
                    Tabs_[i].SetActive(PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.HeroStarUp) || NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.HeroStarUp) || PlayerSys.GetLevel() >= 10);
                    break;
                case (int)_HeroDetailsType.Draug:
                    Tabs_[i].SetActive(PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.Draug) || NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Draug) || PlayerSys.GetLevel() >= 36);
                    break;
            }

        }

        // Ordered chain: the first condition that holds decides which guide step is requested, so
        // moving a branch changes priority. The method returns true when a step was requested and
        // false when it falls through to the default CheckNoviceGuide call or returns early.
        if (NoviceGuideDef.CheckEquipRefining(Role_) >= 0 && !PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.EquipRefining))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Check", "EquipRefining");
        }
        else if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.EquipRefining_2))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Check", "EquipRefining");
        }
        else if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.EquipRefining_3))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Check", "EquipRefining");
        }
        else if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.EquipRefining_4))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Check", "EquipRefining");
        }
        else if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.EquipRefining2))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Check", "EquipRefining");
        }
        else if (NoviceGuideDef.CheckRuneGuide(Role_, 0))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Check", "RuneCompound0");
        }
        else if (NoviceGuideDef.CheckRuneGuide(Role_, 1))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Check", "RuneCompound1");
        }
        else if (NoviceGuideDef.CheckRuneGuide(Role_, 2))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Check", "RuneCompound2");
        }
        else if (NoviceGuideDef.CheckRuneGuide(Role_, 3))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Check", "RuneCompound3");
        }
        else if (NoviceGuideDef.CheckRuneUpgrade(Role_))
        {
            // While MainProperty is hidden, only the default guide check runs. Otherwise the step
            // depends on whether the advance panel is already open.
            if (!MainProperty_.activeSelf)
            {
                NoviceGuide.Instance.CheckNoviceGuide();
                return false;
            }
            if (!this.HeroAdvancePanel_.GetActiveSelf())
            {
                NoviceGuide.Instance.CheckNoviceGuide("Check", "RoleUpgrade");
            }
            else
            {
                NoviceGuide.Instance.CheckNoviceGuide("Open", "HeroAdvance");
            }
        }
        else if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.Exp) && MainProperty_.activeSelf)
        {
            if (!HeroLevelUpPanel_.GetActiveSelf())
            {
                NoviceGuide.Instance.CheckNoviceGuide("Check", "Exp");
            }
            else
            {
                NoviceGuide.Instance.CheckNoviceGuide("Open", "Exp");
            }
        }
        else if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.SkillLevelUp) && MainProperty_.activeSelf)
        {
            if (!SkillLevelUpPanel_.GetActiveSelf())
            {
                NoviceGuide.Instance.CheckNoviceGuide("Check", "SkillUp");
            }
            else
            {
                NoviceGuide.Instance.CheckNoviceGuide("Open", "SkillUp");
            }
        }
        else if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.SkillLevelUp2))
        {
            if (!SkillLevelUpPanel_.GetActiveSelf())
            {
                NoviceGuide.Instance.CheckNoviceGuide("Check", "SkillUp");
            }
            else
            {
                NoviceGuide.Instance.CheckNoviceGuide("Open", "SkillUp");
            }
        }
        else if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.SkillLevelUp3))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Open", "SkillUp");
        }
        else if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.SkillLevelUp4))
        {
            if (!SkillLevelUpPanel_.GetActiveSelf())
            {
                NoviceGuide.Instance.CheckNoviceGuide("Check", "SkillUp");
            }
            else
            {
                NoviceGuide.Instance.CheckNoviceGuide("Open", "SkillUp");
            }
        }
        else if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.SkillLevelUp5))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Open", "SkillUp");
        }
        else if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.LookForMaterial))
        {
            if (!EquipUpgradePanel.GetActiveSelf())
            {
                NoviceGuide.Instance.CheckNoviceGuide("Check", "LookForMaterial");
            }
            else
            {
                NoviceGuide.Instance.CheckNoviceGuide("Click", "LookForMaterial");
            }
        }
        else if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.Altar))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Check", "Altar");
        }
        else if (NoviceGuideDef.CheckNoviceType(NoviceGuideDef.GuideType.HeroStarUp) && MainProperty_.activeSelf)
        {
            // The star-up guide continues only when the shown hero is the roster entry chosen by
            // Global.CheckAllRolesSoulStone.
            if (Role_.Id != this.Roles_[Global.CheckAllRolesSoulStone()].Id) return false;
            if (!HeroStarUpPanel_.GetActiveSelf())
            {
                NoviceGuide.Instance.CheckNoviceGuide("Check", "HeroStarUp");
            }
            else
            {
                NoviceGuide.Instance.CheckNoviceGuide("Open", "HeroStarUp");
            }
        }
        else if (!PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.Draug) && NoviceGuideDef.CheckNoviceRoleLevel(NoviceGuideDef.GuideType.Draug, Role_.Id) && MainProperty_.activeSelf)
        {
            if (CastSoulPage_.GetActiveSelf())
            {
                NoviceGuide.Instance.CheckNoviceGuide("Open", "DraugPanel");
            }
            else if (SkillLevelUpPanel_.GetActiveSelf())
            {
                NoviceGuide.Instance.CheckNoviceGuide("Check", "SkillPanelToDraug");
            }
            else if (HeroLevelUpPanel_.GetActiveSelf())
            {
                NoviceGuide.Instance.CheckNoviceGuide("Check", "LevelUpPanelToDraug");
            }
            else
            {
                NoviceGuide.Instance.CheckNoviceGuide("Check", "SkillPanelToDraug");
            }
        }
        else
        {
            NoviceGuide.Instance.CheckNoviceGuide();
            return false;
        }
        return true;
    }
    /// <summary>
    /// 检测装备升阶
    /// </summary>
    /// <param name="equip"></param>
    /// <param name="roleLevel"></param>
    /// <returns></returns>
    private bool CheckEquipRefining(ClientItem equip, int roleLevel)
    {
        // Requests the same "Click"/"EquipRefining" step when the slot passes CheckEquipRefining
        // and any of three refining guides is still incomplete. It returns true so the caller
        // skips CheckRoleOperate.
        if (NoviceGuideDef.CheckEquipRefining(equip, Role_.Level) && !PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.EquipRefining))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Click", "EquipRefining");
            return true;
        }
        if (NoviceGuideDef.CheckEquipRefining(equip, Role_.Level) && !PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.EquipRefining_3))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Click", "EquipRefining");
            return true;
        }
        if (NoviceGuideDef.CheckEquipRefining(equip, Role_.Level) && !PlayerSys.IsCompleteGuide(NoviceGuideDef.GuideType.EquipRefining2))
        {
            NoviceGuide.Instance.CheckNoviceGuide("Click", "EquipRefining");
            return true;
        }
        return false;
    }
    /// <summary>
    /// 检测符文合成
    /// </summary>
    /// <param name="role"></param>
    /// <param name="gradeList"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private bool CheckRuneCompound(ClientRole role, List<GradeReference> gradeList, int index)
    {
        if (!NoviceGuideDef.CheckRuneCompound(role, gradeList, index))
        {
            return false;
        }
        // The step value includes the slot number; for example, index 2 requests "RuneCompound2".
        NoviceGuide.Instance.CheckNoviceGuide("Click", "RuneCompound" + index);
        return true;
    }
    /// <summary>
    /// 检测符文镶嵌
    /// </summary>
    /// <param name="role"></param>
    /// <param name="gradeList"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private bool CheckRuneMosaic(ClientRole role, List<GradeReference> gradeList, int index)
    {
        if (!NoviceGuideDef.CheckRuneMosaic(role, gradeList, index))
        {
            return false;
        }
        // Sends a "Finish" condition for the slot's rune compound step. OnRuneButtonClick tries
        // this before CheckRuneCompound.
        NoviceGuide.Instance.CheckNoviceGuide("Finish", "RuneCompound" + index);
        return true;
    }


    /// <summary>
    /// 点击装备按钮的时候
    /// </summary>
    private void OnEquipButtonClick()
    {
        #region 引导屏蔽
        if (NoviceGuide.Instance.IsDraug())
            return;
        if (NoviceGuide.Instance.IsSkill())
            return;
        if (NoviceGuide.Instance.IsExp())
            return;
        if (NoviceGuide.Instance.IsRune())
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp5))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_4))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Altar))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon8))
            return;
#endregion

        int index = UIEquip.Current.Index;
        #region 引导屏蔽
        // During refining guides, only the slot returned by
        // NoviceGuideDef.CheckEquipRefining(Role_) can be clicked. During LookForMaterial, only
        // slot 1 can be clicked.
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining) ||
            NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_2) ||
            NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_3) ||
            NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining2))
        {
            if (NoviceGuideDef.CheckEquipRefining(Role_) != index)
                return;
        }
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial) && index != 1)
        {
            return;
        }
#endregion
        EquipIndex_ = index;
        ClientItem equip = Role_.Equips[index];
        CheckMainProperty();

        Light.SetActive(true);
        // Moves the highlight onto the clicked slot.
        Light.transform.position = this.EquipList_[index].GetPosition();
        ShowEquipInfo();
        // Show switches to the EquipUpgrade slide-out. The upgrade panel is then filled for this
        // hero index and slot.
        Show(_HeroDetailsType.EquipUpgrade, this.Role_, false, true);
        this.EquipUpgradePanel.ShowEquip(this.RoleIndex_, index);

        if (!CheckEquipRefining(equip, Role_.Level))
            CheckRoleOperate();

        // Runs last so the tab highlight reflects None rather than the slide-out type set by Show.
        UpdateTab(_HeroDetailsType.None);
    }
    /// <summary>
    /// 点击符文按钮的时候
    /// </summary>
    private void OnRuneButtonClick()
    {
        // The slot index is read before the guide checks because the rune guides use it.
        // RuneCompound1 to RuneCompound4 allow only slots 0 to 3 respectively, and every other
        // rune guide blocks the click.
        int index = UIRune.Current.Index;
        #region 引导屏蔽
        if (NoviceGuide.Instance.IsDraug())
            return;
        if (NoviceGuide.Instance.IsSkill())
            return;
        if (NoviceGuide.Instance.IsExp())
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_3))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_2))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining2))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.SkillLevelUp5))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.EquipRefining_4))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial_2))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Altar))
            return;
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.NormalDungeon8))
            return;
        if (NoviceGuide.Instance.IsRune())
        {
            if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.RuneCompound1))
            {
                if (index != 0)
                    return;
            }
            else if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.RuneCompound2))
            {
                if (index != 1)
                    return;
            }
            else if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.RuneCompound3))
            {
                if (index != 2)
                    return;
            }
            else if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.RuneCompound4))
            {
                if (index != 3)
                    return;
            }
            else
            {
                return;
            }
        }


#endregion
        RuneIndex_ = index;
        // Uses the same sorted next-grade list as ShowHeroRune, so index selects the rune required
        // for this slot.
        List<GradeReference> gradeList = GlobalConfig.GetGradeReference(this.Role_.Grade + 1);
        gradeList.Sort(new GradeReferenceCompare());

        ClientItem[] runes = Role_.Runes;

        CheckMainProperty();
        Show(_HeroDetailsType.RuneCompound, Role_, false, true);
        this.RuneCompoundPanel.ShowRune(RoleIndex_, index);
        Light.SetActive(true);
        Light.transform.position = this.RuneList_[index].GetPosition();
        ShowEquipInfo();

        // For an empty slot with a required rune, a successful mosaic or compound guide step ends
        // the handler, which skips CheckRoleOperate and UpdateTab.
        if (runes[index] == null && index < gradeList.Count)
        {
            if (CheckRuneMosaic(Role_, gradeList, index))
                return;
            if (CheckRuneCompound(Role_, gradeList, index))
                return;
        }
        CheckRoleOperate();

        UpdateTab(_HeroDetailsType.None);
    }
    /// <summary>
    /// 检测主面板状态
    /// </summary>
    public void CheckMainProperty()
    {
        // Derives ShowType from whichever main sub-panel is visible, checked in this order; if
        // none is visible, it uses None.
        if (SkillLevelUpPanel_.GetActiveSelf())
        {
            ShowType = _HeroDetailsType.Skill;
        }
        else if (HeroLevelUpPanel_.GetActiveSelf())
        {
            ShowType = _HeroDetailsType.LevelUp;
        }
        else if (HeroAdvancePanel_.GetActiveSelf())
        {
            ShowType = _HeroDetailsType.Advance;
        }
        else if (HeroStarUpPanel_.GetActiveSelf())
        {
            ShowType = _HeroDetailsType.Starup;
        }
        else if (DetailPropertyPanel_.GetActiveSelf())
        {
            ShowType = _HeroDetailsType.Property;
        }
        else
        {
            ShowType = _HeroDetailsType.None;
        }
    }
    /// <summary>
    /// 隐藏详细属性面板
    /// </summary>
    private void ShowEquipInfo()
    {
        this.DetailPropertyPanel_.SetActive(false);
    }
    
    /// <summary>
    /// 点击属性面板
    /// </summary>
    private void OnClosePropertyClick()
    {
        // The detail panel is hidden first, so CheckMainProperty cannot pick Property. The view
        // then falls back to whichever other main panel is still open, or to None.
        DetailPropertyPanel_.SetActive(false);
        Light.SetActive(false);
        CheckMainProperty();
        Show(this.ShowType, this.Role_, false, true);
    }

    private void PlayerSys_EventUpdateRoleRune(S2CRuneUpdate.Type arg1, int arg2, int arg3, int arg4)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        // Counts filled rune slots. When every slot is filled, the view moves to Advance;
        // otherwise it uses Upgrade.
        int count = 0;
        ClientItem[] runes = Role_.Runes;
        foreach (ClientItem rune in runes)
        {
            if (rune == null) continue;
            ++count;
        }
        Show(count == runes.Length ? _HeroDetailsType.Advance : _HeroDetailsType.Upgrade, this.Role_, false, true);
        // The effect plays at the highlight's position, which is the rune slot last clicked, and
        // the highlight is hidden afterwards.
        Global.PlayUIEffect(GlobalEffectPath.SelectstoneEffect, Light.transform.position);
        Global.PlayUISound("qianghuaanniu");
        this.Light.SetActive(false);
        
        CheckRoleOperate();
    }

    private void PlayerSys_EventEquipLevelUp(int arg1, int arg2, int arg3)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        this.Show(this.ShowType, this.Role_, false, true);
        // The slide-out is refreshed and the effect played only while the equip upgrade panel is
        // visible, using the slot stored in EquipIndex_.
        if (!this.EquipUpgradePanel.GetActiveSelf()) return;
        this.EquipUpgradePanel.ShowEquip(this.RoleIndex_, this.EquipIndex_);
        this.EquipUpgradePanel.PlayUpgradeEffect();
    }
    private void PlayerSys_EventOnRoleUpgrade(S2CRoleUpgrade msg)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        // The effect, the stat-gain animation and the rune effects run only while the Advance view
        // is shown.
        if (this.ShowType == _HeroDetailsType.Advance)
        {
            // 播放阶级提升动画
            PlayStarup_ = false;
            UpgradeStar_ = false;

            Global.PlayUIEffect(GlobalEffectPath.HeroUpGradeEffect, ModelEffectPos_.transform.position);
            StartCoroutine("SetProperty");
            for (int i = 0; i < RuneList_.Count; i++)
                RuneList_[i].SetRuneEffect();
        }
    }

    private void PlayerSys_EventOnUpdateRole(S2CUpdateRole msg)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        proto.Role role = new proto.Role();
        // 找相应的英雄
        for (int i = 0; i < msg.role_size(); ++i)
        {
            if (msg.role(i).id == PlayerSys.GetRole(this.RoleIndex_).Id)
            {
                role = msg.role(i);
                break;
            }
        }
        // The level is compared against the baseline saved by the last Show call, so the effect
        // and stat-gain animation play only on an actual level gain.
        if (role.level > this.OldLevel_)
        {
            Global.PlayUIEffect(GlobalEffectPath.LevelUp, ModelEffectPos_.transform.position);
            Global.PlayUISound("hero_levelup");
            PlayStarup_ = false;
            UpgradeStar_ = false;
            StartCoroutine("SetProperty");
        }
        // Animates the experience bar from the saved baseline only while the level-up panel is
        // open.
        Show(ShowType, Role_, HeroLevelUpPanel_.GetActiveSelf(), true);
        // While the Exp guide waits for its "Click"/"Exp" step, CheckRoleOperate is skipped so
        // that step is kept.
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.Exp))
        {
            GuideInfo guideInfo = NoviceGuide.Instance.GetNowInfo();
            if (guideInfo.ConditionType == "Click" && guideInfo.ConditionValue == "Exp")
                return;
        }
        CheckRoleOperate();
    }

    /// <summary>
    /// 升星返回
    /// </summary>
    /// <param name="msg"></param>
    private void PlayerSys_EventOnRoleStarup(S2CRoleStarUp msg)
    {
        if (!msg.success) return;
        // UpgradeStar_ stops the next ShowHero from redrawing the stars. SetProperty then resets
        // and plays the newest star, at index Role_.Star - 1.
        PlayStarup_ = true;
        UpgradeStar_ = true;
        Global.PlayUIEffect(GlobalEffectPath.HeroStarUpEffect, ModelEffectPos_.transform.position);  // 播放光效
        Global.PlayUISound("starup");
        StartCoroutine("SetProperty");
    }

    private System.Collections.IEnumerator SetProperty()
    {

        // The stat baseline comes from the sub-panel's OldRole snapshot. The delay is 1 s for
        // Advance, 2 s for Starup and 0 s for LevelUp.
        ClientRole oldRole = null;
        float time = 0.0f;
        switch (this.ShowType)
        {
            case _HeroDetailsType.Advance:
                oldRole = this.HeroAdvancePanel_.OldRole;
                time = 1.0f;
                break;
            case _HeroDetailsType.Starup:
                oldRole = this.HeroStarUpPanel_.OldRole;
                time = 2.0f;
                break;
            case _HeroDetailsType.LevelUp:
                oldRole = this.HeroLevelUpPanel_.OldRole;
                break;
        }

        // Clears the previous gains so old numbers are not shown while the effect plays.
        ResetText();
        // Timeline in seconds for Starup: labels filled at 2, tweens played at 5, coroutine ends
        // at 9. For Advance it is 1, 3 and 6. For LevelUp it is 0, 1 and 3.
        yield return new WaitForSeconds(time);
        AddHpPos_.enabled = true;
        AddAttPos_.enabled = true;
        AddDefPos_.enabled = true;
        AddMDefPos_.enabled = true;
        AddHpAph_.enabled = true;
        AddAttAph_.enabled = true;
        AddDefAph_.enabled = true;
        AddMDefAph_.enabled = true;
        // Tweens are rewound so that each run starts from the same position and alpha.
        AddHpPos_.ResetToBeginning();
        AddAttPos_.ResetToBeginning();
        AddDefPos_.ResetToBeginning();
        AddMDefPos_.ResetToBeginning();
        AddHpAph_.ResetToBeginning();
        AddAttAph_.ResetToBeginning();
        AddDefAph_.ResetToBeginning();
        AddMDefAph_.ResetToBeginning();

        if (PlayStarup_)
            HeroStars_[Role_.Star - 1].ReSet();

        // Each label shows the stat increase over the snapshot; for example, MaxHp 1200 against
        // 1000 shows "+200" after notice 600004's text.
        AddHp_.text = Global.GetSysNotice(600004) + " +" + (Role_.MaxHp - oldRole.MaxHp);
        AddAtt_.text = Global.GetSysNotice(600001) + " +" + (Role_.Attack - oldRole.Attack);
        AddDef_.text = Global.GetSysNotice(600002) + " +" + (Role_.Defense - oldRole.Defense);
        AddMDef_.text = Global.GetSysNotice(600003) + " +" + (Role_.MDefense - oldRole.MDefense);

        yield return new WaitForSeconds(time + 1.0f);

        if (PlayStarup_)
            HeroStars_[Role_.Star - 1].Play();
        AddHpPos_.PlayForward();
        AddAttPos_.PlayForward();
        AddDefPos_.PlayForward();
        AddMDefPos_.PlayForward();
        AddHpAph_.PlayForward();
        AddAttAph_.PlayForward();
        AddDefAph_.PlayForward();
        AddMDefAph_.PlayForward();
        yield return new WaitForSeconds(time + 2.0f);
    }

    /// <summary>
    /// 角色模型点击事件
    /// </summary>
    private void OnModelClick()
    {
        // Looks up the hero's role config by id and plays one of its voice lines chosen at random.
        RoleReference reference = GlobalConfig.GetRoleReference(this.Role_.Id);
        Global.Instance.PlayRoleVoiceByRandomIndex(reference);
    }
}
