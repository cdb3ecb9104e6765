/*
 * Skill icon over UIIcon: SetContent passes an icon and frame sprite to SetIcon, or the icon alone
 * with false as the second argument.
 */
using UnityEngine;

namespace UIElements
{
    public class UISkill2 : UIIcon
    {
        #region Constructors

        public UISkill2(Transform root)
            : base(root)
        {

        }

        #endregion

        #region Methods

        public void SetContent(string iconSprite, string frameSprite)
        {
            SetIcon(iconSprite, frameSprite);
        }

        public void SetContent(string iconSprite)
        {
            SetIcon(iconSprite, false);
        }

        #endregion
    }
}
