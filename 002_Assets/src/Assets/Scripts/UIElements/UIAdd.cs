using UnityEngine;

namespace UIElements
{
    /// <summary>
    /// 布阵界面空位上的"+"号: 提示下一个英雄会放在哪个位置
    /// </summary>
    public class UIAdd : UIBase
    {
        private GameObject Add_;

        public UIAdd(Transform root) : base(root)
        {
            Add_ = root.FindChild("Add").gameObject;
        }

        public void SetAddActive(bool active)
        {
            Add_.SetActive(active);
        }
    }
}
