/*
 * Shows a from-and-to pair of integers as plain text in two required labels, "From" and "To",
 * under the given root.
 */
using UnityEngine;

namespace UIElements
{
    public class UILevelup
    {
        private UILabel From_;
        private UILabel To_;

        public UILevelup(Transform root)
        {
            From_ = root.FindChild("From").GetComponent<UILabel>();
            To_ = root.FindChild("To").GetComponent<UILabel>();
        }
        public void SetContent(int from,int to)
        {
            From_.text = from.ToString();
            To_.text = to.ToString();
        }
    }
}
