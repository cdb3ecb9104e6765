/*
 * Shows one mail row: an envelope sprite chosen by read state, the title, sender and date, and up
 * to three award cells built from the "Awards/0" to "Awards/2" children. SetItems fills the cells
 * from the attachment's gifts in order, packs the ones it can display to the front, and hides the
 * rest. A click stores the row in the static Current before running OnMailClick. Index is only
 * what SetIndex stored.
 */
using System;
using System.Collections.Generic;
using UIElements;
using UnityEngine;
using proto;

public class UIMail : UIBase
{

    private UISprite MailSprite_;
    private UILabel Title_;
    private UILabel From_;
    private UILabel Time_;
    private GameObject Line_;
    public static UIMail Current { get; private set; }
    public int Index { get; private set; }
    private List<UIItem> Items_ = new List<UIItem>(); 
    public List<EventDelegate> OnMailClick = new List<EventDelegate>();

    private const int ITEM_COUNT = 3;

    public UIMail(Transform root) : base(root)
    {
        MailSprite_ = root.FindChild("Mail").GetComponent<UISprite>();
        Title_ = root.FindChild("Title").GetComponent<UILabel>();
        From_ = root.FindChild("From").GetComponent<UILabel>();
        Time_ = root.FindChild("Time").GetComponent<UILabel>();
        Line_ = root.FindChild("Line").gameObject;

        for (var i = 0; i < ITEM_COUNT; i++)
        {
            var item = new UIItem(root.FindChild("Awards/" + i));
            Items_.Add(item);
        }

        SetClickTrigger(OnClick);
    }

    public void SetMail(Mail mail, bool showLine)
    {
        Global.SetSprite(MailSprite_, mail.read ? "icon_yj2" : "icon_yj");
        Title_.text = mail.title;
        From_.text = mail.sender;

        // Convert.ToDateTime parses with the current culture and throws FormatException when
        // send_date cannot be parsed. Only the date part is shown, followed by three spaces and
        // ">".
        var dateTime = Convert.ToDateTime(mail.send_date);
        Time_.text = dateTime.ToString("yyyy-MM-dd") + "   >";
        Line_.SetActive(showLine);
        SetItems(mail);
    }

    private void SetItems(Mail mail)
    {
        // Counts the cells filled so far; each gift is written to cell index, not cell i.
        var index = 0;

        if (mail.attach == null)
        {
            for (int i = 0; i < Items_.Count; i++)
            {
                Items_[i].SetActive(false);
            }

            return;
        }

        for (int i = 0; i < mail.attach.gift_size(); i++)
        {
            // Only the first ITEM_COUNT gifts in the list are looked at, even when some of them
            // fill no cell.
            if (i >= Items_.Count) continue;

            var item = Items_[index];
            // The cell is shown before the gift type is known. When a gift fills nothing, index
            // stays put, so the next gift overwrites this cell, and the loop after the switch
            // hides it if none does. For example, a gift of an unknown type followed by a type 2
            // gift both use cell 0, which ends up showing the type 2 gift, and cells 1 and 2 are
            // hidden.
            item.SetActive(true);
            switch (mail.attach.gift(i).gift_type)
            {
                // The fixed-icon gift types drop the frame and fragment badge. Most use 38 by 48,
                // while type 12 uses 42 by 38 and type 14 uses 52 by 52.
                case 2://金币
                    item.SetIcon("icon_jb");
                    item.SetIconSize(38, 48);
                    item.SetFrameActive(false);
                    item.SetFragment("null");
                    index++;
                    break;
                case 3://钻石
                    item.SetIcon("icon_zs");
                    item.SetIconSize(38, 48);
                    item.SetFrameActive(false);
                    item.SetFragment("null");
                    index++;
                    break;
                case 5://点金券
                    item.SetIcon("icon_ldb");
                    item.SetIconSize(38, 48);
                    item.SetFrameActive(false);
                    item.SetFragment("null");
                    index++;
                    break;
                case 6://体力
                    item.SetIcon("icon_tl");
                    item.SetIconSize(38, 48);
                    item.SetFrameActive(false);
                    item.SetFragment("null");
                    index++;
                    break;
                case 7://经验
                    item.SetIcon("icon_exp");
                    item.SetIconSize(38, 48);
                    item.SetFrameActive(false);
                    item.SetFragment("null");
                    index++;
                    break;
                case 12://竞技点
                    item.SetIcon("icon_jjd", false);
                    item.SetIconSize(42, 38);
                    item.SetFrameActive(false);
                    item.SetFragment("null");
                    index++;
                    break;
                case 14://真气秘宝
                    item.SetIcon("icon_zqwz");
                    item.SetIconSize(52, 52);
                    item.SetFrameActive(false);
                    item.SetFragment("null");
                    index++;
                    break;
                case 9://Role
                    // Role and item gifts need their reference in GlobalConfig; a missing
                    // reference fills no cell and does not advance index.
                    var roleReference = GlobalConfig.GetRoleReference(mail.attach.gift(i).refid);
                    if (roleReference != null)
                    {
                        item.SetRole(roleReference);
                        item.SetIconSize(44, 44);
                        item.SetFrameActive(true);
                        item.SetFragment("null");
                        index++;
                    }
                    break;
                case 1://Item
                    var itemReference = GlobalConfig.GetItemReference(mail.attach.gift(i).refid);
                    if (itemReference != null)
                    {
                        item.SetItem(itemReference);
                        item.SetIconSize(44, 44);
                        item.SetFragment(itemReference);
                        item.SetFrameActive(true);
                        index++;
                    }
                    break;
            }
        }
        // Hides every cell from the first unfilled one onward, including a cell that was shown for
        // a gift that filled nothing.
        for (int i = index; i < Items_.Count; i++)
        {
            Items_[i].SetActive(false);
        }
    }

    private void OnClick()
    {
        Current = this;
        if (IsCurrentEventTrigger() && EventDelegate.IsValid(OnMailClick))
        {
            EventDelegate.Execute(OnMailClick);
        }
    }

    public void SetIndex(int index)
    {
        Index = index;
    }
}
