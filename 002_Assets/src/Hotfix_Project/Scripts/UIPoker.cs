/*
 * Represents one card slot that flips between two faces and hosts an item icon, a count label, a
 * light and an "Acquired" marker. Clicks on the card record this instance in the static Current,
 * then run the OnPokerClick listeners. Presses and releases on the inner item are forwarded to the
 * TreasuryPanel singleton with the item's index. SetIndex keeps this slot's Index and the item's
 * index in step, so the press handler reports the same value the owner assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIElements
{
    public class UIPoker : UIBase
    {
        public GameObject CardController;
        private GameObject Light_;
        private UILabel Num_;
        private GameObject Acquired_;
        private UISprite Poker_;
        private UIItem Item_;

        /// <summary>
        /// Not read or written by any code in this class.
        /// </summary>
        public bool Open;

        public List<EventDelegate> OnPokerClick = new List<EventDelegate>();

        public UIPoker(Transform root)
            : base(root)
        {
            CardController = root.gameObject;
            Light_         = root.FindChild("Light").gameObject;
            Num_           = root.FindChild("Num").GetComponent<UILabel>();
            Acquired_      = root.FindChild("Acquired").gameObject;
            Poker_         = root.FindChild("Poker").GetComponent<UISprite>();
            SetClickTrigger(OnClick);
            Item_          = new UIItem(root.FindChild("Item"));
            Item_.SetPressTrigger(OnIconPress);
            Item_.SetReleaseTrigger(OnIconRelease);
        }

        /// <summary>
        /// Static, so it is shared by all cards and holds whichever one was clicked last.
        /// </summary>
        public static UIPoker Current { get; private set; }

        public int Index { get; private set; }

        /// <summary>
        /// Shows the item and count, turns the light off and sets the "icon_kz" card sprite. Hide
        /// does the opposite and sets "icon_kb".
        /// </summary>
        public void Show()
        {
            Item_.SetActive(true);
            Num_.gameObject.SetActive(true);
            Light_.SetActive(false);
            Global.SetSprite(Poker_,"icon_kz",false);
        }
        
        public void Hide()
        {
            Item_.SetActive(false);
            Num_.gameObject.SetActive(false);
            Light_.SetActive(true);
            Global.SetSprite(Poker_,"icon_kb",false);
        }

        public void SetAcquired(bool active)
        {
            Acquired_.SetActive(active);
        }

        public void SetPoker(string name)
        {
            Global.SetSprite(Poker_,name,false);
        }

        /// <summary>
        /// Forces the count visible even after Hide, and prefixes an "x": a count of 3 shows as
        /// "x3".
        /// </summary>
        public void SetNum(int num)
        {
            Num_.gameObject.SetActive(true);
            Num_.text = "x" + num;
        }

        public void SetItemActive(bool active)
        {
            Item_.SetActive(active);
        }
        public void SetFrame(string frame, bool bReset = false)
        {
            Item_.SetFrame(frame, bReset);
        }
        public void SetIcon(string icon, bool bReset = false)
        {
            Item_.SetIcon(icon, bReset);
        }

        public void SetFragment(string sprite)
        {
            Item_.SetFragment(sprite);
        }


        public void SetIndex(int index)
        {
            Index = index;
            Item_.SetIndex(Index);
        }

        public void SetLight(bool active)
        {
            Light_.SetActive(active);
        }

        /// <summary>
        /// Current is set before the trigger check. Current therefore updates even when
        /// IsCurrentEventTrigger fails and no listener runs.
        /// </summary>
        private void OnClick()
        {
            Current = this;
            if (IsCurrentEventTrigger() && EventDelegate.IsValid(OnPokerClick))
            {
                EventDelegate.Execute(OnPokerClick);
            }
        }

        /// <summary>
        /// Reads the index from the inner item rather than from Index. The two agree only when the
        /// index was set through SetIndex.
        /// </summary>
        private void OnIconPress()
        {
            int index = Item_.Index;
            TreasuryPanel.Instance.OnIcon(index);
        }
        private void OnIconRelease()
        {
            TreasuryPanel.Instance.OnIconRelease();
        }
    }
}
