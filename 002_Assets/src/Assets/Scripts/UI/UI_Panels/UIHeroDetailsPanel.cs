/*
 * Three sub-panels of a hero details screen. Each one wraps a Transform subtree, finds its widgets
 * by child path in the constructor, and shows or hides itself through its root. HeroStarUpPanel
 * shows the soul-stone count needed for the next star, previews the hero at its current and next
 * star, and lists the maps where fragments drop; its button sends a star-up request after saving
 * the hero's stats from before the upgrade. MaterialDropoutPanel shows how much of one material is
 * owned against how much is needed, and routes clicks on its map entries to the dungeon, arena or
 * abyss panel according to the item's numeric desc. RuneCompoundPanel picks a mosaic, compound or
 * look mode for a rune slot and sends its button click to the matching request; the panels switch
 * views through HeroDetailsPanel.Instance, and the two event-driven panels refresh on server
 * replies only between OnRegEvent and OnUnregEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto;

/// <summary>
/// 英雄详情UI-升星
/// </summary>
public class HeroStarUpPanel
{
    /// <summary>
    /// Shown and hidden by SetActive; the star-up event handler does nothing while this object is
    /// inactive.
    /// </summary>
    private Transform Root_;

    private UILabel StoneNumLabel_;         // 碎片数量
    private UISlider StoneExpSlider_;       // 碎片进度条

    /// <summary>
    /// Filled in the constructor with the five children "Stars/0" to "Stars/4" under the
    /// current-hero icon.
    /// </summary>
    private List<GameObject> NowStar_ = new List<GameObject>();
    private List<GameObject> NextStar_ = new List<GameObject>();

    private UIElements.UIRole NowRole_;
    private UIElements.UIRole NextRole_;

    private GameObject Arrow_;

    /// <summary>
    /// Set by SetSoulStone to the fragments in the package plus those already spent on the stars
    /// reached, so it is a running total and not the package count.
    /// </summary>
    private int SoulNum_ = 0;               // 当前灵魂石数量
    private int RoleIndex_;                 // 英雄序号
    /// <summary>
    /// Cached by SetSoulStone and used by OnStarUpClick for the details view, the stat snapshot and
    /// the guide check, while the star and fragment checks re-read the role by RoleIndex_.
    /// </summary>
    private ClientRole Role_;               // 英雄信息，界面复用时序号发生变化

    /// <summary>
    /// Overwritten twice in SetSoulStone; the final Count is the running total the next star needs,
    /// or -1 when no next star exists.
    /// </summary>
    private MaterialInfo MaterialInfo_ = new MaterialInfo();
    /// <summary>
    /// Numeric desc of the fragment item, parsed in SetSoulStone and used by OnMapClick to choose
    /// where a click leads.
    /// </summary>
    private int Desc_;

    private List<UIElements.UIMapInfo> MapInfoList_ = new List<UIElements.UIMapInfo>();
    /// <summary>
    /// Boss maps that drop the fragment, in comparer order; OnMapClick indexes it with the clicked
    /// entry's slot index.
    /// </summary>
    private List<MapReference> MapList_ = new List<MapReference>();

    // ---

    /// <summary>
    /// 英雄升星前的旧属性
    /// </summary>
    public ClientRole OldRole { get; private set; }

    /// <summary>
    /// Static, so all instances share one array, indexed by EFFECT_PROPERTY; SetOldRoleEffect
    /// writes it just before a star-up request.
    /// </summary>
    private static float[] OldRoleEffectList_ = new float[(int)EFFECT_PROPERTY.EP_INDEX_COUNT];

    // ---

    public HeroStarUpPanel(Transform root)
    {
        Root_ = root;

        StoneNumLabel_ = root.FindChild("NumLabel").GetComponent<UILabel>();
        StoneExpSlider_ = root.FindChild("SoulStoneBar").GetComponent<UISlider>();

        Arrow_ = root.FindChild("Image/Arrow").gameObject;

        {
            Transform go = root.FindChild("BeforeHeroIcon");
            NowRole_ = new UIElements.UIRole(go);

            // Five star slots are expected under "Stars"; a missing child makes FindChild return
            // null and gameObject throw.
            for (int i = 0; i < 5; ++i)
                NowStar_.Add(go.FindChild("Stars/" + i).gameObject);
        }

        {
            Transform go = root.FindChild("ThisHeroIcon");
            NextRole_ = new UIElements.UIRole(go);

            for (int i = 0; i < 5; ++i)
                NextStar_.Add(go.FindChild("Stars/" + i).gameObject);
        }

        // Three map entries; SetIndex(i) lets OnMapClick learn which one was clicked through
        // UIMapInfo.Current.Index.
        for (int i = 0; i < 3; ++i)
        {
            UIElements.UIMapInfo uimapinfo = new UIElements.UIMapInfo(root.FindChild("MapInfo/" + i));
            uimapinfo.SetIndex(i);
            uimapinfo.SetClickTrigger(OnMapClick);
            MapInfoList_.Add(uimapinfo);
        }

        // The button wrapper is not stored; the click trigger alone ties it to OnStarUpClick.
        UIElements.UIBase uibase = new UIElements.UIBase(root.FindChild("StarupButton"));
        uibase.SetClickTrigger(OnStarUpClick);
    }

    /// <summary>
    /// 注册事件
    /// </summary>
    public void OnRegEvent()
    {
        // PlayerSys.EventOnRoleStarup is reached through the type, so it is static and holds this
        // handler until OnUnregEvent removes it; each call adds one more subscription.
        PlayerSys.EventOnRoleStarup += PlayerSys_EventOnRoleStarup;
    }

    /// <summary>
    /// 注销事件
    /// </summary>
    public void OnUnregEvent()
    {
        PlayerSys.EventOnRoleStarup -= PlayerSys_EventOnRoleStarup;
    }

    public void SetActive(bool active)
    {
        Root_.gameObject.SetActive(active);
    }

    public bool GetActiveSelf()
    {
        return Root_.gameObject.activeSelf;
    }

    /// <summary>
    /// 设置英雄碎片信息
    /// </summary>
    public void SetSoulStone(int roleIndex)
    {
        // Must run before OnStarUpClick, which relies on RoleIndex_ and Role_ set here.
        RoleIndex_ = roleIndex;
        Role_ = PlayerSys.GetRole(RoleIndex_);

        ClientItem soul = PackageSys.GetHeroFragment(Role_.Id);
        ItemReference shardRef = GlobalConfig.GetRoleFragment(Role_.Id);
        // With no fragment item in the package the owned count starts at 0.
        SoulNum_ = soul != null ? PackageSys.GetCount(soul.Id) : 0;

        // 预留表中信息
        int fragmentCount = 0; // 已用灵魂石
        // Sums the misc-table amount for each star from the hero's base star_rank up to its
        // current Star inclusive, for example star_rank 2 and Star 3 add the entries for stars 2
        // and 3.
        for (int iStar = Role_.Reference.star_rank; iStar < Role_.Star + 1; ++iStar )
        {
            fragmentCount += GlobalConfig.GetMiscReference((int)MISC_CONFIG_LINE.MISCLINE_ROLE_NUMBER, iStar).amount;
        }
        // Adding the spent fragments makes the numerator cumulative, to match the cumulative
        // denominator computed below.
        SoulNum_ += fragmentCount;

        MaterialInfo_.Reference = shardRef;
        MaterialInfo_.Count = SoulNum_;

        // 下一星级灵魂石消耗
        MiscReference nextConsumeRef = GlobalConfig.GetMiscReference((int)MISC_CONFIG_LINE.MISCLINE_ROLE_NUMBER, Role_.Star + 1);
        // No table entry for Star + 1 means there is no further star: the bar is hidden and the
        // label shows notice 500169 in a fixed brown at another position.
        if (nextConsumeRef == null)
        {
            StoneExpSlider_.gameObject.SetActive(false);

            StoneNumLabel_.text = Global.GetSysNotice(500169);
            StoneNumLabel_.transform.localPosition = new Vector3(-133, 30, 0);
            StoneNumLabel_.color = new Color(0.3529412f, 0.1254902f, 0.03529412f);
        }
        else
        {
            // Example: 15 fragments owned and 80 spent give SoulNum_ 95; a next-star amount of 100
            // gives totalCount 180, so the bar reads 95/180, about 0.53, and the label "95/180" is
            // red.
            int totalCount = nextConsumeRef.amount + fragmentCount;

            StoneExpSlider_.gameObject.SetActive(true);
            // Clamps the bar at 1 when more fragments are held than needed; at equality the
            // division also gives 1.
            if (SoulNum_ > totalCount) StoneExpSlider_.value = 1;
            else StoneExpSlider_.value = ((float)SoulNum_) / ((float)totalCount);

            StoneNumLabel_.text = SoulNum_ + "/" + totalCount;
            StoneNumLabel_.transform.localPosition = new Vector3(-86, 30, 0);
            // Green once the running total reaches the requirement, red otherwise.
            Color color = SoulNum_ >= totalCount ? new Color(0.039215688f, 0.7137255f, 0.08627451f) : FontColor.Red;
            StoneNumLabel_.color = color;
        }

        // Reference is taken again here from GetHeroFragment; Count becomes the cumulative
        // requirement, or -1 at the last star, and that value feeds the material's "owned/needed"
        // display.
        MaterialInfo_.Reference = GlobalConfig.GetHeroFragment(Role_.Id);
        MaterialInfo_.Count = nextConsumeRef == null ? -1 : (nextConsumeRef.amount + fragmentCount);

        NowRole_.SetRole(Role_);
        NowRole_.SetStarPosition(Role_, -50, 10);
        // The current icon takes x 15 at star 5, when the next-star preview and arrow are hidden,
        // and x -95 otherwise.
        NowRole_.SetLocalPosition(new Vector3(Role_.Star == 5 ? 15 : -95, 170, 0));
        if (Role_.Star < 5)
        {
            // The preview is built from a ClientRole.Clone of the hero with Star raised by one,
            // while the current icon shows Role_ itself.
            ClientRole role = ClientRole.Clone(Role_);
            role.Star = Role_.Star + 1;
            NextRole_.SetRole(role);
            NextRole_.SetStarPosition(role, -50, 10);
            NextRole_.SetActive(true);
            Arrow_.SetActive(true);
        }
        else
        {
            NextRole_.SetActive(false);
            Arrow_.SetActive(false);
        }

        // Without a fragment reference the map entries keep whatever they showed before.
        if (MaterialInfo_.Reference == null)
            return;

        // desc must be numeric text for int.Parse; the same string is compared below to choose
        // between the map list and a plain description.
        Desc_ = int.Parse(MaterialInfo_.Reference.desc);

        //设置物品描述信息
        if (MaterialInfo_.Reference.desc == ((int)NEED_SYS_TYPE.NST_NULL).ToString())
        {
            //随机副本
            List<MapRewardReference> rewardList = GlobalConfig.GetMapRewardReferenceByRefID(MaterialInfo_.Reference.id);
            // A null reward list hides all three map entries.
            if (rewardList != null)
            {
                // Sorting before filtering keeps comparer order; only rewards shown on the client
                // with awardtype 0 whose map is a boss map are kept.
                rewardList.Sort(new MapRewardReferenceCompare());
                MapList_.Clear();
                for (int i = 0; i < rewardList.Count; ++i)
                {
                    if (!rewardList[i].show_on_client) continue;
                    if (rewardList[i].awardtype != 0) continue;

                    MapReference mapRef = GlobalConfig.GetMapReference(rewardList[i].map_id);
                    if (mapRef.boss) MapList_.Add(mapRef);
                }
                // Each entry gets the whole list and its own slot number i, so entries beyond the
                // list length can tell that they have nothing to show.
                for (int i = 0; i < MapInfoList_.Count; i++)
                    MapInfoList_[i].SetContent(i, MapList_);
            }
            else
            {
                for (int i = 0; i < MapInfoList_.Count; i++)
                    MapInfoList_[i].SetActive(false);
            }
        }
        else
        {
            // For any other desc, each entry is given the desc string itself.
            for (int i = 0; i < MapInfoList_.Count; i++)
                MapInfoList_[i].SetContent(i, MaterialInfo_.Reference.desc, false);
        }
    }

    /// <summary>
    /// 地图点击响应
    /// </summary>
    private void OnMapClick()
    {
        // Desc_ comes from the last SetSoulStone call, so a click follows the hero that was shown
        // last.
        switch (Desc_)
        {
            case (int)NEED_SYS_TYPE.NST_NULL:
                {
                    if (MapList_.Count <= 0) return;

                    // The clicked entry's slot index picks the map directly from MapList_.
                    int index = UIElements.UIMapInfo.Current.Index;
                    MapReference mapRef = MapList_[index];
                    MapInfo mapInfo = PlayerSys.GetMap(mapRef.id);
                    // A map that PlayerSys does not return shows notice 500336 and opens nothing.
                    if (mapInfo == null)
                    {
                        Global.Instance.SetSysNotice(500336);
                        return;
                    }
                    SectionReference sectionRef = GlobalConfig.GetSectionReference(mapRef.section);
                    // DungeonPanel receives the section reference and the map reference as an
                    // object array.
                    UIManager.ShowPanel<DungeonPanel>(new object[] { sectionRef, MapList_[index] });
                }
                break;
            case (int)NEED_SYS_TYPE.NST_ARENA:
                NewFeaturesInfo info;
                // The required level comes from the arena entry in the new-features table; a
                // player below it gets notice 500332 formatted with that level.
                Global.NewFeaturesInfoList.TryGetValue(NoviceGuideDef.GuideType.Arena, out info);
                if (PlayerSys.GetLevel() < info.NeedLevel)
                {
                    Global.Instance.SetNotice(string.Format(Global.GetSysNotice(500332), info.NeedLevel));
                    return;
                }
                UIManager.ShowPanel<ArenaPanel>();
                break;
            case (int)NEED_SYS_TYPE.NST_ABYSS:
                // Opens the abyss panel only when CheckNoviceLevel for Abyss returns true.
                if (!NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.Abyss)) return;
                UIManager.ShowPanel<AbysmPanel>();
                break;
            default:
                {

                }
                break;
        }
    }

    /// <summary>
    /// 升星按钮单击响应
    /// </summary>
    private void OnStarUpClick()
    {
        // During the star-up guide, reports a "Click" on "StarupButton" to the guide.
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.HeroStarUp))
            NoviceGuide.Instance.CheckNoviceGuide("Click", "StarupButton");

        // 刷新列表的值从配置表当中获取
        HeroDetailsPanel.Instance.ResetProperty();
        // 打开升星面板
        HeroDetailsPanel.Instance.Show(
            HeroDetailsPanel.Instance.ShowType,
            Role_,
            false,
            true
            );

        // The details view above is refreshed before any check, so it is refreshed even when the
        // request is refused below.
        ClientRole role = PlayerSys.GetRole(RoleIndex_);
        // Star 5 is the last star here; a hero already at 5 gets notice 500173.
        if (role.Star >= 5)
        {
            UINotice.Instance.ShowNotice(Global.GetSysNotice(500173), true, UIWidget.Pivot.Center);
            return;
        }
        ItemReference refer = GlobalConfig.GetRoleFragment(role.Id);
        if (refer == null)
        {
            return;
        }
        MiscReference miscRef = GlobalConfig.GetMiscReference((int)MISC_CONFIG_LINE.MISCLINE_ROLE_NUMBER, role.Star + 1);
        // Compares the fragments in the package alone, not the running total, with the next star's
        // amount; when no table entry exists the check is skipped.
        if (miscRef != null && PackageSys.GetCount(refer.id) < miscRef.amount)
        {
            UINotice.Instance.ShowNotice(Global.GetSysNotice(500307), true, UIWidget.Pivot.Center);
            return;
        }
        // CheckTimeOut returning false stops the request.
        if (!UIManager.CheckTimeOut()) return;

        // The request names the first package slot holding the fragment item.
        int index = PackageSys.GetFirstIndex(refer.id);
        // The snapshot must come before RoleStarup so that OldRole and the static stat array hold
        // the values from before the upgrade.
        SetOldRoleEffect();
        PlayerSys.RoleStarup(RoleIndex_, index);

        // Collects the non-null roles, sorts them with RoleListCompare, and advances the star-up
        // guide only when the role at the index returned by CheckAllRolesSoulStone is this hero.
        ClientRole[] roles = PlayerSys.GetAllRoles();
        List<ClientRole> list = new List<ClientRole>();
        for (int i = 0; i < roles.Length; i++)
        {
            if (roles[i] == null)
                continue;
            list.Add(roles[i]);
        }
        list.Sort(new RoleListCompare());

        if (Role_.Id == list[Global.CheckAllRolesSoulStone()].Id)
        {
            NoviceGuide.Instance.CheckNoviceGuide("Check", "HeroStarUp");
        }
    }

    // 设置升星前的oldRole
    private void SetOldRoleEffect()
    {
        // Copies four of Role_'s stats into their EFFECT_PROPERTY slots, then keeps a
        // ClientRole.Clone of the hero in OldRole.
        OldRoleEffectList_[(int)EFFECT_PROPERTY.EP_INDEX_HP] = Role_.MaxHp;                     // 最大生命值
        OldRoleEffectList_[(int)EFFECT_PROPERTY.EP_INDEX_PHYSICS_HURT] = Role_.Attack;          // 物理伤害
        OldRoleEffectList_[(int)EFFECT_PROPERTY.EP_INDEX_MAGIC_HURT] = Role_.Defense;           // 魔法伤害
        OldRoleEffectList_[(int)EFFECT_PROPERTY.EP_INDEX_BASE_PHYSICS_DODGE] = Role_.MDefense;  // 物理防御
        OldRole = ClientRole.Clone(Role_);
    }

    /// <summary>
    /// 英雄升星事件处理
    /// </summary>
    private void PlayerSys_EventOnRoleStarup(proto.S2CRoleStarUp obj)
    {
        // Replies that arrive while the panel is hidden are ignored.
        if (!Root_.gameObject.activeSelf)
            return;
        // The role is read again by index so the details view shows data updated by the server
        // reply.
        ClientRole role = PlayerSys.GetRole(RoleIndex_);
        HeroDetailsPanel.Instance.Show(_HeroDetailsType.Starup, role, false, true);
    }
}

/// <summary>
/// 英雄详情UI-转职
/// </summary>
public class MaterialDropoutPanel
{
    /// <summary>
    /// Stored as a GameObject, unlike HeroStarUpPanel, which keeps the Transform.
    /// </summary>
    private GameObject Root_;

    private UIElements.UIItem Item_;

    /// <summary>
    /// Set by ShowMaterial to the view that asked for the material; RuneCompoundPanel passes
    /// RuneCompound.
    /// </summary>
    public _HeroDetailsType ShowType;

    /// <summary>
    /// Numeric desc of the material shown last; OnMapClick switches on it.
    /// </summary>
    private int Desc_;

    private List<UIElements.UIMapInfo> MapInfoList_ = new List<UIElements.UIMapInfo>();
    private List<MapReference> MapList_ = new List<MapReference>();

    public MaterialDropoutPanel(Transform root)
    {
        Root_ = root.gameObject;
        Item_ = new UIElements.UIItem(root.FindChild("Icon"));

        // Three map entries, each indexed so OnMapClick can read UIMapInfo.Current.Index.
        for (int i = 0; i < 3; ++i)
        {
            UIElements.UIMapInfo uimapinfo = new UIElements.UIMapInfo(root.FindChild("MapInfo/" + i));
            uimapinfo.SetIndex(i);
            uimapinfo.SetClickTrigger(OnMapClick);
            MapInfoList_.Add(uimapinfo);
        }
    }

    public void SetActive(bool active)
    {
        Root_.SetActive(active);
    }

    public bool GetActiveSelf()
    {
        return Root_.activeSelf;
    }

    /// <summary>
    /// 材料界面Show
    /// </summary>
    public void ShowMaterial(MaterialInfo material, _HeroDetailsType type)
    {
        ShowType = type;

        Item_.SetItem(material.Reference, true, false);

        // Example: 3 owned and 5 needed show "3/5" in red; a Count of -1, the star-up value at the
        // last star, shows green for any owned amount.
        int cur = PackageSys.GetCount(material.Reference.id);
        int max = material.Count;
        Item_.SetItemNum(cur + "/" + max);
        Item_.SetNumColor(cur >= max ? FontColor.BlackGreen : FontColor.Red);

        // desc
        Desc_ = int.Parse(material.Reference.desc);
        // Chooses between listing drop maps and showing desc text, in the same way as
        // HeroStarUpPanel.SetSoulStone.
        if (material.Reference.desc == ((int)NEED_SYS_TYPE.NST_NULL).ToString())
        {
            //随机副本
            List<MapRewardReference> rewardList = GlobalConfig.GetMapRewardReferenceByRefID(material.Reference.id);
            if (rewardList != null)
            {
                // Kept only are rewards shown on the client with awardtype 0 whose map is a boss
                // map, in comparer order.
                rewardList.Sort(new MapRewardReferenceCompare());
                MapList_.Clear();
                for (int i = 0; i < rewardList.Count; ++i)
                {
                    if (!rewardList[i].show_on_client) continue;
                    if (rewardList[i].awardtype != 0) continue;

                    MapReference mapRef = GlobalConfig.GetMapReference(rewardList[i].map_id);
                    if (mapRef.boss) MapList_.Add(mapRef);
                }
                for (int i = 0; i < MapInfoList_.Count; ++i)
                    MapInfoList_[i].SetContent(i, MapList_);
            }
            else
            {
                for (int i = 0; i < MapInfoList_.Count; ++i)
                    MapInfoList_[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < MapInfoList_.Count; ++i)
                MapInfoList_[i].SetContent(i, material.Reference.desc, false);
        }
    }

    /// <summary>
    /// 地图点击响应
    /// </summary>
    private void OnMapClick()
    {
        switch (Desc_)
        {
            case (int)NEED_SYS_TYPE.NST_NULL:
                {
                    if (MapList_.Count <= 0) return;

                    int index = UIElements.UIMapInfo.Current.Index;
                    MapReference mapRef = MapList_[index];
                    MapInfo mapInfo = PlayerSys.GetMap(mapRef.id);
                    if (mapInfo == null)
                    {
                        Global.Instance.SetSysNotice(500336);
                        return;
                    }
                    // The section is taken from the reference of the map returned by PlayerSys,
                    // and that reference is also what DungeonPanel receives.
                    SectionReference sectionRef = GlobalConfig.GetSectionReference(mapInfo.Reference.section);
                    // During the LookForMaterial guide only the first entry navigates; it reports
                    // "MaterialGotoButton" and returns before the guide check at the end.
                    if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.LookForMaterial))
                    {
                        if (index != 0) return;
                        NoviceGuide.Instance.CheckNoviceGuide("Click", "MaterialGotoButton");
                        UIManager.ShowPanel<DungeonPanel>(new object[] { sectionRef, mapInfo.Reference });
                        return;
                    }
                    else
                        UIManager.ShowPanel<DungeonPanel>(new object[] { sectionRef, mapInfo.Reference });
                }
                break;
            case (int)NEED_SYS_TYPE.NST_ARENA:
                NewFeaturesInfo info;
                Global.NewFeaturesInfoList.TryGetValue(NoviceGuideDef.GuideType.Arena, out info);
                // Players below the arena feature's NeedLevel get notice 500332 formatted with
                // that level.
                if (PlayerSys.GetLevel() < info.NeedLevel)
                {
                    Global.Instance.SetNotice(string.Format(Global.GetSysNotice(500332), info.NeedLevel));
                    return;
                }
                UIManager.ShowPanel<ArenaPanel>();
                break;
            case (int)NEED_SYS_TYPE.NST_ABYSS:
                // Opens the abyss panel only when CheckNoviceLevel for Abyss returns true.
                if (!NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.Abyss)) return;
                UIManager.ShowPanel<AbysmPanel>();
                break;
            default:
                {

                }
                break;
        }

        // Reached only when no branch returned early; the guide check is called with empty
        // strings.
        NoviceGuide.Instance.CheckNoviceGuide(string.Empty, string.Empty);
    }

}

/// <summary>
/// 符文界面
/// </summary>
public class RuneCompoundPanel
{
    private GameObject Root_;

    /// <summary>
    /// The large rune icon whose item and count GetNeedRune sets for the chosen mode.
    /// </summary>
    private UIElements.UIItem Rune_;

    private int RoleIndex_ = 0;
    /// <summary>
    /// Rune slot index on the hero; it picks the grade entry in ShowRune, and RuneEquip receives it
    /// plus one.
    /// </summary>
    private int ClickIndex_ = 0;

    /// <summary>
    /// Package index of the rune to inlay in mosaic mode, or of the fragment to use in compound
    /// mode; -1 when neither is available.
    /// </summary>
    private int RuneParam_ = 0;
    private GameObject MaterialGo_;

    private UILabel Name_;
    private UILabel NeedLevel_;
    private UILabel Title_;

    private UIElements.UIBase CompoundButton_;

    /// <summary>
    /// Three material slots; SetMaterial fills as many as MaterialInfos has entries and hides the
    /// others.
    /// </summary>
    private List<UIElements.UIItem> Materials_ = new List<UIElements.UIItem>();

    /// <summary>
    /// Slot index of the last material clicked, read through UIBase.Current.Index.
    /// </summary>
    public int MaterialIndex = 0;

    /// <summary>
    /// Replaced by ShowRune with a single entry: the rune's fragment with the count from
    /// effect2_value.
    /// </summary>
    public List<MaterialInfo> MaterialInfos = new List<MaterialInfo>();

    private UILabel[] PropertyList_ = new UILabel[5];

    /// <summary>
    /// Item reference of the grade's cost rune; its role_level is the level that ShowNeedLevel and
    /// the mosaic click check.
    /// </summary>
    private ItemReference RuneReference_;

    /// <summary>
    /// Set by GetNeedRune; SetMaterial and OnCompoundClick both branch on it.
    /// </summary>
    private _RuneType ShowType_;

    // 打开符文界面

    public RuneCompoundPanel(Transform root)
    {
        Root_ = root.gameObject;
        Rune_ = new UIElements.UIItem(root.FindChild("Rune"));
        Name_ = root.FindChild("Name").GetComponent<UILabel>();
        NeedLevel_ = root.FindChild("LevelLabel").GetComponent<UILabel>();
        Title_ = root.FindChild("Title").GetComponent<UILabel>();
        MaterialGo_ = root.FindChild("Material").gameObject;

        for (int i = 0; i < 3; ++i)
        {
            UIElements.UIItem materialitem = new UIElements.UIItem(root.FindChild("Material/" + i));
            materialitem.SetClickTrigger(OnMaterialClick);
            materialitem.SetIndex(i);
            Materials_.Add(materialitem);
        }

        for (int i = 0; i < PropertyList_.Length; ++i)
        {
            PropertyList_[i] = root.FindChild("Property/" + i).GetComponent<UILabel>();
        }

        CompoundButton_ = new UIElements.UIBase(root.FindChild("CompoundButton"));
        CompoundButton_.SetClickTrigger(OnCompoundClick);
    }

    /// <summary>
    /// 注册事件
    /// </summary>
    public void OnRegEvent()
    {
        // Static event through the PlayerSys type; each call must be matched by OnUnregEvent or
        // the handler stays subscribed.
        PlayerSys.EventOnUseItem += PlayerSys_EventOnUseItem;
    }

    /// <summary>
    /// 注销事件
    /// </summary>
    public void OnUnregEvent()
    {
        PlayerSys.EventOnUseItem -= PlayerSys_EventOnUseItem;
    }

    public void SetActive(bool active)
    {
        Root_.SetActive(active);
    }

    public bool GetActiveSelf()
    {
        return Root_.activeSelf;
    }

    /// <summary>
    /// 设置符文属性值
    /// </summary>
    public void SetProperty(List<ItemProperty> properties, int roleIndex)
    {
        RoleIndex_ = roleIndex;

        // Fills one label for each property up to five and hides the rest.
        for (int i = 0; i < PropertyList_.Length; ++i)
        {
            if (i < properties.Count)
            {
                // Notice text 600000 + Name gives the label; a '+' in that text marks a percent
                // value, so a Property of 1500 becomes 0.15 and shows as "15%".
                string name = Global.GetSysNotice(600000 + properties[i].Name);
                string[] nameStrs = name.Split('+');
                // The bracketed six-digit hex codes are NGUI inline color tags for the name and
                // the value.
                PropertyList_[i].text = "[462009]" + nameStrs[0] + ": [0ab616]" + (nameStrs.Length >= 2 ? string.Format("{0:0%}", properties[i].Property / 10000F): properties[i].Property.ToString());
                PropertyList_[i].gameObject.SetActive(true);
            }
            else
            {
                PropertyList_[i].gameObject.SetActive(false);
            }
        }
    }

    // 界面复用
    public void ShowRune(int roleIndex, int clickIndex)
    {
        RoleIndex_ = roleIndex;
        ClickIndex_ = clickIndex;

        ClientRole role = PlayerSys.GetRole(roleIndex);

        // Grade entries for the next grade, sorted so that clickIndex picks the entry for that
        // slot.
        List<GradeReference> refers = GlobalConfig.GetGradeReference(role.Grade + 1);

        refers.Sort(new GradeReferenceCompare());

        // An index beyond the sorted entries returns and leaves the panel as it was.
        if (clickIndex >= refers.Count)
        {
            return;
        }
        GradeReference refer = refers[clickIndex];
        RuneReference_ = GlobalConfig.GetItemReference(refer.cost_refid);
        // GetNeedRune decides the mode, sets the icon, title and button text, and returns the item
        // whose effects are listed.
        ClientItem runeItem = GetNeedRune(role, refer, clickIndex);

        // 设置符文名
        Name_.text = runeItem.Reference.name;

        // Filled by GetItemEffectValueList with the rune's value for each EFFECT_PROPERTY slot,
        // then turned into the property list.
        int[] effectIndexs = new int[(int)EFFECT_PROPERTY.EP_INDEX_COUNT];
        effectIndexs = Global.GetItemEffectValueList(runeItem, effectIndexs);

        List<ItemProperty> proper = Global.GetPropertyList(effectIndexs);
        SetProperty(proper, RoleIndex_);


        // 设置合成消耗
        List<MaterialInfo> materials = new List<MaterialInfo>();

        MaterialInfo material = new MaterialInfo();

        material.Reference = GlobalConfig.GetRuneFragment(runeItem.Id);

        // The amount needed is the fragment item's effect2_value.
        material.Count = material.Reference.effect2_value;
        materials.Add(material);

        MaterialInfos = materials;
        // Mode is known only after GetNeedRune, so this call must come after it; SetMaterial shows
        // the material row only in compound mode.
        SetMaterial(materials, ShowType_ == _RuneType.RuneMosaic);

    }

    /// <summary>
    /// 获取需要的符文，如果没符文了，则为符文合成服务，显示需要合成的符文
    /// </summary>
    private ClientItem GetNeedRune(ClientRole role, GradeReference gradeReference, int clickIndex, bool bAlwaysCompound = false)
    {
        // The rune already equipped in the slot; null means the slot is empty.
        ClientItem item = role.Runes[clickIndex];
        // Display item built from the grade's cost reference id; its Id is used to look up the
        // rune and its fragment in the package.
        ClientItem runeCompound = new ClientItem(gradeReference.cost_refid);

        if (item == null)
        {

            int curRuneCount = PackageSys.GetRuneCount(runeCompound.Id);
            bool isRuneEnough = curRuneCount > 0;

            // 合成材料
            ClientItem runeShardCompound = PackageSys.GetRuneFragment(runeCompound.Id);
            // Enough fragments means the package count of the fragment item reaches its
            // effect2_value.
            bool isRuneShardEnough = (runeShardCompound != null && PackageSys.GetCount(runeShardCompound.Id) >= runeShardCompound.Reference.effect2_value);

            // A rune in the package takes priority: mosaic mode, unless bAlwaysCompound forces
            // compounding.
            if (isRuneEnough && !bAlwaysCompound)
            {
                // 镶嵌
                ShowType_ = _RuneType.RuneMosaic;
                // The returned item is the package item at that first index, so the properties
                // shown are those of the rune that would be inlaid.
                RuneParam_ = PackageSys.GetFirstIndex(runeCompound.Id);
                CompoundButton_.SetLabel(Global.GetSysNotice(500112));
                ShowNeedLevel(role);
                Rune_.SetItem(runeCompound.Reference, true, false);
                Rune_.SetItemNum(PackageSys.GetCount(runeCompound.Id));
                Title_.text = Global.GetSysNotice(500112);
                return PackageSys.GetItem(RuneParam_);
            }
            else if (bAlwaysCompound || isRuneShardEnough)
            {
                // 合成
                RuneParam_ = PackageSys.GetFirstIndex(runeShardCompound.Id);
                // Compound mode with fragments available; RuneParam_ holds the fragment's first
                // package index for UseItem, and the details view switches to RuneCompound.
                ShowType_ = _RuneType.RuneCompound;
                CompoundButton_.SetLabel(Global.GetSysNotice(500113));
                HeroDetailsPanel.Instance.Show(_HeroDetailsType.RuneCompound, role, false, true);
                ShowNeedLevel(role);
                Rune_.SetItem(runeCompound.Reference, true, false);
                Rune_.SetItemNum(string.Empty);
                Title_.text = Global.GetSysNotice(500113);
                return runeCompound;
            }
            else
            {
                // Neither a rune nor enough fragments: -1 makes the button show notice 100007
                // instead of sending a request.
                RuneParam_ = -1;
                ShowType_ = _RuneType.RuneCompound;
                CompoundButton_.SetLabel(Global.GetSysNotice(500113));
                ShowNeedLevel(role);
                Rune_.SetItem(runeCompound.Reference, true, false);
                Rune_.SetItemNum(string.Empty);
                Title_.text = Global.GetSysNotice(500113);
                return runeCompound;
            }
        }
        else
        {
            // Slot already filled: look mode hides the level line, and its button opens the Skill
            // view.
            ShowType_ = _RuneType.RuneLook;
            CompoundButton_.SetLabel(Global.GetSysNotice(500114));
            NeedLevel_.gameObject.SetActive(false);
            Rune_.SetItem(runeCompound.Reference, true, false);
            Rune_.SetItemNum(string.Empty);
            Title_.text = Global.GetSysNotice(500109);
            return item;
        }
    }

    private void ShowNeedLevel(ClientRole role)
    {
        // The level line appears only when the hero is below the rune's role_level.
        if (role.Level < RuneReference_.role_level)
        {
            NeedLevel_.text = Global.GetSysNotice(500111) + RuneReference_.role_level;
            NeedLevel_.gameObject.SetActive(true);
        }
        else
        {
            NeedLevel_.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 设置物品信息
    /// </summary>
    public void SetMaterial(List<MaterialInfo> materialInfos, bool bRuneMosaic)
    {
        // Only compound mode shows the material row.
        if (ShowType_ == _RuneType.RuneCompound)
        {
            MaterialGo_.SetActive(true);
            for (int i = 0; i < Materials_.Count; ++i)
            {
                UIElements.UIItem material = Materials_[i];
                if (i < materialInfos.Count)
                {
                    material.SetIconActive(true);

                    int materialRefID = materialInfos[i].Reference.id;
                    int curCount = materialInfos[i].Count;
                    // materialRefID = 0 表示服务器返回值后显示
                    material.SetItem(materialInfos[i].Reference, true, false);
                    // The "owned/needed" count compares the live package count with the stored
                    // need.
                    material.SetItemNum(materialRefID > 0 ? PackageSys.GetCount(materialRefID) + "/" + curCount : string.Empty);
                    material.SetNumColor(new Color(1, 1, 1));
                }
                else
                {
                    material.SetIconActive(false);
                }
            }
        }
        else
        {
            MaterialGo_.SetActive(false);
        }

    }

    // 镶嵌 || 合成
    private void OnCompoundClick()
    {
        // Sends the request that matches the mode GetNeedRune chose last.
        switch (ShowType_)
        {
            case _RuneType.RuneMosaic:
                // The level is checked again on click, because the label can be out of date.
                if (PlayerSys.GetRole(RoleIndex_).Level < RuneReference_.role_level)
                {
                    Global.Instance.SetNotice(Global.GetSysNotice(500111) + RuneReference_.role_level);
                    return;
                }
                // The slot is passed one-based, ClickIndex_ + 1.
                PlayerSys.RuneEquip(true, RoleIndex_, RuneParam_, ClickIndex_ + 1);
                NoviceGuide.Instance.CheckNoviceGuide("Click", "RuneMosaic" + ClickIndex_);
                break;
            case _RuneType.RuneCompound:
                // Only a valid fragment index sends UseItem; -1 shows notice 100007.
                if (RuneParam_ >= 0)
                {
                    PlayerSys.UseItem(RuneParam_);
                    NoviceGuide.Instance.CheckNoviceGuide("Finish", "RuneCompound" + ClickIndex_);
                }
                else
                {
                    UINotice.Instance.ShowNotice(Global.GetSysNotice(100007), true, UIWidget.Pivot.Center);
                }
                break;
            case _RuneType.RuneLook:
                HeroDetailsPanel.Instance.Show(_HeroDetailsType.Skill, PlayerSys.GetRole(RoleIndex_), false, true);
                break;
        }
    }

    private void OnMaterialClick()
    {
        // Clicks are ignored while the rune guide is running.
        if (NoviceGuide.Instance.IsRune()) return;
        
        MaterialIndex = UIElements.UIBase.Current.Index;
        // The details view switches to Dropout first, then its MaterialDropoutPanel is filled with
        // the clicked material, tagged with the RuneCompound view.
        HeroDetailsPanel.Instance.Show(
            _HeroDetailsType.Dropout,
            PlayerSys.GetRole(RoleIndex_),
            false,
            true
           );
        HeroDetailsPanel.Instance.MaterialDropoutPanel.ShowMaterial(
            MaterialInfos[MaterialIndex],
            _HeroDetailsType.RuneCompound
            );
    }

    /// <summary>
    /// 英雄使用物品事件处理
    /// </summary>
    private void PlayerSys_EventOnUseItem(proto.S2CUseItem obj)
    {
        // Acts only on a successful use while this panel is visible and the details view is in
        // RuneCompound mode.
        if (obj.success && Root_.activeSelf && HeroDetailsPanel.Instance.ShowType == _HeroDetailsType.RuneCompound )
        {
            HeroDetailsPanel.Instance.Show(_HeroDetailsType.RuneCompound, PlayerSys.GetRole(RoleIndex_), false, true);
            // Running ShowRune again chooses the mode from the new package counts, so a newly
            // compounded rune turns the slot to mosaic mode.
            ShowRune(RoleIndex_, ClickIndex_);

            // The effect plays at the rune icon's world position, and the sound is played at
            // Vector3.zero.
            Global.PlayUIEffect(GlobalEffectPath.UIFuShi, Rune_.Root.transform.position);
            Global.PlayUISound("fuwenhecheng", Vector3.zero);
        }
    }
}
