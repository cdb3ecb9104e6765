/*
 * Shows one difficulty entry with a light, a lock and a three-star score; the Light, Lock and Star
 * children are required. A click stores the entry in the static Current before running
 * OnDifficultClick. Index holds whatever SetDifficult was given, so handlers can tell entries
 * apart.
 */
using System.Collections.Generic;
using proto;
using UnityEngine;

namespace UIElements
{
    public class UIFogForest : UIBase
    {
        public List<EventDelegate> OnDifficultClick = new List<EventDelegate>();

        public int Index { get; private set; }
        public static UIFogForest Current { get; private set; }

        private GameObject
            Light_,
            Lock_;

        private UIStars
            Stars_;

        public UIFogForest(Transform root) : base(root)
        {
            Light_ = root.FindChild("Light").gameObject;
            Lock_ = root.FindChild("Lock").gameObject;
            Stars_ = new UIStars(root.FindChild("Star"),3);

            SetClickTrigger(OnClick);
        }

        public void SetLightActive(bool active)
        {
            Light_.SetActive(active);
        }

        public void SetLockActive(bool active)
        {
            Lock_.SetActive(active);
        }

        private void OnClick()
        {
            // Current is set even when the trigger check fails and no handler runs.
            Current = this;
            
            if (IsCurrentEventTrigger() && EventDelegate.IsValid(OnDifficultClick))
            {
                EventDelegate.Execute(OnDifficultClick);
            }
        }

        public void SetStars(MapReference mapReference)
        {
            var map = PlayerSys.GetMap(mapReference.id);
            // A map the player has no record of counts as 0 stars.
            var star =map == null ? 0 : map.Score;
            Stars_.SetStar(star, "icon_x", "icon_x_2");
            Stars_.SetStarPosition(star, 63, 21f);
        }

        public void SetStarsActive(bool active)
        {
            Stars_.SetActive(active);
        }

        /// <summary>
        /// Only stores the index; nothing on screen changes.
        /// </summary>
        public void SetDifficult(int index)
        {
            Index = index;
        }
    }
}
