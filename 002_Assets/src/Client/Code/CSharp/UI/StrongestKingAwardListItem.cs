/*
 * Fills one row of a ranking award list: a rank name and up to four award slots.
 * SetItemInformation loads the awards for a reward type and the rank's id, shifts the slot
 * container by the award count, and styles each slot by prize type. Pressing a slot shows the tip
 * for item awards, and releasing hides it. The slot object's name serves as the index into
 * AwardRefs.
 */
using proto;
using System.Collections.Generic;
using UnityEngine;
using UIElements;


public class UIStrongestKingAwardListItem
{
    private UILabel rankLabel;
    private List<UIElements.UIItem> Items_;
    private const int MAX_AWARD_COUNT = 4;
    /// <summary>
    /// Awards from the last SetItemInformation call; OnItemClick reads them by slot index.
    /// </summary>
    List<AwardReference> AwardRefs;
    private GameObject ItemsGameObject_;
 
    public UIStrongestKingAwardListItem(GameObject root)
    {
        AwardRefs = new List<AwardReference>();

        rankLabel = root.transform.FindChild("Ranking").GetComponent<UILabel>();

        ItemsGameObject_ = root.transform.FindChild("Items").gameObject;
        Items_ = new List<UIElements.UIItem>();
        for (int i = 0; i < MAX_AWARD_COUNT; i++)
		{
            // Slots are named by their index, which OnItemClick relies on when it parses the
            // pressed object's name.
            UIElements.UIItem item = new UIElements.UIItem(root.transform.FindChild("Items/" + i.ToString()));
			Items_.Add(item);
		}        
    }

    public void SetItemInformation(int type, SKingRankReference skingRankRef)
    {
        rankLabel.text = skingRankRef.name;
        AwardRefs = GlobalConfig.GetAwardReferencesByTypeAndParm1(type, skingRankRef.id);
        // Each missing award moves the container 50 to the right: four awards place it at -5, two
        // at 95.
        ItemsGameObject_.transform.localPosition = new Vector3((-5+(MAX_AWARD_COUNT - AwardRefs.Count) * 50), 0, 0);
        for (int i = 0; i < AwardRefs.Count; i++)
        {
            switch (AwardRefs[i].prize_type)
            {
                // Currency-like rewards show a fixed icon and the amount, with no frame or
                // fragment, each at its own icon size.
                case (int)Global.RewardType.GOLD:
                    Items_[i].SetIcon("icon_jb");
                    Items_[i].SetItemNum(AwardRefs[i].amount);
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    Items_[i].SetIconSize(54, 68);
                    break;

                case (int)Global.RewardType.COIN:
                    Items_[i].SetIcon("icon_zs");
                    Items_[i].SetItemNum(AwardRefs[i].amount);
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    Items_[i].SetIconSize(54, 68);
                    break;

                case (int)Global.RewardType.HONOUR_TOKEN:
                    Items_[i].SetIcon("icon_ldb");
                    Items_[i].SetItemNum(AwardRefs[i].amount);
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    Items_[i].SetIconSize(54, 68);
                    break;

                case (int)Global.RewardType.CHIVALROUS:
                    Items_[i].SetIcon("icon_tl");
                    Items_[i].SetItemNum(AwardRefs[i].amount);
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    Items_[i].SetIconSize(54, 68);
                    break;

                case (int)Global.RewardType.EXP:
                    Items_[i].SetIcon("icon_exp");
                    Items_[i].SetItemNum(AwardRefs[i].amount);
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    Items_[i].SetIconSize(58, 56);
                    break;

                case (int)Global.RewardType.GOLD_REDEMPTION_TICKET:  //狂欢币图标
                    Items_[i].SetIcon("icon_jjd");
                    Items_[i].SetItemNum(AwardRefs[i].amount);
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    Items_[i].SetIconSize(42, 38);
                    break;

                case (int)Global.RewardType.ZQ_ZAN://最强王者金钥匙图标
                    Items_[i].SetIcon("icon_zqwz");
                    Items_[i].SetItemNum(AwardRefs[i].amount);
                    Items_[i].SetFrameActive(false);
                    Items_[i].SetFragmentActive(false);
                    Items_[i].SetIconSize(55, 50);
                    break;

                // Heroes show the role icon with a frame and no count; a missing role reference
                // leaves the slot as it was.
                case (int)Global.RewardType.HERO:
                    var roleData = GlobalConfig.GetRoleReference(AwardRefs[i].refid);
                    if (roleData != null)
                    {
                        Items_[i].SetRole(roleData);
                        Items_[i].SetItemNum(string.Empty);
                        Items_[i].SetFrameActive(true);
                        Items_[i].SetFragment("null");
                        Items_[i].SetFragmentActive(false);
                    }
                    break;

                // Items show their icon, amount, frame and fragment marker at 53 by 53; a missing
                // reference leaves the slot unchanged.
                case (int)Global.RewardType.ITEM:
                    var itemData = GlobalConfig.GetItemReference(AwardRefs[i].refid);
                    if (itemData != null)
                    {
                        UIItem item = Items_[i];
                        item.SetItem(itemData);
                        item.SetItemNum(AwardRefs[i].amount);
                        item.SetFrameActive(true);
                        Items_[i].SetFragmentActive(true);
                        Items_[i].SetIconSize(53, 53);
                    }
                    break;
            }
            // Handlers are registered on each call and for every award, including types that open
            // no tip.
            Items_[i].SetPressTrigger(OnItemClick);
            Items_[i].SetReleaseTrigger(OnReleaseButtonClick);
        }
        for (int i = AwardRefs.Count; i < MAX_AWARD_COUNT; i++)
        {
            Items_[i].SetActive(false);
        }
    }

    private void OnItemClick()
    {
        // The pressed slot's name, such as "2", gives the index into AwardRefs.
        int index = int.Parse(UIEventTrigger.current.gameObject.name);
        // Only item awards open the tip; other types do nothing.
        switch (AwardRefs[index].prize_type)
        {
            case (int)Global.RewardType.ITEM:
                var itemData = GlobalConfig.GetItemReference(AwardRefs[index].refid);
                UICityManager.Instance.TipNotice.SetItem(itemData);
                UICityManager.Instance.TipNotice.SetFrameActive(true);
                UICityManager.Instance.TipNotice.SetGoldActive(true);
                UICityManager.Instance.TipNotice.SetBackground();
                // The tip sits 0.4 above the slot, plus 0.06 for every 22 units of comment printed
                // size beyond the first 22. A printed size of 44 gives 0.46.
                UICityManager.Instance.TipNotice.SetPosition(new Vector3(UIEventTrigger.current.transform.position.x, UIEventTrigger.current.transform.position.y + (UICityManager.Instance.TipNotice.CommentPrintedSize() / 22f - 1f) * 0.06f + 0.4f, 0));
                UICityManager.Instance.TipNotice.SetActive(true);
                break;
            default:
                break;
        }
    }

    private void OnReleaseButtonClick()
    {
        UICityManager.Instance.TipNotice.SetActive(false);
    }
}
