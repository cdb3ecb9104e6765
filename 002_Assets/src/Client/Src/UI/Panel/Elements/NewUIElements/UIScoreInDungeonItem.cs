/*
 * Shows a dungeon score as three star sprites named "0" to "2"; SetScore lights the first score
 * stars, so 2 lights stars 0 and 1 and dims star 2, 0 dims all and 3 or more lights all.
 */
using UnityEngine;
using proto;

namespace UIElements
{
    public class UIScoreInDungeonItem : UIBase
    {
        #region Fields

        readonly UISprite[] Stars_ = new UISprite[3];

        #endregion

        #region Constructors

        public UIScoreInDungeonItem(Transform root)
            : base(root)
        {
            for (int i = 0; i < 3; i++)
            {
                Stars_[i] = root.Find(i.ToString()).gameObject.GetComponent<UISprite>();
            }
        }

        #endregion

        #region Methods

        public void SetScore(int score)
        {
            for (int i = 0; i < 3; i++)
            {
                Stars_[i].spriteName = i + 1 <= score ? "icon_wx" : "icon_wx2";
            }
        }

        #endregion


    }
}
