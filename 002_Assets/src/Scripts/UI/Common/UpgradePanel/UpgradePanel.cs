/*
 * Shows one material slot for a hero fragment: the item, how many the player owns against how many
 * are needed, and up to three source entries. OnShow reads a fixed argument layout, and Show fills
 * Materials_[0] through ShowHeroFragment, which ShowMaterial then draws. The item's desc chooses
 * the layout: "-1" lists boss maps that drop the item, and any other value is passed as text to
 * the entries. Desc_ then decides what clicking an entry opens. Item-use and equip level-up events
 * redraw the panel from the stored indices while it is active.
 */
using System.Collections.Generic;
using UnityEngine;
using proto;
using System.Collections;
using UIElements;

public class UpgradePanel : UIPanelBehaviour
{
    public enum _ShowType
    {
        RoleStarup,              // npc升阶显示              
        HeroFragment,            //显示神将碎片
        NotHaveHeroFragment,     //显示未获得的神将碎片
    }

    public static UpgradePanel Instance { get; private set; }

    /// <summary>
    /// Sorts by ascending map_id. A null on either side returns -1.
    /// </summary>
    class MapRewardReferenceCompare : IComparer<MapRewardReference>
    {
        public int Compare(MapRewardReference mapreward1, MapRewardReference mapreward2)
        {
            if(mapreward1 == null)
            {
                return -1;
            }
            if(mapreward2 == null)
            {
                return -1;
            }
            if(mapreward1.map_id == mapreward2.map_id)
            {
                return 0;
            }
            else if(mapreward1.map_id > mapreward2.map_id)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
    }

    /// <summary>
    /// One slot. Count holds the required amount, or -1 when no misc row exists.
    /// </summary>
    class MaterialInfo
    {
        public ItemReference Reference;
        public int Count;
    }

    int ClickIndex_;
    int RoleIndex_;

    _ShowType ShowType_;

    /// <summary>
    /// Three slots are allocated in OnAwake, but only index 0 is filled and shown.
    /// </summary>
    readonly MaterialInfo[] Materials_ = new MaterialInfo[3];
    Transform MaterialTrans;
    GameObject MaterialGo_;
    UILabel MaterialNameLabel_Material_;
    UILabel MaterialNumLabel_Material_;
    UIElements.UIProp Material_Material_;
    int Desc_;
    Transform Corner_;
    UISprite MaterialBackground_;

    ClientRoleFragment HeroSouls_ = new ClientRoleFragment();
    ClientRole OldRole_ = new ClientRole();

    /// <summary>
    /// Sets the static Instance and fills Materials_ before InitMaterial wires up the child
    /// widgets.
    /// </summary>
    protected override void OnAwake()
    {
        Instance = this;
        BoxCollider collider = transform.GetComponent<BoxCollider>();
        if (collider)
        {
            collider.enabled = false;
        }

        for (int i = 0; i < Materials_.Length; ++i)
        {
            Materials_[i] = new MaterialInfo();
        }

        InitMaterial();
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

    protected override void OnRegEvent()
    {
        // 注册事件
        PlayerSys.EventOnUseItem += AccountSys_EventOnUseItem;
        PlayerSys.EventEquipLevelUp += AccountSys_EventFuyaoLevelUp;
    }

    protected override void OnUnregEvent()
    {
        PlayerSys.EventOnUseItem -= AccountSys_EventOnUseItem;
        PlayerSys.EventEquipLevelUp -= AccountSys_EventFuyaoLevelUp;
    }

    /// <summary>
    /// Argument layout: [0] show type, [1] role index, [2] sub-parameter (an int click index unless
    /// RoleStarup), [3] ClientRole, [5] ClientRoleFragment. [4] is not read. Wrong types throw
    /// InvalidCastException.
    /// </summary>
    protected override void OnShow(params object[] args)
    {
        ShowType_ = (_ShowType)args[0];
        int index = (int)args[1];
        OldRole_ = (ClientRole)args[3];
        HeroSouls_ = (ClientRoleFragment)args[5];

        Show(index, args[2]);
    }

    /// <summary>
    /// Redraws with the indices stored by the last Show.
    /// </summary>
    protected override void OnReShow()
    {
        Show(RoleIndex_, ClickIndex_);
    }

    protected override void OnClose()
    {

    }

    /// <summary>
    /// For RoleStarup only the role index is stored and nothing is drawn. The fragment types store
    /// the click index and draw slot 0.
    /// </summary>
    void Show(int roleIndex, object subParam, bool bAlwaysCompound = false)
    {
        RoleIndex_ = roleIndex;
        if (ShowType_ != _ShowType.RoleStarup)
        {
            ClickIndex_ = (int)subParam;
        }
        if (ShowType_ == _ShowType.HeroFragment || ShowType_ == _ShowType.NotHaveHeroFragment)
        {
            ShowHeroFragment();
        }
    }


    /// <summary>
    /// HeroFragment takes the required count from the misc reference for the next star level
    /// (role.Star + 1), and -1 when that row is missing. NotHaveHeroFragment takes it from the
    /// fragment item's effect2_value.
    /// </summary>
    void ShowHeroFragment()
    {
        if (ShowType_ == _ShowType.HeroFragment )
        {
            //显示神将碎片         
            ClientRole role = PlayerSys.GetRole(RoleIndex_);
            Materials_[0].Reference = GlobalConfig.GetHeroFragment(role.Id);
            // 神将碎片格子数据配置
            MiscReference misc = GlobalConfig.GetMiscReference(15, role.Star + 1);
            Materials_[0].Count = misc == null ? -1 : misc.amount;
        }
        else if (ShowType_ == _ShowType.NotHaveHeroFragment)
        {
            //显示未获得的神将碎片
            Materials_[0].Reference = GlobalConfig.GetHeroFragment(HeroSouls_.Id);
            ItemReference item = GlobalConfig.GetRoleFragment(HeroSouls_.Id);
            Materials_[0].Count = item.effect2_value;
        }
        ShowMaterial(0);
    }

	void ShowMaterial(int index)
	{
		MaterialGo_.SetActive(ShowType_ == _ShowType.HeroFragment || 
            ShowType_ == _ShowType.NotHaveHeroFragment);
   
		// The slot stays visible but keeps its old contents when no item reference was found.
		if (Materials_[index].Reference == null) return;

        // 调整fuwen.prefab的格子(发光，品质，碎片)
        Material_Material_.SetProp(Materials_[index].Reference, 1);

		MaterialNameLabel_Material_.text = Materials_[index].Reference.name;

		int curCount = PackageSys.GetCount(Materials_[index].Reference.id);
		int nedCount = Materials_[index].Count;
		MaterialNumLabel_Material_.text = string.Format(Global.GetSysNotice(500116), curCount, nedCount);
		// Example: owning 12 of 10 needed shows green, owning 8 shows red.
		MaterialNumLabel_Material_.color = curCount >= nedCount ? FontColor.Green : FontColor.Red;

		// desc must parse as an int here, or FormatException is thrown before the "-1" text check.
		Desc_ = int.Parse(Materials_[index].Reference.desc);
		// The "-1" case uses the taller layout (height 518) to make room for the map list.
		if (Materials_[index].Reference.desc == (-1).ToString())
		{
			MaterialTrans.transform.localPosition = new Vector3(0, -40, 0);
			Corner_.localPosition = new Vector3(0, -228, 0);
			MaterialBackground_.height = 518;

			List<MapRewardReference> maprewards = GlobalConfig.GetMapRewardReferenceByRefID(Materials_[index].Reference.id);
			if (maprewards != null)
			{
				// Sorting by map id fixes the order in which the boss maps fill the entries.
				maprewards.Sort(new MapRewardReferenceCompare());
				MapList_.Clear();
				for (int i = 0; i < maprewards.Count; ++i)
				{
					// A map is kept only if the reward is shown on the client, has award type 0
					// and its map is a boss map.
					if (!maprewards[i].show_on_client) continue;
					// 关卡
					if (maprewards[i].awardtype != 0) continue;

					MapReference map = GlobalConfig.GetMapReference(maprewards[i].map_id);
					if (map.boss)
					{
						MapList_.Add(map);
					}
				}

				for (int j = 0; j < MapInfoList_.Length; ++j)
				{
					// Every entry gets its own index plus the whole list.
					MapInfoList_[j].SetContent(j, MapList_);
				}
			}
			else
			{
				for (int j = 0; j < MapInfoList_.Length; ++j)
				{
					MapInfoList_[j].SetActive(false);
				}
			}
		}
		else
		{
			// Any other desc uses the shorter layout (height 418) and passes the desc text to
			// every entry.
			MaterialTrans.transform.localPosition = new Vector3(0, -60, 0);
			Corner_.localPosition = new Vector3(0, -128, 0);
			MaterialBackground_.height = 418;
			for (int i = 0; i < MapInfoList_.Length; ++i)
			{
				MapInfoList_[i].SetContent(i, Materials_[index].Reference.desc, true);
			}
		}
	}

    /// <summary>
    /// Looks up all widgets under EventReceiver_'s "Material" child. It creates one UIMapInfo for
    /// each child "MapInfo/0" through "MapInfo/2", and each one calls OnLevelsListClick.
    /// </summary>
    void InitMaterial()
    {
        MaterialTrans = EventReceiver_.transform.FindChild("Material");
        MaterialGo_ = MaterialTrans.gameObject;
       
		Material_Material_ = new UIProp(MaterialTrans.FindChild("Material"));


        MaterialNameLabel_Material_ = MaterialTrans.FindChild("NameLabel").GetComponent<UILabel>();
        MaterialNumLabel_Material_ = MaterialTrans.FindChild("NumLabel").GetComponent<UILabel>();

        Corner_ = MaterialTrans.FindChild("Corner");
        MaterialBackground_ = MaterialTrans.FindChild("Background").GetComponent<UISprite>();

		for (int i = 0; i < MapInfoList_.Length; ++i)
		{
			MapInfoList_[i] = new UIMapInfo(MaterialTrans.FindChild("MapInfo/" + i));
			MapInfoList_[i].SetClickTrigger(OnLevelsListClick);
		}
		UIBase closebutton = new UIBase(MaterialTrans.FindChild("CloseButton"));
		closebutton.SetClickTrigger(OnCloseClick);
    }

    void OnCloseClick()
    {
        UIManager.ClosePanel<UpgradePanel>(true);
    }

    /// <summary>
    /// Redraws only while the panel is active and the item use succeeded, so the owned count stays
    /// current.
    /// </summary>
    void AccountSys_EventOnUseItem(S2CUseItem obj)
    {
        if (!gameObject.activeSelf)
            return;

        if (obj.success == false)
            return;

        Show(RoleIndex_, ClickIndex_);
    }

    void AccountSys_EventFuyaoLevelUp(int arg1, int arg2, int arg3)
    {
        if (!gameObject.activeSelf)
            return;

        Show(RoleIndex_, ClickIndex_);
    }

	/// <summary>
	/// Boss maps from the last ShowMaterial call. OnLevelsListClick indexes this list by the
	/// clicked entry's Index.
	/// </summary>
	List<MapReference> MapList_ = new List<MapReference>();
	UIMapInfo[] MapInfoList_ = new UIMapInfo[3];
	/// <summary>
	/// Dispatches on Desc_ from the last drawn item. -1 opens the dungeon for the clicked map, 1
	/// opens the arena after a level check, 2 opens the abyss after the novice-level check, and 3
	/// or any other value does nothing.
	/// </summary>
	void OnLevelsListClick()
	{
		switch (Desc_)
		{
		case -1:
			{
				if (MapList_.Count <= 0) return;

				int Index = UIMapInfo.Current.Index;
				// Index must be below MapList_.Count, which holds when each entry's index matches
				// its position in the list.
				MapReference mapreference = MapList_[Index];
				MapInfo dunge = PlayerSys.GetMap(mapreference.id);
				// A map the player does not have yet shows a notice instead of opening the
				// dungeon.
				if (dunge == null)
				{
					Global.Instance.SetSysNotice(500336);
					return;
				}
				SectionReference section = GlobalConfig.GetSectionReference(mapreference.section);
				// noemalmap is the map whose id equals the clicked map's section value. Its index,
				// together with the section type, picks the section that DungeonPanel receives.
				MapReference noemalmap = GlobalConfig.GetMapReference(MapList_[Index].section);

				SectionReference nowsection = GlobalConfig.GetSectionReferenceByIndex(section.s_type, noemalmap.index);

				UIManager.ShowPanel<DungeonPanel>(new object[] { nowsection, MapList_[Index] });
			}
			break;
		case 1:
			{
				NewFeaturesInfo ArenaInfo;
				Global.NewFeaturesInfoList.TryGetValue(NoviceGuideDef.GuideType.Arena, out ArenaInfo);
				// Below the arena's NeedLevel, a notice with the required level is shown instead
				// of the panel.
				if (PlayerSys.GetLevel() < ArenaInfo.NeedLevel)
				{
					Global.Instance.SetNotice(string.Format(Global.GetSysNotice(500332), ArenaInfo.NeedLevel));
					return;
				}

				UIManager.ShowPanel<ArenaPanel>();
			}
			break;
		case 2:
            if (!NoviceGuideDef.CheckNoviceLevel(NoviceGuideDef.GuideType.Abyss,true))
			    return;
			else
			    UIManager.ShowPanel<AbysmPanel>();
			break;
		case 3:
			break;
		}
	}
}
