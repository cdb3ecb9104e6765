/*
 * Shows one row of a wipe-out result list, in either a per-run view or an extra-reward view, and
 * exactly one of the two child groups is active at a time. SetContent fills the run label, exp,
 * gold and up to four reward slots from a server award message. It also folds that run's
 * wipeoutrewards into a static list shared by every instance, merging entries by id. Passing run
 * number 1 clears that list first. ExtraReward later sorts the accumulated list by id and shows
 * its first four entries. SetAllReward instead shows totals the caller has already built.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WipeOutListItem : MonoBehaviour 
{

    #region 字段
    /// <summary>
    /// Number of reward slots under each Items container; slots are found by child names "0" to
    /// "3".
    /// </summary>
    private const int AWARD_COUNT = 4;
    /// <summary>
    /// Selects which of the two child groups SetShowOrHidden activates.
    /// </summary>
    public enum _WipeOutType
    {
        WipeOut       = 0,
        ExtraReward   = 1,
    }

    private UILabel         Time_;
    private GameObject      WipeOut_;
    private UILabel         Exp_;
    private UILabel         Gold_;
    private GameObject      ExtraReward_;

    #endregion
    #region 操作方法
    /// <summary>
    /// Caches the labels and groups under the "WipeOut" and "ExtraReward" children; if any of these
    /// paths is absent, the chained .gameObject or GetComponent call throws here.
    /// </summary>
    private void Awake()
    {
        WipeOut_ = transform.FindChild("WipeOut").gameObject;
        Time_   = WipeOut_.transform.FindChild("Time").GetComponent<UILabel>();
        Exp_    = WipeOut_.transform.FindChild("Exp/Num").GetComponent<UILabel>();
        Gold_   = WipeOut_.transform.FindChild("Gold/Num").GetComponent<UILabel>();
        ExtraReward_ = transform.FindChild("ExtraReward").gameObject;
    }

    /// <summary>
    /// Static, so it accumulates across SetContent calls on every row until a call with wipeoutNum
    /// 1 starts a new run of totals.
    /// </summary>
    static List<proto.PrizeReference> WipeOutAwardList_ = new List<proto.PrizeReference>();
    public void SetContent(proto.S2CMapAward obj, int wipeoutNum)
    {
        SetShowOrHidden(_WipeOutType.WipeOut);
        // Run 1 begins a new wipe-out, so totals from an earlier one are dropped before merging.
        if (wipeoutNum == 1)
            WipeOutAwardList_.Clear();
        for (int i = 0; i < obj.wipeoutrewards_size(); ++i)
        {
            // Merge by id: if run 1 gives id 7 amount 2 and run 2 gives id 7 amount 3, the list
            // holds one id 7 entry with amount 5; new ids are appended.
            if (WipeOutAwardList_.Count == 0)
                WipeOutAwardList_.Add(obj.wipeoutrewards(i));
            else
            {
                bool found = false;
                for (int j = 0; j < WipeOutAwardList_.Count; ++j)
                {
                    if (obj.wipeoutrewards(i).id == WipeOutAwardList_[j].id)
                    {
                        WipeOutAwardList_[j].amount += obj.wipeoutrewards(i).amount;
                        found = true;
                        break;
                    }
                }
                if (!found)
                    WipeOutAwardList_.Add(obj.wipeoutrewards(i));
            }
        }
        // System notice 500053 is used as a format string, with the run number as {0}.
        Time_.text = string.Format(Global.GetSysNotice((uint)500053),wipeoutNum);
        Exp_.text  = obj.exp.ToString();
        Gold_.text = obj.gold.ToString();

        GameObject items = WipeOut_.transform.FindChild("Items").gameObject;
        int itemIndex = 0; 
        // Slot i shows rewards(i) or is hidden; itemIndex always equals i. With 2 rewards, slots 0
        // and 1 are shown and slots 2 and 3 hidden; rewards past the fourth are not shown.
        for (int i = 0; i < AWARD_COUNT; ++i)
        {
            if (i < obj.rewards_size())
            {
                proto.ItemReference item = GlobalConfig.GetItemReference(obj.rewards(i).refid);
                UIElements.UINum num = new UIElements.UINum(items.transform.FindChild("" + itemIndex));
                num.SetIconActive(true);
                num.SetNumActive(true);
                num.SetItem(item);
                num.SetNum(obj.rewards(i).amount);
                num.SetPrize(obj.rewards(i));
                itemIndex++;
            }
            else
            {
                UIElements.UINum num = new UIElements.UINum(items.transform.FindChild("" + i));
                num.SetIconActive(false);
                num.SetNumActive(false);
                itemIndex++;
            }
        }        
    }
    /// <summary>
    /// Shows caller-supplied totals in the same slots. The dictionary's enumeration order decides
    /// slot order, and at most four entries are shown.
    /// </summary>
    public void SetAllReward(int exp, int gold, Dictionary<int, proto.PrizeReference> itemsDic)
    {
        SetShowOrHidden(_WipeOutType.WipeOut);
        Time_.text = Global.GetSysNotice((uint)500341);
        Exp_.text  = exp.ToString();
        Gold_.text = gold.ToString();

        GameObject items = WipeOut_.transform.FindChild("Items").gameObject;
        int index = 0; 
        foreach (KeyValuePair<int, proto.PrizeReference> pair in itemsDic)
        {    
            if (index >= AWARD_COUNT)
                break;
            proto.ItemReference item = GlobalConfig.GetItemReference(pair.Value.refid);
            UIElements.UINum num = new UIElements.UINum(items.transform.FindChild("" + index));
            num.SetIconActive(true);
            num.SetNumActive(true);
            num.SetItem(item);
            num.SetNum(pair.Value.amount);
            num.SetPrize(pair.Value);
            index++;
        }
        // Hides the slots the dictionary did not fill: with one entry, slots 1 to 3 are hidden;
        // with an empty dictionary, all four are.
        for(int i = index; i < AWARD_COUNT; i++)
        {
            UIElements.UINum num = new UIElements.UINum(items.transform.FindChild("" + i));
            num.SetIconActive(false);
            num.SetNumActive(false);
        }
    }
    /// <summary>
    /// Reads the static list SetContent built, sorts it by ascending id, and shows its first four
    /// entries, hiding unused slots.
    /// </summary>
    public void ExtraReward()
    {
        SetShowOrHidden(_WipeOutType.ExtraReward);
        WipeOutAwardList_.Sort(new WipeOutAwardListCompare());
        for (int i = 0; i < AWARD_COUNT; ++i)
        {
            UIElements.UINum num = new UIElements.UINum(ExtraReward_.transform.FindChild("Items/" + i));
            if (i < WipeOutAwardList_.Count)
            {
                num.SetNumActive(true);
                num.SetIconActive(true);
                num.SetNum(WipeOutAwardList_[i].amount);
                proto.ItemReference item = GlobalConfig.GetItemReference(WipeOutAwardList_[i].refid);
                num.SetItem(item);
                num.SetPrize(WipeOutAwardList_[i]);
            }
            else
            {
                num.SetNumActive(false);
                num.SetIconActive(false);
            }
        } 
    }
    /// <summary>
    /// Ascending by id; equal ids return 0, and a null on either side returns -1.
    /// </summary>
    public class WipeOutAwardListCompare : IComparer<proto.PrizeReference>
    {
        public int Compare(proto.PrizeReference reference1, proto.PrizeReference reference2)
        {
            if (reference1 == null) return -1;
            if (reference2 == null) return -1;
            if (reference1.id == reference2.id) return 0;
            if (reference1.id > reference2.id) return 1;
            return -1;
        }
    }
    #endregion

    /// <summary>
    /// Activates only the group matching wipeOutType and deactivates the other.
    /// </summary>
    private void SetShowOrHidden(_WipeOutType wipeOutType)
    {
        WipeOut_.SetActive(wipeOutType == _WipeOutType.WipeOut);
        ExtraReward_.SetActive(wipeOutType == _WipeOutType.ExtraReward);
    }
}
