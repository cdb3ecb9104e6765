using UnityEngine;

namespace UIElements
{
    /// <summary>
    /// 倒计时数字: 每显示一个数字就重播一次它的缩放动画
    /// </summary>
    public class UICountDown : UIBase
    {
        private UILabel Num_;

        public UICountDown(Transform root) : base(root)
        {
            Num_ = root.FindChild("Num").GetComponent<UILabel>();
        }

        public void Show(string num)
        {
            Num_.text = num;
            foreach (UITweener tweener in Num_.GetComponents<UITweener>())
            {
                tweener.ResetToBeginning();
                tweener.PlayForward();
            }
        }
    }
}
