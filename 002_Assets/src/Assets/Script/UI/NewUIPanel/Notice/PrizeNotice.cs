/*
 * Runs a shared reward popup with four item slots. Awake binds the content label, the slots and
 * the confirm and background triggers, and subscribes to six reward events. It then hides the
 * object and publishes it as Instance. Each event handler writes its prize list into Items_, hides
 * the unused slots, shifts the Awards container right by 80 units per unused slot, and shows the
 * popup. Quest submission instead fills the content text and delegates the slots to
 * Global.SetQuestAward. OnDestroy removes every subscription and clears Instance, and both the
 * confirm button and the background close the popup.
 */
using System.Collections.Generic;
using UIElements;
using UnityEngine;
using System;

public class PrizeNotice : MonoBehaviour
{
    /// <summary>
    /// AWARD_COUNT is the number of slot children, named "0" to "3" under Awards. Every handler
    /// stops filling once it reaches this many.
    /// </summary>
    const int AWARD_COUNT = 4;

    UILabel Content_;
    GameObject ItemGo_;
    Transform Image_;
    /// <summary>
    /// The same four UIItem widgets are reused for every popup, so any slot a handler does not
    /// overwrite or hide keeps its earlier content.
    /// </summary>
    List<UIItem> Items_ = new List<UIItem>();
    UIBase Background_;

    public static PrizeNotice Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        Instance = this;

        Content_ = transform.FindChild("Content").GetComponent<UILabel>();
        Image_ = transform.FindChild("Image");
        ItemGo_ = transform.FindChild("Awards").gameObject;

        for (int i = 0; i < AWARD_COUNT; i++)
        {
            UIItem item = new UIItem(ItemGo_.transform.FindChild(i.ToString()));
            Items_.Add(item);
        }

        UIBase confirmButton = new UIBase(transform.FindChild("ConfirmButton"));
        confirmButton.SetClickTrigger(OnConfirmButtonClick);

        Background_ = new UIBase(transform.FindChild("Background"));
        // The background tap shares the confirm handler, so a tap anywhere outside the slots
        // dismisses the popup.
        Background_.SetClickTrigger(OnConfirmButtonClick);

        // Subscriptions are made in Awake, before the object is hidden, so events still reach this
        // component while it is inactive. Each handler activates the object itself.
        OnRegEvent();

        gameObject.SetActive(false);
    }

    void QuestSys_EventSubmitQuest(proto.S2CSubmitQuest msg)
    {
        // A failed quest submission shows nothing.
        if (!msg.success)
        {
            return;
        }

        ClientQuest quest = ClientQuest.Create(msg.quest_id);
        // A description with at least three '|' parts is shown as three segments: the first and
        // third in the [f1c32e] color and the middle in BlackGreenHex. Any other description is
        // shown whole in the first color.
        string[] strs = quest.Reference.description.Split('|');
        Content_.gameObject.SetActive(true);
        Content_.text = strs.Length >= 3 ? "[f1c32e]" + strs[0] + FontColor.BlackGreenHex + strs[1] + "[f1c32e]" + strs[2]
            : "[f1c32e]" + quest.Reference.description;

        // Slot filling, layout and hiding for quest rewards are left to Global.SetQuestAward,
        // which also receives the Awards object.
        Global.SetQuestAward(Items_, quest, 8, 4, ItemGo_);

        gameObject.SetActive(true);
    }

    void OnRegEvent()
    {
        QuestSys.EventSubmitQuest += QuestSys_EventSubmitQuest;
        PlayerSys.EventPrizeList += PlayerSys_EventPrizeList;
        PlayerSys.EventOnNGSActivityPrize += OnS2CNGSActivityPrize;
        StrongHoldSys.EventOnGetAward += OnStrongHoldGetAward;
        StrongestKingSys.OnGetWorshipAward += OnGetWorshipAward;
        PlayerSys.EventGenActive += GetCDKeyRewards;
    }

    void OnStrongHoldGetAward(proto.S2CStrongHold msg)
    {
        // The text line is hidden for stronghold rewards, so only the slots show.
        Content_.gameObject.SetActive(false);

        // Here the slot index equals the prize index. A null prize, an unknown type or a failed
        // reference lookup leaves that slot untouched rather than moving later prizes forward.
        for (int i = 0; i < msg.prizes_size(); i++)
        {
            proto.PrizeReference prizeRef = msg.prizes(i);
            if (prizeRef == null)
            {
                continue;
            }

            // Prizes beyond the fourth are dropped.
            if (i >= Items_.Count)
            {
                break;
            }

            int type = prizeRef.prize_type;
            int ammount = prizeRef.amount;
            switch (type)
            {
                // The currency-style cases all go through SetItem with an icon name and then
                // differ only in icon size.
                case ClientPrize.CONST_GOLD: // 金币
                    SetItem(i, "icon_jb", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;
                case ClientPrize.CONST_DIAMOND: // 钻石
                    SetItem(i, "icon_zs", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;
                case ClientPrize.CONST_BATTLE_GOLD: // BattleGold
                    SetItem(i, "icon_ldb", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;

                case ClientPrize.CONST_ENERGY: // 体力
                    SetItem(i, "icon_tl", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;

                case ClientPrize.CONST_EXP: // 经验
                    SetItem(i, "icon_exp", ammount);
                    Items_[i].SetIconSize(58, 56);
                    break;
                case ClientPrize.CONST_JJD: // 竞技点
                    SetItem(i, "icon_jjd", ammount);
                    Items_[i].SetIconSize(42, 38);
                    break;

                // A role prize shows the role's card with no count and no fragment mark. It is
                // shown only when GlobalConfig knows the refid.
                case ClientPrize.CONST_ROLE: // 卡牌
                    {
                        proto.RoleReference role = GlobalConfig.GetRoleReference(prizeRef.refid);
                        if (role != null)
                        {
                            UIItem item = Items_[i];
                            item.SetRole(role);
                            item.SetItemNum(string.Empty);
                            item.SetFrameActive(true);
                            item.SetFragment("null");
                            item.SetIconSize(44, 44);
                            item.SetFrameSize(50, 50);
                            item.SetActive(true);
                        }
                    }
                    break;
                // An item prize shows the item, its amount and its fragment state inside a frame.
                // It is shown only when GlobalConfig knows the refid.
                case ClientPrize.CONST_ITEM: // 道具
                    {
                        proto.ItemReference item = GlobalConfig.GetItemReference(prizeRef.refid);
                        if (item != null)
                        {
                            UIItem UIitem = Items_[i];
                            UIitem.SetItem(item, true);
                            UIitem.SetItemNum(ammount, true);
                            UIitem.SetFragment(item);
                            UIitem.SetFrameActive(true);
                            UIitem.SetIconSize(44, 44);
                            UIitem.SetFrameSize(50, 50);
                            UIitem.SetActive(true);
                        }
                    }
                    break;
            }
        }

        // The offset counts every prize in the message, including skipped ones. For example, two
        // prizes give (4 - 2) * 80 = 160 units to the right, and four prizes give 0.
        ItemGo_.transform.localPosition = new Vector3((Items_.Count - msg.prizes_size()) * 80.0f, 0.0f, 0.0f);
        // Image_ is reset to the origin each time. Only ItemGo_ moves with the prize count.
        Image_.localPosition = Vector3.zero;

        // Hiding starts at the prize count, so slots below it that were skipped keep their earlier
        // state.
        for (int i = msg.prizes_size(); i < Items_.Count; i++)
        {
            Items_[i].SetActive(false);
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Handles the activity prize message with the same fill, offset and hide steps as the
    /// stronghold handler, but reads PrizeInfo entries through prizelist.
    /// </summary>
    void OnS2CNGSActivityPrize(proto.S2CNGSActivityPrize msg)
    {
        Content_.gameObject.SetActive(false);

        // Slot i again mirrors prize i. A null entry or an unrecognised prizetype leaves the
        // matching slot as it was.
        for (int i = 0; i < msg.prizelist_size(); i++)
        {
            proto.PrizeInfo prizeRef = msg.prizelist(i);
            if (prizeRef == null)
            {
                continue;
            }

            if (i >= Items_.Count)
            {
                break;
            }

            int type = prizeRef.prizetype;
            int ammount = prizeRef.amount;
            switch (type)
            {
                case ClientPrize.CONST_GOLD: // 金币
                    SetItem(i, "icon_jb", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;
                case ClientPrize.CONST_DIAMOND: // 钻石
                    SetItem(i, "icon_zs", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;
                case ClientPrize.CONST_BATTLE_GOLD: // BattleGold
                    SetItem(i, "icon_ldb", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;

                case ClientPrize.CONST_ENERGY: // 体力
                    SetItem(i, "icon_tl", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;

                case ClientPrize.CONST_EXP: // 经验
                    SetItem(i, "icon_exp", ammount);
                    Items_[i].SetIconSize(58, 56);
                    break;
                case ClientPrize.CONST_JJD: // 竞技点
                    SetItem(i, "icon_jjd", ammount);
                    Items_[i].SetIconSize(42, 38);
                    break;

                case ClientPrize.CONST_ROLE: // 卡牌
                    {
                        proto.RoleReference role = GlobalConfig.GetRoleReference(prizeRef.refid);
                        if (role != null)
                        {
                            UIItem item = Items_[i];
                            item.SetRole(role);
                            item.SetItemNum(string.Empty);
                            item.SetFrameActive(true);
                            item.SetFragment("null");
                            item.SetIconSize(44, 44);
                            item.SetFrameSize(50, 50);
                            item.SetActive(true);
                        }
                    }
                    break;
                // The amount shown for an item comes from the message. The item reference supplies
                // only the icon, frame and fragment state.
                case ClientPrize.CONST_ITEM: // 道具
                    {
                        proto.ItemReference item = GlobalConfig.GetItemReference(prizeRef.refid);
                        if (item != null)
                        {
                            UIItem UIitem = Items_[i];
                            UIitem.SetItem(item, true);
                            UIitem.SetItemNum(ammount, true);
                            UIitem.SetFragment(item);
                            UIitem.SetFrameActive(true);
                            UIitem.SetIconSize(44, 44);
                            UIitem.SetFrameSize(50, 50);
                            UIitem.SetActive(true);
                        }
                    }
                    break;
            }
        }

        // For example, three activity prizes give an offset of (4 - 3) * 80 = 80.
        ItemGo_.transform.localPosition = new Vector3((Items_.Count - msg.prizelist_size()) * 80.0f, 0.0f, 0.0f);
        Image_.localPosition = Vector3.zero;

        for (int i = msg.prizelist_size(); i < Items_.Count; i++)
        {
            Items_[i].SetActive(false);
        }

        gameObject.SetActive(true);
    }


    /// <summary>
    /// Has no message argument. The prizes are read from the static StrongestKingSys.WorshipAward
    /// list, which has to be filled before the event is raised.
    /// </summary>
    void OnGetWorshipAward()
    {
        Content_.gameObject.SetActive(false);

        // The list is read directly in every pass, so its Count also drives the offset and the
        // hide loop below.
        for (int i = 0; i < StrongestKingSys.WorshipAward.Count; i++)
        {
            proto.PrizeReference prizeRef = StrongestKingSys.WorshipAward[i];
            if (prizeRef == null)
            {
                continue;
            }

            if (i >= Items_.Count)
            {
                break;
            }

            int type = prizeRef.prize_type;
            int ammount = prizeRef.amount;
            switch (type)
            {
                case ClientPrize.CONST_GOLD: // 金币
                    SetItem(i, "icon_jb", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;
                case ClientPrize.CONST_DIAMOND: // 钻石
                    SetItem(i, "icon_zs", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;
                case ClientPrize.CONST_BATTLE_GOLD: // BattleGold
                    SetItem(i, "icon_ldb", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;

                case ClientPrize.CONST_ENERGY: // 体力
                    SetItem(i, "icon_tl", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;

                case ClientPrize.CONST_EXP: // 经验
                    SetItem(i, "icon_exp", ammount);
                    Items_[i].SetIconSize(58, 56);
                    break;
                case ClientPrize.CONST_JJD: // 竞技点
                    SetItem(i, "icon_jjd", ammount);
                    Items_[i].SetIconSize(42, 38);
                    break;

                case ClientPrize.CONST_ROLE: // 卡牌
                    {
                        proto.RoleReference role = GlobalConfig.GetRoleReference(prizeRef.refid);
                        if (role != null)
                        {
                            UIItem item = Items_[i];
                            item.SetRole(role);
                            item.SetItemNum(string.Empty);
                            item.SetFrameActive(true);
                            item.SetFragment("null");
                            item.SetIconSize(44, 44);
                            item.SetFrameSize(50, 50);
                            item.SetActive(true);
                        }
                    }
                    break;
                case ClientPrize.CONST_ITEM: // 道具
                    {
                        proto.ItemReference item = GlobalConfig.GetItemReference(prizeRef.refid);
                        if (item != null)
                        {
                            UIItem UIitem = Items_[i];
                            UIitem.SetItem(item, true);
                            UIitem.SetItemNum(ammount, true);
                            UIitem.SetFragment(item);
                            UIitem.SetFrameActive(true);
                            UIitem.SetIconSize(44, 44);
                            UIitem.SetFrameSize(50, 50);
                            UIitem.SetActive(true);
                        }
                    }
                    break;
            }
        }

        // For example, one worship prize gives (4 - 1) * 80 = 240, which moves the single visible
        // slot to the right.
        ItemGo_.transform.localPosition = new Vector3((Items_.Count - StrongestKingSys.WorshipAward.Count) * 80.0f, 0.0f, 0.0f);
        Image_.localPosition = Vector3.zero;

        for (int i = StrongestKingSys.WorshipAward.Count; i < Items_.Count; i++)
        {
            Items_[i].SetActive(false);
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Handles the activation-code reward message with the same per-index fill as the other list
    /// handlers, reading PrizeInfo entries through lists.
    /// </summary>
    void GetCDKeyRewards(proto.S2CGenActive msg)
    {
        Content_.gameObject.SetActive(false);

        for (int i = 0; i < msg.lists_size(); i++)
        {
            proto.PrizeInfo prizeRef = msg.lists(i);
            if (prizeRef == null)
            {
                continue;
            }

            if (i >= Items_.Count)
            {
                break;
            }

            int type = prizeRef.prizetype;
            int ammount = prizeRef.amount;
            switch (type)
            {
                case ClientPrize.CONST_GOLD: // 金币
                    SetItem(i, "icon_jb", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;
                case ClientPrize.CONST_DIAMOND: // 钻石
                    SetItem(i, "icon_zs", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;
                case ClientPrize.CONST_BATTLE_GOLD: // BattleGold
                    SetItem(i, "icon_ldb", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;

                case ClientPrize.CONST_ENERGY: // 体力
                    SetItem(i, "icon_tl", ammount);
                    Items_[i].SetIconSize(54, 68);
                    break;

                case ClientPrize.CONST_EXP: // 经验
                    SetItem(i, "icon_exp", ammount);
                    Items_[i].SetIconSize(58, 56);
                    break;
                case ClientPrize.CONST_JJD: // 竞技点
                    SetItem(i, "icon_jjd", ammount);
                    Items_[i].SetIconSize(42, 38);
                    break;

                case ClientPrize.CONST_ROLE: // 卡牌
                    {
                        proto.RoleReference role = GlobalConfig.GetRoleReference(prizeRef.refid);
                        if (role != null)
                        {
                            UIItem item = Items_[i];
                            item.SetRole(role);
                            item.SetItemNum(string.Empty);
                            item.SetFrameActive(true);
                            item.SetFragment("null");
                            item.SetIconSize(44, 44);
                            item.SetFrameSize(50, 50);
                            item.SetActive(true);
                        }
                    }
                    break;
                case ClientPrize.CONST_ITEM: // 道具
                    {
                        proto.ItemReference item = GlobalConfig.GetItemReference(prizeRef.refid);
                        if (item != null)
                        {
                            UIItem UIitem = Items_[i];
                            UIitem.SetItem(item, true);
                            UIitem.SetItemNum(ammount, true);
                            UIitem.SetFragment(item);
                            UIitem.SetFrameActive(true);
                            UIitem.SetIconSize(44, 44);
                            UIitem.SetFrameSize(50, 50);
                            UIitem.SetActive(true);
                        }
                    }
                    break;
            }
        }

        // The offset counts list entries, not the slots actually filled.
        ItemGo_.transform.localPosition = new Vector3((Items_.Count - msg.lists_size()) * 80.0f, 0.0f, 0.0f);
        Image_.localPosition = Vector3.zero;

        for (int i = msg.lists_size(); i < Items_.Count; i++)
        {
            Items_[i].SetActive(false);
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Unlike the other handlers, this one packs the slots: itemIndex only advances when a slot is
    /// really filled. It also accepts two extra prize types and sets the text line from
    /// operatetype.
    /// </summary>
    void PlayerSys_EventPrizeList(proto.S2CPrizeList msg)
    {
        // operatetype values 9 and 11 are ignored here and never open the popup.
        if (msg.operatetype == 9)
        {
            return;
        }
        if (msg.operatetype == 11)
        {
            return;
        }

        int itemIndex = 0;
        for (int i = 0; i < msg.prizeinfolist_size(); i++)
        {
            proto.PrizeInfo prizeRef = msg.prizeinfolist(i);
            if (prizeRef == null)
            {
                continue;
            }

            // The check uses the packed slot index, so null or unknown prizes do not use up any of
            // the four slots.
            if (itemIndex >= Items_.Count)
            {
                break;
            }

            int type = prizeRef.prizetype;
            int ammount = prizeRef.amount;
            switch (type)
            {
                case ClientPrize.CONST_GOLD: // 金币
                    SetItem(itemIndex, "icon_jb", ammount);
                    Items_[itemIndex].SetIconSize(54, 68);
                    Items_[itemIndex].SetActive(true);
                    itemIndex++;
                    break;
                case ClientPrize.CONST_DIAMOND: // 钻石
                    SetItem(itemIndex, "icon_zs", ammount);
                    Items_[itemIndex].SetIconSize(54, 68);
                    Items_[itemIndex].SetActive(true);
                    itemIndex++;
                    break;
                case ClientPrize.CONST_BATTLE_GOLD: // BattleGold
                    SetItem(itemIndex, "icon_ldb", ammount);
                    Items_[itemIndex].SetIconSize(54, 68);
                    Items_[itemIndex].SetActive(true);
                    itemIndex++;
                    break;

                case ClientPrize.CONST_ENERGY: // 体力
                    SetItem(itemIndex, "icon_tl", ammount);
                    Items_[itemIndex].SetIconSize(54, 68);
                    Items_[itemIndex].SetActive(true);
                    itemIndex++;
                    break;

                case ClientPrize.CONST_EXP: // 经验
                    SetItem(itemIndex, "icon_exp", ammount);
                    Items_[itemIndex].SetIconSize(58, 56);
                    Items_[itemIndex].SetActive(true);
                    itemIndex++;
                    break;
                // This type and CONST_ZHANQU are recognised only in this handler. The other
                // handlers ignore them.
                case ClientPrize.CONST_SHENYUANBI:
                    SetItem(itemIndex, "icon_syb", ammount);
                    Items_[itemIndex].SetIconSize(50, 50);
                    Items_[itemIndex].SetActive(true);
                    itemIndex++;
                    break;
                case ClientPrize.CONST_JJD: // 竞技点
                    SetItem(itemIndex, "icon_jjd", ammount);
                    Items_[itemIndex].SetIconSize(42, 38);
                    Items_[itemIndex].SetActive(true);
                    itemIndex++;
                    break;
                case ClientPrize.CONST_ZHANQU: //战区威望
                    SetItem(itemIndex, "icon_zqwz", ammount);
                    Items_[itemIndex].SetIconSize(52, 52);
                    Items_[itemIndex].SetActive(true);
                    itemIndex++;
                    break;
                case ClientPrize.CONST_ROLE: // 卡牌
                    {
                        proto.RoleReference role = GlobalConfig.GetRoleReference(prizeRef.refid);
                        if (role != null)
                        {
                            UIItem item = Items_[itemIndex];
                            item.SetRole(role);
                            item.SetItemNum(string.Empty);
                            item.SetFrameActive(true);
                            item.SetFragment("null");
                            item.SetIconSize(44, 44);
                            item.SetFrameSize(50, 50);
                            item.SetActive(true);
                            // itemIndex advances only when the role lookup succeeds, so a missing
                            // role leaves no gap.
                            itemIndex++;
                        }
                    }
                    break;
                case ClientPrize.CONST_ITEM: // 道具
                    {
                        proto.ItemReference item = GlobalConfig.GetItemReference(prizeRef.refid);
                        if (item != null)
                        {
                            UIItem UIitem = Items_[itemIndex];
                            UIitem.SetItem(item, true);
                            UIitem.SetItemNum(ammount, true);
                            UIitem.SetFragment(item);
                            UIitem.SetFrameActive(true);
                            UIitem.SetIconSize(44, 44);
                            UIitem.SetFrameSize(50, 50);
                            UIitem.SetActive(true);
                            itemIndex++;
                        }
                    }
                    break;
            }
        }

        // The offset uses the number of slots filled. For example, five prizes with one null entry
        // fill four slots and give an offset of 0.
        ItemGo_.transform.localPosition = new Vector3((Items_.Count - itemIndex) * 80.0f, 0.0f, 0.0f);
        Image_.localPosition = Vector3.zero;

        for (int i = itemIndex; i < Items_.Count; i++)
        {
            Items_[i].SetActive(false);
        }
        Content_.gameObject.SetActive(true);
        // Only the last two decimal digits pick the text, and the rest of the value is passed to
        // the notice format. For example, operatetype 308 gives 308 % 100 = 8 and formats notice
        // 500327 with 3.
        switch (msg.operatetype % 100)
        {
            case 7: // EMAIL_PRIZE
                // This text comes from MailPanel.Instance.Mail, so this case needs the mail panel
                // and its current mail to exist.
                Content_.text = "[f1c32e]" + MailPanel.Instance.Mail.content;
                Global.PlayUISound("receive", Vector3.zero, false);
                break;
            case 8: // ACTIVE_PRIZE
                Content_.text = "[f1c32e]" + string.Format(Global.GetSysNotice(500327), msg.operatetype / 100);
                break;
            // Any other type clears the text line but still leaves it active.
            default:
                Content_.text = string.Empty;
                break;
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Fills a currency-style slot: it sets the named icon, clears the fragment and frame with
    /// "null", sets the amount and activates the slot. Callers set the icon size afterwards.
    /// </summary>
    void SetItem(int index, string icon, int ammount)
    {
        Items_[index].SetIcon(icon);
        Items_[index].SetFragment("null");
        Items_[index].SetFrame("null");
        Items_[index].SetItemNum(ammount, true);
        Items_[index].SetActive(true);
    }

    /// <summary>
    /// Each subscription made in OnRegEvent is removed here, and clearing Instance stops other code
    /// from reaching a destroyed popup.
    /// </summary>
    void OnDestroy()
    {
        QuestSys.EventSubmitQuest -= QuestSys_EventSubmitQuest;
        PlayerSys.EventPrizeList -= PlayerSys_EventPrizeList;
        PlayerSys.EventOnNGSActivityPrize -= OnS2CNGSActivityPrize;
        StrongHoldSys.EventOnGetAward -= OnStrongHoldGetAward;
        StrongestKingSys.OnGetWorshipAward -= OnGetWorshipAward;
        PlayerSys.EventGenActive -= GetCDKeyRewards;
        Instance = null;
    }

    void OnConfirmButtonClick()
    {
        gameObject.SetActive(false);
        // The close is reported to the guide under the "LevelUpPanel2" key.
        NoviceGuide.Instance.CheckNoviceGuide("Close", "LevelUpPanel2");
    }
}
