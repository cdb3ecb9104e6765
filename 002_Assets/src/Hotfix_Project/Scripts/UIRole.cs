/*
 * Shows a role as a hero icon with optional stars (five slots), level, name and light children.
 * Any of these may be missing, and most setters then skip it. SetRole fills the card from a live
 * role, a config reference or a fragment. The live-role overload is virtual so that derived cards
 * can add to it. A click stores this card in the static Current before running the OnRoleClick
 * listeners, and only does so when IsCurrentEventTrigger passes. Index is stored here for the
 * owner's use and is not forwarded anywhere.
 */
using System;

namespace UIElements
{
    using System.Collections.Generic;
    using UnityEngine;
    using proto;
    public class UIRole : UIIcon
    {
        private UIStars Star_;
        private UILabel Level_;
        private UILabel Name_;
        private GameObject StarGo_;
        private GameObject Light_;

        public List<EventDelegate> OnRoleClick = new List<EventDelegate>();

        public UIRole(Transform root)
            : base(root)
        {
            var trans = root.FindChild("Stars");
            if (trans)
            {
                Star_ = new UIStars(trans, 5);
                StarGo_ = trans.gameObject;
            }
            trans = root.FindChild("Level");
            if (trans)
            {
                Level_ = trans.GetComponent<UILabel>();
            }
            trans = root.FindChild("Name");
            if (trans)
            {
                Name_ = trans.GetComponent<UILabel>();
            }
            trans = root.FindChild("Light");
			if (trans)
			{
				Light_ = trans.gameObject;
			}
            SetClickTrigger(OnClick);
        }

        public static UIRole Current { get; private set; }

        public int Index { get; private set; }

        /// <summary>
        /// Current is static, so it tracks the last role card clicked across all instances, even
        /// when the trigger check stops the listeners.
        /// </summary>
        public void OnClick()
        {
            UIRole.Current = this;
            if (this.IsCurrentEventTrigger() && EventDelegate.IsValid(this.OnRoleClick))
            {
                EventDelegate.Execute(this.OnRoleClick);
            }
        }

        public void SetIndex(int index)
        {
            Index = index;
        }

        public virtual void SetRole(ClientRole role)
        {
            this.SetHero(role.Reference.icon_res, role.Grade);

            if (this.Star_ != null)
            {
                this.Star_.SetStar(role.Star);
            }
            this.SetLevel(role.Level);
            this.SetName(role.Name);
        }

        /// <summary>
        /// Passes level 0, which SetLevel turns into an empty label. The name label is left
        /// unchanged.
        /// </summary>
        public void SetRole(RoleReference role)
        {
            SetHero(role.icon_res, role.quality);

            if (this.Star_ != null)
            {
                this.Star_.SetStar(role.star_rank);
            }
            this.SetLevel(0);
        }

        /// <summary>
        /// Calls Star_ without the null check the other overloads make, so it needs a "Stars"
        /// child.
        /// </summary>
        public void SetRole(ClientRoleFragment fragment)
        {
            SetHero(fragment.Reference.icon_res, fragment.Reference.grade);
            Star_.SetStar(fragment.Reference.star_rank);
            SetLevel(0);
        }

        /// <summary>
        /// StarGo_ is null when the card has no "Stars" child.
        /// </summary>
        public void SetStarPosition(ClientRole role, int y, float distance)
        {
            Global.SetStarPosition(StarGo_, role.Star, y, distance);
        }

        public void SetStarPosition(RoleReference role, int y, float distance)
        {
            Global.SetStarPosition(StarGo_, role.star_rank, y, distance);
        }

        public void SetName(string name)
        {
            if (Name_)
            {
                Name_.text = name;
            }
        }

        /// <summary>
        /// Any level of 0 or below shows an empty label instead of a number: 12 shows "12", 0 shows
        /// nothing.
        /// </summary>
        public void SetLevel(int level)
        {
            if (Level_)
            {
                Level_.text = level > 0 ? level.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// Needs a "Stars" child, since Star_ is used without a check.
        /// </summary>
        public void SetStarZero()
        {
            Star_.SetStar(0);
        }

        public new void SetFrame(string icon, bool bReset = false)
        {
            base.SetFrame(icon, bReset);
        }
        public void SetLightActive(bool active)
		{
			Light_.SetActive(active);
		}

		/// <summary>
		/// Hides the base SetIcon and always passes false as the reset flag.
		/// </summary>
		public new void SetIcon(string icon)
		{
			base.SetIcon(icon, false);
		}

		public new void SetFrameActive(bool active)
		{
			base.SetFrameActive(active);
		}
    }


}
