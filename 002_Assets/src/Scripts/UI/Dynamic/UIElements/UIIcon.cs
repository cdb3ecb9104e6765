/*
 * Base for icon widgets. It finds a required "Icon" sprite and the optional "Frame", "Name" and
 * "Occupation" children, and gives subclasses protected setters that fill them through Global
 * helpers. The quality overloads tint the frame by quality, SetHero uses the hero frame color, and
 * the bReset flag is passed straight to Global.SetSprite.
 */
using proto;
using UnityEngine;

namespace UIElements
{
    public class UIIcon : UIBase
    {
        


        #region 成员

        /// <summary>
        /// Null when the root has no Frame child; SetFrameActive skips it in that case.
        /// </summary>
        protected UISprite Frame;
        protected UISprite Icon;
        protected UILabel Name;
        protected UISprite Occupation;
        #endregion

        #region Construction
        public UIIcon(Transform root):
            base(root)
        {
            var frameTran = root.FindChild("Frame");
            if (frameTran)
            {
                Frame = frameTran.GetComponent<UISprite>();
            }
            Icon = root.FindChild("Icon").GetComponent<UISprite>();

            var nameTran = root.FindChild("Name");
            if (nameTran)
            {
                Name = nameTran.GetComponent<UILabel>();
            }

            var occContent = root.FindChild("Occupation");
            if (occContent)
            {
                Occupation = occContent.GetComponent<UISprite>();
            }
        }
        #endregion
        #region interface

        protected UISprite GetIcon()
        {
            return Icon;
        }

        protected void SetName(string name)
        {
            Name.text = name;
        }

        protected void SetIcon(string icon,int quality)
        {
            Global.SetSprite(Icon, icon);
            Global.SetFrameColor(Frame, quality);
        }
        protected void SetHero(string icon, int quality)
        {
            Global.SetSprite(Icon, icon);
            Global.SetHeroFrameColor(Frame, quality);
        }

        protected void SetIcon(string icon, int quality, bool bReset)
        {
            Global.SetSprite(Icon, icon, bReset);
            Global.SetFrameColor(Frame, quality);
        }

        /// <summary>
        /// Here the frame gets a sprite by name instead of a quality color.
        /// </summary>
        protected void SetIcon(string icon, string frame)
        {
            Global.SetSprite(Icon, icon);
            Global.SetSprite(Frame, frame);
        }

        protected void SetIcon(string icon,bool bReset = false)
        {
            Global.SetSprite(Icon, icon,bReset);
        }

        protected void SetFrame(string icon, bool bReset = false)
        {
            Global.SetSprite(Frame, icon, bReset);
        }

        /// <summary>
        /// Takes height first, the opposite of SetIconSize, which takes width first.
        /// </summary>
        protected void SetFrameSize(int height, int width)
        {
            Frame.height = height;
            Frame.width = width;
        }

        protected void SetIconSize(int width, int height)
        {
            Icon.width = width;
            Icon.height = height;
        }

        protected void SetFrameActive(bool active)
        {
            if (Frame)
            {
                Frame.gameObject.SetActive(active);
            }
            
        }

        protected void SetColor(Color color)
        {
            Icon.color = color;
        }

        protected void SetOccupation(int occupation)
        {
            Global.SetOccupation(Occupation, occupation);
        }

        /// <summary>
        /// Returns the icon's transform, not the root's.
        /// </summary>
        protected Transform GetTransform()
        {
            return Icon.transform;
        }

        #endregion
    }
}
