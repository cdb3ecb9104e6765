/*
 * Button for a stage section with a title, a remaining-count label, an image and a countdown
 * label. Clicks store this section in the static Current, then run the OnSectionClick delegates.
 * ShowChangeTimes compares the deadline in FogForestSys.FogForestTicks with server time to fill
 * the countdown and report whether the deadline has passed.
 */
using System;
using UnityEngine;
using proto;
using System.Collections.Generic;

namespace UIElements
{
    public class UISection : UIBase
    {
        #region Fields

        readonly UILabel Time_;//禁止挑战倒计时
        readonly UILabel Title_;//关卡
        readonly UILabel Residue_;//剩余几次
        readonly UnityEngine.GameObject Image_;
        readonly UISprite Background_;//背景

        public List<EventDelegate> OnSectionClick = new List<EventDelegate>();

        #endregion

        #region Constructors

        public UISection(Transform root)
            : base(root)
        {
            Time_ = root.FindChild("Time").GetComponent<UILabel>();
            Title_ = root.FindChild("Title").GetComponent<UILabel>();
            Residue_ = root.FindChild("Residue").GetComponent<UILabel>();
            // The background is the "Image" under the title, not the root-level "Image" held by
            // Image_.
            Background_ = Title_.transform.FindChild("Image").GetComponent<UISprite>();
            Image_ = root.FindChild("Image").gameObject;
			
            SetClickTrigger(OnClick);
        }

        #endregion

        #region Properties

        public static UISection Current
        { get; private set; }

        /// <summary>
        /// Set only through SetIndex.
        /// </summary>
        public int Index
        { get; private set; }

        #endregion

        #region Methods

        public void SetSection(SectionReference section)
        {
            Title_.text = section.name; 
			
        }

        public void SetImageActive(bool active)
        {
            Image_.SetActive(active);
        }

        public void SetLabelColor(Color color)
        {
            Title_.color = color;
        }

        public void SetLabelEffectColor(Color color)
        {
            Title_.effectColor = color;
        }

        public void SetGradientColor(Color gradientTop, Color gradientBottom)
        {
            Title_.gradientTop = gradientTop;
            Title_.gradientBottom = gradientBottom;
        }

        public void SetResidueLabel(string title)
        {
            Residue_.text = title;
        }

        public void SetResidueActive(bool active)
        {
            Residue_.gameObject.SetActive(active);
        }

        public void SetBackground(string sprite)
        {
            Global.SetSprite(Background_, sprite);
        }

        /// <summary>
        /// Without an entry for the section id, the fixed DateTime below is used as the deadline.
        /// </summary>
        public bool ShowChangeTimes(SectionReference section, uint time)
        {
            string first;
            string second;
            int id = section.id;
            DateTime dt = FogForestSys.FogForestTicks.ContainsKey(id) ? FogForestSys.FogForestTicks[id] : new DateTime(1970, 1, 1);
            TimeSpan ts = dt - Global.GetServerTime();
            if (ts.TotalSeconds > 1)
            {
                // Tens and units digits pad each part to two characters: 5 minutes 7 seconds gives
                // "05:07". ts.Minutes is only the minutes part (0 to 59), so whole hours are not
                // shown.
                first = (ts.Minutes / 10).ToString() + string.Empty + (ts.Minutes % 10).ToString();
                second = (ts.Seconds / 10).ToString() + string.Empty + (ts.Seconds % 10).ToString();
            }
            else
            {
                first = "00";
                second = "00";
            }
            // The countdown is visible only with more than one second left, and its text is blank
            // when time is 0.
            Time_.gameObject.SetActive(ts.TotalSeconds > 1);
            Time_.text = time>0 ? (first + ":" + second) : string.Empty;
            // True once the deadline is reached or passed; with under one second left the label is
            // already hidden but this still returns false.
            return ts.TotalSeconds <= 0;
			
        }
    
        
        void OnClick()
        {
            // Current is updated before the trigger check, so it changes even when the delegates
            // do not run.
            Current = this;

            if (IsCurrentEventTrigger() && EventDelegate.IsValid(OnSectionClick))
            {
                EventDelegate.Execute(OnSectionClick);
            }
        }

        public void SetIndex(int index)
        {
            Index = index;
        }
        #endregion
		

    }
}
