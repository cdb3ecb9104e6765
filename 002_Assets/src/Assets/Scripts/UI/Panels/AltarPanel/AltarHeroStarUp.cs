/*
 * Fills a hero's fragment and star-up section: stars, portrait, a fragment count label and slider,
 * and three map shortcuts that lead to where the fragments can be earned. SetInformation does all
 * the setup. It must run before any shortcut is clicked, because it sets Desc_ and MapList_, which
 * OnMapClick reads. For the colosseum map type, the hero shown is forced to the current colosseum
 * rank's star, grade and level, and both counts add per-star amounts summed from config. Otherwise
 * both counts come straight from the hero's fragment item. All map widgets share OnMapClick, which
 * learns the pressed slot from UIMapInfo.Current.Index.
 */
using System.Collections.Generic;
using UnityEngine;
using UIElements;
using proto;
public class AltarHeroStarUp
{
    /// <summary>
    /// Number of map slot widgets, found as children "MapInfo/0" to "MapInfo/2"; each widget keeps
    /// its own slot index.
    /// </summary>
    private const int MAX_MATERIAL_MAP = 3;
    private Transform Root_;
    private UILabel StoneNumLabel_;
    private UISlider StoneExpSlider_;
    private UIRole Role_;
    private UIStars Star_;

    private List<UIMapInfo> MapInfoList_ = new List<UIMapInfo>();
    /// <summary>
    /// Holds the fragment reference and the target count (totalCount, not the owned count); both
    /// are overwritten on every SetInformation call.
    /// </summary>
    private MaterialInfo MaterialInfo_ = new MaterialInfo();
    /// <summary>
    /// Numeric form of the fragment's desc code; OnMapClick switches on it.
    /// </summary>
    private int Desc_;

    private ColosseumRankReference ColosseumRankReference_;
    public AltarHeroStarUp(Transform root)
    {
        Root_ = root;
        StoneNumLabel_ = root.FindChild("NumLabel").GetComponent<UILabel>();
        StoneExpSlider_ = root.FindChild("SoulStoneBar").GetComponent<UISlider>();
        Star_ = new UIStars(root.FindChild("ThisHeroIcon/Stars"), 5);
        Role_ = new UIRole(root.FindChild("ThisHeroIcon"));

        for (int i = 0; i < MAX_MATERIAL_MAP; ++i)
        {
            UIMapInfo mapInfo = new UIMapInfo(root.FindChild("MapInfo/" + i));
            mapInfo.SetIndex(i);
            mapInfo.SetClickTrigger(OnMapClick);
            MapInfoList_.Add(mapInfo);
        }
    }
    /// <summary>
    /// Boss maps that drop this fragment, in sorted reward order; a slot index picks from this list
    /// when clicked.
    /// </summary>
    List<MapReference> MapList_ = new List<MapReference>();
    public void SetInformation(RoleReference role, int mapType)
    {
        int totalCount = 0;
        int ownCount = 0;
        if (mapType == (int)ExtraMapTypeDefine.EMT_COLOSSEUM)
        {
            ColosseumRankReference_ = GlobalConfig.GetColosseumRankReference(ColosseumSys.ColosseumLevel);
            // The amount from this entry is the base of totalCount in the colosseum case.
            MiscReference misc = GlobalConfig.GetMiscReference((int)MiscReferenceDefine.EMR_HERO_STAR_BETWEEN_RANK, ColosseumRankReference_.star + 1);
            int bestCount = 0;
            // Adds per-star amounts from the hero's base star_rank up to and including the
            // colosseum star; for example, star_rank 2 and colosseum star 4 add the entries for 2,
            // 3 and 4.
            for (int i = role.star_rank; i < ColosseumRankReference_.star + 1; ++i)
            {
                bestCount += GlobalConfig.GetMiscReference(15, i).amount;
            }
            totalCount = misc.amount + bestCount;
            ClientRole preRole = PlayerSys.GetRoleByRefid(role.id);
            ClientRole newRole = null;
            // An owned hero is shown from ClientRole.Clone of the player's role; an unowned one
            // gets a new role read from the reference. Both then receive the colosseum rank's
            // star, grade and level.
            if (preRole != null)
            {
                newRole = ClientRole.Clone(preRole);
            }
            if (newRole == null)
            {
                // An unowned hero counts no fragments toward progress.
                ownCount = 0;
                newRole = new ClientRole();
                newRole.ReadFromReference(role);
                newRole.Star = ColosseumRankReference_.star;
                newRole.Grade = ColosseumRankReference_.grade;
                newRole.Level = ColosseumRankReference_.level;
            }
            else
            {
                ClientItem clientItem = PackageSys.GetHeroFragment(role.id);
                if (clientItem == null)
                {
                    ownCount = 0;
                }
                else
                {
                    ownCount = PackageSys.GetCount(clientItem.Id);
                }
                bestCount = 0;
                if (newRole != null)
                {
                    // Stars the owned hero already has count as progress: the loop sums from
                    // star_rank up to the role's current Star. It must run before the next lines
                    // overwrite Star with the colosseum value.
                    for (int i = role.star_rank; i < newRole.Star + 1; ++i)
                    {
                        bestCount += GlobalConfig.GetMiscReference(15, i).amount;
                    }
                }
                ownCount += bestCount;
                newRole.Star = ColosseumRankReference_.star;
                newRole.Grade = ColosseumRankReference_.grade;
                newRole.Level = ColosseumRankReference_.level;
            }
            Star_.SetStar(newRole.Star);
            Star_.SetStarPosition(newRole.Star, -50, 10);
            Role_.SetRole(newRole);
        }
        else
        {
            // Outside the colosseum, the target is the fragment item's effect2_value and the owned
            // count is its stack size in the package.
            totalCount = GlobalConfig.GetItemReference(role.fragment_id).effect2_value;
            ownCount = PackageSys.GetCount(role.fragment_id);
            Star_.SetStar(role.star_rank);
            Star_.SetStarPosition(role.star_rank, -50, 10);
            Role_.SetRole(role);
        }
        // Shows progress as "own/total"; for example, 30 of 80 shows "30/80" and sets the slider
        // to 0.375.
        StoneNumLabel_.text = ownCount + "/" + totalCount;
        StoneExpSlider_.value = (float)ownCount / (float)totalCount;

        SetActive(true);

        MaterialInfo_.Reference = GlobalConfig.GetHeroFragment(role.id);
        MaterialInfo_.Count = totalCount;
        // With no fragment reference the method stops here, so Desc_, MapList_ and the map slots
        // keep whatever earlier calls set.
        if (MaterialInfo_.Reference == null)
        {
            return;
        }

        // The desc text is expected to be a numeric code; int.Parse throws on anything else.
        Desc_ = int.Parse(MaterialInfo_.Reference.desc);

        // Random-drop fragments list real maps; any other desc code is passed as text to every
        // slot.
        if (MaterialInfo_.Reference.desc.Equals(((int)SpecialHeroFragmentDesc.SHFD_RANDOM).ToString()))
        {
            List<MapRewardReference> mapRewardRefs = GlobalConfig.GetMapRewardReferenceByRefID(MaterialInfo_.Reference.id);
            if (mapRewardRefs != null)
            {
                // Sorting happens before filtering, so MapList_ follows MapRewardReferenceCompare
                // order.
                mapRewardRefs.Sort(new MapRewardReferenceCompare());
                MapList_.Clear();
                for (int i = 0; i < mapRewardRefs.Count; i++)
                {
                    // Only rewards that are shown on the client, are of hero-fragment award type
                    // and sit on a boss map reach MapList_.
                    if (!mapRewardRefs[i].show_on_client)
                    {
                        continue;
                    }

                    if (mapRewardRefs[i].awardtype != (int)AwardType.HERO_FRAGMENT)
                    {
                        continue;
                    }

                    MapReference mapReference = GlobalConfig.GetMapReference(mapRewardRefs[i].map_id);
                    if (mapReference.boss)
                    {
                        MapList_.Add(mapReference);
                    }
                }

                for (int i = 0; i < MapInfoList_.Count; i++)
                {
                    // Each slot gets its own index plus the whole list, so slot i can match
                    // MapList_[i].
                    MapInfoList_[i].SetContent(i, MapList_);
                }
            }
            else
            {
                // With no reward list every slot is hidden, and MapList_ keeps its earlier
                // contents.
                for (int i = 0; i < MapInfoList_.Count; i++)
                {
                    MapInfoList_[i].SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < MapInfoList_.Count; i++)
            {
                MapInfoList_[i].SetContent(i, MaterialInfo_.Reference.desc, false);
            }
        }
    }

    private void OnMapClick()
    {
        switch (Desc_)
        {
            case (int)SpecialHeroFragmentDesc.SHFD_RANDOM:
                {
                    if (MapList_.Count <= 0)
                    {
                        return;
                    }

                    // The pressed slot's index selects the map from MapList_.
                    int index = UIMapInfo.Current.Index;

                    MapReference map = MapList_[index];
                    MapInfo info = PlayerSys.GetMap(map.id);

                    // A map missing from the player's records shows a notice instead of opening
                    // the dungeon.
                    if (info == null)
                    {
                        Global.Instance.SetSysNotice(500336);
                        return;
                    }

                    proto.SectionReference sectionReference = GlobalConfig.GetSectionReference(map.section);

                    UIManager.ShowPanel<DungeonPanel>(sectionReference, MapList_[index]);
                }
                break;
            case (int)SpecialHeroFragmentDesc.SHFD_ARENA:
                {
                    // The arena opens only once the player's level reaches the arena feature's
                    // NeedLevel; below that, a notice with the required level is shown.
                    NewFeaturesInfo newFeaturesInfo;
                    Global.NewFeaturesInfoList.TryGetValue(NoviceGuideDef.GuideType.Arena, out newFeaturesInfo);
                    if (PlayerSys.GetLevel() < newFeaturesInfo.NeedLevel)
                    {
                        Global.Instance.SetNotice(string.Format(Global.GetSysNotice((int)NoticeDefine.NOTICE_FUNCTION_OPEN_LEVEL), newFeaturesInfo.NeedLevel));
                        return;
                    }

                    UIManager.ShowPanel<ArenaPanel>();
                }
                break;
            case (int)SpecialHeroFragmentDesc.SHFD_PIT:
                {
                    //深渊界面
                    if (!NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.Abyss, true))
                    {
                        return;
                    }

                    // Reached only after CheckNoviceLevel for the Abyss guide type passes.
                    UIManager.ShowPanel<AbysmPanel>();
                }
                break;
            // Colosseum fragments have no click action.
            case (int)SpecialHeroFragmentDesc.SHFD_COLOSSEUM:
                break;
        }
    }

    public void SetActive(bool active)
    {
        Root_.gameObject.SetActive(active);
    }
}
