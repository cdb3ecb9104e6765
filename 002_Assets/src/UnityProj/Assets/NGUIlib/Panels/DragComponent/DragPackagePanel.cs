/*
 * Shows the player's package as a grid with four tabs and a detail pane, and lets the player use
 * or sell the selected item. UpdateList filters PackageSys items by the current tab into
 * ClientItems_, sorts them with MaterialCompare, and passes them to ShowContent, which fills a
 * pool of slot objects named by their index. Tab and slot clicks read that name back through
 * UIEventTrigger.current, and the chosen index drives ShowLight and SetItemProperty. Results of
 * using or selling an item arrive through PlayerSys events and rebuild the list. While the OpenBox
 * novice guide runs, slot clicks and closing are ignored, and only tab 3 responds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UIElements;
using static Def;
using proto;

/// <summary>
/// Sort comparer for the package list, with an ordering that depends on the tab set through
/// SetType.
/// </summary>
public class MaterialCompare : IComparer<ClientItem>
{
    /// <summary>
    /// Starts at 0; only the value 1 turns on grouping by item_type.
    /// </summary>
    private int MaterialType_;
    public MaterialCompare()
    {
    }

    public int Compare(ClientItem item1, ClientItem item2)
    {
		if (item1 == null)
			return -1;
		if (item2 == null)
			return -1;
        // On tab 1, items are grouped by item_type with the higher type first, then ordered by
        // SetCompare within each group.
        if (MaterialType_ == 1)
        {
            if (item1.Reference.item_type == item2.Reference.item_type)
            {
                return SetCompare(item1, item2);
            }
            else
            {
                if (item1.Reference.item_type < item2.Reference.item_type)
                {
                    return 1;
                }
                else
                    return -1;
            }
        }
        else
        {
            return SetCompare(item1, item2);
        }
    }

    /// <summary>
    /// Orders by quality from high to low, then by Id from low to high, then by Count from high to
    /// low. For example, two items of equal quality with Ids 7 and 3 put 3 first; the same Id with
    /// counts 10 and 4 puts 10 first.
    /// </summary>
    int SetCompare(ClientItem item1, ClientItem item2)
    {
        if (item1.Reference.quality == item2.Reference.quality)
        {
            if (item1.Id == item2.Id)
            {
                if (item1.Count == item2.Count)
                {
                    return 0;
                }
                else
                {
                    if (item1.Count < item2.Count)
                    {
                        return 1;
                    }
                    else
                        return -1;
                }
            }
            else
            {
                if (item1.Id > item2.Id)
                {
                    return 1;
                }
                else
                    return -1;
            }
        }
        else
        {
            if (item1.Reference.quality < item2.Reference.quality)
            {
                return 1;
            }
            else
                return -1;
        }
    }

    public void SetType(int type)
    {
        MaterialType_ = type;
    }
}
public class DragPackagePanel : UIPanelBehaviour
{

    /// <summary>
    /// Number of tabs; the tab objects are named "0" to "3" under PackageTable.
    /// </summary>
    private const int MAX_MAT_COUNT = 4;

    public static DragPackagePanel Instance { get; private set; }

    private GameObject List_;
    private GameObject GridGo_;
    private UIGrid Grid_;


    /// <summary>
    /// ItemsGo_ and Nums_ always grow together, so index i in each refers to the same slot, whose
    /// object is named i.
    /// </summary>
    private List<GameObject> ItemsGo_ = new List<GameObject>();
    private int MaterialType_ = 0;
    /// <summary>
    /// Position of the selected item in ClientItems_; it also matches the name of the slot that is
    /// highlighted.
    /// </summary>
    private int MaterialIndex_;
    private UIElements.UITab[] Tabs_ = new UIElements.UITab[MAX_MAT_COUNT];
    private List<UIElements.UINum> Nums_ = new List<UIElements.UINum>();

    /// <summary>
    /// Items of the current tab after filtering and sorting; position i is shown in slot i.
    /// </summary>
    private List<ClientItem> ClientItems_ = new List<ClientItem>();

    private Transform Trans_;

    private GameObject Property_;
    private Transform Content_;
    private UILabel Name_;
    private UILabel Num_;
    private UILabel Introduction_;
    private UILabel Price_;
    private UILabel SellButtonLabel_;
    private GameObject SecondSell_;
    private UIElements.UIItem Icon_;
    private UILabel SecondSellNum_;
    private UILabel SecondSellPrice_;
    private UILabel SellNumLabel_;
    /// <summary>
    /// Quantity chosen in the sell dialog; the reduce and add buttons keep it between 1 and the
    /// owned count.
    /// </summary>
    private int SellNum_;
    private UILabel Allsellprize_;
    private GameObject ConsumablesHint_;

    /// <summary>
    /// Finds the widgets and wires every button. The sell dialog and the tab-3 hint start hidden.
    /// </summary>
    protected override void OnAwake()
    {
        Trans_ = EventReceiver_.transform;

        Property_ = Trans_.FindChild("Property").gameObject;
        Content_ = Property_.transform.FindChild("Content/Information");
        Name_ = Content_.FindChild("NameLabel").GetComponent<UILabel>();
        Num_ = Content_.FindChild("NumLabel").GetComponent<UILabel>();
        Introduction_ = Content_.FindChild("IntroductionContent").GetComponent<UILabel>();
        Price_ = Content_.FindChild("PriceLabel").GetComponent<UILabel>();

        SecondSell_ = Trans_.FindChild("Secondsell").gameObject;
        Icon_ = new UIItem(SecondSell_.transform.FindChild("Icon"));
        SecondSellNum_ = SecondSell_.transform.FindChild("Icon/Num").GetComponent<UILabel>();
        SecondSellPrice_ = SecondSell_.transform.FindChild("Singelsellprize").GetComponent<UILabel>();
        SellNumLabel_ = SecondSell_.transform.FindChild("SellNum").GetComponent<UILabel>();
        Allsellprize_ = SecondSell_.transform.FindChild("Allsellprize").GetComponent<UILabel>();
        SecondSell_.SetActive(false);

        List_ = Trans_.FindChild("Items/List").gameObject;

        {
            for (int i = 0; i < MAX_MAT_COUNT; ++i)
            {
                // Each tab gets the same handler, which finds out which tab was clicked by parsing
                // the clicked object's name.
                Tabs_[i] = new UITab(Trans_.FindChild("Items/PackageTable/" + i));
                Tabs_[i].SetClickTrigger(OnMaterialTypeButtonClick);
            }
        }

        ConsumablesHint_ = Trans_.FindChild("Items/PackageTable/3/NewHint").gameObject;
        ConsumablesHint_.SetActive(false);

        UIBase BtnClose = new UIBase(CloseBtn_.transform);
        BtnClose.SetClickTrigger(OnCloseClick);

        BtnClose = new UIBase(Trans_.Find("Property/Content/Information/SaleButton"));
        BtnClose.SetClickTrigger(OnSaleButtonClick);

        SellButtonLabel_ = Trans_.Find("Property/Content/Information/SaleButton/Label").GetComponent<UILabel>();

        BtnClose = new UIBase(SecondSell_.transform.FindChild("SureButton"));
        BtnClose.SetClickTrigger(OnSecondSell);

        BtnClose = new UIBase(SecondSell_.transform.FindChild("CanelButton"));
        BtnClose.SetClickTrigger(OnCanel);

        BtnClose = new UIBase(SecondSell_.transform.FindChild("ReduceButton"));
        BtnClose.SetClickTrigger(OnReduceNum);

        BtnClose = new UIBase(SecondSell_.transform.FindChild("AddButton"));
        BtnClose.SetClickTrigger(OnAddNum);

        BtnClose = new UIBase(SecondSell_.transform.FindChild("MaxButton"));
        BtnClose.SetClickTrigger(OnMaxNum);
    }

    protected override void OnUpdate()
    {

    }

    protected override IEnumerator OnStart()
    {
        yield break;
    }

    /// <summary>
    /// Rebuilds the list after a successful sale, but only while the panel is active.
    /// </summary>
    void AccountSys_EventOnSaleItem(proto.S2CSaleItem obj)
    {
        if (obj.success && gameObject.activeSelf)
        {
            UpdatePackageUI();
        }
    }

    void PlayerSys_EventOnUseItem(S2CUseItem msg)
    {
        if (msg.success && gameObject.activeSelf)
        {
            UpdatePackageUI();
        }
    }

    /// <summary>
    /// Keeps the selection valid after the list shrinks. For example, with 5 items and index 4
    /// selected, a list that drops to 4 items moves the selection to index 3. If the list becomes
    /// empty, SetItemProperty takes its empty branch, so the index is not used.
    /// </summary>
    void UpdatePackageUI()
    {
		ConsumablesHint_.SetActive(false);
        UpdateList(MaterialType_);
        if (ClientItems_.Count <= MaterialIndex_)
        {
            MaterialIndex_--;
        }
        ShowLight();
        SetItemProperty(MaterialIndex_);
    }
    protected override void OnBeginDestroy()
    {
        Instance = null;
    }
    /// <summary>
    /// Keeps the tab from the last visit, because only OnCloseClick resets MaterialType_ to 0.
    /// </summary>
    protected override void OnShow(params object[] args)
    {
        UpdateList();
        ShowFirstItem();
    }

    protected override void OnReShow()
    {
        OnShow();
    }
    protected override void OnClose()
    {

    }

    protected override void OnRegEvent()
    {
        // Removing the handlers with new delegates in OnUnregEvent works because C# delegates with
        // the same target and method compare equal.
        PlayerSys.EventOnSaleItem += new System.Action<S2CSaleItem>(AccountSys_EventOnSaleItem);
        PlayerSys.EventOnUseItem += new System.Action<S2CUseItem>(PlayerSys_EventOnUseItem);
    }

    protected override void OnUnregEvent()
    {
        PlayerSys.EventOnSaleItem -= new System.Action<S2CSaleItem>(AccountSys_EventOnSaleItem);
        PlayerSys.EventOnUseItem -= new System.Action<S2CUseItem>(PlayerSys_EventOnUseItem);
    }

    /// <summary>
    /// Repaints every tab's background and label for the selected one. It hides the tab-3 hint
    /// first because the tab-0 filter may turn it back on.
    /// </summary>
    void UpdateList()
    {
        for (int i = 0; i < MAX_MAT_COUNT; ++i)
        {
            Tabs_[i].SetBackground(i == MaterialType_ ? "button_2_1" : "button_2_2");
            Tabs_[i].SetLabelColor(i == MaterialType_ ? FontColor.Tab.Checked : FontColor.Tab.Unchecked);
            Tabs_[i].SetLabelEffectColor(i == MaterialType_ ? FontColor.Tab.CheckedEffect : FontColor.Tab.UnCheckedEffect);

        }

        ConsumablesHint_.SetActive(false);

        UpdateList(MaterialType_);
    }

    /// <summary>
    /// Selects index 0, lights the slot named "0", and shows that item's details, or the empty
    /// state when there are none.
    /// </summary>
    void ShowFirstItem()
    {
        MaterialIndex_ = 0;
        foreach (Transform tran in Grid_.GetChildList())
        {
            GameObject go = tran.transform.FindChild("Light").gameObject;
            go.SetActive(MaterialIndex_.ToString() == tran.name);
        }
        SetItemProperty(MaterialIndex_);
    }

    /// <summary>
    /// When the list is empty, it hides the detail pane and every slot highlight. Otherwise index
    /// must be below ClientItems_.Count, which every caller ensures first.
    /// </summary>
    void SetItemProperty(int index)
    {
        if (ClientItems_.Count <= 0)
        {
            Content_.gameObject.SetActive(false);
            for (int i = 0; i < Nums_.Count; ++i)
            {
                ItemsGo_[i].transform.FindChild("Light").gameObject.SetActive(false);
            }
        }
        else
        {
            Content_.gameObject.SetActive(true);
            ClientItem ClientItem = ClientItems_[index];

            UIItem Icon = new UIItem(Content_.transform.FindChild("Icon"));
            Icon.SetItem(ClientItem.Reference, true);
            Name_.text = ClientItem.Reference.name;
            Num_.text = ClientItem.Count.ToString();
            Introduction_.text = ClientItem.Reference.comment;
            Price_.text = ClientItem.Reference.sale_price.ToString();

            // The button label depends on NeedUseInPackage, the same test OnSaleButtonClick uses
            // to choose between using and selling.
            if (ClientItems_[index].NeedUseInPackage())
            {
                SellButtonLabel_.text = Global.GetSysNotice(510);
            }
            else
            {
                SellButtonLabel_.text = Global.GetSysNotice(511);
            }
        }
    }

    /// <summary>
    /// Rebuilds ClientItems_ from the whole package: tab 0 keeps all six listed subtypes, tab 1
    /// keeps Fragment and Stone, tab 2 keeps Equipment, and tab 3 keeps Material, Consume and
    /// Event. Passing reset as true scrolls the list back to the top.
    /// </summary>
    void UpdateList(int type, bool reset = false)
    {
        ClientItems_.Clear();
        ClientItem[] items = PackageSys.GetItemList();
        for (int i = 0; i < items.Length; ++i)
        {
            if (items[i] == null)
            {
                continue;
            }

            switch (type)
            {
                case 0:
                    if (items[i].Reference.item_type == (int)PackageSubType.Fragment || items[i].Reference.item_type == (int)PackageSubType.Stone || items[i].Reference.item_type == (int)PackageSubType.Equipment || items[i].Reference.item_type == (int)PackageSubType.Material || items[i].Reference.item_type == (int)PackageSubType.Consume || items[i].Reference.item_type == (int)PackageSubType.Event)
                    {
                        ClientItems_.Add(items[i]);
                    }

                    // On tab 0, the tab-3 hint appears when the package holds a consumable whose
                    // role_level the player has reached.
                    if (items[i].Reference.item_type == (int)PackageSubType.Consume && PlayerSys.GetLevel() >= items[i].Reference.role_level)
                    {
                        ConsumablesHint_.SetActive(true);
                    }
                    break;
                case 1:
                    if (items[i].Reference.item_type == (int)PackageSubType.Fragment || items[i].Reference.item_type == (int)PackageSubType.Stone)
                    {
                        ClientItems_.Add(items[i]);
                    }
                    break;
                case 2:
                    if (items[i].Reference.item_type == (int)PackageSubType.Equipment)
                    {
                        ClientItems_.Add(items[i]);
                    }
                    break;
                case 3:
                    if (items[i].Reference.item_type == (int)PackageSubType.Material || items[i].Reference.item_type == (int)PackageSubType.Consume || items[i].Reference.item_type == (int)PackageSubType.Event)
                    {
                        ClientItems_.Add(items[i]);
                    }
                    break;
            }

        }
        MaterialCompare com = new MaterialCompare();
        // The sort mode follows MaterialType_, so grouping by item_type happens only on tab 1.
        com.SetType(MaterialType_);
        ClientItems_.Sort(com);
        ShowContent(reset);
    }

    /// <summary>
    /// Creates the grid the first time it is needed, then fills pooled slots and grows the pool
    /// when there are more items than slots.
    /// </summary>
    void ShowContent(bool reset)
    {
        GameObject item;
        if (GridGo_ == null)
        {
            GameObject prefab = Global.GetUITemplate("Grid");
            GridGo_ = NGUITools.AddChild(List_.gameObject, prefab);
            // The grid is set up once: 4 cells per row, each 140 by 155, so 16 slots make four
            // full rows.
            GridGo_.transform.localPosition = new Vector3(-223f, 193f, 0f);

            Grid_ = GridGo_.GetComponent<UIGrid>();
            Grid_.arrangement = UIGrid.Arrangement.Horizontal;
            Grid_.cellHeight = 155f;
            Grid_.cellWidth = 140f;
            Grid_.maxPerLine = 4;
        }
        // Nums_ starts empty, so the first call creates 16 slots and later calls skip this step.
        if (Nums_.Count < 16)
        {
            for (int i = 0; i < 16; ++i)
            {
                GameObject prefab = Global.GetUITemplate("DragPackageListItem");
                item = NGUITools.AddChild(Grid_.gameObject, prefab);
                ItemsGo_.Add(item);
                item.name = i.ToString();
                UINum Num = new UINum(item.transform);
                Nums_.Add(Num);

                EventDelegate.Add(Num.OnIconClick, OnIconButtonClick);
            }
        }
        // Fills existing slots, re-enabling children that an earlier, shorter list had hidden. New
        // slots are added past the end and get the same click handler.
        for (int i = 0; i < ClientItems_.Count; ++i)
        {
            if (i < ItemsGo_.Count)
            {
                item = ItemsGo_[i];
                item.SetActive(true);
                item.transform.FindChild("Frame").gameObject.SetActive(true);
                item.transform.FindChild("Icon").gameObject.SetActive(true);
                item.transform.FindChild("Num").gameObject.SetActive(true);
                item.transform.FindChild("Fragment").gameObject.SetActive(true);
                item.transform.FindChild("Name").gameObject.SetActive(true);

                Nums_[i].SetItem(ClientItems_[i].Reference, true);
                Nums_[i].SetNum(ClientItems_[i].Count);
            }
            else
            {
                GameObject prefab = Global.GetUITemplate("DragPackageListItem");
                item = NGUITools.AddChild(Grid_.gameObject, prefab);
                ItemsGo_.Add(item);
                item.name = i.ToString();
                UINum Num = new UINum(item.transform);
                Nums_.Add(Num);
                Num.SetItem(ClientItems_[i].Reference, true);
                Num.SetNum(ClientItems_[i].Count);

                EventDelegate.Add(Num.OnIconClick, OnIconButtonClick);
            }
        }
        // Positions below 16 with no item stay active as empty frames, so the grid always shows at
        // least four rows.
        for (int i = ClientItems_.Count; i < 16; ++i)
        {
            ItemsGo_[i].SetActive(true);
            ItemsGo_[i].transform.FindChild("Frame").gameObject.SetActive(false);
            ItemsGo_[i].transform.FindChild("Icon").gameObject.SetActive(false);
            ItemsGo_[i].transform.FindChild("Num").gameObject.SetActive(false);
            ItemsGo_[i].transform.FindChild("Fragment").gameObject.SetActive(false);
            ItemsGo_[i].transform.FindChild("Name").gameObject.SetActive(false);
        }
        // Slots past the visible range are turned off. For example, after 20 items and then 5,
        // slots 0 to 4 show items, 5 to 15 are empty frames, and 16 to 19 are hidden.
        if (ClientItems_.Count < 16)
        {
            for (int i = 16; i < Nums_.Count; ++i)
            {
                ItemsGo_[i].SetActive(false);
            }
        }
        else
        {
            for (int i = ClientItems_.Count; i < Nums_.Count; ++i)
            {
                ItemsGo_[i].SetActive(false);
            }
        }

        if (reset)
        {
            List_.GetComponent<UIScrollView>().ResetPosition();
        }

        Grid_.Reposition();
    }

    /// <summary>
    /// The tab index comes from the clicked tab's name. Choosing tab 3 also advances the novice
    /// guide step that OnSaleButtonClick checks for.
    /// </summary>
    void OnMaterialTypeButtonClick()
    {
        int type = int.Parse(UIEventTrigger.current.name);
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.OpenBox) && type != 3)
        {
            return;
        }
        MaterialType_ = type;

        for (int i = 0; i < MAX_MAT_COUNT; ++i)
        {
            Tabs_[i].SetBackground(i == MaterialType_ ? "button_2_1" : "button_2_2");
            Tabs_[i].SetLabelColor(i == MaterialType_ ? FontColor.Tab.Checked : FontColor.Tab.Unchecked);
            Tabs_[i].SetLabelEffectColor(i == MaterialType_ ? FontColor.Tab.CheckedEffect : FontColor.Tab.UnCheckedEffect);
        }

        if (MaterialType_ == 3)
        {
            NoviceGuide.Instance.CheckNoviceGuide("Open", "DragPackagePanel2");
        }

        // Passes reset as true so the new tab starts scrolled to the top, then selects its first
        // item.
        UpdateList(MaterialType_, true);

        ShowFirstItem();
    }

    /// <summary>
    /// The slot index comes from the slot's name. Clicks on empty frames, whose index is at or past
    /// the item count, change nothing after the index is stored.
    /// </summary>
    void OnIconButtonClick()
    {
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.OpenBox))
        {
            return;
        }

        MaterialIndex_ = int.Parse(UIEventTrigger.current.name);
		if (MaterialIndex_ >= ClientItems_.Count) return;	// Preventing Crash

        ShowLight();
        SetItemProperty(MaterialIndex_);

    }

    /// <summary>
    /// Lights only the slot whose name equals MaterialIndex_; an index of -1 lights none.
    /// </summary>
    void ShowLight()
    {
        foreach (Transform tran in Grid_.GetChildList())
        {
            GameObject go = tran.transform.FindChild("Light").gameObject;
            go.SetActive(MaterialIndex_.ToString() == tran.name);
        }
    }

    /// <summary>
    /// During the OpenBox guide, this proceeds only when the current step's ConditionValue is
    /// "DragPackagePanel2", the step set when tab 3 is chosen.
    /// </summary>
    void OnSaleButtonClick()
    {
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.OpenBox))
        {
            GuideInfo info = NoviceGuide.Instance.GetNowInfo();
            if (info.ConditionValue != "DragPackagePanel2")
            {
                return;
            }
        }

        NoviceGuide.Instance.CheckNoviceGuide("Use", "Box");
        if (ClientItems_[MaterialIndex_].NeedUseInPackage())
        {
            Global.PlayUISound("receive", Vector3.zero);

            if (ClientItems_[MaterialIndex_].Reference.item_func == (int)ItemUseType.Vip)
            {
                // At VIP level 9, using a VIP item only shows notice 500401 and returns without
                // using the item.
                if (PlayerInfo.Instance.VipLevel == 9)
                {
                    Global.Instance.SetSysNotice(500401);
                    return;
                }

                Global.Instance.SetSysNotice(500399);
            }

            if (ClientItems_[MaterialIndex_].Reference.item_func == (int)ItemUseType.VipPoint)
            {
                string str = string.Format(Global.GetSysNotice(500400), ClientItems_[MaterialIndex_].Reference.effect1_value);
                Global.Instance.SetNotice(str);
            }
            // Uses the item from the first package index PackageSys reports for this Id; the panel
            // refreshes when the EventOnUseItem result arrives.
            PlayerSys.UseItem(PackageSys.GetFirstIndex(ClientItems_[MaterialIndex_].Id), -1);
        }
        else
        {
            // Opens the sell dialog with the owned count and unit price copied from the detail
            // labels, and a starting quantity of 1.
            Icon_.SetItem(GlobalConfig.GetItemReference(ClientItems_[MaterialIndex_].Id), true);
            SecondSellNum_.text = Num_.text;
            SecondSellPrice_.text = Price_.text;
            SellNum_ = 1;
            SellNumLabel_.text = SellNum_.ToString() + "/" + SecondSellNum_.text;
            // Example: a price of 30 and 5 owned show "1/5" with a total of 30.
            Allsellprize_.text = (int.Parse(SecondSellPrice_.text) * SellNum_).ToString();
            SecondSell_.SetActive(true);
        }
    }


    /// <summary>
    /// Writes the first package index and the chosen quantity into the selected entry. It then
    /// sends that entry as a one-item sale and closes the dialog, and the list refreshes when
    /// EventOnSaleItem reports success.
    /// </summary>
    void OnSecondSell()
    {
        List<ClientItem> items = new List<ClientItem>();
        int index = PackageSys.GetFirstIndex(ClientItems_[MaterialIndex_].Id);
        ClientItems_[MaterialIndex_].Index = index;
        ClientItems_[MaterialIndex_].Count = SellNum_;
        items.Add(ClientItems_[MaterialIndex_]);
        PlayerSys.SaleItem(items);
        OnCanel();
        Global.PlayUISound("gold_shouge", Vector3.zero);
    }

    void OnCanel()
    {
        SecondSell_.SetActive(false);
    }

    /// <summary>
    /// Stops at 1. Each step updates the "n/owned" label and the total, which is price times n.
    /// </summary>
    void OnReduceNum()
    {
        if (SellNum_ <= 1)
        {
            return;
        }
        if (SellNum_ > int.Parse(SecondSellNum_.text))
        {
            return;
        }
        SellNum_--;
        SellNumLabel_.text = SellNum_.ToString() + "/" + SecondSellNum_.text;
        Allsellprize_.text = (int.Parse(SecondSellPrice_.text) * SellNum_).ToString();
    }

    /// <summary>
    /// Stops at the owned count. For example, 3/5 becomes 4/5, and with a price of 30 the total
    /// becomes 120.
    /// </summary>
    void OnAddNum()
    {
        if (SellNum_ <= 0)
        {
            return;
        }
        if (SellNum_ >= int.Parse(SecondSellNum_.text))
        {
            return;
        }
        SellNum_++;
        SellNumLabel_.text = SellNum_.ToString() + "/" + SecondSellNum_.text;
        Allsellprize_.text = (int.Parse(SecondSellPrice_.text) * SellNum_).ToString();
    }

    /// <summary>
    /// Jumps straight to the owned count and recomputes the total.
    /// </summary>
    void OnMaxNum()
    {
        SellNum_ = int.Parse(SecondSellNum_.text);
        SellNumLabel_.text = SellNum_.ToString() + "/" + SecondSellNum_.text;
        Allsellprize_.text = (int.Parse(SecondSellPrice_.text) * SellNum_).ToString();
    }

    /// <summary>
    /// Resets MaterialType_ so the next OnShow opens on tab 0.
    /// </summary>
    void OnCloseClick()
    {
        if (NoviceGuide.Instance.IsGuide(NoviceGuideDef.GuideType.OpenBox))
        {
            return;
        }

        MaterialType_ = 0;
        UIManager.ClosePanel<DragPackagePanel>();
    }
}
