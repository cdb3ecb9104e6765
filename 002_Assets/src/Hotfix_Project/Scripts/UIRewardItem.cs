/*
 * Renders one slot of a daily reward calendar from an AwardReference. The slot shows an amount, an
 * icon, a day caption, a VIP double badge, and a claimed, today or pending look. SetContent is the
 * single entry point and runs the five setters in order. The claimed, today or pending state comes
 * from the player's reward history, the server clock and the VIP reward history. Clicks and
 * presses write this slot's Index into the static CurrentIndex before running their listener
 * lists, so listeners can read which slot fired.
 */
using proto;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIElements
{
    public class UIRewardItem : UIIcon
    {
        /// <summary>
        /// Static and shared by every reward slot. It holds the Index of the slot last clicked or
        /// pressed.
        /// </summary>
        public static int CurrentIndex;

        private UILabel AmountLabel_;
        private GameObject Light_;
        private GameObject Black_;
        private GameObject Double_;
        private GameObject DoubelBackground_;

        private UILabel VIPClass_;
        private UIBase BtnItem_;
        private UILabel Day_;
        private UIItem Item_;
        private GameObject TodayLight_;
        public int Index { get; set; }

        public List<EventDelegate> OnItemClick = new List<EventDelegate>();
        public List<EventDelegate> OnItemPress = new List<EventDelegate>();

        public UIRewardItem(Transform root) : base(root)
        {
            AmountLabel_ = root.FindChild("Num").GetComponent<UILabel>();
            Day_ = root.FindChild("Day").GetComponent<UILabel>();
            Light_ = root.FindChild("Light").gameObject;
            Black_ = root.Find("Black").gameObject;
            Double_ = root.FindChild("Double").gameObject;
            DoubelBackground_ = root.FindChild("VIPBackground").gameObject;
            VIPClass_ = root.FindChild("Double/VIPClass").GetComponent<UILabel>();
            TodayLight_ = root.FindChild("ToDayLight").gameObject;
            Item_ = new UIItem(root.FindChild("Icon"));
            BtnItem_ = new UIBase(root);
            BtnItem_.SetClickTrigger(OnClick);
            BtnItem_.SetPressTrigger(OnPress);
        }

        public void SetContent(proto.AwardReference awardRef)
        {
            SetNum(awardRef);
            SetIcon(awardRef);
            SetDay(awardRef);
            SetBackgroundAndTick(awardRef);
            SetDoubleSign(awardRef);
        }

        /// <summary>
        /// Gold and diamond use fixed sprites, offsets and a 54x68 size, hide the fragment mark and
        /// set the frame to "null". An item looks up its config reference and uses 63x63. Any other
        /// prize type leaves the icon exactly as it was.
        /// </summary>
        private void SetIcon(proto.AwardReference awardRef)
        {
            switch (awardRef.prize_type)
            {
                case (int) ContantParam.AwardType.GOLD:
                    Item_.SetIconLoaclPosition(0, 6, 0);
                    Item_.SetIcon("icon_jb",false);
                    Item_.SetIconSize(54, 68);
                    Item_.SetFragmentActive(false);
                    Item_.SetFrame("null", false);
                    break;								
                case (int) ContantParam.AwardType.DIAMOND:
                    Item_.SetIconLoaclPosition(0, 9, 0);
                    Item_.SetIcon("icon_zs", false);
                    Item_.SetIconSize(54, 68);
                    Item_.SetFragmentActive(false);
                    Item_.SetFrame("null", false);
                    break;
                case (int) ContantParam.AwardType.ITEM:
                    Item_.SetIconLoaclPosition(0, 0, 0);
                    var itemRef = GlobalConfig.GetItemReference(awardRef.refid);
                    Item_.SetItem(itemRef, true);
                    Item_.SetIconSize(63, 63);
         
                    break;
                default:
                    break;
            }
        }

        private void SetDay(proto.AwardReference awardRef)
        {
            // The notice text is used as a format string, with the reward's level filling its
            // first placeholder.
            Day_.text = string.Format(Global.GetSysNotice(500208), awardRef.level);
        }

        private void SetNum(proto.AwardReference awardRef)
        {
            AmountLabel_.text = "x" + awardRef.amount;
        }

        /// <summary>
        /// Sets four overlays: claimed slots show Light and Black, and the current slot shows
        /// TodayLight. A nonzero probability is the VIP level needed for the double reward.
        /// TotalDays greater than 0 means the server clock has passed the next reset time, so a new
        /// claim is open. TotalDays below 0 means that reset has not been reached yet. TotalDays
        /// exactly 0 matches no branch and falls to the final else, which turns all overlays off.
        /// </summary>
        private void SetBackgroundAndTick(proto.AwardReference awardRef)
        {
            int historyLevel = PlayerSys.GetLoginPrizeHistory();
            DateTime nextTime = PlayerSys.GetNextTime(1);

            TimeSpan timeStatus = Global.GetServerTime() - nextTime;
            // Once the history reaches 30 and a new claim is open, it counts from 0 again, so
            // level 1 becomes the next slot to claim.
            if (historyLevel == 30 && timeStatus.TotalDays > 0)
            {
                historyLevel = 0;
            }
            // Example with history 5 and a claim open: levels 1 to 5 look claimed, level 6 gets
            // the today highlight, and level 7 and later get no overlay.
            if (awardRef.level <= historyLevel && timeStatus.TotalDays > 0)
            {
                TodayLight_.SetActive(false);
                DoubelBackground_.SetActive(false);
                Light_.SetActive(true);
                Black_.SetActive(true);
            }
            else if (awardRef.level == (historyLevel + 1) && timeStatus.TotalDays > 0)
            {
                TodayLight_.SetActive(true);
                if (awardRef.probability == 0)
                {
                    DoubelBackground_.SetActive(false);
                }
                else
                {
                    DoubelBackground_.SetActive(true);
                }

                Light_.SetActive(false);
                Black_.SetActive(false);
            }
            else if (awardRef.level < historyLevel && timeStatus.TotalDays < 0)
            {
                TodayLight_.SetActive(false);
                DoubelBackground_.SetActive(false);
                Light_.SetActive(true);
                Black_.SetActive(true);
            }
            else if (awardRef.level == historyLevel && timeStatus.TotalDays < 0)
            {
                if (awardRef.probability == 0)
                {
                    TodayLight_.SetActive(false);
                    DoubelBackground_.SetActive(false);
                    Light_.SetActive(true);
                    Black_.SetActive(true);
                }
                else if (awardRef.probability != 0 &&
                         PlayerInfo.Instance.login_vipprize_history >= awardRef.probability)
                {
                    TodayLight_.SetActive(false);
                    DoubelBackground_.SetActive(false);
                    Light_.SetActive(true);
                    Black_.SetActive(true);
                }
                else if (awardRef.probability != 0 &&
                         PlayerInfo.Instance.login_vipprize_history < awardRef.probability)
                {
                    TodayLight_.SetActive(false);
                    DoubelBackground_.SetActive(true);
                    Light_.SetActive(true);
                    Black_.SetActive(false);
                }
            }
            else
            {
                TodayLight_.SetActive(false);
                DoubelBackground_.SetActive(false);
                Light_.SetActive(false);
                Black_.SetActive(false);
            }
        }

        private void SetDoubleSign(proto.AwardReference awardRef)
        {
            // The probability field holds the VIP level for the double reward: 2 shows "V2", and 0
            // hides the badge.
            int vip = awardRef.probability;
            if (vip == 0)
            {
                Double_.SetActive(false);
                return;
            }
           
            Double_.SetActive(true);
            VIPClass_.text = "V" + awardRef.probability;
           
        }

        private void OnClick()
        {
            CurrentIndex = Index;
            if (EventDelegate.IsValid(OnItemClick))
            {
                EventDelegate.Execute(OnItemClick);
            }
        }

        private void OnPress()
        {
            CurrentIndex = Index;
            if (EventDelegate.IsValid(OnItemPress))
            {
                EventDelegate.Execute(OnItemPress);
            }
        }
    }
}
