/*
 * Drives a star built from a sprite and a child "Star" sprite. The root carries scale, alpha and
 * rotation tweens, and the child carries scale and rotation tweens. The constructor disables every
 * tween and scales the child to zero so nothing plays on load. ReSet re-enables and rewinds the
 * tweens and Play runs them forward, so ReSet must come before Play for a fresh animation.
 */
using UnityEngine;

namespace UIElements
{
    public class UIHeroStar
    {
        private UISprite Sprite_;
        private TweenScale Scale_;
        private TweenAlpha Alpha_;
        private TweenRotation Rotation_;

        private UISprite ChildStar_;
        private TweenScale ChildScale_;
        private TweenRotation ChildRotation_;

        public UIHeroStar(Transform root)
        {
            Sprite_ = root.GetComponent<UISprite>();
            Scale_ = root.GetComponent<TweenScale>();
            Alpha_ = root.GetComponent<TweenAlpha>();
            Rotation_ = root.GetComponent<TweenRotation>();

            ChildStar_ = root.FindChild("Star").GetComponent<UISprite>();
            ChildScale_ = ChildStar_.GetComponent<TweenScale>();
            // The child starts at zero scale, so it stays invisible until its scale tween runs.
            ChildScale_.value = new Vector3(0f, 0f, 0f);
            ChildRotation_ = ChildStar_.GetComponent<TweenRotation>();

            Scale_.enabled = false;
            Alpha_.enabled = false;
            Rotation_.enabled = false;
            ChildScale_.enabled = false;
            ChildRotation_.enabled = false;
        }

        public void SetStar(string name)
        {
            Global.SetSprite(Sprite_, name);
        }

        public void ReSet()
        {
            Scale_.enabled = true;
            Alpha_.enabled = true;
            Rotation_.enabled = true;
            ChildScale_.enabled = true;
            ChildRotation_.enabled = true;

            Scale_.ResetToBeginning();
            Alpha_.ResetToBeginning();
            Rotation_.ResetToBeginning();
            ChildScale_.ResetToBeginning();
            ChildRotation_.ResetToBeginning();
            // The child gets a 60 by 60 size here, while ResetProperty shrinks it to 0 by 0 and
            // sets the root back to 40 by 40.
            ChildStar_.height = 60;
            ChildStar_.width = 60;
            Global.SetSprite(Sprite_,"icon_x");
        }

        public void ResetProperty()
        {
            Sprite_.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
            Sprite_.height = 40;
            Sprite_.width = 40;
            ChildStar_.height = 0;
            ChildStar_.width = 0;
        }

        public void Play()
        {
            Scale_.PlayForward();
            Alpha_.PlayForward();
            Rotation_.PlayForward();
            ChildScale_.PlayForward();
            ChildRotation_.PlayForward();
        }
    }
}
