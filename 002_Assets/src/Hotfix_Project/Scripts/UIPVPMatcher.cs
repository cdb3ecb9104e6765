/*
 * Controls the "VS" subtree of a matching screen and switches it between two states. ShowMatch
 * shows the match icon, the frame and the match-time label, and hides the fight countdown. ShowVS
 * swaps the icon sprite, hides the label and frame, and shows the countdown. The constructor
 * starts with the countdown hidden, so the match-time label is what shows before either Show
 * method is called. All child paths must exist under "VS", or construction throws.
 */
using UnityEngine;

namespace UIElements
{
    public class UIPVPMatcher
    {
        public UILabel MatciTime_;
        public UICountDown FightTime;
        public UISprite Matcher_;
        private GameObject Root_;
        private GameObject Frame_;

        public UIPVPMatcher(Transform root)
        {
            MatciTime_ = root.FindChild("VS/MatchTime").GetComponent<UILabel>();
            FightTime  = new UICountDown(root.FindChild("VS/FightTime"));
            FightTime.SetActive(false);
            Matcher_   = root.FindChild("VS/Icon").GetComponent<UISprite>();
            Root_ = root.FindChild("VS").gameObject;
            Frame_ = root.FindChild("VS/Frame").gameObject;
        }

        public void SetActive(bool active)
        {
            Root_.SetActive(active);
        }

        public void SetMatchTime(string text)
        {
            MatciTime_.text = text;
        }

        public void SetFightTime(string text)
        {
            FightTime.Show(text);
        }

        /// <summary>
        /// Reads activeSelf, which ignores the parents. It can therefore return true while the
        /// whole "VS" root is hidden by SetActive(false).
        /// </summary>
        public bool GetMatchTimeActiveSelf()
        {
           return MatciTime_.gameObject.activeSelf;
        }

        public void ShowMatch()
        {
            Global.SetSprite(Matcher_, "icon_ppz", true);
			Matcher_.gameObject.SetActive(true);
            Frame_.SetActive(true);
            MatciTime_.gameObject.SetActive(true);
            FightTime.SetActive(false);
        }

        /// <summary>
        /// Does not change the icon's own active flag. It only swaps its sprite, so the icon's
        /// visibility is whatever it was before.
        /// </summary>
        public void ShowVS()
        {
            Global.SetSprite(Matcher_, "icon_vs", true);
            MatciTime_.gameObject.SetActive(false);
            Frame_.SetActive(false);
            FightTime.SetActive(true);
        }
    }
}
