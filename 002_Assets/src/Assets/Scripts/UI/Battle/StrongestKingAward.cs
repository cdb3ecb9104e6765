/*
 * Builds the strongest king reward popup. It has two tabs, and each one fills a single grid from
 * the config table of rank references of one type. The constructor finds the scroll view, grid,
 * close background and both tabs under the given root, and caches the list-item template.
 * SetInformation opens the popup on the score tab and shows the root. Each tab click clears the
 * grid, reloads and sorts the reference list by ascending id, restyles both tabs, creates one list
 * item per entry, and then resets the scroll and lays out the grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using proto;
public class StrongestKingAward
{
    private const int MAX_AWARD_COUNT = 4;
    private Transform Root_;
    private UIScrollView ScrollView;
    private UIGrid Grid_;
    private UIElements.UIBase CloseButton_;
    private UIElements.UITab ScoreTab_;
    private UIElements.UITab FinalTab_;
    private GameObject template_;
    /// <summary>
    /// Reassigned on every tab switch to the list returned by GlobalConfig, which is then sorted in
    /// place.
    /// </summary>
    private List<SKingRankReference> SkingRank_ = new List<SKingRankReference>();

    public StrongestKingAward(Transform root)
    {
        Root_ = root;
        ScrollView = root.FindChild("List").GetComponent<UIScrollView>();
        Grid_ = root.FindChild("List/Grid").GetComponent<UIGrid>();
        CloseButton_ = new UIElements.UIBase(root.FindChild("Background"));
        CloseButton_.SetClickTrigger(OnCloseClick);
        ScoreTab_ = new UIElements.UITab(root.FindChild("PackageTable/0"));
        ScoreTab_.SetClickTrigger(OnScoreTabelClick);
        FinalTab_ = new UIElements.UITab(root.FindChild("PackageTable/1"));
        FinalTab_.SetClickTrigger(OnFinalTabelClick);
        template_ = Global.GetUITemplate("StrongestKingAwardListItem");     
    }
    public void SetInformation()
    {
        OnScoreTabelClick();
        SetActive(true);
    }
    private void OnScoreTabelClick()
    {
        AddAward((int)GiftPackage_Type.SKing_Point);
    }
    private void OnFinalTabelClick()
    {
        AddAward((int)GiftPackage_Type.SKing_Rank);
    }
    private void AddAward(int awardType)
    {
        // Old items are destroyed first so switching tabs never stacks two lists. An awardType
        // that matches neither branch leaves the list empty after Clear, so the grid ends up
        // blank.
        Global.ClearChild(Grid_.gameObject);
        SkingRank_.Clear();
        if (awardType == (int)GiftPackage_Type.SKing_Point)
        {
            // The score tab loads type_rank references and the final tab loads type_battle
            // references. Each item still receives the GiftPackage type, not the reference type.
            SkingRank_ = GlobalConfig.GetSkingRankReferenceByType((int)eSKingType.type_rank);
        }
        else if(awardType == (int)GiftPackage_Type.SKing_Rank)
        { 
            SkingRank_ = GlobalConfig.GetSkingRankReferenceByType((int)eSKingType.type_battle);
        }
        SetTab(awardType);
        SkingRank_.Sort(new SkingRankCompare());
        for (int i = 0; i < SkingRank_.Count; i++)
        {
            UIStrongestKingAwardListItem item = new UIStrongestKingAwardListItem(NGUITools.AddChild(Grid_.gameObject, template_));
            item.SetItemInformation(awardType, SkingRank_[i]);
        }
        // The grid component is enabled explicitly before Reposition so the new children get laid
        // out even if the grid was disabled.
        ScrollView.ResetPosition();
        Grid_.enabled = true;
        Grid_.Reposition();
    }
    private void SetTab(int type)
    {
        // For either tab type, exactly one tab gets the checked background, label colour and
        // effect colour. For any other value, both tabs show unchecked.
        ScoreTab_.SetBackground(type == (int)GiftPackage_Type.SKing_Point ? "button_2_1" : "button_2_2");
        FinalTab_.SetBackground(type == (int)GiftPackage_Type.SKing_Rank ? "button_2_1" : "button_2_2");
        ScoreTab_.SetLabelColor(type == (int)GiftPackage_Type.SKing_Point ? FontColor.Tab.Checked : FontColor.Tab.Unchecked);
        FinalTab_.SetLabelColor(type == (int)GiftPackage_Type.SKing_Rank ? FontColor.Tab.Checked : FontColor.Tab.Unchecked);
        ScoreTab_.SetLabelEffectColor(type == (int)GiftPackage_Type.SKing_Point ? FontColor.Tab.CheckedEffect : FontColor.Tab.UnCheckedEffect);
        FinalTab_.SetLabelEffectColor(type == (int)GiftPackage_Type.SKing_Rank ? FontColor.Tab.CheckedEffect : FontColor.Tab.UnCheckedEffect);
    }
    public void SetActive(bool active)
    {
        Root_.gameObject.SetActive(active);
    }
    private void OnCloseClick()
    {
        SetActive(false);
    }
    private class SkingRankCompare : IComparer<SKingRankReference>
    {
        /// <summary>
        /// Orders by ascending id, so ids 3, 1, 2 become 1, 2, 3. Equal ids return 0, and because
        /// List.Sort is not stable their relative order is unspecified.
        /// </summary>
        public int Compare(SKingRankReference ref1, SKingRankReference ref2)
        {
            if(ref1.id > ref2.id)
            {
                return 1;
            }
            else if(ref1.id < ref2.id)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }
}
