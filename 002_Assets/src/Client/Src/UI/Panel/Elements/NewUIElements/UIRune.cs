/*
 * Item slot that shows a rune, with an optional "Add" sprite toggled by the two-argument SetRune
 * overloads. A click stores this slot in the static Current, then runs the OnRuneClick delegates,
 * so handlers read UIRune.Current to learn which rune was clicked.
 */
using UnityEngine;
using System.Collections.Generic;
using proto;

namespace UIElements
{
    public class UIRune : UIItem
    {

        #region Fields

        Transform Root_;

        UISprite mOperateSprite;

        public List<EventDelegate> OnRuneClick = new List<EventDelegate>();

        #endregion

        #region Constructors

        public UIRune(Transform root)
            : base(root)
        {
            Root_ = root;
            Transform adds = root.FindChild("Add");
            if (adds)
            {
                // Optional child; the SetRune overloads taking operateSprite use it without a null
                // check, so they need an "Add" child.
                mOperateSprite = (UISprite)adds.GetComponent<UISprite>();
            }
            SetClickTrigger(OnClick);
        }

        #endregion

        #region Properties

        public static UIRune Current
        { get; private set; }

        #endregion

        #region Methods

        void OnClick()
        {
            // Current is updated before the trigger check, so it changes even when the delegates
            // do not run.
            Current = this;
            if (IsCurrentEventTrigger() && EventDelegate.IsValid(OnRuneClick))
            {
                
                EventDelegate.Execute(OnRuneClick);
            }
        }

        public void SetRune(ClientItem rune)
        {
            // A null rune passes a null reference to SetItem.
            SetItem(rune != null ? rune.Reference : null);
        }

        public void SetRune(ClientItem rune,bool operateSprite)
        {
            SetRune(rune);
            mOperateSprite.gameObject.SetActive(operateSprite);
        }

        public void SetRune(string icon, bool operateSprite)
        {
            // The cast picks the ItemReference overload of SetItem and shows the given icon with
            // no item behind it.
            SetItem((ItemReference)null, true, false, icon);
            mOperateSprite.gameObject.SetActive(operateSprite);
        }

        public Vector3 GetPosition()
        {
            return Root_.position;
        }

        public void SetRuneEffect()
        {
            Global.PlayUIEffect(GlobalEffectPath.UIFuShi, Root_.transform.position);
        }
        #endregion
    }
}
