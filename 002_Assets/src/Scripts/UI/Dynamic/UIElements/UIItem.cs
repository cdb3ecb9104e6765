/*
 * Extends UIIcon into a general item cell. The constructor finds the optional Name, Stars, Num,
 * Fragment and Light children. SetItem, SetRole and the ClientItem overload then fill the icon,
 * frame, name, count and fragment badge from reference data. Several public methods only re-expose
 * UIIcon's protected setters. SetPrize only stores a prize for later reading and changes nothing
 * on screen.
 */
using UnityEngine;
using proto;

namespace UIElements
{
    public class UIItem : UIIcon
    {
        #region 成员

        /// <summary>
        /// Kept so SetIconActive and SetIconLoaclPosition act on the whole cell rather than just
        /// the icon.
        /// </summary>
        private Transform Root_;
        private UILabel Name_;
        private UIStars Stars_;
        private UILabel Num_;
        private UISprite Fragment_;
        private GameObject Light_;
        public PrizeReference Prize { get; private set; } 

        #endregion
        #region Construction
        public UIItem(Transform root):
            base(root)
        {
            Root_ = root;

            var nameTran = root.FindChild("Name");
            if (nameTran)
            {
                Name_ = nameTran.GetComponent<UILabel>();
            }

            var starsTran = root.FindChild("Stars");
            if (starsTran)
            {
                Stars_ = new UIStars(starsTran, 5);
            }

            var numTran = root.FindChild("Num");
            if (numTran)
            {
                Num_ = numTran.GetComponent<UILabel>();
            }

            var fragmentTran = root.FindChild("Fragment");
            if (fragmentTran)
            {
                Fragment_ = fragmentTran.GetComponent<UISprite>();
            }

            var lightTran = root.FindChild("Light");
            if (lightTran)
            {
                Light_ = lightTran.gameObject;
            }
        }
        #endregion
        #region interface

        /// <summary>
        /// With a null item, the icon comes from iconRes, the quality defaults to 1, and the name
        /// and fragment badge are left unchanged. bShowFrame chooses between the quality-colored
        /// frame and a plain icon set that honors bReset.
        /// </summary>
        public void SetItem(ItemReference item, bool bShowFrame = true, bool bReset = false, string iconRes = null)
        {
            var icon = item != null ? item.icon_res : iconRes;
            var quality = item != null ? item.quality : 1;
            if (bShowFrame)
            {
                SetIcon(icon, quality);
            }
            else
            {
                SetIcon(icon, bReset);
            }
            if (Name_ && item != null)
            {
                Name_.text = item.name;
            }
            if (item != null)
            {
                SetFragment(item);
            }
        }

        public void SetItem(ClientItem item, bool bShowFrame = true, bool bReset = false, string iconRes = null)
        {
            // Also writes the stack count when a Num child exists.
            SetItem(item.Reference, bShowFrame, bReset, iconRes);
            if (Num_)
            {
                Num_.text = item.Count.ToString();
            }
        }

        public void SetRole(RoleReference role, bool bShowFrame = true, bool bReset = false, string iconRes = null)
        {
            var icon = role != null ? role.icon_res : iconRes;
            var quality = role != null ? role.quality : 1;
            if (bShowFrame)
            {
                SetIcon(icon, quality);
            }
            else
            {
                SetIcon(icon, bReset);
            }
            if (Name_ && role != null)
            {
                Name_.text = role.name;
            }
            // Roles always get the fragment sprite named "null", the same one SetFragment uses for
            // item types without a badge.
            SetFragment("null");
        }

        /// <summary>
        /// Hides UIIcon's protected SetIcon(string, bool) with a public method of the same
        /// signature. SetItem's two-argument call with an int still reaches the base quality
        /// overload.
        /// </summary>
        public void SetIcon(string icon, bool bReset = false)
        {
            base.SetIcon(icon, bReset);
        }

        public void SetFrame(string frame, bool bReset = false)
        {
            base.SetFrame(frame, bReset);
        }

        public void SetFrameActive(bool active)
        {
            base.SetFrameActive(active);
        }

        /// <summary>
        /// Integer division truncates. With changeToThousand, 12345 shows "12K", while 9999 stays
        /// "9999" because the cutoff is 10000. The Num child must exist.
        /// </summary>
        public void SetItemNum(int num, bool changeToThousand = false)
        {
            if (changeToThousand && num >= 10000)
            {
                Num_.text = (num / 1000) + "K";
            }
            else
            {
                Num_.text = num.ToString();
            }
 
        }
        public void SetItemNum(string title)
        {
            Num_.text = title;
        }

        public void SetNumColor(Color color)
        {
            Num_.color = color;
        }

        public void SetIconSize(int width, int height)
        {
            base.SetIconSize(width, height);
        }

        /// <summary>
        /// Height comes first here, as in UIIcon.SetFrameSize.
        /// </summary>
        public void SetFrameSize(int height, int width)
        {
            base.SetFrameSize(height, width);
        }

        public void SetItemColor(Color color)
        {
            SetColor(color);
        }

        /// <summary>
        /// Hides or shows the whole cell, frame and labels included, not just the icon sprite.
        /// </summary>
        public void SetIconActive(bool active)
        {
            Root_.gameObject.SetActive(active);
        }

        public void SetStars(int stars)
        {
            if (Stars_ != null)
            {
                Stars_.SetStar(stars);                
            }
        }

        /// <summary>
        /// Picks the badge by item_type: type 5 has its own sprite, types 4 and 8 share one, and
        /// any other type gets "null". Does nothing when the cell has no Fragment child.
        /// </summary>
        public void SetFragment(ItemReference item)
        {
            if (Fragment_ != null)
            {
                switch (item.item_type)
                {
                    case 5:
                        Global.SetSprite(Fragment_, "icon_lh_01");
                        break;
                    case 8:
                        Global.SetSprite(Fragment_, "icon_sp");
                        break;
                    case 4:
                        Global.SetSprite(Fragment_, "icon_sp");
                        break;
                    default:
                        Global.SetSprite(Fragment_, "null");
                        break;
                }
            }
        }

        public void SetFragment(string sprite)
        {
            Global.SetSprite(Fragment_,sprite);
        }

        public void SetFragmentActive(bool active)
        {
            Fragment_.gameObject.SetActive(active);
        }

        public void SetName(string name)
        {
            if (Name_)
            {
                Name_.text = name;
            }
        }

        public void SetNameActive(bool active)
        {
            if (Name_)
            {
                Name_.gameObject.SetActive(active);
            }
        }

        public void SetPrize(PrizeReference prize)
        {
            Prize = prize;
        }

        public void SetLight(bool active)
        {
            Light_.SetActive(active);
        }

        public void SetIconLoaclPosition(int x, int y, int z)
        {
            Root_.localPosition = new Vector3(x, y, z);
        }
        #endregion
    }
}
