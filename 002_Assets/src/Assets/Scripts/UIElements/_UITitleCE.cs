/*
 * Wraps the sprite on root and switches its image between two sprites according to whether scored
 * is true.
 */
using UnityEngine;

namespace UIElements
{
    /// <summary>
    /// 武道大会副本确认窗的“实力图”和“实力榜”
    /// </summary>
    public class UITitleCE : UIBase
    {
        private UISprite Background_;
        public UITitleCE(Transform root) : base(root)
        {
            Background_ = root.gameObject.GetComponent<UISprite>();
        }

        public void SetTitleType(bool scored)
        {
            Global.SetSprite(Background_, scored ? "icon_sxt" : "icon_sl", true);
        }
    }
}
