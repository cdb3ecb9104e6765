/*
 * Wraps a UI node whose child "Num" carries a label, and drives whatever alpha, position, scale
 * and rotation tweens sit on the node itself. Callers set the number text, show or hide the label,
 * and replay the tweens. To replay from the start pose, call ResetAction first and then
 * ActionPlay. The constructor requires a "Num" child with a label; if the child is missing, the
 * component lookup runs on null and construction throws.
 */
using UnityEngine;

namespace UIElements
{
    public class UINum : UIItem
    {
        private Transform Root_;
        private UILabel Num_;

        public UINum(Transform root)
            : base(root)
        {
            Root_ = root;
            Num_ = root.FindChild("Num").GetComponent<UILabel>();
        }

        public void SetNum(int num)
        {
            Num_.text = num.ToString();
        }

        public void SetNum(string num)
        {
            Num_.text = num;
        }

        public void SetNumActive(bool active)
        {
            Num_.gameObject.SetActive(active);
        }

        /// <summary>
        /// Rewinds each tween type found on the root. Any type that is absent is skipped, and only
        /// the first component of each type is touched.
        /// </summary>
        public void ResetAction()
        {
            TweenAlpha ta = Root_.GetComponent<TweenAlpha>();
            if(ta != null)
            {
                ta.ResetToBeginning();
            }

            TweenPosition tp = Root_.GetComponent<TweenPosition>();
            if(tp != null)
            {
                tp.ResetToBeginning();
            }

            TweenScale ts = Root_.GetComponent<TweenScale>();
            if(ts != null)
            {
                ts.ResetToBeginning();
            }

            TweenRotation tr = Root_.GetComponent<TweenRotation>();
            if(tr != null)
            {
                tr.ResetToBeginning();
            }
        }

        /// <summary>
        /// Starts the same four tween types forward from wherever they stand. Without a prior
        /// ResetAction, a finished tween has no visible effect.
        /// </summary>
        public void ActionPlay()
        {
            TweenAlpha ta = Root_.GetComponent<TweenAlpha>();
            if (ta != null)
            {
                ta.PlayForward();
            }

            TweenPosition tp = Root_.GetComponent<TweenPosition>();
            if (tp != null)
            {
                tp.PlayForward();
            }

            TweenScale ts = Root_.GetComponent<TweenScale>();
            if (ts != null)
            {
                ts.PlayForward();
            }

            TweenRotation tr = Root_.GetComponent<TweenRotation>();
            if (tr != null)
            {
                tr.PlayForward();
            }
        }
    }
}
