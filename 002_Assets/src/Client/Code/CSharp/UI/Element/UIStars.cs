/*
 * Shows a row of star objects found as children named "0", "1" and so on up to the maximum. It
 * lights them either by visibility or by a sprite swap. A slot whose child is missing stays null.
 */
using UnityEngine;

namespace UIElements
{
	public class UIStars : UIBase
	{
		private GameObject Go_ = null;

		private GameObject[] Stars_ = null;

		private int MaxStar = 0;

		public UIStars(Transform root, int max_star = 5)
			: base(root)
		{
			Go_ = root.gameObject;
			if (root == null)
			{
				return;
			}
			Stars_ = new GameObject[max_star];
			MaxStar = max_star;
			for (int i = 0; i < max_star; i++)
			{
				Transform tr = root.FindChild(i.ToString());
				if (tr != null)
				{
					Stars_[i] = tr.gameObject;
				}
			}
		}

		public void SetStar(int stars)
		{
			// Clamped to 0..MaxStar: with MaxStar 5, an input of 7 shows all five and -1 shows
			// none.
			stars = stars < 0 ? 0 : stars;
			stars = stars > MaxStar ? MaxStar : stars;
			for (int i = 0; i < MaxStar; i++)
			{
				Stars_[i].SetActive(i < stars);
			}
		}

        /// <summary>
        /// Uses only the first three slots: 1 shows the middle star alone, 2 the outer pair, 3 all
        /// of them. Counts above 3 that survive the clamp match no case and leave the stars as they
        /// were.
        /// </summary>
        public void SetAbysmStar(int stars)
        {
            stars = stars < 0 ? 0 : stars;
            stars = stars > MaxStar ? MaxStar : stars;
            switch (stars)
            {
                case 0:
                for (int i = 0; i < MaxStar; i++)
                    {
                        Stars_[i].SetActive(false);
                    }
                    break;
                case 1:
                    Stars_[1].SetActive(true);
                    Stars_[0].SetActive(false);
                    Stars_[2].SetActive(false);
                    break;
                case 2:
                    Stars_[1].SetActive(false);
                    Stars_[0].SetActive(true);
                    Stars_[2].SetActive(true);
                    break;
                case 3:
                    for (int i = 0; i < MaxStar; i++)
                    {
                        Stars_[i].SetActive(true);
                    }
                    break;
            }
        }

		/// <summary>
		/// Keeps every star visible and gives the first stars slots the solid sprite and the rest
		/// the hollow one.
		/// </summary>
		public void SetStar(int stars, string solid, string hollow)
		{
			stars = stars < 0 ? 0 : stars;
			stars = stars > MaxStar ? MaxStar : stars;
			for (int i = 0; i < MaxStar; i++)
			{
				Global.SetSprite(Stars_[i].GetComponent<UISprite>(), i < stars ? solid : hollow);
			}
		}

		public void SetStarPosition(int star, int y, float distancce)
		{
			Global.SetStarPosition(Go_, star, y, distancce);
		}
	}
}
