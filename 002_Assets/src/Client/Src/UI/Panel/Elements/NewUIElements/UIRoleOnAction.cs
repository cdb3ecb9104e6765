/*
 * Slot on the action screen showing a hero with HP and rage bars, level, stars and an occupation
 * icon. The constructor finds each part by child name and leaves a field null when the child is
 * absent. Only the occupation methods check for null, so prefabs used with the other methods need
 * the matching children. SetRole(ClientRole) fills every part and records RoleIndex.
 * SetRole(RoleReference) shows a reference hero without level or bars, and SetEmpty and
 * SetUnKnowFlag zero the bars.
 */
using UnityEngine;
using proto;

namespace UIElements
{
    public class UIRoleOnAction : UIBase
    {
        #region Fields

        protected readonly UISlider Hp;

        protected readonly UISlider Rage;

        protected readonly UIStars Stars;

        protected readonly UILabel Level;

        protected readonly UIRole Role;

        protected readonly UISprite Occupation_;

        #endregion

        #region Constructors

        public UIRoleOnAction(Transform root)
            : base(root)
        {
            // One Transform variable is reused for every child lookup.
            Transform name = root.FindChild("HpBar");
            if (name)
            {
                Hp = name.GetComponent<UISlider>();
            }
            name = root.FindChild("RageBar");
            if (name)
            {
                Rage = name.GetComponent<UISlider>();
            }
            name = root.FindChild("Level");
            if (name)
            {
                Level = name.GetComponent<UILabel>();
            }
            name = root.FindChild("Stars");
            if (name)
            {
                // A five-star widget, unlike the three-star widgets elsewhere.
                Stars = new UIStars(name, 5);
            }
            name = root.FindChild("Hero");
            if (name)
            {
                Role = new UIRole(name);
            }
            name = root.FindChild("Occupation");
            if (name != null)
            {
                Occupation_ = name.GetComponent<UISprite>();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set only by SetRole(ClientRole): the role's index, or -1 for a null role;
        /// SetRole(RoleReference) leaves it unchanged.
        /// </summary>
        public int RoleIndex
        { get; private set; }

        #endregion

        #region Methods

        public void UpdateHp(int current, int max)
        {
            // A non-positive max empties the bar rather than dividing by zero; SetEmpty relies on
            // this by passing 0 and 0.
            if (max <= 0)
            {
                Hp.value = 0;
                return;
            }
            // The float cast avoids integer division: 50 of 200 gives 0.25, not 0.
            Hp.value = (float)current / max;
        }

        public void ShowBar(bool active)
        {
            Hp.gameObject.SetActive(active);
            Rage.gameObject.SetActive(active);
        }

        public void UpdateRage(int current, int max)
        {
            if (max <= 0)
            {
                Rage.value = 0;
                return;
            }
            Rage.value = (float)current / max;
        }

        public void SetRole(RoleReference roleRef)
        {
            if (roleRef == null)
            {
                SetEmpty();
                return;
            }
            Role.SetRole(roleRef);
            Role.SetActive(true);
            // A role reference has no level, so the level label is hidden.
            Level.gameObject.SetActive(false);
            Stars.SetStar(roleRef.star_rank);
        }

        public void SetRole(ClientRole role)
        {
            if (role == null)
            {
                SetEmpty();
                RoleIndex = -1;
                return;
            }
            Role.SetFrameActive(true);
            RoleIndex = role.RoleIndex;
            Role.SetRole(role);
            Role.SetActive(true);
            Stars.SetStar(role.Star);
            Stars.SetStarPosition(role.Star, -36, 9f);
            Level.gameObject.SetActive(true);
            Level.text = role.Level.ToString();
            UpdateHp(role.Hp, role.MaxHp);
            // Rage is measured against a fixed maximum of 300, so 150 rage fills half the bar.
            UpdateRage(role.Rage, 300);
            SetOccupation(role);
        }

        public void SetEmpty()
        {
            Role.SetActive(false);
            UpdateHp(0, 0);
            UpdateRage(0, 0);
            Level.gameObject.SetActive(false);
            Stars.SetStar(0);
        }

        /// <summary>
        /// Shows the "icon_wh" placeholder without a frame and clears the level, stars and bars.
        /// </summary>
        public void SetUnKnowFlag()
        {
            Role.SetActive(true);
            Role.SetIcon("icon_wh");
            Role.SetFrameActive(false);
            UpdateHp(0, 0);
            UpdateRage(0, 0);
            Level.gameObject.SetActive(false);
            Stars.SetStar(0);
        }

        /// <summary>
        /// The occupation icon is optional; without it, this and SetOccupationActive do nothing.
        /// </summary>
        public void SetOccupation(ClientRole role)
        {
            if (Occupation_)
            {
                Global.SetOccupation(Occupation_, role.Reference.occupation);
            }
        }
        public void SetOccupationActive(bool active)
        {
            if (Occupation_)
            {
                Occupation_.gameObject.SetActive(active);
            }
        }

        #endregion

    }
}
