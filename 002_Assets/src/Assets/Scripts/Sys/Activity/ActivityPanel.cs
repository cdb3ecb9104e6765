/*
 * Hosts a set of activity sub-panels behind a side list of clickable cells, showing one sub-panel
 * and highlighting one cell at a time. OnAwake finds the sub-panel objects, attaches their
 * components and records them in PanelDic_ keyed by enum name, then builds the cell list. A cell's
 * name doubles as its lookup key: a click parses the name back into CurActivityPanelType_ and an
 * optional rebate index. UpdateSelectFrame then uses that state to toggle the panels, the frames
 * and the title. The list is rebuilt whenever the login reward dialog's OK button is clicked.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UIElements;

public class ActivityPanel : UIPanelBehaviour
{
    public static ActivityPanel Instance { get; private set; }

    /// <summary>
    /// Selection frames keyed by cell name. Cleared and refilled on every rebuild of the list.
    /// </summary>
    private Dictionary<string, GameObject> SelectFrameDic_ = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject> PanelDic_ = new Dictionary<string, GameObject>();
    /// <summary>
    /// Kept across shows and reset to sign-in on close and on destroy, so an opening without
    /// arguments starts on the sign-in page.
    /// </summary>
    private ActivityPanelType CurActivityPanelType_ = ActivityPanelType.Activity_SignIn;
    private UIGrid ActivityList_;
    private GameObject ActivityCellTemplate_;
    private GameObject ActivityGridTemplate_;
    private UISprite Title_;

    public enum ActivityPanelType
    {
        Activity_SignIn = 0,
        Activity_Treasure,
        Activity_BuyGold,
        Activity_MonthCard,
        Activity_FirstRecharge,
        Activity_RebateShop,
        Activity_Restriction,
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
        CurActivityPanelType_ = ActivityPanelType.Activity_SignIn;
    }

    protected override void OnShow(params object[] args)
    {
        if (args.Length > 0)
        {
            // The first argument picks the starting page; with no arguments the previous selection
            // stays.
            CurActivityPanelType_ = (ActivityPanelType)args[0];
        }
        UpdateSelectFrame();
    }

    protected override void OnReShow()
    {
    }

    protected override void OnClose()
    {
    }

    protected override void OnAwake()
    {
        Instance = this;
        ActivityCellTemplate_ = Global.GetUITemplate("ActivityCell");

        Transform tranRoot = EventReceiver_.transform;
        // The grid found in the prefab is kept as an untouched template. A clone at the same
        // position becomes the live list, so it can later be destroyed and cloned again.
        ActivityGridTemplate_ = tranRoot.FindChild("List/Grid").gameObject;
        GameObject go = NGUITools.AddChild(ActivityGridTemplate_.transform.parent.gameObject, ActivityGridTemplate_);
        go.transform.localPosition = ActivityGridTemplate_.transform.localPosition;
        ActivityList_ = go.GetComponent<UIGrid>();

        Title_ = tranRoot.FindChild("Image/Title").GetComponent<UISprite>();

        // close button
        UIElements.UIBase base_close = new UIElements.UIBase(CloseBtn_.transform);
        base_close.SetClickTrigger(OnCloseClick);

        GameObject objLoginRewardPanel = tranRoot.FindChild("LoginRewardPanel").gameObject;
        objLoginRewardPanel.AddComponent<LoginRewardPanel>();
        PanelDic_.Add(ActivityPanelType.Activity_SignIn.ToString(), objLoginRewardPanel);

        GameObject objBuyGoldPanel = tranRoot.FindChild("BuyGoldPanel").gameObject;
        objBuyGoldPanel.SetActive(false);
        objBuyGoldPanel.AddComponent<BuyGoldPanel>();
        PanelDic_.Add(ActivityPanelType.Activity_BuyGold.ToString(), objBuyGoldPanel);

        // This object is only hidden and is not added to PanelDic_, so UpdateSelectFrame never
        // shows it.
        GameObject objFirstRechargePanel = tranRoot.Find("FirstRechargePanel").gameObject;
        objFirstRechargePanel.SetActive(false);

        GameObject RebateShopPanel = tranRoot.Find("RebateShopPanel").gameObject;
        RebateShopPanel.AddComponent<RebateShopPanel>();
        RebateShopPanel.SetActive(false);
        PanelDic_.Add(ActivityPanelType.Activity_RebateShop.ToString(), RebateShopPanel);

        GameObject RestrictionShopPanel = tranRoot.Find("RestrictionShopPanel").gameObject;
        RestrictionShopPanel.SetActive(false);
        RestrictionShopPanel.AddComponent<RestrictionShopPanel>();
        PanelDic_.Add(ActivityPanelType.Activity_Restriction.ToString(), RestrictionShopPanel);

        GameObject PointsCustomizationPanel = tranRoot.Find("TreasuryPanel").gameObject;
        PointsCustomizationPanel.SetActive(false);
        PointsCustomizationPanel.AddComponent<TreasuryPanel>();
        PanelDic_.Add(ActivityPanelType.Activity_Treasure.ToString(), PointsCustomizationPanel);

        InitActivityList();        
    }

    protected override void OnRegEvent()
    {
        // Rebuilding the list re-evaluates the sign-in cell's hint once the login reward dialog is
        // closed.
        LoginRewardInfoPanel.EventOnOkButtonClick += InitActivityList;
    }

    protected override void OnUnregEvent()
    {
        LoginRewardInfoPanel.EventOnOkButtonClick -= InitActivityList;
    }

    private void InitActivityItem(ActivityPanelType type, int index = -1)
    {
        GameObject activityCell = NGUITools.AddChild(ActivityList_.gameObject, ActivityCellTemplate_);
        // Names must be unique, because SelectFrameDic_.Add throws on a duplicate key. Rebate
        // cells all share one type, so each gets "|index" appended, e.g. "Activity_RebateShop|2".
        activityCell.name = (type != ActivityPanelType.Activity_RebateShop) ? type.ToString() : type.ToString() + "|" + index;

        UIElements.UIBase buttonBase = new UIElements.UIBase(activityCell.transform);
        buttonBase.SetClickTrigger(OnActivityButtonClick);

        UISprite icon = activityCell.transform.FindChild("Icon").GetComponent<UISprite>();
        GameObject frame = activityCell.transform.FindChild("Frame").gameObject;
        GameObject hint = activityCell.transform.FindChild("Hint").gameObject;
        switch (type)
        {
            case ActivityPanelType.Activity_Treasure:
                Global.SetSprite(icon, "act_icon_2");
                hint.SetActive(false);
                break;
            case ActivityPanelType.Activity_BuyGold:
                Global.SetSprite(icon, "act_icon_3");
                hint.SetActive(false);
                break;
            case ActivityPanelType.Activity_FirstRecharge:
                Global.SetSprite(icon, "icon_sclb");
                hint.SetActive(false);
                break;
            case ActivityPanelType.Activity_RebateShop:
                Global.SetSprite(icon, "icon_czfl");
                hint.SetActive(false);
                break;
            case ActivityPanelType.Activity_Restriction:
                Global.SetSprite(icon, "icon_xslb");
                hint.SetActive(false);
                break;
            case ActivityPanelType.Activity_SignIn:
                Global.SetSprite(icon, "act_icon_1");
                // The hint lights when server time has passed the next login reward time. Any
                // positive difference counts, since TotalDays is fractional.
                DateTime dt = PlayerSys.GetNextTime(DailyTimeType.LoginReward);
                TimeSpan ts = Global.GetServerTime() - dt;
                if (ts.TotalDays > 0f)
                {
                    hint.SetActive(true);
                }
                else
                {
                    hint.SetActive(false);
                }
                break;
            default:
                break;
        }
        SelectFrameDic_.Add(activityCell.name, frame);
        frame.SetActive(false);
        // Re-laid out after each added cell so the grid stays ordered while it grows.
        ActivityList_.Reposition();
    }

    private void InitActivityList()
    {
        // The frames belong to the old grid destroyed below, so their entries must go before new
        // cells are added.
        SelectFrameDic_.Clear();

        GameObject go = NGUITools.AddChild(ActivityGridTemplate_.transform.parent.gameObject, ActivityGridTemplate_);
        go.transform.localPosition = ActivityGridTemplate_.transform.localPosition;
        // The old grid is destroyed immediately rather than at frame end, so its cells are gone
        // before the new grid repositions.
        DestroyImmediate(ActivityList_.gameObject);
        ActivityList_ = go.GetComponent<UIGrid>();

        InitActivityItem(ActivityPanelType.Activity_SignIn);
        InitActivityItem(ActivityPanelType.Activity_BuyGold);
        InitActivityItem(ActivityPanelType.Activity_Treasure);
        // One rebate cell per entry of PlayerSys.GetActivityList(), indexed from 0; an empty list
        // adds none.
        for (int i = 0; i < PlayerSys.GetActivityList().Count; i++)
        {
            InitActivityItem(ActivityPanelType.Activity_RebateShop, i);
        }
        InitActivityItem(ActivityPanelType.Activity_Restriction);

        // Scrolling is enabled only when there are more than three cells.
        ActivityList_.transform.parent.GetComponent<UIScrollView>().enabled = ActivityList_.transform.childCount > 3;

        // Called without an index, so no rebate cell's frame is lit after a rebuild.
        UpdateSelectFrame();
    }

    private void OnActivityButtonClick()
    {
        // A name with two parts is a rebate cell whose second part is its index; every other name
        // has one part.
        string[] strArray = UIEventTrigger.current.name.Split('|');
        if(strArray.Length == 2)
        {
            // The rebate panel is told which entry to display before UpdateSelectFrame activates
            // it.
            RebateShopPanel.mInstance.SetIndex(int.Parse(strArray[1]));
        }
        // The first part of the name is matched against each enum name. With no match, the
        // previous selection stays.
        foreach (ActivityPanelType item in System.Enum.GetValues(typeof(ActivityPanelType)))
        {
            if (strArray[0] == item.ToString())
            {
                CurActivityPanelType_ = item;
            }
        }

        if(strArray.Length == 2)
        {
            UpdateSelectFrame(int.Parse(strArray[1]));
        }
        else
        {
            UpdateSelectFrame();
        }
    }

    private void UpdateSelectFrame(int index = -1)
    {
        foreach (KeyValuePair<string, GameObject> item in PanelDic_)
        {
            item.Value.SetActive(item.Key == CurActivityPanelType_.ToString());
        }

        foreach (KeyValuePair<string, GameObject> item in SelectFrameDic_)
        {
            string[] strArray = item.Key.Split('|');
            if(strArray.Length == 2)
            {
                // Suffixed keys must also match the index. With the default index -1 the key
                // "Activity_RebateShop|-1" matches no cell, so no rebate frame is lit.
                item.Value.SetActive(item.Key == CurActivityPanelType_.ToString() + "|" + index);
            }
            else
            {
                item.Value.SetActive(item.Key == CurActivityPanelType_.ToString());
            }
        }
        // Only the treasure page has a title sprite of its own; every other page uses the same
        // one.
        switch (CurActivityPanelType_.ToString())
        {
            case "Activity_BuyGold":
                Global.SetSprite(Title_, "top_1");
                break;
            case "Activity_SignIn":
                Global.SetSprite(Title_, "top_1");
                break;
            case "Activity_Treasure":
                Global.SetSprite(Title_, "top_8");
                break;
            default:
                Global.SetSprite(Title_, "top_1");
                break;
        }
    }

    private void OnCloseClick()
    {
        // Reset before closing, so the next open without arguments lands on sign-in.
        CurActivityPanelType_ = ActivityPanelType.Activity_SignIn;
        UIManager.ClosePanel<ActivityPanel>();
    }
}
